// Stand-in for the Unity engine: 2D physics (colliders, Rigidbody2D motion stopped by static colliders, trigger messages, overlap and ray queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, bodies are moved only by velocity and applied force, with no rotation and no
    /// static or kinematic body types. Contacts are resolved only between a body and colliders that
    /// have none. Only trigger messages are sent; there is never an OnCollisionEnter2D, Stay or
    /// Exit for solid contacts, which Unity would send.
    /// </summary>
    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public struct RaycastHit2D
    {
        /// <summary>
        /// Unity's RaycastHit2D makes collider, distance, normal, fraction and rigidbody public.
        /// Here only point, transform and the bool test are public, and no normal is computed.
        /// </summary>
        internal Collider2D m_Collider;
        internal float m_Distance;
        public Vector2 point { get; set; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public class Collider2D : Behaviour
    {
        static int s_Count;
        [NonSerialized] internal readonly int id = ++s_Count;
        Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        // Not called by the scripts; the scene code that composes objects sets it (as in Unity).
        public bool isTrigger { get; set; }

        internal bool live => enabled && !destroyed && gameObject.inScene && gameObject.activeInHierarchy;

        /// <summary>
        /// Unity makes this property public. Here it is internal, so scripts cannot read a
        /// collider's body through it.
        /// </summary>
        internal Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_Parent)
                    foreach (Component c in t.gameObject.components) if (c is Rigidbody2D rb && !rb.destroyed) return rb;
                return null;
            }
        }

        // The world shape: a circle (radius > 0 and no half size) or an oriented box.
        internal virtual bool GetShape(out Shape shape) { shape = default; return false; }

        internal struct Shape
        {
            public Vector2 center, axisX, axisY, half;
            public float radius;
            public bool circle;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override bool GetShape(out Shape shape)
        {
            Vector3 s = transform.lossyScale;
            shape = new Shape { circle = true, center = transform.TransformPoint(offset), radius = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
            return true;
        }
    }

    // Not called by the scripts; the scene code that composes objects uses it for walls and bodies (as in Unity).
    public sealed class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override bool GetShape(out Shape shape)
        {
            Vector3 s = transform.lossyScale;
            Quaternion r = transform.rotation;
            shape = new Shape
            {
                center = transform.TransformPoint(offset),
                axisX = ((Vector2)(r * Vector3.right)).normalized,
                axisY = ((Vector2)(r * Vector3.up)).normalized,
                half = new Vector2(Math.Abs(m_Size.x * s.x) / 2f, Math.Abs(m_Size.y * s.y) / 2f),
            };
            return true;
        }
    }

    // The outline paths only feed shadow polygons; the stand-in builds none (pathCount 0) and gives it no shape.
    public sealed class CompositeCollider2D : Collider2D
    {
        public int pathCount => 0;
        public int GetPathPointCount(int index) => 0;
        public int GetPath(int index, Vector2[] points) => 0;
    }

    public sealed class Rigidbody2D : Component
    {
        [NonSerialized] Vector2 m_Velocity;   // a copy starts at rest, as in Unity
        float m_Mass = 1f;
        [NonSerialized] internal Vector2 force;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        /// <summary>
        /// This value is only stored. Mass never follows collider area and density, as it does in
        /// Unity when useAutoMass is true.
        /// </summary>
        public bool useAutoMass { get; set; }
        public RigidbodyConstraints2D constraints { get; set; }

        /// <summary>
        /// Unity's mode parameter is optional and defaults to ForceMode2D.Force. Here it must be
        /// given.
        /// </summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass;
            else this.force += force;
        }

        internal void Move(float dt)
        {
            // No gravity or drag is added, unlike Unity's default gravity scale of 1 and downward
            // world gravity. A body therefore speeds up only through AddForce or by having its
            // velocity set, and its Transform moves at once, without interpolation.
            m_Velocity += force / m_Mass * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_Velocity.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_Velocity.y = 0f;
            if (m_Velocity.x != 0f || m_Velocity.y != 0f) transform.position += (Vector3)(m_Velocity * dt);
        }
    }

    public class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        struct Pair : IEquatable<Pair>
        {
            public Collider2D a, b;
            public bool Equals(Pair o) => ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b);
            public override int GetHashCode() => a.id * 7919 + b.id;
        }
        static HashSet<Pair> touching = new HashSet<Pair>();

        internal static void Reset() => touching = new HashSet<Pair>();

        // One physics step: bodies move by their velocity and are stopped by the static colliders, then trigger
        // Enter/Stay/Exit messages (a pair needs a trigger and a Rigidbody2D on at least one side, as in Unity).
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Runtime.bodies.ToArray())
                if (!rb.destroyed && rb.gameObject.inScene && rb.gameObject.activeInHierarchy) rb.Move(dt);

            var all = new List<(Collider2D col, Collider2D.Shape shape, Rigidbody2D rb)>();
            foreach (Collider2D c in Runtime.colliders)
                if (c.live && c.GetShape(out var s)) all.Add((c, s, c.attachedRigidbody));
            if (Collide(all))
                for (int i = 0; i < all.Count; i++)
                    if (all[i].rb != null && all[i].col.GetShape(out var s)) all[i] = (all[i].col, s, all[i].rb);
            var now = new HashSet<Pair>();
            foreach (var d in all)
            {
                if (d.rb == null) continue;
                foreach (var o in all)
                {
                    // Trigger pairs here test no layers, so a collider on MonNoBody still gets
                    // trigger messages. In Unity, a layer pair left out of the collision matrix
                    // gets no trigger messages either.
                    if (ReferenceEquals(o.col, d.col) || !(d.col.isTrigger || o.col.isTrigger) || ReferenceEquals(o.rb, d.rb)) continue;
                    if (o.rb != null && o.col.id < d.col.id) continue;   // that pair is met from the other side
                    if (!Overlap(d.shape, o.shape)) continue;
                    now.Add(d.col.id < o.col.id ? new Pair { a = d.col, b = o.col } : new Pair { a = o.col, b = d.col });
                }
            }
            HashSet<Pair> before = touching;
            touching = now;
            foreach (Pair p in before) if (!now.Contains(p)) Message(p, "OnTriggerExit2D");
            foreach (Pair p in now) Message(p, before.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        // The project's layer collision matrix: the MonNoBody layer (bodiless mobs) meets no collider.
        static readonly int s_NoCollision = 1 << LayerMask.NameToLayer("MonNoBody");

        // Collision response of bodies against static colliders only (no forces between bodies): a body's solid
        // collider that overlaps a solid collider without a body is pushed out along the contact normal, and the
        // body's velocity loses its part into that surface, so that it slides along it. Returns whether one moved.
        static bool Collide(List<(Collider2D col, Collider2D.Shape shape, Rigidbody2D rb)> all)
        {
            var solids = new List<(Collider2D.Shape shape, float reach)>();
            foreach (var o in all)
                if (o.rb == null && !o.col.isTrigger) solids.Add((o.shape, Reach(o.shape)));
            bool moved = false;
            foreach (var d in all)
            {
                if (d.rb == null || d.col.isTrigger || (s_NoCollision & (1 << d.col.gameObject.layer)) != 0) continue;
                RigidbodyConstraints2D frozen = d.rb.constraints & RigidbodyConstraints2D.FreezePosition;
                if (frozen == RigidbodyConstraints2D.FreezePosition) continue;
                Collider2D.Shape shape = d.shape;
                float reach = Reach(shape);
                foreach (var o in solids)
                {
                    if ((o.shape.center - shape.center).sqrMagnitude >= (reach + o.reach) * (reach + o.reach)) continue;
                    if (!Contact(shape, o.shape, out Vector2 normal, out float depth)) continue;
                    Vector2 push = normal * depth;
                    if ((frozen & RigidbodyConstraints2D.FreezePositionX) != 0) push.x = 0f;
                    if ((frozen & RigidbodyConstraints2D.FreezePositionY) != 0) push.y = 0f;
                    d.rb.transform.position += (Vector3)push;
                    shape.center += push;
                    float into = Vector2.Dot(d.rb.velocity, normal);
                    if (into < 0f) d.rb.velocity -= normal * into;
                    moved = true;
                }
            }
            return moved;
        }

        static float Reach(Collider2D.Shape s) => s.circle ? s.radius : s.half.magnitude;

        // How deep shape a sinks into shape b, and the way out for a (the unit normal from b towards a).
        static bool Contact(Collider2D.Shape a, Collider2D.Shape b, out Vector2 normal, out float depth)
        {
            Vector2 d = a.center - b.center;
            if (a.circle && b.circle)
            {
                float m = d.magnitude;
                normal = m > 1e-6f ? d / m : Vector2.up;
                depth = a.radius + b.radius - m;
                return depth > 0f;
            }
            if (a.circle || b.circle)
            {
                Collider2D.Shape circle = a.circle ? a : b, box = a.circle ? b : a;
                float side = a.circle ? 1f : -1f;
                d *= side;
                float x = Vector2.Dot(d, box.axisX), y = Vector2.Dot(d, box.axisY);
                float cx = Mathf.Clamp(x, -box.half.x, box.half.x), cy = Mathf.Clamp(y, -box.half.y, box.half.y);
                if (cx != x || cy != y)
                {
                    Vector2 away = box.axisX * (x - cx) + box.axisY * (y - cy);
                    float m = away.magnitude;
                    normal = away / m * side;
                    depth = circle.radius - m;
                }
                else if (box.half.x - Math.Abs(x) < box.half.y - Math.Abs(y))
                {
                    normal = box.axisX * (x < 0f ? -side : side);
                    depth = box.half.x - Math.Abs(x) + circle.radius;
                }
                else
                {
                    normal = box.axisY * (y < 0f ? -side : side);
                    depth = box.half.y - Math.Abs(y) + circle.radius;
                }
                return depth > 0f;
            }
            normal = Vector2.zero;
            depth = float.PositiveInfinity;
            foreach (Vector2 axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY })
            {
                float along = Vector2.Dot(d, axis), overlap = Extent(a, axis) + Extent(b, axis) - Math.Abs(along);
                if (overlap <= 0f) return false;
                if (overlap < depth) { depth = overlap; normal = along < 0f ? -axis : axis; }
            }
            return true;
        }

        static void Message(Pair p, string name)
        {
            Tell(p.a, p.b, name);
            Tell(p.b, p.a, name);
        }

        static void Tell(Collider2D self, Collider2D other, string name)
        {
            if (!self) return;
            Runtime.Send(self.gameObject, name, new object[] { other });
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) Runtime.Send(rb.gameObject, name, new object[] { other });
        }

        static bool Overlap(Collider2D.Shape a, Collider2D.Shape b)
        {
            if (a.circle && b.circle) return (a.center - b.center).sqrMagnitude < (a.radius + b.radius) * (a.radius + b.radius);
            if (a.circle) return CircleBox(a.center, a.radius, b);
            if (b.circle) return CircleBox(b.center, b.radius, a);
            foreach (Vector2 axis in new[] { a.axisX, a.axisY, b.axisX, b.axisY })
                if (Math.Abs(Vector2.Dot(a.center - b.center, axis)) >= Extent(a, axis) + Extent(b, axis)) return false;
            return true;
        }

        static float Extent(Collider2D.Shape box, Vector2 axis) =>
            Math.Abs(Vector2.Dot(box.axisX, axis)) * box.half.x + Math.Abs(Vector2.Dot(box.axisY, axis)) * box.half.y;

        static bool CircleBox(Vector2 c, float r, Collider2D.Shape box)
        {
            Vector2 d = c - box.center;
            float x = Vector2.Dot(d, box.axisX), y = Vector2.Dot(d, box.axisY);
            float dx = x - Mathf.Clamp(x, -box.half.x, box.half.x), dy = y - Mathf.Clamp(y, -box.half.y, box.half.y);
            return dx * dx + dy * dy < r * r;
        }

        static IEnumerable<Collider2D> Live(int layerMask)
        {
            foreach (Collider2D c in Runtime.colliders.ToArray())
                if (c.live && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        /// <summary>
        /// Unity also has overloads without a layer mask, which default to DefaultRaycastLayers.
        /// Here the mask must be passed.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
            return all.Length > 0 ? all[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => OverlapCircleAll(point, radius, DefaultRaycastLayers);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            var query = new Collider2D.Shape { circle = true, center = point, radius = radius };
            var found = new List<Collider2D>();
            foreach (Collider2D c in Live(layerMask))
                if (c.GetShape(out var s) && Overlap(query, s)) found.Add(c);
            return found.ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        // Hits sorted by distance; a collider holding the origin is hit at distance 0 (queriesStartInColliders).
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            if (direction.sqrMagnitude < 1e-12f) return hits.ToArray();
            Vector2 dir = direction.normalized;
            foreach (Collider2D c in Live(layerMask))
            {
                if (!c.GetShape(out var s)) continue;
                float t = s.circle ? RayCircle(origin, dir, s) : RayBox(origin, dir, s);
                if (t >= 0f && t <= distance) hits.Add(new RaycastHit2D { m_Collider = c, m_Distance = t, point = origin + dir * t });
            }
            hits.Sort((x, y) => x.m_Distance.CompareTo(y.m_Distance));
            return hits.ToArray();
        }

        static float RayCircle(Vector2 o, Vector2 d, Collider2D.Shape s)
        {
            Vector2 m = o - s.center;
            float c = m.sqrMagnitude - s.radius * s.radius;
            if (c <= 0f) return 0f;
            float b = Vector2.Dot(m, d), disc = b * b - c;
            if (b > 0f || disc < 0f) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }

        static float RayBox(Vector2 o, Vector2 d, Collider2D.Shape s)
        {
            Vector2 m = o - s.center;
            float ox = Vector2.Dot(m, s.axisX), oy = Vector2.Dot(m, s.axisY);
            float dx = Vector2.Dot(d, s.axisX), dy = Vector2.Dot(d, s.axisY);
            float tMin = 0f, tMax = float.PositiveInfinity;
            if (!Slab(ox, dx, s.half.x, ref tMin, ref tMax) || !Slab(oy, dy, s.half.y, ref tMin, ref tMax)) return -1f;
            return tMin;
        }

        static bool Slab(float o, float d, float h, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-9f) return Math.Abs(o) <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            if (t1 > t2) (t1, t2) = (t2, t1);
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }
}
