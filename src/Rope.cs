using UnityEngine;

/// <summary>
/// The chain a cage hangs from. Sits beside the cage under the cage's root; its children are the
/// chain links unless links are set in the inspector.
/// </summary>
public class Rope : MonoBehaviour
{
    /// <summary>
    /// Found among the root's children when left empty.
    /// </summary>
    public CageHelper cage;
    public Transform[] links;

    Vector3[] linkInitialPositions;
    Quaternion[] linkInitialRotations;
    bool didInit = false;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        // Guarded like CageHelper.Init, as CageManager may reach the rope before its Awake.
        if (didInit)
        {
            return;
        }
        didInit = true;

        if (cage == null)
        {
            cage = transform.parent.GetComponentInChildren<CageHelper>();
        }
        if (links == null || links.Length == 0)
        {
            links = new Transform[transform.childCount];
            for (int i = 0; i < links.Length; i++)
            {
                links[i] = transform.GetChild(i);
            }
        }

        linkInitialPositions = new Vector3[links.Length];
        linkInitialRotations = new Quaternion[links.Length];
        for (int i = 0; i < links.Length; i++)
        {
            linkInitialPositions[i] = links[i].localPosition;
            linkInitialRotations[i] = links[i].localRotation;
        }
    }

    /// <summary>
    /// Breaks every joint of the chain and then the cage itself.
    /// </summary>
    public void Unlink()
    {
        Init();
        setJointsEnabled(false);
        if (cage != null)
        {
            cage.Unlink();
        }
    }

    /// <summary>
    /// Puts the links back in their starting pose at rest, joins them again and rebuilds the cage.
    /// </summary>
    public void ResetRope()
    {
        Init();
        for (int i = 0; i < links.Length; i++)
        {
            Rigidbody2D rb = links[i].GetComponent<Rigidbody2D>();
            if (rb)
            {
                rb.velocity = Vector2.zero;
                rb.angularVelocity = 0;
            }

            PlayRandomSoundOnCollision sound = links[i].GetComponent<PlayRandomSoundOnCollision>();
            if (sound)
            {
                sound.ResetTimesToPlay();
            }

            links[i].localPosition = linkInitialPositions[i];
            links[i].localRotation = linkInitialRotations[i];
        }
        setJointsEnabled(true);

        if (cage != null)
        {
            cage.ResetCage();
        }
    }

    /// <summary>
    /// Moves the root holding both the rope and its cage, keeping its depth.
    /// </summary>
    public void moveToPosition(Vector2 position)
    {
        Transform root = transform.parent;
        root.position = new Vector3(position.x, position.y, root.position.z);
    }

    void setJointsEnabled(bool enable)
    {
        foreach (Transform link in links)
        {
            foreach (Joint2D joint in link.GetComponents<Joint2D>())
            {
                joint.enabled = enable;
            }
        }
    }
}
