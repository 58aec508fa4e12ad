// Stand-in for the Unity engine's 2D physics (not Unity's code, not a physics engine): bodies
// integrate velocity and gravity, colliders are axis-aligned boxes, a body pushed out of a solid box
// loses its speed into it and some along it (friction), overlaps send collision and trigger
// messages, and rays test the boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1f;
        public float gravityScale = 1f;
        public bool freezeRotation;

        /// <summary>
        /// Force mode changes velocity at once, by one fixed step's worth; Unity applies the force
        /// during the next physics step.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Rigidbody2D attachedRigidbody => GetComponentInParent();

        private Rigidbody2D GetComponentInParent()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public override Bounds bounds
        {
            get
            {
                // Rotation is ignored and the box always stays axis-aligned, whereas Unity turns
                // the box with the transform.
                var s = transform.lossyScale;
                var center = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(center, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public struct ContactPoint2D
    {
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static IEnumerable<Collider2D> Colliders() =>
            Engine.SceneComponents(false).OfType<Collider2D>().Where(c => c.enabled).ToList();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) =>
            RaycastAll(origin, direction, distance).FirstOrDefault();

        /// <summary>The hits along the ray, nearest first; a zero direction tests the origin alone.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit2D>();
            var dir = direction.normalized;
            foreach (var c in Colliders())
            {
                var b = c.bounds;
                float enter = 0, exit = distance;
                if (!Slab(origin.x, dir.x, b.min.x, b.max.x, ref enter, ref exit) ||
                    !Slab(origin.y, dir.y, b.min.y, b.max.y, ref enter, ref exit)) continue;
                hits.Add(new RaycastHit2D {collider = c, distance = enter});
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Slab(float o, float d, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(d) < 1e-6f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        private const float Skin = 0.01f;
        private static Dictionary<(Collider2D, Collider2D), bool> _contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        /// <summary>One physics step: move the bodies, push them out of solid boxes, send the messages.</summary>
        internal static void Step(float dt)
        {
            var colliders = Colliders().ToList();
            var held = new HashSet<Rigidbody2D>(Engine.SceneComponents(false).OfType<Joint2D>()
                .Where(j => j.enabled && j.connectedBody != null).Select(j => j.connectedBody));
            foreach (var body in Engine.SceneComponents(false).OfType<Rigidbody2D>().ToList())
            {
                // A body that is some joint's connectedBody is not moved here at all, by gravity
                // or by its velocity. Unity instead moves it under the joint's constraint.
                if (held.Contains(body)) continue;
                body.velocity += gravity * body.gravityScale * dt;
                var move = body.velocity * dt;
                var steps = Math.Max(1, (int) Math.Ceiling(move.magnitude / 0.2f));
                for (int i = 0; i < steps; i++)
                {
                    body.transform.position += (Vector3) (move / steps);
                    PushOut(body, colliders);
                }
            }
            var touching = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider2D a = colliders[i], b = colliders[j];
                if (a.attachedRigidbody == b.attachedRigidbody || Gap(a.bounds, b.bounds) > Skin) continue;
                touching[(a, b)] = _contacts.TryGetValue((a, b), out var wasTrigger) ? wasTrigger : a.isTrigger || b.isTrigger;
            }
            var previous = _contacts;
            _contacts = touching;
            // Only OnCollisionEnter2D, OnTriggerEnter2D and OnTriggerExit2D are sent. Unity also
            // sends OnCollisionStay2D, OnCollisionExit2D and OnTriggerStay2D.
            foreach (var pair in touching.Where(p => !previous.ContainsKey(p.Key)))
                if (pair.Value) Trigger(pair.Key.Item1, pair.Key.Item2, "OnTriggerEnter2D");
                else Collide(pair.Key.Item1, pair.Key.Item2);
            foreach (var pair in previous.Where(p => p.Value && !touching.ContainsKey(p.Key)))
                if (pair.Key.Item1 && pair.Key.Item2) Trigger(pair.Key.Item1, pair.Key.Item2, "OnTriggerExit2D");
        }

        /// <summary>The larger of the gaps on the two axes: negative when the boxes overlap.</summary>
        private static float Gap(Bounds a, Bounds b) =>
            Math.Max(Math.Max(a.min.x - b.max.x, b.min.x - a.max.x), Math.Max(a.min.y - b.max.y, b.min.y - a.max.y));

        /// <summary>
        /// Only the moving body is displaced, and the other collider is treated as fixed even when
        /// it has its own body. No momentum passes between bodies, as it would in Unity.
        /// </summary>
        private static void PushOut(Rigidbody2D body, List<Collider2D> colliders)
        {
            foreach (var own in colliders.Where(c => c && c.attachedRigidbody == body && !c.isTrigger))
            foreach (var other in colliders.Where(c => c && c.attachedRigidbody != body && !c.isTrigger))
            {
                Bounds a = own.bounds, b = other.bounds;
                float ox = Math.Min(a.max.x, b.max.x) - Math.Max(a.min.x, b.min.x);
                float oy = Math.Min(a.max.y, b.max.y) - Math.Max(a.min.y, b.min.y);
                if (ox <= 0 || oy <= 0) continue;
                var v = body.velocity;
                if (ox < oy)
                {
                    var sign = a.center.x < b.center.x ? -1 : 1;
                    body.transform.position += new Vector3(sign * ox, 0, 0);
                    if (v.x * sign < 0) body.velocity = new Vector2(0, Rubbed(v.y, v.x));
                }
                else
                {
                    var sign = a.center.y < b.center.y ? -1 : 1;
                    body.transform.position += new Vector3(0, sign * oy, 0);
                    if (v.y * sign < 0) body.velocity = new Vector2(Rubbed(v.x, v.y), 0);
                }
            }
        }

        /// <summary>Friction of the default material (0.4): the speed along the surface drops by 0.4 times the speed removed, not past zero.</summary>
        private static float Rubbed(float along, float removed) =>
            Math.Sign(along) * Math.Max(0, Math.Abs(along) - 0.4f * Math.Abs(removed));

        private static IEnumerable<GameObject> Receivers(Collider2D c) =>
            new[] {c.gameObject, c.attachedRigidbody ? c.attachedRigidbody.gameObject : c.gameObject}.Distinct();

        private static void Trigger(Collider2D a, Collider2D b, string message)
        {
            foreach (var go in Receivers(a)) Engine.SendToObject(go, message, b);
            foreach (var go in Receivers(b)) Engine.SendToObject(go, message, a);
        }

        private static void Collide(Collider2D a, Collider2D b)
        {
            foreach (var go in Receivers(a)) Engine.SendToObject(go, "OnCollisionEnter2D", Collision(b, a));
            foreach (var go in Receivers(b)) Engine.SendToObject(go, "OnCollisionEnter2D", Collision(a, b));
        }

        /// <summary>What the receiver gets: the contact normal points from the other collider toward it.</summary>
        private static Collision2D Collision(Collider2D other, Collider2D receiver)
        {
            Bounds r = receiver.bounds, o = other.bounds;
            var gapX = Math.Max(r.min.x - o.max.x, o.min.x - r.max.x);
            var gapY = Math.Max(r.min.y - o.max.y, o.min.y - r.max.y);
            var normal = gapX > gapY
                ? new Vector2(r.center.x < o.center.x ? -1 : 1, 0)
                : new Vector2(0, r.center.y < o.center.y ? -1 : 1);
            return new Collision2D
            {
                collider = other,
                contacts = new[] {new ContactPoint2D {normal = normal}}
            };
        }
    }
}
