// Stand-in for UnityEngine's rendering assets (Texture, Texture2D, Sprite, Shader, Material): plain data,
// material properties kept by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Texture(int width, int height) { this.width = width; this.height = height; }

        public int width { get; private set; }
        public int height { get; private set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }

        static Texture2D white;

        static Texture2D() { StandIn.Host.Resetting += () => white = null; }

        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null) white = new Texture2D(4, 4) { name = "UnityWhite" };
                return white;
            }
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        // Local bounds in world units around the pivot.
        public Bounds bounds
        {
            get
            {
                // Bounds always cover the whole rect; Unity's Sprite.Create defaults to a tight
                // mesh, whose bounds can be smaller where the texture is transparent.
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 centre = new Vector3((rect.width * 0.5f - pivot.x) / pixelsPerUnit, (rect.height * 0.5f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(centre, size);
            }
        }

        // pivot is normalised (0..1 of the rect).
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }
    }

    public sealed class Shader : Object
    {
        Shader() { }

        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        static Shader() { StandIn.Host.Resetting += () => found.Clear(); }

        public static Shader Find(string name)
        {
            Shader s;
            // Any name gives a shader, created and cached on first use; Unity's Shader.Find
            // returns null for a name it cannot find.
            if (!found.TryGetValue(name, out s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        // The renderer whose .material made this copy (it keeps using it instead of copying again).
        internal Renderer instanceOwner;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            scales = new Dictionary<string, Vector2>(source.scales);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        // Unset colours read as white, the usual shader default for _Color.
        public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
        public Vector2 GetTextureScale(string name) { Vector2 v; return scales.TryGetValue(name, out v) ? v : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }

        static Material spritesDefault, defaultMaterial;

        static Material() { StandIn.Host.Resetting += () => spritesDefault = defaultMaterial = null; }

        // What a new SpriteRenderer draws with.
        internal static Material SpritesDefault
        {
            get
            {
                if (spritesDefault == null) spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
                return spritesDefault;
            }
        }

        // What a primitive's MeshRenderer draws with.
        internal static Material DefaultMaterial
        {
            get
            {
                if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Standard")) { name = "Default-Material" };
                return defaultMaterial;
            }
        }
    }
}
