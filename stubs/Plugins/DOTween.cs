// Stand-in for the DOTween plug-in (namespace DG.Tweening): the DO* shortcuts the scripts call make
// tweens that a hidden, kept runner object advances every frame after Update (in LateUpdate), on scaled
// time or, after SetUpdate(true), on unscaled time. A tween takes its start value on its first update,
// applies the eased value, and when it ends fires OnStepComplete then OnComplete. Tweens are found by
// target for DOKill, DOPause and DOTween.Kill; tweens of a destroyed target are dropped silently.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutCubic }

    public class Tweener
    {
        internal readonly UnityEngine.Object Target;
        private readonly float duration;
        private readonly Action capture;
        private readonly Action<float> apply;
        private Ease ease = Ease.OutQuad;
        private TweenCallback onComplete;
        private TweenCallback onStepComplete;
        private float elapsed;
        private bool started;

        internal bool IndependentUpdate { get; private set; }
        internal bool Paused { get; set; }
        internal bool Killed { get; set; }

        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float> apply)
        {
            Target = target;
            this.duration = duration;
            this.capture = capture;
            this.apply = apply;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Tweener OnStepComplete(TweenCallback action)
        {
            onStepComplete = action;
            return this;
        }

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            IndependentUpdate = isIndependentUpdate;
            return this;
        }

        /// <summary>Moves the tween on by dt seconds; at its end it is marked killed and its callbacks fire.</summary>
        internal void Advance(float dt)
        {
            if (!started)
            {
                started = true;
                capture();
            }
            elapsed += dt;
            float progress = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
            apply(Eased(progress));
            if (progress >= 1f) Finish();
        }

        /// <summary>Jumps to the end value and fires the callbacks.</summary>
        internal void Complete()
        {
            if (!started)
            {
                started = true;
                capture();
            }
            apply(1f);
            Finish();
        }

        private void Finish()
        {
            Killed = true;
            if (onStepComplete != null) onStepComplete();
            if (onComplete != null) onComplete();
        }

        private float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }
    }

    public static class DOTween
    {
        /// <summary>Removes the target's tweens; with complete, each first jumps to its end and fires its callbacks.</summary>
        public static void Kill(object target, bool complete = false)
        {
            List<Tweener> tweens = TweenRunner.Instance.Tweens;
            List<Tweener> matching = tweens.FindAll(t => ReferenceEquals(t.Target, target));
            tweens.RemoveAll(t => ReferenceEquals(t.Target, target));
            foreach (Tweener t in matching)
            {
                if (t.Killed) continue;
                if (complete) TweenRunner.Guarded(t.Complete);
                t.Killed = true;
            }
        }

        internal static Tweener Add(Tweener tween)
        {
            TweenRunner.Instance.Tweens.Add(tween);
            return tween;
        }
    }

    /// <summary>The hidden object that advances every tween once a frame, in creation order.</summary>
    internal sealed class TweenRunner : Singleton<TweenRunner>
    {
        internal readonly List<Tweener> Tweens = new List<Tweener>();

        private void Awake()
        {
            gameObject.name = "[DOTween]";
        }

        private void LateUpdate()
        {
            // A snapshot: tweens made by callbacks during this pass start on the next frame.
            foreach (Tweener t in Tweens.ToArray())
            {
                if (t.Killed) continue;
                if (t.Target == null)
                {
                    t.Killed = true;
                    continue;
                }
                if (t.Paused) continue;
                try
                {
                    t.Advance(t.IndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    // A tween that throws is printed and dropped; the others go on.
                    t.Killed = true;
                    Debug.LogException(e);
                }
            }
            Tweens.RemoveAll(t => t.Killed);
        }

        /// <summary>Runs a tween step, printing what it throws as an error.</summary>
        internal static void Guarded(Action step)
        {
            try
            {
                step();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = new Vector3(endValue, endValue, endValue);
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale, t => target.localScale = Lerp(from, to, t)));
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale.x, t =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(Lerp(from, endValue, t), s.y, s.z);
            }));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.position, t => target.position = Lerp(from, endValue, t)));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.position.y, t =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, Lerp(from, endValue, t), p.z);
            }));
        }

        /// <summary>
        /// Shakes the local position through vibrato random offsets of up to strength (each turned
        /// about 180 degrees from the last, give or take randomness; shrinking when fadeOut) and back.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int shakes = Math.Max(1, vibrato);
            Vector3[] points = new Vector3[shakes + 2];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < shakes; i++)
            {
                float size = fadeOut ? strength * (shakes - i) / shakes : strength;
                double radians = angle * Math.PI / 180.0;
                points[i + 1] = new Vector3((float)Math.Cos(radians) * size, (float)Math.Sin(radians) * size, 0);
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
            }
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localPosition, t =>
            {
                float at = t * (points.Length - 1);
                int index = Math.Min((int)at, points.Length - 2);
                Vector3 p = from + Lerp(points[index], points[index + 1], at - index);
                if (snapping) p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                target.localPosition = t >= 1f ? from : p;
            }));
        }

        /// <summary>
        /// Pushes the scale toward scale + punch and springs back through vibrato + 1 dying half-waves;
        /// the half-waves going the other way are scaled by elasticity.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => from = target.localScale, t =>
            {
                float wave = (float)Math.Sin(t * Math.PI * (Math.Max(0, vibrato) + 1));
                if (wave < 0) wave *= elasticity;
                target.localScale = t >= 1f ? from : from + punch * (wave * (1f - t));
            }));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, Lerp(from, endValue, t));
            }));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                target.color = new Color(c.r, c.g, c.b, Lerp(from, endValue, t));
            }));
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = Color.white;
            return DOTween.Add(new Tweener(target, duration, () => from = target.color, t => target.color = t >= 1f ? endValue : from + (endValue - from) * t));
        }

        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Add(new Tweener(target, duration, () => from = target.orthographicSize, t => target.orthographicSize = Lerp(from, endValue, t)));
        }

        public static void DOKill(this Component target, bool complete = false)
        {
            DOTween.Kill(target, complete);
        }

        /// <summary>Stops the target's tweens where they are; they stay paused.</summary>
        public static void DOPause(this Component target)
        {
            foreach (Tweener t in TweenRunner.Instance.Tweens)
            {
                if (ReferenceEquals(t.Target, target)) t.Paused = true;
            }
        }

        // At t = 1 these give b exactly, so a tween lands on its end value.
        private static float Lerp(float a, float b, float t)
        {
            return t >= 1f ? b : a + (b - a) * t;
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return t >= 1f ? b : a + (b - a) * t;
        }
    }
}
