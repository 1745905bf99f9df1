// Stand-in for UnityEngine.Camera: main camera lookup and viewport <-> world conversions; nothing drawn.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // A 2D project: cameras are orthographic unless told otherwise.
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

        // The first enabled camera tagged MainCamera on an active GameObject.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Half extents of the view at distance z in front of the camera.
        Vector2 HalfView(float z)
        {
            float hh = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            return new Vector2(hh * aspect, hh);
        }

        // x, y in 0..1 across the view; z is the distance in front of the camera.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 h = HalfView(position.z);
            Transform t = transform;
            return t.position + t.right * ((position.x * 2f - 1f) * h.x) + t.up * ((position.y * 2f - 1f) * h.y)
                + t.forward * position.z;
        }

    }
}
