using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Controls the camera behaviour in the Secret Levels Only
/// </summary>
public class CameraControllerSecretLevel : MonoBehaviour {
    /// <summary>
    /// The horizontal distance between camera and vehicle at game restart - the camera will not go any closer than this distance
    /// </summary>
    public float xOffsetDelta = 10.0f;

    /// <summary>
    /// The vertical offset curve - when the vehicle is moving up, the camera will move up by an amount based on the
    /// distance to the target which is defined by this animation curve
    /// </summary>
    public AnimationCurve xOffsetToYMotionUpCurve;

    /// <summary>
    /// The vertical offset curve - when the vehicle is moving down, the camera will move up by an amount based on the
    /// distance to the target which is defined by this animation curve
    /// </summary>
    public AnimationCurve yOffsetToYMotionDownCurve;

    /// <summary>
    /// Horizontal speed for this camera
    /// </summary>
    public float cameraXSpeed = 0.1f;

    /// <summary>
    /// Cached vehicle transform reference
    /// </summary>
    private Transform vehicleTransform;

    /// <summary>
    /// Cached transform reference
    /// </summary>
    private Transform thisTransform;

    public GameObject vehicleGameObject;

    /// <summary>
    /// The total world width we need to see in screen space at all times
    /// The camera will zoom in/out to display this much on the screen at all times
    /// </summary>
    public float WORLD_WIDTH = 10.8f;

    /// <summary>
    /// We keep this for minor optimization
    /// </summary>
    private AvatarController vehicleController;

    /// <summary>
    /// Initializes this camera
    /// </summary>
    void Awake() {
        //Initialize config
        Camera cam = transform.GetComponent<Camera>();

        // The visible height follows from the fixed world width, e.g. 10.8 wide at 9:16 (0.5625)
        // gives camY 19.2 and orthographicSize 9.6.
        float screenAspectRatio = (float)Screen.width / (float)Screen.height;
        float camY = WORLD_WIDTH / screenAspectRatio;
        cam.orthographicSize = camY / 2.0f;

        //The camera follows an object called CameraGradient, that contains the other child objects
        //attached (stars, etc.), in order to make it coherent
        thisTransform = transform;

        // The gradient is looked up first under the camera's parent, then anywhere in the scene.
        Transform gradientObject = null;
        if (transform.parent != null) {
            gradientObject = transform.parent.Find("CameraGradient");
        }
        if (gradientObject == null) {
            var go = GameObject.Find("CameraGradient");
            if (go) {
                gradientObject = go.transform;
            }
        }

        if (gradientObject != null) {
            // Reparenting makes the gradient and its children move with the camera.
            gradientObject.parent = transform;
        } else {
            Debug.LogError("Camera gradient missing!");
        }

        if (!vehicleGameObject) {
            vehicleGameObject = GameObject.Find("Player");
        }
        // Throws if no object named "Player" exists and none was assigned.
        vehicleController = vehicleGameObject.GetComponent<AvatarController>();
        vehicleTransform = vehicleGameObject.transform;

        //Used for movement
        initialVehicleXInCameraSpace = 0f;
        // The camera starts at world x zero regardless of where it was placed.
        cameraFollowXPos = 0;
    }

    public bool followPlayer;
    /// <summary>
    /// Runs after movement so the camera reads the player's final position for this frame.
    /// </summary>
    void LateUpdate () {
        if(!followPlayer)
            goForward();
        else
            followPlayerPosition();
    }
    /// <summary>
    /// The initial x position of the vehicle in the camera's space
    /// </summary>
    private float initialVehicleXInCameraSpace;
    /// <summary>
    /// Used to place the camera centered under the vehicle, and the small-jumps up and down given
    /// by the user-defined animation curve
    /// </summary>
    private float cameraFollowXPos;

    /// <summary>
    /// Advances the camera's position on the X axis on every frame inside a secret level
    /// </summary>
    void goForward() {

        // The fixed step is used even though this runs in LateUpdate, so the speed does not vary
        // with frame rate.
        float dt = Time.fixedDeltaTime;

        // On death the camera stops moving, as the position is left untouched.
        if (vehicleController.publicCurrentState != AvatarStates.Death) {

            //Move the camera on the X axis forwards by a constant amount
            float constantDelta = cameraXSpeed*dt;

            //Also move the camera on the X axis, and a bit on the Y axis according
            //to the user-defined animation curve and the distance between the distance between the vehicle and
            //the position this camera should be at (downwards, relative to the camera)
            float xDelta
                = (transform.InverseTransformPoint(vehicleTransform.position).x - initialVehicleXInCameraSpace)/
                   xOffsetDelta;

            //Determine and set this camera's Y-offset (jumping)
            float yAnimationOffset = xOffsetToYMotionUpCurve.Evaluate(xDelta);

            //Lerp this camera's current x position to the determined position (jump if yAnimationOffset > 0)
            cameraFollowXPos = Mathf.Lerp(cameraFollowXPos, cameraFollowXPos + constantDelta + yAnimationOffset, dt * 23);
            // Only x is written; the y and z set in the scene are kept.
            thisTransform.position = new Vector3(cameraFollowXPos, thisTransform.position.y, thisTransform.position.z);
        }
    }

    /// <summary>
    /// Advances the camera's position on the X axis on every frame inside a secret level
    /// Camera is following the player
    /// </summary>
    void followPlayerPosition() {

        // The fixed step is used here as well, independent of the render frame time.
        float dt = Time.fixedDeltaTime;

        // On death the camera stays where it is.
        if (vehicleController.publicCurrentState != AvatarStates.Death) {

            //Move the camera on the X axis forwards by a constant amount
            var constantDelta = cameraXSpeed * dt;

            //Also move the camera on the X axis, and a bit on the Y axis according
            //to the user-defined animation curve and the distance between the distance between the vehicle and
            //the position this camera should be at (downwards, relative to the camera)
            var xDelta
                = (transform.InverseTransformPoint(vehicleTransform.position).x - initialVehicleXInCameraSpace) /
                   xOffsetDelta;

            //Determine and set this camera's Y-offset (jumping)
            var yAnimationOffset
                = xOffsetToYMotionUpCurve.Evaluate(Mathf.Abs(xDelta)) * Mathf.Sign(xDelta);

            //Lerp this camera's current x position to the determined position (jump if yAnimationOffset > 0)
            cameraFollowXPos = Mathf.Lerp(cameraFollowXPos, cameraFollowXPos + constantDelta + yAnimationOffset, dt * 23 * Mathf.Abs(xDelta));
            // Only x changes; y and z stay as placed.
            thisTransform.position = new Vector3(cameraFollowXPos, thisTransform.position.y, thisTransform.position.z);
        }
    }

}
