// Stand-in for UnityEngine's 2D physics components (Rigidbody2D, Collider2D and its shapes, joints,
// Collision2D, ContactPoint2D, RaycastHit2D) and the plain 3D Collider/MeshCollider: a plain working replacement.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        float m_Mass = 1f;
        Vector2 m_Force;
        float m_Torque;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }   // degrees per second
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 0.0001f); } }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += force / m_Mass;
            else m_Force += force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += torque / Inertia(out _) * Mathf.Rad2Deg;
            else m_Torque += torque;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(force, mode);
            Inertia(out Vector2 com);
            Vector2 arm = position - com;
            AddTorque(arm.x * force.y - arm.y * force.x, mode);
        }

        // Moment of inertia about the centre of mass (com), with the mass spread over the solid
        // colliders by area.
        float Inertia(out Vector2 com)
        {
            float area = 0, inertia = 0;
            com = Vector2.zero;
            var shapes = new System.Collections.Generic.List<Shape2D>();
            foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
                if (col.enabled && !col.isTrigger && col.attachedRigidbody == this) shapes.Add(col.WorldShape());
            foreach (Shape2D s in shapes)
            {
                float a = s.circle ? Mathf.PI * s.r * s.r : 4 * s.h.x * s.h.y;
                area += a;
                com += s.c * a;
            }
            if (area <= 0) { com = transform.position; return m_Mass; }
            com /= area;
            foreach (Shape2D s in shapes)
            {
                float a = s.circle ? Mathf.PI * s.r * s.r : 4 * s.h.x * s.h.y;
                float own = s.circle ? s.r * s.r / 2 : (s.h.x * s.h.x + s.h.y * s.h.y) / 3;
                inertia += a * (own + (s.c - com).sqrMagnitude);
            }
            return Math.Max(m_Mass * inertia / area, 1e-6f);
        }

        internal void Integrate(float dt)
        {
            if (!isKinematic)
            {
                // No drag of any kind is applied, unlike Unity, whose Rigidbody2D slows by its
                // drag and angular drag (the latter 0.05 by default).
                velocity += Physics2D.gravity * (gravityScale * dt) + m_Force * (dt / m_Mass);
                if (m_Torque != 0 && !freezeRotation) angularVelocity += m_Torque / Inertia(out _) * dt * Mathf.Rad2Deg;
            }
            m_Force = Vector2.zero;
            m_Torque = 0;
            if (freezeRotation) angularVelocity = 0;
            Transform t = transform;
            Vector2 step = velocity * dt;
            if (step.x != 0 || step.y != 0) t.position += new Vector3(step.x, step.y, 0);
            if (angularVelocity != 0)
            {
                float angle = angularVelocity * dt;
                Inertia(out Vector2 com);
                Quaternion turn = Quaternion.AngleAxis(angle, Vector3.forward);
                Vector3 p = t.position, arm = p - new Vector3(com.x, com.y, p.z);
                t.rotation = turn * t.rotation;
                t.position = new Vector3(com.x, com.y, p.z) + turn * arm;
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                Shape2D s = WorldShape();
                Vector2 min = s.Min, max = s.Max;
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }

        internal abstract Shape2D WorldShape();

        // As Unity does for a shape added next to a sprite, the first use without a size set fits
        // it to the sprite's bounds (and centres it there unless an offset was set).
        internal bool m_Fitted;
        internal bool Fit(out Bounds b)
        {
            b = default(Bounds);
            if (m_Fitted) return false;
            m_Fitted = true;
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr == null || sr.sprite == null) return false;
            b = sr.sprite.bounds;
            if (offset == Vector2.zero) offset = b.center;
            return true;
        }

        internal Vector2 Centre() { return transform.TransformPoint(new Vector3(offset.x, offset.y, 0)); }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_Radius = 0.5f;
        public float radius { get { if (Fit(out Bounds b)) m_Radius = Math.Max(b.size.x, b.size.y) / 2; return m_Radius; } set { m_Fitted = true; m_Radius = value; } }

        internal override Shape2D WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));   // read first: it may fit the offset
            return new Shape2D { circle = true, c = Centre(), r = r };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        public Vector2 size { get { if (Fit(out Bounds b)) m_Size = b.size; return m_Size; } set { m_Fitted = true; m_Size = value; } }

        internal override Shape2D WorldShape()
        {
            Transform t = transform;
            Vector2 box = size;   // read first: it may fit the offset
            Vector3 s = t.lossyScale;
            Vector2 right = t.right, up = t.up;
            if (right.sqrMagnitude < 1e-8f) right = new Vector2(-up.y, up.x);
            if (up.sqrMagnitude < 1e-8f) up = new Vector2(-right.y, right.x);
            return new Shape2D
            {
                c = Centre(), ax = right.normalized, ay = up.normalized,
                h = new Vector2(Math.Abs(box.x * s.x) / 2, Math.Abs(box.y * s.y) / 2)
            };
        }
    }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point, m_Normal;
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal Rigidbody2D m_Rigidbody;
        internal ContactPoint2D[] m_Contacts;

        public Collider2D collider { get { return m_Collider; } }
        public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
        public Transform transform { get { return gameObject.transform; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point, m_Normal;
        internal float m_Distance, m_Fraction;

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public Vector2 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public float fraction { get { return m_Fraction; } }
        public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    // Joints are kept as components with their settings; only the spring is simulated.
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 connectedAnchor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D { }
    public class FixedJoint2D : AnchoredJoint2D { }

    public class SpringJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;

        // Pulls the dynamic Rigidbody2D of this GameObject toward the connected body's anchor until
        // they are distance apart, as a critically damped spring at Unity's default 1 Hz.
        internal void Pull(float dt)
        {
            Rigidbody2D body = GetComponent<Rigidbody2D>();
            if (!enabled || connectedBody == null || body == null || body.isKinematic) return;
            const float omega = 2f * Mathf.PI;
            Vector2 offset = (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) - (Vector2)transform.position;
            float length = offset.magnitude;
            Vector2 stretch = length > 1e-6f ? offset * ((length - distance) / length) : Vector2.zero;
            // Only this body's velocity changes, whereas Unity's spring also pulls the connected
            // body when that body is dynamic. Unity's default damping ratio is 0, so its spring
            // keeps swinging where this one settles.
            body.velocity += (stretch * (omega * omega) - body.velocity * (2f * omega)) * dt;
        }
    }

    // 3D colliders: only present (GameObject.CreatePrimitive adds a MeshCollider), no 3D physics.
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MeshCollider : Collider { }
}
