// Stand-in for the Unity engine's 2D physics (UnityEngine): box colliders, point queries and
// trigger messages, computed from the transforms each frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's ColliderDistance2D also carries the closest points, a normal and isValid; this stub
    /// keeps only the distance.
    /// </summary>
    public struct ColliderDistance2D
    {
        /// <summary>Negative by the penetration when the colliders overlap.</summary>
        public float distance;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract Vector2 Center { get; }

        internal abstract Vector2 HalfSize { get; }

        internal bool Live => enabled && !destroyed;

        public ColliderDistance2D Distance(Collider2D collider)
        {
            // Both colliders are treated as axis-aligned boxes, so rotation is ignored here,
            // unlike Unity, which measures rotated shapes.
            float dx = Math.Abs(Center.x - collider.Center.x) - HalfSize.x - collider.HalfSize.x;
            float dy = Math.Abs(Center.y - collider.Center.y) - HalfSize.y - collider.HalfSize.y;
            float distance = dx < 0 && dy < 0
                ? Math.Max(dx, dy)
                : (float)Math.Sqrt(Math.Max(dx, 0) * Math.Max(dx, 0) + Math.Max(dy, 0) * Math.Max(dy, 0));
            return new ColliderDistance2D { distance = distance };
        }

        internal bool Contains(Vector2 point) =>
            Math.Abs(point.x - Center.x) <= HalfSize.x && Math.Abs(point.y - Center.y) <= HalfSize.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        Vector2 Scale => transform.lossyScale;

        internal override Vector2 Center => (Vector2)transform.position + new Vector2(offset.x * Scale.x, offset.y * Scale.y);

        internal override Vector2 HalfSize => new Vector2(Math.Abs(size.x * Scale.x) / 2, Math.Abs(size.y * Scale.y) / 2);
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask) =>
            Colliders().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Contains(point));

        static List<Collider2D> Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToList();

        /// <summary>OnTriggerExit2D when a pair parts, then OnTriggerEnter2D once when a pair with a trigger starts to overlap.</summary>
        internal static void Simulate()
        {
            var colliders = Colliders();
            var bounds = colliders.Select(c => (centre: c.Center, half: c.HalfSize)).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Strict overlap: colliders that only touch at an edge don't count.
                    bool overlap = Math.Abs(bounds[i].centre.x - bounds[j].centre.x) < bounds[i].half.x + bounds[j].half.x &&
                        Math.Abs(bounds[i].centre.y - bounds[j].centre.y) < bounds[i].half.y + bounds[j].half.y;
                    // Unlike Unity, a trigger pair counts here without any Rigidbody2D on either
                    // collider, and OnTriggerStay2D is never sent, only enter and exit.
                    if ((a.isTrigger || b.isTrigger) && overlap) now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            }
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live).ToList()) Message(pair, "OnTriggerExit2D");
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Message(pair, "OnTriggerEnter2D");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Message((Collider2D a, Collider2D b) pair, string message)
        {
            foreach (var behaviour in pair.a.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(behaviour, message, pair.b);
            foreach (var behaviour in pair.b.gameObject.GetComponents<MonoBehaviour>()) Engine.Send(behaviour, message, pair.a);
        }
    }
}
