// Stand-in for UnityEngine's concrete renderers, MeshFilter/Mesh and ParticleSystem: plain state, bounds from
// sprite or mesh, nothing drawn.
using System;

namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        public SpriteRenderer() { sharedMaterial = Material.SpritesDefault; }

        // The sprite's own bounds (around its pivot), mirrored about the pivot when flipped.
        internal override bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            if (sprite == null) return false;
            Bounds b = sprite.bounds;
            min = b.min;
            max = b.max;
            if (flipX) { float t = min.x; min.x = -max.x; max.x = -t; }
            if (flipY) { float t = min.y; min.y = -max.y; max.y = -t; }
            return true;
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        internal override bool LocalBox(out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            MeshFilter f = GetComponent<MeshFilter>();
            if (f == null || f.sharedMesh == null) return false;
            Bounds b = f.sharedMesh.bounds;
            min = b.min;
            max = b.max;
            return true;
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public sealed class TrailRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh;

        // Reading gives this filter its own copy of the shared mesh (a new mesh when there is none).
        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                else if (!ReferenceEquals(sharedMesh.instanceOwner, this))
                    sharedMesh = new Mesh(sharedMesh) { name = sharedMesh.name + " Instance" };
                sharedMesh.instanceOwner = this;
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        int[] tris = new int[0];
        Vector2[] uvs = new Vector2[0];
        internal object instanceOwner;

        public Mesh() { }

        internal Mesh(Mesh m)
        {
            verts = m.verts;
            tris = m.tris;
            uvs = m.uvs;
            bounds = m.bounds;
        }

        public Bounds bounds { get; set; }

        // Arrays are copied in and out, as Unity's are.
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// Any array is accepted; Unity rejects a triangle array whose length is not a multiple of
        /// three or whose indices go past the vertex count.
        /// </summary>
        public int[] triangles { get { return (int[])tris.Clone(); } set { tris = (int[])value.Clone(); RecalculateBounds(); } }
        public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = verts[0], max = verts[0];
            foreach (Vector3 v in verts) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        static Mesh quad;

        static Mesh() { StandIn.Host.Resetting += () => quad = null; }

        // The built-in 1x1 quad facing -z, shared by every CreatePrimitive(Quad).
        internal static Mesh Quad
        {
            get
            {
                if (quad != null) return quad;
                quad = new Mesh { name = "Quad" };
                quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
                quad.triangles = new[] { 0, 3, 1, 3, 0, 2 };
                quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
                return quad;
            }
        }
    }

    // Plain play state (no particles are simulated); withChildren reaches the child systems too.
    public sealed class ParticleSystem : Component
    {
        bool playing;

        /// <summary>
        /// Stays true after Play until Stop; in Unity a non-looping system stops by itself after
        /// its duration, and a new one plays on awake by default, while here it starts stopped.
        /// </summary>
        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren = true) { Each(withChildren, p => p.playing = true); }

        public void Stop(bool withChildren = true) { Each(withChildren, p => p.playing = false); }

        public void Clear(bool withChildren = true) { }

        void Each(bool withChildren, Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }
}
