/*
 * Holds a shield pickup's effects and turns the pickup off, either as collected with a burst, or
 * silently.
 */
using UnityEngine;

public class ShieldPickUpHelper : MonoBehaviour {
	
	public bool EnableOnPickUp;
	public ParticleSystem pickupParticleSystem;
	public ParticleSystem sparkParticleSystem;
	
	public bool isConsumed;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void Consume(){
		isConsumed = true;

		gameObject.GetComponent<SpriteRenderer>().enabled = false;
		gameObject.GetComponent<Collider2D>().enabled = false;
		GetComponent<MoveObjectHelper>().enabled = false;
		// Play(true) also starts child particle systems.
		pickupParticleSystem.Play (true);
		sparkParticleSystem.Stop ();
	}

	/// <summary>
	/// Same shutdown as Consume, but without the consumed flag or the pickup burst.
	/// </summary>
	public void Disable(){
		gameObject.GetComponent<SpriteRenderer>().enabled = false;
		gameObject.GetComponent<Collider2D>().enabled = false;
		GetComponent<MoveObjectHelper>().enabled = false;
		sparkParticleSystem.Stop ();
	}
}
