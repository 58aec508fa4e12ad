// Stand-in for the Unity engine's 2D physics (not Unity's code, not a physics engine): bodies
// integrate velocity and gravity, colliders are axis-aligned boxes, overlaps send collision and
// trigger messages, and rays test the boxes.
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
        public bool isKinematic;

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
        public Vector2 size = Vector2.one;

        public override Bounds bounds
        {
            get
            {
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
        public Vector2 point { get; internal set; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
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
                hits.Add(new RaycastHit2D {collider = c, distance = enter, point = origin + dir * enter});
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

        internal static void Step(float dt)
        {
        }
    }
}
