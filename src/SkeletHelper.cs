/*
 * Makes a jointed skeleton fall apart: each direct child gets a bone helper that calls Explode,
 * which frees most joints.
 */
using UnityEngine;

public class SkeletHelper : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Visit all bones and listen for hit with player
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild (i);
			// Each bone reports player collisions back to this skeleton.
			SkeletBoneHelper skeletBoneHelper = child.gameObject.AddComponent<SkeletBoneHelper> ();
			skeletBoneHelper.skeletHelper = this;
		}
	}

	public void Explode(){
		unlink ();
	}
	
	private void unlink() {

		// remove all joint connectors
		for (int i = 0; i < transform.childCount; i++) {
			// About one bone in ten keeps its joints, so some parts stay attached; each Explode
			// call rerolls this.
			if(Random.value < 0.1f){
				continue;				
			}
			
			Transform child = transform.GetChild (i);
			
			HingeJoint2D[] hinges = child.GetComponents<HingeJoint2D>();
			foreach(HingeJoint2D hinge in hinges){
				hinge.enabled = false;
			}
			FixedJoint2D[] fixedJoints = child.GetComponents<FixedJoint2D>();
			foreach(FixedJoint2D fixedJoint in fixedJoints){
				fixedJoint.enabled = false;
			}
		}				
	}


}
