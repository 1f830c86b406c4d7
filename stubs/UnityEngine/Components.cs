// Stand-in for the Unity engine's built-in components and assets: Camera, renderers, TextMesh,
// Animator parameters, ParticleSystem, AudioSource, Material, Sprite, Texture2D and WWW (a real HTTP
// GET). Nothing is drawn; the host reads their state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter = 1 }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return (Camera)EngineHost.Components().FirstOrDefault(c => c is Camera && c.tag == "MainCamera" && c.gameObject.activeInHierarchy && ((Camera)c).enabled); }
        }

        /// <summary>Screen pixels to world units for an orthographic camera looking down z.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * unitsPerPixel, p.y + (position.y - Screen.height / 2f) * unitsPerPixel, position.z);
        }
    }

    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount { get { return positions.Length; } }

        public void SetPositions(Vector3[] newPositions) { positions = (Vector3[])newPositions.Clone(); }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public int fontSize;
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value) { parameters[name] = value; }

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) ? (int)v : 0; }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
    }

    /// <summary>Plays when its object is enabled and is alive for its duration after that.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        private float startTime = float.NegativeInfinity;

        internal override void OnEngineEnable() { startTime = Time.time; }

        public bool IsAlive() { return gameObject.activeInHierarchy && Time.time - startTime < duration; }
    }

    /// <summary>Sounds are blank placeholders: a non-looping one plays for a second of real time.</summary>
    public class AudioSource : Behaviour
    {
        public bool mute;
        public bool loop;
        private bool playing;
        private float playedAt;

        public void Play()
        {
            playing = true;
            playedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }

        public bool isPlaying { get { return playing && (loop || Time.unscaledTime - playedAt < 1f); } }
    }

    /// <summary>A real HTTP GET; a coroutine that yields it resumes once the answer or the failure is in.</summary>
    public class WWW : IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly Task<byte[]> request;
        private readonly string url;
        private string failure;

        public WWW(string url)
        {
            this.url = url;
            request = Fetch(url);
        }

        private async Task<byte[]> Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                        return new byte[0];
                    }
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                return new byte[0];
            }
        }

        public bool isDone { get { return request.IsCompleted; } }

        public string error { get { request.Wait(); return failure; } }

        public byte[] bytes { get { return request.Result; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        /// <summary>A texture sized from the PNG header of the answer.</summary>
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                Texture2D result = png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
                result.name = url.Substring(url.LastIndexOf('/') + 1);
                return result;
            }
        }

        private static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        public void Dispose() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
