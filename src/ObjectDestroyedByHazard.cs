using UnityEngine;
using DG.Tweening;

/// <summary>
/// A break-through piece: when hit it flies away from the hit, spinning, with the brick sound, and
/// is deactivated once out of the way.
/// </summary>
public class ObjectDestroyedByHazard : MonoBehaviour
{
    public float knockDistance = 1.5f;
    public float knockDuration = 0.4f;

    bool wasHit = false;

    public void HitObject(Collider2D collider)
    {
        HitObject(collider.transform.position);
    }

    /// <summary>
    /// Only the first hit counts; a later one finds the piece already on its way out.
    /// </summary>
    public void HitObject(Vector3 hitPosition)
    {
        if (wasHit)
        {
            return;
        }
        wasHit = true;

        // The piece stops taking part in collisions and neighbour checks at once.
        foreach (Collider2D pieceCollider in GetComponents<Collider2D>())
        {
            pieceCollider.enabled = false;
        }

        Vector3 direction = transform.position - hitPosition;
        direction.z = 0;
        // A hit from the piece's own centre sends it straight up.
        if (direction.sqrMagnitude < 0.0001f)
        {
            direction = Vector3.up;
        }
        direction.Normalize();

        Grid grid = Grid.Instance;
        if (grid != null && grid.SoundController != null)
        {
            grid.SoundController.PlayBrickBreakSound();
        }

        float spin = Random.Range(90f, 360f) * -Mathf.Sign(direction.x);
        transform.DORotate(new Vector3(0, 0, spin), knockDuration, RotateMode.WorldAxisAdd);
        transform.DOMove(transform.position + direction * knockDistance, knockDuration).SetEase(Ease.OutQuad).OnComplete(deactivate);
    }

    void deactivate()
    {
        gameObject.SetActive(false);
    }
}
