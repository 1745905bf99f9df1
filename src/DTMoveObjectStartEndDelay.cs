/*
 * Moves the object back and forth between two offsets from the position it was placed at, and
 * raises UnityEvents when each leg begins and ends. Start shifts the object to the start offset.
 * After that, each finished leg starts the other one, so the cycle repeats without end. When
 * moveOnlyOnCamera is set, Update launches the first leg only once the sprite renderer becomes
 * visible.
 */
using UnityEngine;
using DG.Tweening;

public class DTMoveObjectStartEndDelay : MonoBehaviour {
    public Vector3 motionStartCoordinates;
    public Vector3 motionEndCoordinates;

    public bool moveOnlyOnCamera;
    public float moveToEndDuration;
    public float moveToStartDuration;

    public Ease easeType = Ease.Linear;

    public float startDelay = 0;
    public float endDelay = 1;

    public bool reverseParticleEfects = false;
    public UnityEngine.Events.UnityEvent StartBegin;
    public UnityEngine.Events.UnityEvent StartFinish;
    public UnityEngine.Events.UnityEvent EndBegin;
    public UnityEngine.Events.UnityEvent EndFinish;

    private Vector3 startPosition;
    /// <summary>
    /// The position the object was placed at; both motion offsets are measured from it.
    /// </summary>
    private Vector3 initPosition;

    private SpriteRenderer cachedRenderer;
    private bool didStartMoving;

    // Use this for initialization
    void Start () {
        cachedRenderer = GetComponent<SpriteRenderer>();
        initPosition = transform.position;
        startPosition = transform.position + motionStartCoordinates;
        transform.position = startPosition;

        // Swaps the start and end event pairs, so the events tied to the outward leg fire on the
        // return leg, and the other way round.
        if (reverseParticleEfects) {
            var s = StartBegin;
            StartBegin = EndBegin;
            EndBegin = s;

            s = StartFinish;
            StartFinish = EndFinish;
            EndFinish = s;
        }
        
        if(moveOnlyOnCamera == false)
            moveFromStartToEnd();
    }

    private void moveFromStartToEnd() {
        // The end point uses initPosition, not startPosition. For example, with placement at
        // (0,0), a start offset of (0,2) and an end offset of (5,0), the object runs from (0,2) to
        // (5,0).
        transform.DOMove(initPosition + motionEndCoordinates, moveToEndDuration)
            .SetEase(easeType)
            .SetDelay(startDelay)
            .OnStart(onStartToEndStart)
            .OnComplete(onStartToEndComplete);
    }

    private void moveFromEndToStart() {
        transform.DOMove(startPosition, moveToStartDuration)
            .SetEase(easeType)
            .SetDelay(endDelay)
            .OnStart(onEndToStartStart)
            .OnComplete(onEndToStartComplete);
    }

    private void onStartToEndStart() {
        StartBegin.Invoke();
    }
    private void onStartToEndComplete() {
        StartFinish.Invoke();
        moveFromEndToStart();
    }

    void Update() {
        // didStartMoving stops the visibility check from launching a second cycle. isVisible is
        // true when any camera renders the sprite.
        if (cachedRenderer.isVisible && moveOnlyOnCamera && didStartMoving == false) {
            didStartMoving = true;
            moveFromStartToEnd();
        }
    }

    private void onEndToStartStart() {
        EndBegin.Invoke();
    }
    private void onEndToStartComplete() {
        EndFinish.Invoke();
        moveFromStartToEnd();
    }

    

    /// <summary>
    /// Draws a wire box the size of the sprite's bounds, centred on point.
    /// </summary>
    private void drawBounds(Vector3 point, Color col) {
			Gizmos.color = col;
			Gizmos.DrawWireCube(point, transform.GetComponent<SpriteRenderer>().bounds.size); 
		}
}
