/*
 * Sets up a camera that slowly pans upward. It fits the view to a fixed world width, moves to the
 * level's bottom marker, hides gameplay objects and then rises each frame.
 */
using UnityEngine;

public class RecordPanCamera : MonoBehaviour {
    public float yOffsetDelta = 10;
    public Transform audioListener;
    public float WORLD_WIDTH = 10.8f;
    // Use this for initialization
    void Start() {
        var camera = this.transform.GetComponent<Camera>();

        // Orthographic size is half the visible height: a 1080x1920 screen has ratio 0.5625,
        // height 10.8/0.5625 = 19.2 and size 9.6, so exactly 10.8 units fit across.
        float screenRatio = ((float)Screen.width) / ((float)Screen.height);
        float wantedSize = WORLD_WIDTH / screenRatio;
        camera.orthographicSize = wantedSize / 2;

        var gradient = transform.parent.Find("CameraGradient");
        if (gradient == null) {
            var gradientObject = GameObject.Find("CameraGradient");
            if (gradientObject != null)
                gradient = gradientObject.transform;
        }
        if (gradient != null)
            gradient.parent = transform;

        var dragButton = GameObject.Find("DragToLevelBottom");
        if (dragButton) {
            // The depth is the camera-to-marker distance, so the viewport's bottom centre is found
            // on the marker's plane; the camera then shifts by the gap to sit on the marker.
            var desiredBottomPosition = camera.ViewportToWorldPoint(
                new Vector3(0.5f, 0f, Mathf.Abs(camera.transform.position.z - dragButton.transform.position.z)));
            print("desired screen bottom pos rel to camra:" + desiredBottomPosition);
            var deltaPosition = dragButton.transform.position - desiredBottomPosition;
            transform.position += deltaPosition;
        }

        var yOffsetSampledCamera = GameObject.Find("YOffsetSampledCamera");
        if (yOffsetSampledCamera) {
            yOffsetSampledCamera.SetActive(false);
        }

        var player = GameObject.Find("Player");
        if (player) {
            player.SetActive(false);
            // The listener takes the hidden player's position in camera-local space, so it then
            // moves with the camera.
            audioListener.localPosition = this.transform.InverseTransformPoint(player.transform.position);
        }

        var ropesetup = GameObject.Find("RopeSetup");
        if (ropesetup) {
            ropesetup.SetActive(false);
        }
    }

    void LateUpdate() {
        // 0.03 units per frame, not scaled by deltaTime.
        transform.position += new Vector3(0, 3f / 100f, 0);
    }
}
