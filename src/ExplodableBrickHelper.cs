/*
 * Explodes a brick by turning its kinematic Rigidbody2D into a dynamic one and turning off its
 * collider and joints. For five seconds, FixedUpdate pushes it with a force that fades out, then
 * deactivates the brick. ResetToBeforeExplosion puts it back in its starting place and state.
 * ForceAtPointCointainer carries a force together with the world point where it is applied.
 */
using UnityEngine;

public class ForceAtPointCointainer
{
    public Vector2 Force;
    public Vector2 Point;
    public ForceAtPointCointainer(Vector2 force, Vector2 point)
    {
        Force = force;
        Point = point;
    }
}



public class ExplodableBrickHelper : MonoBehaviour
{
    public bool ResetAtDeath = true;
    public float ForceMultiplier = 1;
    private Vector2 explosionForce;
    private Vector2 explosionPoint;
    private Vector2 currentForce;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Rigidbody2D rigidBody;
    private bool exploded;
    private float explosionEndTime;

    void Start()
    {
        explosionForce = Vector2.zero;
        // The world position and rotation are captured so that a reset returns the brick to where
        // it started.
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        rigidBody = GetComponent<Rigidbody2D>();

        if (rigidBody == null)
        {
            Debug.LogError("There is no rigid body attached to explodable brick named " + name + "!");
        }
    }

    void FixedUpdate()
    {
        if (exploded)
        {
            if (explosionEndTime > Time.time)
            {
                // The lerp factor is 15 × fixedDeltaTime. At a 0.02 s step that is 0.3, so the
                // force keeps 70% of its size each step.
                explosionForce = Vector3.Lerp(explosionForce, Vector3.zero, 15 * Time.fixedDeltaTime);
                currentForce += explosionForce;

                rigidBody.AddForceAtPosition(explosionForce, explosionPoint);
            }
            else
            {
                if (gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public void AddExplosionForce(ForceAtPointCointainer forceAtPoint)
    {
        // Forces from later calls add to the current one, and the point becomes the latest point.
        // Only the first call starts the explosion.
        explosionForce += forceAtPoint.Force * ForceMultiplier;
        explosionPoint = forceAtPoint.Point;
        explode();
    }

    void explode()
    {
        if(exploded)
        {
            return;
        }
        exploded = true;
        // The force is applied for 5 s after the first explosion. After that, FixedUpdate
        // deactivates the brick.
        explosionEndTime = Time.time+5.0f;

        rigidBody.isKinematic = false;
        GetComponent<Collider2D>().enabled = false;

        //Disable all joints
        var anchoredJoints = GetComponentsInChildren<AnchoredJoint2D>();
        foreach(var joint in anchoredJoints)
        {
            joint.enabled = false;
        }
    }

    public void ResetToBeforeExplosion()
    {
        // Does nothing when resets are turned off or the brick has not exploded.
        if(!ResetAtDeath || !exploded)
        {
            return;
        }
        exploded = false;
        explosionEndTime = 0;
        rigidBody.velocity = Vector3.zero;
        rigidBody.angularVelocity = 0;
        rigidBody.isKinematic = true;

        transform.position = initialPosition;
        transform.rotation = initialRotation;
        GetComponent<Collider2D>().enabled = true;
        // Reactivates the brick, since FixedUpdate may have turned it off after the explosion time
        // ran out.
        gameObject.SetActive(true);

        // The joints explode turned off hold the brick again.
        foreach(var joint in GetComponentsInChildren<AnchoredJoint2D>())
        {
            joint.enabled = true;
        }
    }
}
