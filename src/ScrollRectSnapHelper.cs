/*
 * Turns a horizontal ScrollRect into snapping pages. At the end of a drag the target is the
 * nearest page, or the next page in the drag direction for a short, quick flick, and Update eases
 * the scroll toward that target. Page changes are reported through OnDragEnded only when the index
 * actually changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[System.Serializable]
public class OnDragEnded : UnityEvent<int> { }
public class ScrollRectSnapHelper : MonoBehaviour, IEventSystemHandler, IBeginDragHandler, IEndDragHandler {

	public int NumberOfScreens = 3;
	[Tooltip("How fast does it tween to next page when Flick gesture is detected")]
	public float ThrowSpeed = 5.0f;
	[Tooltip("Percent scroll needs to be moved to detect Flick gesture")]
	public float FlickPercentThreshold = 0.05f;
	[Tooltip("Maximum time length from drag begin to drag end to clasify as a Flick gesture")]
	public float FlickTimeThreshold = 0.2f;

    public OnDragEnded OnDragEnded;

    float screenStep, desiredScreenPos;
    bool canAnimate = true;
    float dragStartPos, flickStartTimeStamp;
    [HideInInspector]
    public int CurrentScreenIndex;
	ScrollRect scrollRect;

	float lastHorizontalNormalizedPosition;

    float lastValueChangedTimeStamp;
    bool didCheckForInertialScreenChanged = true;

	void Awake () {
		scrollRect = GetComponent<ScrollRect>();
		// Pages sit at multiples of this step: 3 screens give 0, 0.5 and 1. NumberOfScreens must
		// be 2 or more for the step to be finite.
		screenStep = 1.0f / (NumberOfScreens - 1.0f);
	}
	
	void Update () {

		if(canAnimate) {
    		scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, desiredScreenPos, Time.deltaTime * ThrowSpeed);
		} else {

			// Runs only while canAnimate is false and a post-drag check is pending. After the 0.1
			// s delay it marks the check done once the position stops changing between frames, and
			// until then ChangeScreen(0) rebroadcasts the page nearest the current position.
			if(!didCheckForInertialScreenChanged && lastValueChangedTimeStamp < Time.time) {
				float horizontalNormalizedValue = scrollRect.horizontalNormalizedPosition;
				if(horizontalNormalizedValue == lastHorizontalNormalizedPosition) {
					didCheckForInertialScreenChanged = true;
				} else {
					lastHorizontalNormalizedPosition = horizontalNormalizedValue;
				}
				ChangeScreen(0);
			}
		}
	}

	public void OnBeginDrag(PointerEventData data) {
        canAnimate = false;

		dragStartPos = scrollRect.horizontalNormalizedPosition;
		flickStartTimeStamp = Time.time;
	}
	
	public void OnEndDrag(PointerEventData data) {
        float currentHorizontalPos = scrollRect.horizontalNormalizedPosition;
		int step = Mathf.RoundToInt(currentHorizontalPos / screenStep);
		desiredScreenPos = step * screenStep;

		// Flick example with 3 screens from page 0: dragging to 0.1 within 0.2 s rounds to page 0,
		// but 0.1 exceeds 0.05, so the target becomes 0.5 and the index 1.
		if(Time.time - flickStartTimeStamp < FlickTimeThreshold) {
			if(Mathf.Abs(currentHorizontalPos - dragStartPos) > FlickPercentThreshold) {
				float direction = Mathf.Sign(currentHorizontalPos - dragStartPos);
				desiredScreenPos = Mathf.Clamp01(desiredScreenPos + screenStep * direction);
				step = Mathf.Clamp(CurrentScreenIndex + (int)direction, 0, NumberOfScreens - 1);
			}
		}

        canAnimate = true;
		didCheckForInertialScreenChanged = false;
		lastValueChangedTimeStamp = Time.time + 0.1f;

		BroadcastScreenIndex(step);
	}

	public void ChangeScreen(int direction) {
		int step = Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition / screenStep);
		// The target moves from the previous target, while the index comes from the current
		// position rounded to a page.
		desiredScreenPos = Mathf.Clamp01(desiredScreenPos + screenStep * direction);
		step = Mathf.Clamp(step + direction, 0, NumberOfScreens - 1);

		lastValueChangedTimeStamp = Time.time + 0.1f;
		BroadcastScreenIndex(step);
	}

	public void GoToScreen(int desiredScreen, bool now = false) {
        int step = Mathf.Clamp(desiredScreen, 0, NumberOfScreens - 1);
		desiredScreenPos = step * screenStep;
		// Set before broadcasting, so GoToScreen does not raise OnDragEnded.
		CurrentScreenIndex = step;
		if(now)
			scrollRect.horizontalNormalizedPosition = desiredScreenPos;

		BroadcastScreenIndex(step);
	}

    void BroadcastScreenIndex(int screenIndex) {
		if(CurrentScreenIndex != screenIndex) {
            CurrentScreenIndex = screenIndex;
            OnDragEnded.Invoke(CurrentScreenIndex);
        }
    }
}
