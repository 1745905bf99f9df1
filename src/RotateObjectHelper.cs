/*
 * Spins an object by a per-frame rotation scaled by GlobalVars.MovingObjectsSpeed, applying it
 * only while visible unless alwaysRotate is set.
 */
using UnityEngine;

public class RotateObjectHelper : MonoBehaviour {

	public Vector3 rotation;
	public bool alwaysRotate;
    public bool wobble = true;

    Transform cachedTransform;
	bool isVisible;
	Vector3 virtualRotation;
	// Use this for initialization
	public void Start () {
		cachedTransform = transform;

        if (wobble && cachedTransform.childCount > 0)
            cachedTransform.GetChild(0).Rotate(Random.value * 15, Random.value * 15, 0);

        SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
        if (sr == null) {
            sr = gameObject.AddComponent<SpriteRenderer>();
        }
	}

	void OnBecameVisible() {
		isVisible = true;
	}

	void OnBecameInvisible() {
		isVisible = false;
	}

	// Update is called once per frame
	void Update () {
		// Rotation keeps accumulating while the object is off screen and is applied in one step
		// when it is seen again, so it catches up on the turns it missed.
		virtualRotation += rotation * GlobalVars.MovingObjectsSpeed;
		if(isVisible || alwaysRotate) {
			cachedTransform.Rotate(virtualRotation);
			virtualRotation = Vector3.zero;
        }
	}
}
