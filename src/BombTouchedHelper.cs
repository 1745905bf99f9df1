/*
 * Forwards trigger entries by objects tagged Player to the callback that a bomb assigns. It also
 * switches the first two of this object's 2D colliders on and off as its renderer enters and
 * leaves a camera's view.
 */
using UnityEngine;

public class BombTouchedHelper : MonoBehaviour 
{
    public System.Action onTriggerEnter2DAction;
    Collider2D[] cachedColliders;
    // Use this for initialization
    void Awake()
    {
        cachedColliders = GetComponents<Collider2D>();
    }
    
    void OnTriggerEnter2D(Collider2D collider)
    {
        if(onTriggerEnter2DAction == null)
        {
            return;
        }
        
        if(collider.gameObject.CompareTag("Player"))
        {
            onTriggerEnter2DAction();
        }
        
    }
    
    void OnBecameVisible()
    {
        // Assumes this object has at least two Collider2D components.
        cachedColliders[0].enabled = true;
        cachedColliders[1].enabled = true;
    }
    
    void OnBecameInvisible()
    {
        cachedColliders[0].enabled = false;
        cachedColliders[1].enabled = false;
    }
}
