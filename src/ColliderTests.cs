/*
 * A debug helper that draws crosses in the scene view at physics hit and contact points around
 * this object.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

//not used

public class ColliderTests : MonoBehaviour {

    //Used to debug avatar's collider on all sides, when deciding the debug the unconditional death system
    //NOT used now

    void Start() {
    }
    
    void FixedUpdate() {
		// A zero direction and zero distance make the circle cast an overlap test of radius 0.5 at
		// this position; the mask keeps every layer except Avatar.
		var hits = Physics2D.CircleCastAll(transform.position, 0.5f, Vector2.zero, 0, ~(1 << LayerMask.NameToLayer("Avatar")));
        print("hits length: " + hits.Length);
        for (var i = 0; i < hits.Length; i++) {
            var hit = hits[i];
            drawPlusAtPoint(hit.point, Color.red);
        }
    }

    void _OnCollisionEnter2D(Collision2D coll) {
        foreach (ContactPoint2D p in coll.contacts) {
            drawPlusAtPoint(new Vector3(p.point.x, p.point.y, 0), Color.yellow);
        }
    }

    void _OnCollisionStay2D(Collision2D coll) {
        foreach (ContactPoint2D p in coll.contacts) {
            drawPlusAtPoint(new Vector3(p.point.x, p.point.y, 0), Color.magenta);
        }
    }

    void _OnTriggerEnter2D(Collider2D collider) {
    }

    /// <summary>
    /// Draws a cross one unit wide and one unit tall, centred on point, that stays visible for 100
    /// seconds.
    /// </summary>
    private void drawPlusAtPoint(Vector3 point, Color col) {
	    Debug.DrawLine(point + new Vector3(-0.5f, 0.0f, 0.0f), point + new Vector3(0.5f, 0.0f, 0.0f), col, 100.0f);
	    Debug.DrawLine(point + new Vector3(0.0f, -0.5f, 0.0f), point + new Vector3(0.0f, 0.5f, 0.0f), col, 100.0f);
    } 
}
