/*
 * Tweens the object from its start position to start plus motionEndCoordinates and back, and draws
 * that path as a gizmo.
 */
using UnityEngine;
using DG.Tweening;

public class DTMoveObjectHelper : MonoBehaviour {
    public Vector3 motionEndCoordinates;
    public Ease easeType = Ease.Linear;
    public float duration = 1f;
    
	// Use this for initialization
	void Start () {
        // Yoyo counts each leg as one loop, so 1000 loops are 500 round trips.
        transform.DOMove(transform.position + motionEndCoordinates, duration)
            .SetEase(easeType)
            .SetLoops(1000, LoopType.Yoyo);
	}

    private void OnDrawGizmos() {
        Gizmos.DrawLine(new Vector3(transform.position.x, transform.position.y), motionEndCoordinates + transform.position);
    }
}
