// Stand-in for UnityEngine's 2D physics: the world-space shapes (circle, oriented box) behind the
// colliders, with overlap, nearest-point and ray tests. Internal to the stand-in.
using System;

namespace UnityEngine
{
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 c, ax, ay, h;   // centre; box axes (unit) and half extents
        public float r;                // circle radius

        public Vector2 Min { get { return c - Extent(); } }
        public Vector2 Max { get { return c + Extent(); } }
        Vector2 Extent()
        {
            if (circle) return new Vector2(r, r);
            return new Vector2(h.x * Math.Abs(ax.x) + h.y * Math.Abs(ay.x), h.x * Math.Abs(ax.y) + h.y * Math.Abs(ay.y));
        }

        public bool AabbNear(Shape2D o, float margin)
        {
            Vector2 a0 = Min, a1 = Max, b0 = o.Min, b1 = o.Max;
            return a0.x - margin <= b1.x && b0.x - margin <= a1.x && a0.y - margin <= b1.y && b0.y - margin <= a1.y;
        }

        float Radius(Vector2 n) { return circle ? r : h.x * Math.Abs(Vector2.Dot(ax, n)) + h.y * Math.Abs(Vector2.Dot(ay, n)); }

        // Signed distance from p to the boundary (negative inside); q = nearest boundary point,
        // n = outward normal there (pointing towards p when p is outside).
        public float Nearest(Vector2 p, out Vector2 q, out Vector2 n)
        {
            Vector2 d = p - c;
            if (circle)
            {
                float len = d.magnitude;
                n = len > 1e-6f ? d / len : Vector2.up;
                q = c + n * r;
                return len - r;
            }
            float px = Vector2.Dot(d, ax), py = Vector2.Dot(d, ay);
            float qx = Mathf.Clamp(px, -h.x, h.x), qy = Mathf.Clamp(py, -h.y, h.y);
            if (qx != px || qy != py)
            {
                q = c + ax * qx + ay * qy;
                Vector2 e = p - q;
                float len = e.magnitude;
                n = e / len;
                return len;
            }
            float dx = h.x - Math.Abs(px), dy = h.y - Math.Abs(py);
            if (dx < dy)
            {
                n = ax * Mathf.Sign(px);
                q = c + n * h.x + ay * py;
                return -dx;
            }
            n = ay * Mathf.Sign(py);
            q = c + ax * px + n * h.y;
            return -dy;
        }

        // Contact of a and b: n points from a to b (the way b is pushed out of a), depth > 0 when
        // overlapping (negative: the gap), point on the touching boundary.
        public static float Contact(Shape2D a, Shape2D b, out Vector2 n, out Vector2 point)
        {
            if (b.circle) return b.r - a.Nearest(b.c, out point, out n);
            if (a.circle)
            {
                float depth = a.r - b.Nearest(a.c, out point, out n);
                n = -n;
                return depth;
            }
            // Separating axes of two oriented boxes: the axis of least overlap.
            Vector2 d = b.c - a.c;
            float best = float.MaxValue;
            n = Vector2.up;
            foreach (Vector2 axis in new[] { a.ax, a.ay, b.ax, b.ay })
            {
                float dist = Vector2.Dot(d, axis);
                float overlap = a.Radius(axis) + b.Radius(axis) - Math.Abs(dist);
                if (overlap < best) { best = overlap; n = dist < 0 ? -axis : axis; }
            }
            // Contact point: the supporting features of both boxes facing each other.
            int na = a.Support(n, out Vector2 a0, out Vector2 a1), nb = b.Support(-n, out Vector2 b0, out Vector2 b1);
            if (nb == 1) point = b0 + n * (best * 0.5f);
            else if (na == 1) point = a0 - n * (best * 0.5f);
            else
            {
                Vector2 t = new Vector2(-n.y, n.x);
                float lo = Math.Max(Math.Min(Vector2.Dot(a0, t), Vector2.Dot(a1, t)), Math.Min(Vector2.Dot(b0, t), Vector2.Dot(b1, t)));
                float hi = Math.Min(Math.Max(Vector2.Dot(a0, t), Vector2.Dot(a1, t)), Math.Max(Vector2.Dot(b0, t), Vector2.Dot(b1, t)));
                float s = (Vector2.Dot(a0, n) + Vector2.Dot(b0, n)) * 0.5f;
                point = t * ((lo + hi) * 0.5f) + n * s;
            }
            return best;
        }

        // The box's vertices furthest along dir: one corner, or the two ends of a face.
        int Support(Vector2 dir, out Vector2 p0, out Vector2 p1)
        {
            p0 = p1 = c;
            float max = float.MinValue;
            int count = 0;
            for (int i = 0; i < 4; i++)
            {
                Vector2 v = c + ax * (i % 2 == 0 ? h.x : -h.x) + ay * (i < 2 ? h.y : -h.y);
                float s = Vector2.Dot(v, dir);
                if (s > max + 1e-4f) { max = s; p0 = v; count = 1; }
                else if (s > max - 1e-4f) { p1 = v; count = 2; }
            }
            return count;
        }

        // Distance along a unit direction at which the ray from o enters (0 when o is inside), or -1.
        public float Ray(Vector2 o, Vector2 dir, out Vector2 normal)
        {
            normal = -dir;
            Vector2 d = o - c;
            if (circle)
            {
                float b = Vector2.Dot(d, dir), cc = d.sqrMagnitude - r * r;
                if (cc <= 0) return 0;
                float disc = b * b - cc;
                if (b > 0 || disc < 0) return -1;
                float t = -b - (float)Math.Sqrt(disc);
                normal = (o + dir * t - c).normalized;
                return t;
            }
            float tin = 0, tout = float.MaxValue;
            bool inside = true;
            for (int i = 0; i < 2; i++)
            {
                Vector2 axis = i == 0 ? ax : ay;
                float half = i == 0 ? h.x : h.y, p = Vector2.Dot(d, axis), v = Vector2.Dot(dir, axis);
                if (Math.Abs(p) > half) inside = false;
                if (Math.Abs(v) < 1e-9f) { if (Math.Abs(p) > half) return -1; continue; }
                float t1 = (-half - p) / v, t2 = (half - p) / v;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tin) { tin = t1; normal = axis * -Mathf.Sign(v); }
                tout = Math.Min(tout, t2);
                if (tin > tout) return -1;
            }
            if (inside) { normal = -dir; return 0; }
            return tin;
        }
    }
}
