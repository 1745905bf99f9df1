/*
 * Moves the camera vertically as a damped mass. Each physics step, the player's vertical motion
 * and a curve-based pull add to a velocity that quadratic drag then reduces. The pull depends on
 * how far the player has drifted from its starting height in camera space, divided by
 * yOffsetDelta. If the player rose this step it is read from the up curve, otherwise from the down
 * curve at double the input, negated.
 */
using UnityEngine;

public class CameraControllerInertial : MonoBehaviour
{
    Transform vehicleTransform;
    Vector3 prevVehiclePosition;
    public float yOffsetDelta = 10;
    float initialVehicleYInCameraSpace;
    
    float velocity;
    public float mass = 10;
    public float kDrag = 0.9f;
    public float maxVelocity = 1;
    float prevFrameDelta = 0;
    
    public AnimationCurve yOffsetToYMotionUpCurve;
    public AnimationCurve yOffsetToYMotionDownCurve;
    
    void Awake()
    {
        vehicleTransform = GameObject.Find("Player").transform;
        prevVehiclePosition = vehicleTransform.position;
        initialVehicleYInCameraSpace = transform.InverseTransformPoint(vehicleTransform.position).y;
    }
    
    void FixedUpdate()
    {
        prevFrameDelta = vehicleTransform.position.y - prevVehiclePosition.y;
        prevVehiclePosition = vehicleTransform.position;
        
        float vehicleMotionInCameraSpace = initialVehicleYInCameraSpace - transform.InverseTransformPoint(vehicleTransform.position).y;
        
        // The sign is flipped so that a player above its start position gives a positive input;
        // with yOffsetDelta 10, a drift of 5 units gives 0.5.
        float yOffsetDeltaNormalised = -(vehicleMotionInCameraSpace / yOffsetDelta);
        
        float directedYMotion = prevFrameDelta > 0 ? yOffsetToYMotionUpCurve.Evaluate(yOffsetDeltaNormalised) : -yOffsetToYMotionDownCurve.Evaluate(yOffsetDeltaNormalised * 2f);
        
        // A larger mass makes the camera respond more slowly to both pushes.
        velocity += prevFrameDelta / mass;
        velocity += directedYMotion / mass;
        
        // Drag opposes the velocity and grows with its square. A velocity of 0.5 with kDrag 0.9
        // gives a drag of -0.225, leaving 0.275.
        float drag = velocity * velocity * kDrag * -Mathf.Sign(velocity);
        
        velocity += drag;
        
        transform.position = transform.position + new Vector3(0, velocity, 0);
    }
}
