/*
 * Treats each child of a CageHelper as one interchangeable cage made of link children, and keeps
 * one cage active at a time. Init records every link's local pose once and hides all cages before
 * showing the first. resetCage puts the links back to those poses and re-enables their joints and
 * colliders. unlink disables joints, throws the links with random force and arms a two-second
 * timer, after which Update moves the links to the Cage layer.
 */
using UnityEngine;

/// <summary>
/// Pose of one cage variant's links, stored by child index so that resetCage can restore them.
/// </summary>
public class Cage
{
    public GameObject gameObject;
    public Vector3[] linkInitialPositions;
    public Quaternion[] linkInitialRotations;
}

public class CageHelper : MonoBehaviour
{
    Cage[] cageObjects;
    Cage currentCage;
    int currentCageIndex = -1;
    int playerLayer;
    int cageLayer;
    /// <summary>
    /// True means no layer switch is pending; unlink clears it and Update sets it again after the
    /// delay.
    /// </summary>
    bool didChangeLayer = true;
    float explodeTimeStamp;
    public bool PlayerCage = true;
    [HideInInspector]
    bool didInit = false;
    
    void Awake()
    {
        Init();
    }
    
    public void Init()
    {
        // Called both from Awake and from CageManager, so only the first call builds cageObjects.
        if(didInit)
        {
            return;
        }
        didInit = true;
        
        playerLayer = LayerMask.NameToLayer("Avatar");
        cageLayer = LayerMask.NameToLayer("Cage");
        
        cageObjects = new Cage[this.transform.childCount];
        
        for(var i = 0; i < this.transform.childCount; i++)
        {
            Cage cage = new Cage();
            cage.gameObject = this.transform.GetChild(i).gameObject;
            cage.linkInitialPositions = new Vector3[cage.gameObject.transform.childCount];
            cage.linkInitialRotations = new Quaternion[cage.gameObject.transform.childCount];
            for(var j = 0; j < cage.gameObject.transform.childCount; j++)
            {
                cage.linkInitialPositions[j] = cage.gameObject.transform.GetChild(j).localPosition;
                cage.linkInitialRotations[j] = cage.gameObject.transform.GetChild(j).localRotation;
            }
            cageObjects[i] = cage;
            // All variants start hidden; chooseCage shows the one at currentCageIndex.
            cage.gameObject.SetActive(false);
        }
        
        currentCageIndex = 0;
        chooseCage();
    }
    
    public void ChooseCage(int i)
    {
        // The index must be within cageObjects, or the array access throws.
        cageObjects[currentCageIndex].gameObject.SetActive(false);
        currentCageIndex = i;

        if(cageObjects != null)
        {
            chooseCage();
        }        
    }
    
    void chooseCage()
    {
        currentCage = cageObjects[currentCageIndex];
        currentCage.gameObject.SetActive(true);
    }
    
    public void Unlink()
    {
        unlink(currentCage);
    }
    
    public void ResetCage()
    {
        resetCage(currentCage);
    }
    
    private void resetCage(Cage cage)
    {
        // Builds the pose table first if Init has not run yet.
        Init();
        for(var i = 0; i < cage.gameObject.transform.childCount; i ++)
        {
            Transform link = cage.gameObject.transform.GetChild(i);
            Rigidbody2D rb = link.GetComponent<Rigidbody2D>();
            if(!rb)
            {
                continue;
            }
            
            PlayRandomSoundOnCollision sound = link.GetComponent<PlayRandomSoundOnCollision>();
            if(sound)
            {
                sound.ResetTimesToPlay();
            }
            
            // Velocities are cleared before the pose is restored, so the links don't keep moving
            // from the explosion.
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
            
            link.localPosition = cage.linkInitialPositions[i];
            link.localRotation = cage.linkInitialRotations[i];
        }
        
        // This second pass re-enables colliders and joints only after every link is back in place.
        // It also returns the links to the Avatar layer that switchLayer changed.
        for(var i = 0; i < cage.gameObject.transform.childCount; i ++)
        {
            Transform link = cage.gameObject.transform.GetChild(i);
            
            link.GetComponent<Collider2D>().enabled = true;
            link.gameObject.layer = playerLayer;
            
            HingeJoint2D[] hinges = link.GetComponents<HingeJoint2D>();        
            foreach(var joint in hinges)
            {
                joint.enabled = true;
            }
            
            FixedJoint2D[] fixedJoints = link.GetComponents<FixedJoint2D>();        
            foreach(var joint in fixedJoints)
            {
                joint.enabled = true;
            }
        }
    }
    
    private void unlink(Cage cage)
    {
        // Update moves the links to the Cage layer two seconds after this.
        explodeTimeStamp = Time.time + 2;
        didChangeLayer = false;
        for(var i = 0; i < cage.gameObject.transform.childCount; i ++)
        {   
            // In non-player cages about one link in ten stays attached.
            if(!PlayerCage && Random.value < 0.1f)
            {
                continue;
            }
            Transform link = cage.gameObject.transform.GetChild(i);
            
            HingeJoint2D[] hinges = link.GetComponents<HingeJoint2D>();        
            foreach(var hinge in hinges)
            {
                hinge.enabled = false;
            }
            
            FixedJoint2D[] fixedJoints = link.GetComponents<FixedJoint2D>();        
            foreach(var joint in fixedJoints)
            {
                joint.enabled = false;
            }
            
            // On average half the links lose their collider and stop colliding.
            if(Random.value < 0.5)
            {
                link.GetComponent<Collider2D>().enabled = false;
            }

            Rigidbody2D rb = link.GetComponent<Rigidbody2D>();
            if(!rb)
            {
                continue;
            }
            
            // Random.Range with int arguments excludes the maximum, so the upward force is 250 to
            // 499 and the sideways force is -50 to 49.
            rb.AddForce(Vector2.up * Random.Range(250, 500) + Vector2.right * (Random.Range(0, 100) - 50));
            // Random.Range(-1, 1) returns -1 or 0, so the torque is -25 or 0.
            rb.AddTorque(25 * Random.Range(-1, 1));
        }
    }
    
    private void switchLayer()
    {
        for(var i = 0; i < currentCage.gameObject.transform.childCount; i ++)
        {   
            Transform link = currentCage.gameObject.transform.GetChild(i);
            link.gameObject.layer = cageLayer;
        }
    }
    
    void Update()
    {
        if(!didChangeLayer)
        {
            if(explodeTimeStamp < Time.time)
            {
                didChangeLayer = true;
                switchLayer();
            }        
        }
    }
}
