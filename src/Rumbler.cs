using UnityEngine;

public class Rumbler : MonoBehaviour {

    public ShakerManager shakeManager;
    public float rumbleInterval = 1f;

    float timeStamp;

	// Use this for initialization
	void Start () {
        timeStamp = Time.time + rumbleInterval;
	}
	
	// Update is called once per frame
	void Update () {
        if (Time.time > timeStamp) {
            timeStamp = Time.time + rumbleInterval;
            shakeManager.ShakeRumble();
        }
	}
}
