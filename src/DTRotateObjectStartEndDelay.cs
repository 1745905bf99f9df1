/*
 * Rotates the object about the z axis through a list of steps, each starting after its own delay,
 * one after another in a cycle.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class RotationParams {
    public float Degrees;
    public float StartDelay;
    public float Duration;
    public Ease EaseType = Ease.Linear;

    public bool LoopFirstRotation = false;
}

public class DTRotateObjectStartEndDelay : MonoBehaviour {
    public RotationParams[] rotations;

    private int rotationIndex = 0;

	// Use this for initialization
	void Start () {
        this.rotate();
	}

    private void rotate() {
        
        // rotations needs at least one entry, or this indexing throws. A plain step chains the
        // next call through OnComplete. A looping step spins forever and adds no callback, so the
        // chain stops there.
        if (!rotations[rotationIndex].LoopFirstRotation)
            transform.DORotate(new Vector3(0, 0, rotations[rotationIndex].Degrees),
                    rotations[rotationIndex].Duration, RotateMode.WorldAxisAdd)
                .SetDelay(rotations[rotationIndex].StartDelay)
                .OnComplete(rotate)
                .SetEase(rotations[rotationIndex].EaseType).
                SetUpdate(UpdateType.Fixed);
        else
            transform.DOBlendableLocalRotateBy(new Vector3(0, 0, rotations[rotationIndex].Degrees),
                    rotations[rotationIndex].Duration, RotateMode.WorldAxisAdd)
                .SetDelay(rotations[rotationIndex].StartDelay)
                .SetLoops(-1).SetEase(rotations[rotationIndex].EaseType)
                .SetUpdate(UpdateType.Normal);

        // The index moves on before the tween ends, so OnComplete reads the next step; with three
        // steps the order is 0, 1, 2, 0.
        if (++rotationIndex > rotations.Length - 1) rotationIndex = 0;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
