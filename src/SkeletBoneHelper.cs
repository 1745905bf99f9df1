using UnityEngine;

public class SkeletBoneHelper : MonoBehaviour {
	
	public SkeletHelper skeletHelper;

	void OnCollisionEnter2D(Collision2D collision) 
	{
		// Only the Player triggers this. The collider is then disabled, so each bone reacts once.
		if(collision.collider.gameObject.CompareTag("Player")){
			// let skelet explode
			skeletHelper.Explode();

			// disable collider of bone
			gameObject.GetComponent<Collider2D>().enabled = false;

			// add force to it, and torque
			Rigidbody2D rigidBody2D = gameObject.GetComponent<Rigidbody2D>();
			rigidBody2D.AddForce(Vector2.up * Random.Range(0f, 0.01f) + Vector2.right * Random.Range(-0.01f, 0.01f));
			// Integer Random.Range(-1, 1) returns -1 or 0, so the torque is -0.003 or zero.
			rigidBody2D.AddTorque(0.003f * Random.Range(-1, 1));
		}
	}
}
