using UnityEngine;

/// <summary>
/// Turns taps into the avatar's input. Every new touch switches the direction and asks for a jump
/// through switchDirection; the avatar clears the request once it has acted on it.
/// </summary>
public class TouchPickerUper : MonoBehaviour
{
    /// <summary>
    /// Direction of the level's start, 1 for right and -1 for left. A tap switches it, so the
    /// first jump from the start goes the other way.
    /// </summary>
    public int startDirection = 1;

    [HideInInspector]
    public int currentDirection = 1;

    [HideInInspector]
    public bool switchDirection = false;

    // Update and the avatar's state ticks both poll the input, so a touch is only taken once per
    // frame.
    int lastTouchFrame = -1;

    void Awake()
    {
        resetStartDirection();
    }

    void Update()
    {
        detectTouch();
    }

    /// <summary>
    /// Takes a touch that began this frame, or a mouse click. While disabled the touch is still
    /// used up, so a tap that paused the game does not count once input is back on.
    /// </summary>
    public void detectTouch()
    {
        if (lastTouchFrame == Time.frameCount || !isNewTouch())
        {
            return;
        }
        lastTouchFrame = Time.frameCount;

        if (!enabled)
        {
            return;
        }
        currentDirection = -currentDirection;
        switchDirection = true;
    }

    public void resetStartDirection()
    {
        currentDirection = startDirection;
    }

    bool isNewTouch()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                return true;
            }
        }
        return Input.GetMouseButtonDown(0);
    }
}
