using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Controls the camera behaviour in the Resort and Other Worlds
/// </summary>
public class CameraControllerYOffsetSampled : MonoBehaviour
{
    /// <summary>
    /// The vertical offset curve - when the vehicle is moving up, the camera will move up
    /// by an amount based on the distance to the target which is defined by this animation curve
    /// </summary>
    public AnimationCurve yOffsetToYMotionUpCurve;

    /// <summary>
    /// The vertical offset curve - when the vehicle is moving down, the camera will move down
    /// by an amount based on the distance to the target which is defined by this animation curve
    /// </summary>
    public AnimationCurve yOffsetToYMotionDownCurve;

    /// <summary>
    /// Cached vehicle transform reference
    /// </summary>
    private Transform vehicleTransform;
    /// <summary>
    /// Cache camera's transform reference
    /// </summary>
    private Transform cachedTransform;

    public GameObject vehicleGameObject;

    /// <summary>
    /// The total world width we need to see in screen space at all times
    /// The camera will zoom in/out to display this much on the screen at all times
    /// </summary>
    public float WORLD_WIDTH = 10.8f;

    /// <summary>
    /// Desired vertical position of the player on the screen, in viewport space
    /// </summary>
    public float idealPlayerPosOnScreen = 0.3f;

    /// <summary>
    /// We keep this for minor optimization
    /// </summary>
    private AvatarController vehicleController;

    /// <summary>
    /// Initializes the camera and positions it at the start of the level
    /// </summary>
    void Awake() {

        //We will save the previous position of the vehicle between frames, in order to
        //allow for camera movements following the jump up animation curve
        cachedTransform = transform;

        // Initialize config
        // Set the proper orthographic size for the camera, and better
        // offset desired vehicle vertical offset on the screen based on used window ratio
        Camera cam = cachedTransform.GetComponent<Camera>();

        // This ratio is replaced below by a clamped design value, so the real screen shape only
        // picks the interpolation point.
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;

        // First we interpolate between some design-desired resolutions
        float t_aspectRatio = Mathf.InverseLerp(0.56f, 3.0f / 4.0f, screenAspectRatio);
        // Wider screens lower the player's target height, down to 80% of the set value at 3:4 or
        // wider; InverseLerp clamps, so 0.56 or narrower keeps the full value.
        float t_idealPlayerPosOnScreen
            = Mathf.Lerp(idealPlayerPosOnScreen, idealPlayerPosOnScreen * 0.8f, t_aspectRatio);
        // The ratio used for sizing stays between 0.56 and 0.6, e.g. a 3:4 screen sizes as 0.6,
        // giving orthographicSize 10.8 / 0.6 / 2 = 9.
        screenAspectRatio = Mathf.Lerp(0.56f, 0.6f, t_aspectRatio);

        // Prepare orthographic distance, based on aspect ratio
        float camY = WORLD_WIDTH / screenAspectRatio;
        // Must be set before the viewport conversions below, which depend on the orthographic
        // size.
        cam.orthographicSize = camY / 2.0f;

        // The camera follows an object called CameraGradient, that contains the other child objects
        // attached (stars, etc.), in order to make it coherent
        Transform gradientObject = null;
        // The gradient is looked up first under the camera's parent, then anywhere in the scene.
        if (cachedTransform.parent != null) {
            gradientObject = cachedTransform.parent.Find("CameraGradient");
        }
        if (gradientObject == null) {
            var go = GameObject.Find("CameraGradient");
            if (go) {
                gradientObject = go.transform;
            }
        }
        if (gradientObject != null) {
            // Reparenting makes the gradient follow the camera.
            gradientObject.parent = cachedTransform;
        } else {
            Debug.LogError("Camera gradient missing!");
        }

        // Prepare boundaries for top and bottom, which are restricted by drag to start and drag to finish arrows
        GameObject dragToLevelBottom = GameObject.Find("DragToLevelBottom");
        // Without a bottom marker, minCameraY and minVehicleY stay at zero.
        if (dragToLevelBottom) {
            // Convert world position to screen size
            var screenPos = cam.ViewportToWorldPoint(new Vector3(0.5f, 0.0f, -cachedTransform.position.z));
            var dragToStartPos = dragToLevelBottom.transform.position;
            // Get the screen offset that the object is. Position should be more or less in the middle of the arrows
            var delta = dragToStartPos - screenPos;

            // Calculated restrictions for current screen cam space
            minCameraY = cachedTransform.position.y + delta.y;
            // The player's follow height keeps 0.36 units above the bottom marker.
            minVehicleY = dragToLevelBottom.transform.position.y
                          + 0.36f;
        }

        GameObject dragToLevelTop = GameObject.Find("DragToLevelTop");
        if (dragToLevelTop) {
            // Same logic as above, same should apply to arrows below
            var screenPos = cam.ViewportToWorldPoint(new Vector3(0.5f, 1.0f, -cachedTransform.position.z)) - transform.position;
            // The camera stops where its top edge meets the top marker.
            maxCameraY = dragToLevelTop.transform.position.y - screenPos.y;
            maxVehicleY = dragToLevelTop.transform.position.y
                          - 0.36f;
        } else {
            // Without a top marker the upper limits are set high enough to act as none.
            maxCameraY = 100000.0f;
            maxVehicleY = 100000.0f;
        }

        if (!vehicleGameObject) {
            vehicleGameObject = GameObject.Find("Player");
        }
        // Throws if no object named "Player" exists and none was assigned.
        vehicleController = vehicleGameObject.GetComponent<AvatarController>();
        vehicleTransform = vehicleGameObject.transform;

        // Used for movement
        prevVehiclePosition = vehicleTransform.position;
        // We need to calculate vehicle offset between frames
        cameraFollowY = vehicleTransform.position.y;
        // Camera-space height at which the player should sit, taken from the adjusted viewport
        // fraction.
        idealVehicleYInCameraSpace
            = cachedTransform.InverseTransformPoint(cam.ViewportToWorldPoint(new Vector3(0.5f, t_idealPlayerPosOnScreen, -cachedTransform.position.z))).y;

        // We ideally snap the camera to the vehicle on start (using the min position possible)
        cachedTransform.position = new Vector3(cachedTransform.position.x, minCameraY, cachedTransform.position.z);
        // Must be measured after the snap to minCameraY, since the follow position is added to it
        // each frame.
        initialYDelta = cachedTransform.position.y - vehicleTransform.position.y;

        // Update camera's position
        LateUpdate();
    }

    /// <summary>
    /// Initial offset on Y axis between vehicle and camera, which will be used in the future
    /// </summary>
    private float initialYDelta;

    /// <summary>
    /// Required to calculate proper camera movements. Vehicle position will be compared with this
    /// each frame, and the delta will be re-stored for the next frame.
    /// </summary>
    private Vector3 prevVehiclePosition;

    /// <summary>
    /// Keeps track of before mentioned distance between vehicle and camera we need to keep
    /// </summary>
    private float idealVehicleYInCameraSpace;

    /// <summary>
    /// Worked as a virtual buffer for follow position when camera is not at driven below restrictions
    /// </summary>
    private float cameraFollowY = 0;

    /// <summary>
    /// The camera's minimum y position, based on the min y value of the vehicle and the
    /// const vertical distance between them at all times
    /// </summary>
    private float minCameraY;

    /// <summary>
    /// The camera's maximum y position, based on the max y value of the vehicle and the
    /// const vertical distance between them at all times
    /// </summary>
    private float maxCameraY;

    /// <summary>
    /// Restrict vehicle to be somewhere in more playable playable are then camera walk
    /// </summary>
    private float minVehicleY, maxVehicleY;

    /// <summary>
    /// Vertical movement of the vehicle since the previous frame
    /// </summary>
    private float prevFrameDelta;

    /// <summary>
    /// Called on every frame - updates camera's position
    /// </summary>
    void LateUpdate() {

         // Unlike the secret-level camera, this uses the frame time, as it moves the camera once
         // per rendered frame.
         float deltaTime = Time.deltaTime;

        // If vehicle is falling to the abyss, follow it and do nothing else
        if (vehicleController.publicCurrentState >= AvatarStates.AccelerateIntoTube) {
            // The buffer is reset so the smooth follow does not jump when normal play resumes.
            cameraFollowY = vehicleTransform.position.y;

            float cameraTargetY = Mathf.Clamp(vehicleTransform.position.y, minCameraY, maxCameraY);
            cachedTransform.position = new Vector3(cachedTransform.position.x, cameraTargetY, cachedTransform.position.z);
            // The offset is refreshed so later smooth follow starts from where this snap left the
            // camera.
            initialYDelta = cachedTransform.position.y - vehicleTransform.position.y;          
        } else if (vehicleController.publicCurrentState != AvatarStates.Death) {

            //We want to make sure it maintains a certain Y distance with the vehicle

            //Keep track of the vertical distance between the target and the vehicle
            //This dictates the 'Animation curve' value to use - the value sampled on the animation curve will
            //determine how basically how much the camera should KEEP UP with the vehicle
            //(It follows a predefined camera vertical offset jump, given by the animation curve)
            var yDeltaTargetToVehicle = cachedTransform.InverseTransformPoint(vehicleTransform.position).y
                                         - idealVehicleYInCameraSpace;

            // Previously introduced virtual buffer is updated
            prevFrameDelta = vehicleTransform.position.y - prevVehiclePosition.y;
            // The up and down curves let the camera keep up differently on rises and falls, scaled
            // by how far the player is from its ideal screen height.
            if (prevFrameDelta > 0) {
                var animCurveOffsetUp = yOffsetToYMotionUpCurve.Evaluate(yDeltaTargetToVehicle);
                cameraFollowY = Mathf.Clamp(
                    cameraFollowY + prevFrameDelta * animCurveOffsetUp, minVehicleY, maxVehicleY);
            } else if (prevFrameDelta < 0) {
                var animCurveOffsetDown = yOffsetToYMotionDownCurve.Evaluate(yDeltaTargetToVehicle);
                // The buffer is clamped to the vehicle limits, not the camera limits.
                cameraFollowY = Mathf.Clamp(
                    cameraFollowY + prevFrameDelta * animCurveOffsetDown, minVehicleY, maxVehicleY);
            } else {
                // Otherwise, virtual buffer update by constant
                cameraFollowY = Mathf.Clamp(
                    cameraFollowY + deltaTime * yDeltaTargetToVehicle, minVehicleY, maxVehicleY);
            }

            // Actual camera position is lerped by known restrictions
            var newPos = Mathf.Lerp(cachedTransform.position.y, 
                Mathf.Clamp(cameraFollowY + this.initialYDelta, minCameraY, maxCameraY), 12 * deltaTime);

            //Set the position of this camera, such that it keeps up with the vehicle, following a vertical
            //animation offset, as defined in the Unity Editor
            cachedTransform.position = new Vector3(cachedTransform.position.x, newPos,
                transform.position.z);
        }

        //And keep track of the vehicle position at all times (used at next iteration)
        prevVehiclePosition = vehicleTransform.position;
    }
}
