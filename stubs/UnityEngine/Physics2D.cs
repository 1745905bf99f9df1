// Stand-in for UnityEngine's 2D physics (Physics2D: gravity, queries, and the fixed step that moves
// bodies, pushes them out of solid colliders and sends the collision/trigger messages): a plain
// working replacement, not a full physics engine (no bounce or friction; of the joints only the spring).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Skin = 0.01f;   // solid colliders this close count as touching

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers { get; set; } = true;

        // A touching pair as seen in a step: normal points from b to a; velocities before resolving.
        class Touch
        {
            public Collider2D a, b;
            public Rigidbody2D ra, rb;
            public bool trigger;
            public Vector2 point, normal;
        }

        static Dictionary<long, Touch> s_Touching = new Dictionary<long, Touch>();

        static Physics2D()
        {
            StandIn.Host.Resetting += () =>
            {
                s_Touching.Clear();
                gravity = new Vector2(0f, -9.81f);
                queriesHitTriggers = true;
            };
        }

        static bool Dynamic(Rigidbody2D rb) { return !ReferenceEquals(rb, null) && !rb.isKinematic; }

        static float InverseMass(Rigidbody2D rb) { return Dynamic(rb) ? 1f / rb.mass : 0f; }

        static long Key(Collider2D a, Collider2D b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        internal static void Step(float dt)
        {
            foreach (SpringJoint2D joint in Object.FindObjectsOfType<SpringJoint2D>())
                if (joint != null) joint.Pull(dt);
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                if (body != null) body.Integrate(dt);

            var cols = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            var shapes = new List<Shape2D>();
            // Colliders are paired whatever their layers; Unity also skips pairs that its layer
            // collision matrix (Physics2D.IgnoreLayerCollision) turns off.
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c == null || !c.enabled) continue;
                cols.Add(c);
                bodies.Add(c.attachedRigidbody);
                shapes.Add(c.WorldShape());
            }
            int n = cols.Count;

            // Push dynamic bodies out of the solid colliders they overlap, removing the velocity
            // into the surface; a few passes settle bodies touching several colliders.
            for (int pass = 0; pass < 4; pass++)
            {
                bool pushed = false;
                for (int i = 0; i < n; i++)
                {
                    if (!Dynamic(bodies[i]) || cols[i].isTrigger) continue;
                    for (int j = 0; j < n; j++)
                    {
                        if (j == i || cols[j].isTrigger || SameBody(bodies[i], bodies[j])) continue;
                        if (Dynamic(bodies[j]) && j < i) continue;
                        if (!shapes[i].AabbNear(shapes[j], 0)) continue;
                        float depth = Shape2D.Contact(shapes[j], shapes[i], out Vector2 normal, out _);
                        if (depth <= 0) continue;
                        Separate(bodies[i], bodies[j], normal, depth, bodies, shapes);
                        pushed = true;
                    }
                }
                if (!pushed) break;
            }

            var now = new Dictionary<long, Touch>();
            for (int i = 0; i < n; i++)
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody2D bi = bodies[i], bj = bodies[j];
                    if ((ReferenceEquals(bi, null) && ReferenceEquals(bj, null)) || SameBody(bi, bj)) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    if (!trigger && !Dynamic(bi) && !Dynamic(bj)) continue;
                    if (!shapes[i].AabbNear(shapes[j], Skin)) continue;
                    float depth = Shape2D.Contact(shapes[j], shapes[i], out Vector2 normal, out Vector2 point);
                    if (trigger ? depth <= 0 : depth <= -Skin) continue;
                    now[Key(cols[i], cols[j])] = new Touch
                    {
                        a = cols[i], b = cols[j], ra = bi, rb = bj, trigger = trigger,
                        point = point, normal = normal
                    };
                }

            Dictionary<long, Touch> before = s_Touching;
            s_Touching = now;
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key)) Deliver(pair.Value, "Exit", false);
            foreach (var pair in now)
                Deliver(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter", true);
        }

        static bool SameBody(Rigidbody2D a, Rigidbody2D b) { return !ReferenceEquals(a, null) && ReferenceEquals(a, b); }

        // Body a is pushed along normal (b is pushed the other way if dynamic too), by inverse mass.
        static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth, List<Rigidbody2D> bodies, List<Shape2D> shapes)
        {
            float ia = InverseMass(a), ib = InverseMass(b), wa = ia / (ia + ib), wb = ib / (ia + ib);
            Move(a, normal * (depth * wa), bodies, shapes);
            if (wb > 0) Move(b, normal * (-depth * wb), bodies, shapes);
            Vector2 vb = ReferenceEquals(b, null) ? Vector2.zero : b.velocity;
            float vn = Vector2.Dot(a.velocity - vb, normal);
            if (vn >= 0) return;
            a.velocity -= normal * (vn * wa);
            if (wb > 0) b.velocity += normal * (vn * wb);
        }

        static void Move(Rigidbody2D body, Vector2 delta, List<Rigidbody2D> bodies, List<Shape2D> shapes)
        {
            body.transform.position += new Vector3(delta.x, delta.y, 0);
            for (int k = 0; k < shapes.Count; k++)
                if (ReferenceEquals(bodies[k], body)) { Shape2D s = shapes[k]; s.c += delta; shapes[k] = s; }
        }

        static void Deliver(Touch t, string phase, bool current)
        {
            string message = (t.trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Send(t, message, current, t.a, t.ra, t.b, t.rb, t.normal);
            Send(t, message, current, t.b, t.rb, t.a, t.ra, -t.normal);
        }

        static void Send(Touch t, string message, bool current, Collider2D self, Rigidbody2D selfBody, Collider2D other, Rigidbody2D otherBody, Vector2 normal)
        {
            if (self == null) return;
            object arg = other;
            // Each collision message carries at most one contact point; in Unity a 2D contact can
            // hold two, as for a box resting flat on a surface.
            if (!t.trigger)
                arg = new Collision2D
                {
                    m_Collider = other, m_Rigidbody = otherBody,
                    m_Contacts = current ? new[] { new ContactPoint2D { m_Point = t.point, m_Normal = normal } } : new ContactPoint2D[0]
                };
            GameObject go = self.gameObject;
            if (go.activeInHierarchy) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (selfBody != null && selfBody.gameObject != go && selfBody.gameObject.activeInHierarchy)
                selfBody.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static List<Collider2D> Queryable(int layerMask)
        {
            var found = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c != null && c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger))
                    found.Add(c);
            return found;
        }

        // A circle moved from origin along dir; with distance 0 it is an overlap test. Each hit's
        // point is the collider's nearest point to the circle's centre where it first touches.
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) distance = 0;
            foreach (Collider2D c in Queryable(layerMask))
            {
                Shape2D s = c.WorldShape();
                float t = FirstTouch(s, origin, dir, radius, distance);
                if (t < 0) continue;
                s.Nearest(origin + dir * t, out Vector2 point, out Vector2 normal);
                hits.Add(new RaycastHit2D { m_Collider = c, m_Point = point, m_Normal = normal, m_Distance = t, m_Fraction = distance > 0 ? t / distance : 0 });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // First distance along dir at which the circle overlaps the shape, or -1. The signed
        // distance to a convex shape along a line is convex: find its minimum, then the crossing.
        static float FirstTouch(Shape2D s, Vector2 o, Vector2 dir, float radius, float distance)
        {
            Func<float, float> gap = t => s.Nearest(o + dir * t, out _, out _) - radius;
            if (gap(0) < 0) return 0;
            if (distance <= 0) return -1;
            // Casts search no farther than 1e5 units, so a cast with Mathf.Infinity misses
            // colliders beyond that, which Unity would report.
            float a = 0, b = Math.Min(distance, 1e5f);
            for (int i = 0; i < 80; i++)
            {
                float m1 = a + (b - a) / 3, m2 = b - (b - a) / 3;
                if (gap(m1) < gap(m2)) b = m2; else a = m1;
            }
            if (gap(a) >= 0) return -1;
            float lo = 0, hi = a;
            for (int i = 0; i < 60; i++)
            {
                float mid = (lo + hi) / 2;
                if (gap(mid) < 0) hi = mid; else lo = mid;
            }
            return lo;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir.sqrMagnitude == 0) return best;
            float bestT = float.MaxValue;
            foreach (Collider2D c in Queryable(layerMask))
            {
                float t = c.WorldShape().Ray(origin, dir, out Vector2 normal);
                if (t < 0 || t > distance || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D
                {
                    m_Collider = c, m_Point = origin + dir * t, m_Normal = normal, m_Distance = t,
                    m_Fraction = float.IsInfinity(distance) || distance <= 0 ? 0 : t / distance
                };
            }
            return best;
        }
    }
}
