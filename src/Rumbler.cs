using UnityEngine;

public class Rumbler : MonoBehaviour {

    public ShakerManager shakeManager;
    public float rumbleInterval = 1f;

    float nextRumbleTime;

	// Use this for initialization
	void Start () {
        nextRumbleTime = Time.time + rumbleInterval;
	}
	
	// Update is called once per frame
	void Update () {
        if (Time.time > nextRumbleTime) {
            // The next rumble is timed from when this one fired, so slow frames push later rumbles
            // back rather than catching up.
            nextRumbleTime = Time.time + rumbleInterval;
            shakeManager.ShakeRumble();
        }
	}
}
