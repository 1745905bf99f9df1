// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent) and Gizmos: state only,
// nothing is drawn.
namespace UnityEngine
{
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public string text;

        public GUIContent() : this("") { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
    }

    public sealed class GUILayoutOption { }

    public class GUI
    {
        public static Color backgroundColor { get; set; } = Color.white;

        /// <summary>
        /// Does nothing, even outside OnGUI, where Unity's GUI calls throw.
        /// </summary>
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
    }

    public class GUILayout
    {
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
