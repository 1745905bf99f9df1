/*
 * Counts player trigger entries and breaks the object once its hits run out, then knocks nearby
 * breakables on the Wall layer. Each player entry lowers the hit counter, and a 0.1 s coroutine
 * cooldown ignores further entries while hits remain. On breaking, break-through objects pass the
 * hit to an ObjectDestroyedByHazard component that Start adds if it is missing; other objects
 * deactivate after a short delay. Neighbours found by a circle cast are nudged and tilted on their
 * first bump and deactivated on the second.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Must be set to trigger
/// </summary>
public class BreakableItemHelper : MonoBehaviour
{
    public int NumberOfHits = 3;
    public bool isBreakThrough = false;
    public float breakNeighboursRadious = .3f;

    float numberOfHitsLeft;
    int wallLayerMask = 0;

    bool wasBumped = false;
    bool waitingForCurrentCollisionToEnd = false;
    ObjectDestroyedByHazard objectDestroyedByHazard;

    Collider2D cachedTriggerCollider = null;

    void Start()
    {
        // Only colliders on the Wall layer can be found by breakNeighbours.
        wallLayerMask = 1 << LayerMask.NameToLayer("Wall");

        if (isBreakThrough)
        {
            objectDestroyedByHazard = this.GetComponent<ObjectDestroyedByHazard>();
            if (!objectDestroyedByHazard)
            {
                objectDestroyedByHazard = this.gameObject.AddComponent<ObjectDestroyedByHazard>();
            }
        }

        numberOfHitsLeft = NumberOfHits;
    }

    public bool IsBroken()
    {
        // A disabled or deactivated object also counts as broken, for example after deactivate has
        // run.
        return (numberOfHitsLeft <= 0 || !isActiveAndEnabled);
    }

    IEnumerator resetAfterTriggerEnter()
    {
        // Polls every frame until 0.1 seconds of game time have passed.
        float time = Time.time + 0.1f;
        while (time > Time.time)
        {
            yield return 0;
        }
        waitingForCurrentCollisionToEnd = false;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (waitingForCurrentCollisionToEnd || !collider.CompareTag("Player"))
        {
            return;
        }
        numberOfHitsLeft--;
        if (numberOfHitsLeft <= 0)
        {
            if (isBreakThrough)
            {
                if (objectDestroyedByHazard != null)
                {
                    objectDestroyedByHazard.HitObject(collider);
                }
            }
            else
            {
                Invoke("deactivate", 0.1f);
            }

            breakNeighbours();
        }
        else
        {
            // Reached only while hits remain: with NumberOfHits 3, the first entry leaves 2 and
            // starts the cooldown.
            waitingForCurrentCollisionToEnd = true;
            StartCoroutine(resetAfterTriggerEnter());
        }
    }

    private void breakNeighbours()
    {
        // A zero distance with a zero direction turns the cast into an overlap test of a circle
        // with this radius.
        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, breakNeighboursRadious, Vector2.zero, 0, wallLayerMask);

        foreach (RaycastHit2D hit in hits)
        {
            BreakableItemHelper helper = hit.collider.gameObject.GetComponent<BreakableItemHelper>();
            if (helper)
            {
                helper.NeighbourBumpInPointFromTransform(hit.point, transform.position);
            }
        }
    }

    public void NeighbourBumpInPointFromTransform(Vector2 collisionPoint, Vector3 colliderPosition)
    {
        if (isBreakThrough)
        {
            // Relies on Start having found or added this component.
            objectDestroyedByHazard.HitObject(colliderPosition);
        }
        else
        {
            if (!wasBumped)
            {
                wasBumped = true;
                Vector2 bumpDistance = collisionPoint - (Vector2)colliderPosition;
                // The offset points from the breaking object toward the hit point and has a length
                // between 0.05 and 0.1.
                Vector2 bumpVector = bumpDistance.normalized * (Random.value * 0.05f + 0.05f);
                // Picks the tilt direction from which side of this object the breaking object lies
                // on.
                float sign = Mathf.Sign(colliderPosition.x - transform.position.x);
                this.transform.localPosition = new Vector3(
                    transform.localPosition.x + bumpVector.x,
                    transform.localPosition.y + bumpVector.y,
                    transform.localPosition.z
                    );
                this.transform.localRotation = transform.localRotation * Quaternion.Euler(
                    0f,
                    0f,
                    Random.Range(0.5f, 3f) * sign
                    );
            }
            else
            {
                // A second bump removes the object.
                Invoke("deactivate", 0.05f);
            }
        }
    }

    void deactivate()
    {
        this.gameObject.SetActive(false);
    }
}
