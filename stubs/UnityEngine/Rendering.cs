// Stand-in for UnityEngine's Renderer: plain state (materials, sorting, probe settings), world bounds,
// and isVisible / OnBecameVisible / OnBecameInvisible worked out each frame from Camera.main's orthographic view.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public int sortingLayerID;
        public bool receiveShadows = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        public LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes;
        public ReflectionProbeUsage reflectionProbeUsage = ReflectionProbeUsage.BlendProbes;

        Material shared;

        public Material sharedMaterial { get { return shared; } set { shared = value; } }

        // Reading gives this renderer its own copy of the shared material, made once (Unity-style).
        public Material material
        {
            get
            {
                if (shared == null) return null;
                if (!ReferenceEquals(shared.instanceOwner, this))
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    shared.instanceOwner = this;
                }
                return shared;
            }
            set { shared = value; }
        }

        public bool isVisible { get { return visible.Contains(this); } }

        // World AABB of the local box the renderer draws (from its sprite or mesh); empty, as in Unity,
        // for a disabled renderer or an inactive object.
        public Bounds bounds
        {
            get
            {
                if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
                Vector3 lmin, lmax;
                if (!LocalBox(out lmin, out lmax)) return new Bounds(transform.position, Vector3.zero);
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = transform.TransformPoint(new Vector3((i & 1) == 0 ? lmin.x : lmax.x,
                        (i & 2) == 0 ? lmin.y : lmax.y, (i & 4) == 0 ? lmin.z : lmax.z));
                    min = Vector3.Min(min, p);
                    max = Vector3.Max(max, p);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal virtual bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            return false;
        }

        static readonly HashSet<Renderer> visible = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);

        static Renderer() { StandIn.Host.Resetting += () => visible.Clear(); }

        internal static void UpdateVisibility()
        {
            var now = new HashSet<Renderer>(ReferenceEqualityComparer.Instance);
            Camera cam = Camera.main;
            if (cam != null)
            {
                Vector3 c = cam.transform.position;
                // The view is taken as an axis-aligned box of orthographicSize around the camera's
                // x and y even for a perspective or rotated camera, and only Camera.main counts;
                // in Unity isVisible is true when any camera, including the editor's Scene view,
                // would render it.
                float hh = cam.orthographicSize, hw = hh * cam.aspect;
                foreach (Renderer r in Object.FindObjectsOfType<Renderer>())
                {
                    if (r == null || !r.enabled || !r.gameObject.activeInHierarchy) continue;
                    Bounds b = r.bounds;
                    Vector3 min = b.min, max = b.max;
                    if (min.x <= c.x + hw && max.x >= c.x - hw && min.y <= c.y + hh && max.y >= c.y - hh) now.Add(r);
                }
            }
            var gone = new List<Renderer>();
            var came = new List<Renderer>();
            foreach (Renderer r in visible) if (!now.Contains(r)) gone.Add(r);
            foreach (Renderer r in now) if (!visible.Contains(r)) came.Add(r);
            visible.Clear();
            visible.UnionWith(now);
            // Unity sends these to the renderer's own GameObject; a destroyed one gets nothing.
            foreach (Renderer r in gone)
                if (r != null) r.gameObject.SendMessage("OnBecameInvisible", null, SendMessageOptions.DontRequireReceiver);
            foreach (Renderer r in came)
                if (r != null) r.gameObject.SendMessage("OnBecameVisible", null, SendMessageOptions.DontRequireReceiver);
        }
    }
}
