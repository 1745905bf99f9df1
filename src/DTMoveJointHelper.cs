using UnityEngine;
using DG.Tweening;


public class DTMoveJointHelper : MonoBehaviour {
    public HingeJoint2D joint;

    public float duration = 1f;
    public Vector2 motionEndCoordinates;
    public Ease easeType = Ease.Linear;

    private Vector2 initialAnchor;
    // Use this for initialization
    void Start () {
        initialAnchor = joint.connectedAnchor;

        // Tweens only the x offset from the anchor captured at Start; the y of
        // motionEndCoordinates is ignored, and -1 loops until this object is destroyed.
        DOVirtual.Float(0, motionEndCoordinates.x, duration, updateAnchor)
    .SetEase(easeType)
    .SetLoops(-1, LoopType.Yoyo)
    .SetLink(gameObject);
    }

    void updateAnchor(float xValue) {
        joint.connectedAnchor = new Vector2(initialAnchor.x + xValue, initialAnchor.y);
    }
}
