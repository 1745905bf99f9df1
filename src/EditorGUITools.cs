/*
 * Draws solid colored rectangles in IMGUI. A style whose background is Unity's white texture is
 * tinted through GUI.backgroundColor. Each method sets that color around one Box call and then
 * restores it, so later controls keep their own tint.
 */
using UnityEngine;

public static class EditorGUITools {
  private static readonly Texture2D backgroundTexture = Texture2D.whiteTexture;
  private static readonly GUIStyle textureStyle = new GUIStyle { normal = new GUIStyleState { background = backgroundTexture } };
  
  public static void DrawRect(Rect position, Color color, GUIContent content = null) {
    var previousColor = GUI.backgroundColor;
    GUI.backgroundColor = color; 
    GUI.Box(position, content ?? GUIContent.none, textureStyle);
    GUI.backgroundColor = previousColor;
  }

  public static void LayoutBox(Color color, GUIContent content = null) {
    var previousColor = GUI.backgroundColor;
    GUI.backgroundColor = color; 
    GUILayout.Box(content ?? GUIContent.none, textureStyle);
    GUI.backgroundColor = previousColor;
  }
}
