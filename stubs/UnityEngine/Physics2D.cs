// Stand-in for Unity's 2D physics, kept plain: bodies move and slow by their linear drag, equal-mass
// balls bounce elastically off each other and reflect off static boxes, OnCollisionEnter2D is sent
// when a contact begins and OnTriggerEnter2D when a collider enters a trigger; Raycast returns the
// nearest enabled collider on the ray, triggers included. A child collider belongs to the body above it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1f;

        /// <summary>The force acts for one fixed step: the change in velocity is F * 0.02 / m.</summary>
        public void AddForce(Vector2 force) { velocity += force * (Time.fixedDeltaTime / mass); }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal Vector2 Centre { get { return transform.position; } }

        /// <summary>A collider scaled to nothing has no shape, so it touches nothing.</summary>
        internal abstract bool HasShape { get; }

        /// <summary>Distance along the ray to where it enters this collider (0 when it starts inside), or -1.</summary>
        internal abstract float RayEntry(Vector2 origin, Vector2 dir);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// Uses only the x scale; Unity's CircleCollider2D scales its radius by the larger of the
        /// absolute x and y scales.
        /// </summary>
        internal float WorldRadius { get { return radius * Math.Abs(transform.lossyScale.x); } }

        internal override bool HasShape { get { return WorldRadius > 0; } }

        internal override float RayEntry(Vector2 origin, Vector2 dir)
        {
            Vector2 m = origin - Centre;
            float r = WorldRadius;
            float c = Vector2.Dot(m, m) - r * r;
            if (c <= 0) return 0;
            float b = Vector2.Dot(m, dir);
            float disc = b * b - c;
            if (b > 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal Vector2 HalfExtents
        {
            // The box stays axis-aligned, ignoring rotation, and has no offset from its transform,
            // unlike Unity's BoxCollider2D.
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); }
        }

        internal override bool HasShape { get { return HalfExtents.x > 0 && HalfExtents.y > 0; } }

        internal override float RayEntry(Vector2 origin, Vector2 dir)
        {
            Vector2 min = Centre - HalfExtents, max = Centre + HalfExtents;
            float tMin = 0, tMax = float.MaxValue;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int i = 0; i < 2; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax) return -1;
            }
            return tMin;
        }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        private static HashSet<string> contacts = new HashSet<string>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            RaycastHit2D nearest = new RaycastHit2D();
            float best = float.MaxValue;
            foreach (Collider2D c in Colliders().Where(c => ((1 << c.gameObject.layer) & layerMask) != 0))
            {
                float t = c.RayEntry(origin, dir);
                if (t >= 0 && t <= distance && t < best)
                {
                    best = t;
                    nearest = new RaycastHit2D { point = origin + dir * t, collider = c, distance = t };
                }
            }
            return nearest;
        }

        private static List<Collider2D> Colliders()
        {
            return EngineHost.Components().OfType<Collider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy && c.HasShape).ToList();
        }

        /// <summary>Moves the bodies over dt in steps of at most a fixed step, then resolves contacts.</summary>
        internal static void Step(float dt)
        {
            if (dt <= 0) return;
            // Splits dt into equal sub-steps: with a fixed step of 0.02, a dt of 0.05 gives three
            // steps of about 0.0167 each; Unity always steps by exactly the fixed step and carries
            // the remainder to the next frame.
            int steps = (int)Math.Ceiling(dt / Time.fixedDeltaTime);
            for (int i = 0; i < steps; i++) SubStep(dt / steps);
        }

        private static void SubStep(float dt)
        {
            foreach (Rigidbody2D body in EngineHost.Components().OfType<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                body.transform.position += (Vector3)(body.velocity * dt);
                body.velocity = body.velocity * (1f / (1f + body.drag * dt));
            }

            List<Collider2D> colliders = Colliders();
            HashSet<string> now = new HashSet<string>();
            List<Action> messages = new List<Action>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB) continue;
                    Vector2 normal;
                    float depth;
                    if (!Overlap(a, b, out normal, out depth)) continue;

                    string key = a.GetHashCode() + ":" + b.GetHashCode();
                    now.Add(key);
                    // Only Enter messages are sent; Unity also sends Stay and Exit messages for
                    // both triggers and collisions.
                    bool begins = !contacts.Contains(key);
                    if (a.isTrigger || b.isTrigger)
                    {
                        if (begins) messages.Add(() => { Send(a, "OnTriggerEnter2D", b); Send(b, "OnTriggerEnter2D", a); });
                        continue;
                    }
                    Resolve(bodyA, bodyB, normal, depth);
                    if (begins)
                    {
                        messages.Add(() =>
                        {
                            Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, rigidbody = bodyB });
                            Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, rigidbody = bodyA });
                        });
                    }
                }
            }
            contacts = now;
            foreach (Action message in messages) message();
        }

        private static void Send(Collider2D to, string message, object arg)
        {
            if (to == null) return;
            GameObject owner = to.gameObject;
            Rigidbody2D body = to.attachedRigidbody;
            foreach (Component c in owner.components.ToList()) EngineHost.SendLiveMessage(c, message, arg);
            if (body != null && body.gameObject != owner)
                foreach (Component c in body.gameObject.components.ToList()) EngineHost.SendLiveMessage(c, message, arg);
        }

        /// <summary>The normal points from a to b; depth is how far they overlap.</summary>
        private static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0;
            CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
            if (ca != null && cb != null)
            {
                Vector2 d = cb.Centre - ca.Centre;
                float dist = d.magnitude, reach = ca.WorldRadius + cb.WorldRadius;
                if (dist >= reach) return false;
                normal = dist > 1e-5f ? d / dist : new Vector2(1, 0);
                depth = reach - dist;
                return true;
            }
            // Two boxes never overlap here, while Unity collides box against box.
            if (ca == null && cb == null) return false;
            bool flip = ca == null;
            CircleCollider2D circle = flip ? cb : ca;
            BoxCollider2D box = (BoxCollider2D)(flip ? a : b);
            Vector2 centre = circle.Centre, boxCentre = box.Centre, half = box.HalfExtents;
            float r = circle.WorldRadius;
            Vector2 local = centre - boxCentre;
            Vector2 closest = new Vector2(Math.Max(-half.x, Math.Min(half.x, local.x)), Math.Max(-half.y, Math.Min(half.y, local.y)));
            Vector2 away;
            if (closest.x == local.x && closest.y == local.y)
            {
                float dx = half.x - Math.Abs(local.x), dy = half.y - Math.Abs(local.y);
                away = dx < dy ? new Vector2(Math.Sign(local.x), 0) : new Vector2(0, Math.Sign(local.y));
                depth = r + Math.Min(dx, dy);
            }
            else
            {
                Vector2 d = local - closest;
                float dist = d.magnitude;
                if (dist >= r) return false;
                away = d / dist;
                depth = r - dist;
            }
            // away points from the box to the circle
            normal = flip ? away : -away;
            return true;
        }

        /// <summary>
        /// Mass and physics materials play no part: two bodies split the overlap evenly and swap
        /// their velocities along the normal, as equal masses bouncing fully would; Unity weighs
        /// the response by mass and, with its default bounciness of zero, does not bounce.
        /// </summary>
        private static void Resolve(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
        {
            if (a != null && b != null)
            {
                a.transform.position -= (Vector3)(normal * (depth / 2));
                b.transform.position += (Vector3)(normal * (depth / 2));
                float closing = Vector2.Dot(b.velocity - a.velocity, normal);
                if (closing < 0)
                {
                    a.velocity += normal * closing;
                    b.velocity -= normal * closing;
                }
                return;
            }
            Rigidbody2D body = a ?? b;
            Vector2 toBody = a != null ? -normal : normal;
            body.transform.position += (Vector3)(toBody * depth);
            float into = Vector2.Dot(body.velocity, toBody);
            if (into < 0) body.velocity -= toBody * (2 * into);
        }
    }
}
