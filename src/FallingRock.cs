/*
 * Holds a rock still until its sprite is visible, or from the start when useCameraTransform is
 * set, then lets physics drop it. Each time it moves more than 20 units vertically from initialY,
 * it is moved back to initialY and keeps falling.
 */
using UnityEngine;

public class FallingRock : MonoBehaviour {

    public bool useCameraTransform = false;

    private Transform cameraTransform; 
    private bool isFalling = false;
    private Rigidbody2D cachedRigidbody;
    private SpriteRenderer cachedRenderer;
    private Transform cachedTransform;
    private float initialY;

    private void Start()
    {
        cameraTransform = Camera.main.transform;

        cachedRenderer = GetComponent<SpriteRenderer>();
        cachedRigidbody = GetComponent<Rigidbody2D>();
        cachedTransform = GetComponent<Transform>();

        initialY = transform.position.y;

        if (useCameraTransform)
        {
            // In camera mode the rock restarts 10 units above where the camera was at Start.
            initialY = cameraTransform.position.y + 10;
        }
    }

    private void Update()
    {
        if(cachedRenderer.isVisible || useCameraTransform)
        {
            // The first qualifying frame only releases the rock. The distance check begins on
            // later frames.
            if(!isFalling)
            {
                isFalling = true;
                cachedRigidbody.isKinematic = false;
            }
            else if(Mathf.Abs(transform.position.y - initialY) > 20)
            {
                // With initialY 5, a rock at -15.5 is 20.5 away and moves back to y 5, keeping its
                // x and z.
                cachedTransform.position = new Vector3(cachedTransform.position.x, initialY, cachedTransform.position.z);

                
            }
        }
    }
}
