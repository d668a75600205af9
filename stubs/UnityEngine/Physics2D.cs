// Stand-in for the engine's 2D physics: circle and box colliders placed by their transform, point
// queries, and trigger messages (OnTriggerEnter2D / Stay / Exit) for overlapping colliders each frame.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        // World shape: centre, unit axes, half extents (a circle uses ext.x as radius).
        internal Vector2 C, AX, AY, Ext;
        internal abstract bool IsCircle { get; }
        internal abstract Vector2 LocalHalf { get; }

        internal bool Live => this != null && enabled && gameObject.activeInHierarchy;

        internal void Place()
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion r = t.rotation;
            C = t.position + r * new Vector3(offset.x * s.x, offset.y * s.y, 0);
            AX = ((Vector2)(r * Vector3.right)).normalized;
            AY = ((Vector2)(r * Vector3.up)).normalized;
            Vector2 h = LocalHalf;
            Ext = IsCircle ? new Vector2(h.x * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), 0)
                           : new Vector2(h.x * Math.Abs(s.x), h.y * Math.Abs(s.y));
        }

        internal float Reach => IsCircle ? Ext.x : Ext.magnitude;

        internal bool Contains(Vector2 p)
        {
            Vector2 d = p - C;
            if (IsCircle) return d.sqrMagnitude <= Ext.x * Ext.x;
            return Math.Abs(Vector2.Dot(d, AX)) <= Ext.x && Math.Abs(Vector2.Dot(d, AY)) <= Ext.y;
        }

        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2 d = b.C - a.C;
            float reach = a.Reach + b.Reach;
            if (d.sqrMagnitude >= reach * reach) return false;
            if (a.IsCircle && b.IsCircle) return true;
            if (a.IsCircle) return CircleBox(a, b);
            if (b.IsCircle) return CircleBox(b, a);
            foreach (Vector2 axis in new[] { a.AX, a.AY, b.AX, b.AY })
                if (Math.Abs(Vector2.Dot(d, axis)) >= Project(a, axis) + Project(b, axis)) return false;
            return true;
        }

        static float Project(Collider2D box, Vector2 axis) =>
            box.Ext.x * Math.Abs(Vector2.Dot(box.AX, axis)) + box.Ext.y * Math.Abs(Vector2.Dot(box.AY, axis));

        static bool CircleBox(Collider2D circle, Collider2D box)
        {
            Vector2 d = circle.C - box.C;
            float px = Mathf.Clamp(Vector2.Dot(d, box.AX), -box.Ext.x, box.Ext.x);
            float py = Mathf.Clamp(Vector2.Dot(d, box.AY), -box.Ext.y, box.Ext.y);
            Vector2 nearest = box.C + box.AX * px + box.AY * py;
            return (circle.C - nearest).sqrMagnitude < circle.Ext.x * circle.Ext.x || box.Contains(circle.C);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool IsCircle => true;
        internal override Vector2 LocalHalf => new Vector2(radius, radius);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool IsCircle => false;
        internal override Vector2 LocalHalf => size * 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) p, (Collider2D, Collider2D) q) =>
                ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2) ||
                ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1);
            public int GetHashCode((Collider2D, Collider2D) p) =>
                RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
        }

        static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        static Physics2D() { EngineHost.Resetting += () => s_contacts.Clear(); }

        static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.Live) { c.Place(); list.Add(c); }
            return list;
        }

        // The game only casts with a zero direction, a point test: every live collider holding the origin.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in LiveColliders())
                if (c.Contains(origin)) hits.Add(new RaycastHit2D { collider = c });
            return hits.ToArray();
        }

        // Called by the engine each frame after Updates and coroutines. As in the engine, trigger
        // messages need at least one trigger collider in the pair.
        internal static void Step()
        {
            List<Collider2D> cols = LiveColliders();
            var now = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // There is no Rigidbody2D or layer check here, while Unity sends trigger
                    // messages only when a collider of the pair has a Rigidbody2D and their layers
                    // may collide.
                    if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.gameObject, b.gameObject) && Collider2D.Overlap(a, b))
                        now.Add((a, b));
                }
            var current = new HashSet<(Collider2D, Collider2D)>(now, s_contacts.Comparer);
            var gone = new List<(Collider2D, Collider2D)>();
            foreach (var p in s_contacts) if (!current.Contains(p)) gone.Add(p);
            var before = s_contacts;
            s_contacts = current;
            foreach (var p in now) Send(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            foreach (var p in gone) Send(p, "OnTriggerExit2D");
            s_contacts.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
        }

        // A pair whose collider was disabled, deactivated or destroyed is dropped without a message.
        static void Send((Collider2D a, Collider2D b) p, string message)
        {
            // Unity, with Physics2D.callbacksOnDisable at its default, does send OnTriggerExit2D
            // when a collider is disabled.
            if (!p.a.Live || !p.b.Live) { s_contacts.Remove(p); return; }
            p.a.gameObject.SendMessage(message, p.b);
            if (!p.a.Live || !p.b.Live) { s_contacts.Remove(p); return; }
            p.b.gameObject.SendMessage(message, p.a);
        }
    }
}
