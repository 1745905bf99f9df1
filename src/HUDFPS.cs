using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the frame rate in a text while enabled, measured over unscaled time so a paused game
/// still reads right. Settings' FPS button switches it on and off.
/// </summary>
public class HUDFPS : MonoBehaviour
{
    public Text fpsText;
    public float updateInterval = 0.5f;

    float accumulatedTime;
    int frames;

    void Awake()
    {
        // A component that starts disabled gets no OnDisable, so the text is hidden here.
        if (fpsText != null)
        {
            fpsText.enabled = enabled;
        }
    }

    void OnEnable()
    {
        accumulatedTime = 0;
        frames = 0;
        if (fpsText != null)
        {
            fpsText.enabled = true;
        }
    }

    void OnDisable()
    {
        if (fpsText != null)
        {
            fpsText.enabled = false;
        }
    }

    void Update()
    {
        accumulatedTime += Time.unscaledDeltaTime;
        frames++;
        if (accumulatedTime < updateInterval)
        {
            return;
        }

        float fps = frames / accumulatedTime;
        if (fpsText != null)
        {
            fpsText.text = Mathf.RoundToInt(fps) + " FPS";
        }
        accumulatedTime = 0;
        frames = 0;
    }
}
