using UnityEngine;

public class CameraControllerResort : MonoBehaviour {
    
	public GameObject flow_target;
	private SpringJoint2D spring;
    private Transform vehicleTransform;
    private Vector3 delta;

    private void Awake() {
        vehicleTransform = GameObject.Find("Player").transform;
        // The offset is taken against the flow target, which sits 0.005 units above the camera, so
        // in FixedUpdate the target stays there against the player and the spring at zero distance
        // holds the camera by it.
        delta = transform.position - vehicleTransform.position + new Vector3(0f, 0.005f,0f);
        flow_target.transform.position = transform.position + new Vector3(0f, 0.005f, 0f);
        spring = gameObject.GetComponentInChildren<SpringJoint2D>();
        spring.connectedBody = flow_target.GetComponent<Rigidbody2D>();
        // With zero rest distance the spring pulls the camera straight onto the flow target.
        spring.distance = 0f;
    }

	void FixedUpdate () {
	    // X is fixed at zero plus the offset, so the target tracks only the player's height and
	    // depth.
	    flow_target.transform.position = new Vector3( 0f, vehicleTransform.position.y, vehicleTransform.position.z) + delta;
	}
}
