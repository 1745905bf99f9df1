/*
 * Makes the camera follow the player's height only after the player has gone a while without a
 * touch. Each physics step adds the player's vertical movement to a follow point. Once delay
 * seconds have passed since the avatar's lastTouchTime, the camera eases toward that point plus
 * its starting height offset.
 */
using UnityEngine;

public class CameraControllerDelayedLerped : MonoBehaviour
{
    public float delay = 0.5f;
    
    Transform vehicleTransform;
    Vector3 prevVehiclePosition;
    float initialYDelta;
    Vector3 cameraFollowPoint;
    float prevFrameDelta = 0;
    AvatarController avatarController;
    float jumpedStaredTimestamp;
    
    void Awake()
    {
        GameObject playerObject = GameObject.Find("Player");
        avatarController = playerObject.GetComponent<AvatarController>();
        vehicleTransform = playerObject.transform;
        prevVehiclePosition = vehicleTransform.position;
        // Height of the camera above the player at start, kept as the target offset.
        initialYDelta = transform.position.y - vehicleTransform.position.y;
        cameraFollowPoint = new Vector3(transform.position.x, vehicleTransform.position.y, transform.position.z);
    }
        
    void FixedUpdate()
    {
        prevFrameDelta = vehicleTransform.position.y - prevVehiclePosition.y;
        
        // The follow point tracks the player's height by summing per-step deltas instead of
        // reading the position directly.
        cameraFollowPoint = new Vector3(0, cameraFollowPoint.y + prevFrameDelta, transform.position.z);
        
        prevVehiclePosition = vehicleTransform.position;
        
        if(Time.timeSinceLevelLoad > avatarController.lastTouchTime + delay)
        {
            // Covers 8 percent of the remaining gap each physics step.
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, cameraFollowPoint.y + initialYDelta, 0.08f), transform.position.z);
        }
    }
}
