// Stand-in for UnityEngine.Input: touches and the (emulated) mouse button, fed by StandIn.Host.Tap().
// A tap is a touch at the screen centre: Began on the next frame, Ended on the one after, then gone.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static int queuedTaps, nextFingerId;
        static bool touching;
        static Touch touch;

        static Input()
        {
            StandIn.Host.Resetting += () =>
            {
                queuedTaps = nextFingerId = 0;
                touching = false;
                touch = default(Touch);
            };
        }

        internal static void QueueTap() { queuedTaps++; }

        // Called by the frame loop at the start of each frame.
        internal static void NextFrame()
        {
            if (touching && touch.phase == TouchPhase.Began)
            {
                touch.phase = TouchPhase.Ended;
            }
            else if (queuedTaps > 0)
            {
                queuedTaps--;
                touching = true;
                touch = new Touch
                {
                    fingerId = nextFingerId++,
                    position = new Vector2(Screen.width / 2f, Screen.height / 2f),
                    phase = TouchPhase.Began,
                    tapCount = 1
                };
            }
            else
            {
                touching = false;
            }
        }

        public static int touchCount { get { return touching ? 1 : 0; } }

        public static Touch GetTouch(int index)
        {
            if (!touching || index != 0) throw new System.ArgumentException("Index out of bounds.");
            return touch;
        }



        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && touching && touch.phase == TouchPhase.Began;
        }


    }
}
