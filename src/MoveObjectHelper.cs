using UnityEngine;

/// <summary>
/// Floats the object to and fro along a direction about its starting local position. Disabling
/// the component stops it where it is.
/// </summary>
public class MoveObjectHelper : MonoBehaviour
{
    public Vector3 direction = Vector3.up;
    /// <summary>
    /// Largest offset from the start, in local units.
    /// </summary>
    public float distance = 0.05f;
    /// <summary>
    /// Radians of the sine wave per second; 2 PI is one full swing a second.
    /// </summary>
    public float speed = 3f;
    public bool randomStartPhase = true;

    Transform cachedTransform;
    Vector3 startPosition;
    float phase;

    void Start()
    {
        cachedTransform = transform;
        startPosition = cachedTransform.localPosition;
        // A random phase keeps neighbouring pickups from moving in step.
        if (randomStartPhase)
        {
            phase = Random.value * Mathf.PI * 2f;
        }
    }

    void Update()
    {
        phase += Time.deltaTime * speed * GlobalVars.MovingObjectsSpeed;
        cachedTransform.localPosition = startPosition + direction.normalized * (Mathf.Sin(phase) * distance);
    }
}
