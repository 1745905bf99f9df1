using UnityEngine;

/// <summary>
/// Shakes this object's local position with Perlin noise about its rest position. The shake fades
/// out over its second half and the object is put back at rest when it ends.
/// </summary>
public class Shaker : MonoBehaviour
{
    /// <summary>
    /// Used by Shake; ShakeCamera passes its own values.
    /// </summary>
    public float speed = 10;
    public float magnitude = 0.02f;

    Vector3 restPosition;
    bool isShaking = false;
    float shakeDuration;
    float shakeSpeed;
    float shakeMagnitude;
    float elapsed;
    float noiseOffset;

    /// <summary>
    /// Speed is how fast the noise is walked, in noise units per second; magnitude is the largest
    /// offset in local units.
    /// </summary>
    public void ShakeCamera(float duration, float speed, float magnitude)
    {
        // A shake started during another one keeps the first rest position.
        if (!isShaking)
        {
            restPosition = transform.localPosition;
        }
        isShaking = true;
        shakeDuration = duration;
        shakeSpeed = speed;
        shakeMagnitude = magnitude;
        elapsed = 0;
        noiseOffset = Random.Range(0f, 100f);
    }

    public void Shake(float duration)
    {
        ShakeCamera(duration, speed, magnitude);
    }

    public void Stop()
    {
        if (!isShaking)
        {
            return;
        }
        isShaking = false;
        transform.localPosition = restPosition;
    }

    void Update()
    {
        if (!isShaking)
        {
            return;
        }
        elapsed += Time.deltaTime;
        if (elapsed >= shakeDuration)
        {
            Stop();
            return;
        }

        // Full strength for the first half, then down to zero at the end.
        float damper = 1f - Mathf.Clamp01(2f * elapsed / shakeDuration - 1f);
        float noisePosition = noiseOffset + elapsed * shakeSpeed;
        // PerlinNoise lies in 0..1, so it is moved to -1..1 before scaling.
        float x = (Mathf.PerlinNoise(noisePosition, 0f) * 2f - 1f) * shakeMagnitude * damper;
        float y = (Mathf.PerlinNoise(0f, noisePosition) * 2f - 1f) * shakeMagnitude * damper;
        transform.localPosition = restPosition + new Vector3(x, y, 0);
    }

    void OnDisable()
    {
        Stop();
    }
}
