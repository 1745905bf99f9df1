/*
 * Runs a proximity bomb. When the player enters its trigger circle a fuse starts, and a timer ring
 * grows from the bomb sprite's size to the full blast range. At the deadline the bomb pushes
 * nearby wall bricks and the player outward. Pushed bricks are remembered so resetBomb can put
 * them back, and the reset fires once the triggering avatar returns to the Idle state. Visibility
 * callbacks from the outline sprite toggle this object's collider at end of frame, and an optional
 * touch callback from the bomb sprite explodes the bomb at once and kills the avatar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BombBehaviour : MonoBehaviour
{
    [Header("Tweakables")]
    public float explosionTimer = 2;
    public float explosionPower = 30;
    private Transform playerTransform;
    private AvatarController avatarController;

    [Space(5)]
    [Header("Required")]
    public Transform bombTimer;
    public GameObject BombSpriteGO;
    public GameObject BombOutlineSpriteGO;
    public ParticleSystem explosion;
    public ParticleSystem bombFuzePS;
    int wallLayerMask;
    private Vector3 bombTimerInitialScale;
    private float explosionRangeRadius;
    private float bombSpriteRadius;
    private float initialTimerScale;
    public bool ExplodeOnTouch;
    bool bombReady = true;
    int playerLayerMask;
    private ShakerManager shaker;
    bool didExplode;
    bool explosionDidHit;
    bool didTrigger;
    /// <summary>
    /// Far in the future, so no deadline is reached before a trigger sets a real one.
    /// </summary>
    float triggerTimestamp = 10000;

    /// <summary>
    /// Bricks pushed by the last explosion. The list is created on the first wall hit and emptied
    /// by resetBomb after each brick is restored.
    /// </summary>
    List<ExplodableBrickHelper> pushedObjectsThatNeedResetting;
    
    // Use this for initialization
    void Awake ()
    {
        // Bit masks for the physics queries in Explode; each has only the named layer's bit set.
        wallLayerMask = 1 << LayerMask.NameToLayer("Wall");
        
        bombTimerInitialScale = bombTimer.localScale;
        // The ring stays invisible until the fuse is lit; FixedUpdate then grows it starting from
        // initialTimerScale.
        bombTimer.localScale = Vector3.zero;
        
        playerLayerMask = 1 <<  LayerMask.NameToLayer("Avatar");
        
        if(ExplodeOnTouch)
        {
            BombSpriteGO.GetComponent<BombTouchedHelper>().onTriggerEnter2DAction = BombTouchedByPlayer;
        }
        
        BombOutlineSpriteGO.GetComponent<DetectBombSpriteVisible>().OnBecameVisibleAction = BombBecameVisible;
        BombOutlineSpriteGO.GetComponent<DetectBombSpriteVisible>().OnBecameInvisibleAction = BombBecameInvisible;
        

        bombSpriteRadius = BombSpriteGO.GetComponent<CircleCollider2D>().radius;
        explosionRangeRadius = gameObject.GetComponent<CircleCollider2D>().radius;
        
        // Fraction of the blast radius that the sprite covers, so the ring starts at the sprite's
        // edge. For a sprite radius of 0.5 and a range radius of 2 it is 0.25.
        initialTimerScale = bombSpriteRadius / explosionRangeRadius;
        
        GameObject shakerObj = GameObject.Find("ScreenShake");
        if(shakerObj)
        {
            shaker = shakerObj.GetComponent<ShakerManager>();
        }
        
        // Starts with the trigger collider disabled until the outline sprite reports it is
        // visible.
        BombBecameInvisible();
    }
    
    void resetBomb()
    {
        // A bomb that has not exploded has nothing to undo.
        if(bombReady)
        {
            return;
        }
        
        explosionDidHit = false;
        didTrigger = false;
        didExplode = false;
        
        // Pushes the deadline far out; didTrigger is false, so FixedUpdate does not count toward
        // it.
        triggerTimestamp = Time.timeSinceLevelLoad + 1000;
        
        BombSpriteGO.SetActive(true);
        BombOutlineSpriteGO.SetActive(true);
        // The timer ring is back as in Awake: shown, at zero scale until the fuse burns.
        bombTimer.gameObject.SetActive(true);
        bombTimer.localScale = Vector3.zero;
        
        bombReady = true;
        
        bombFuzePS.Stop();
        
        if(pushedObjectsThatNeedResetting == null)
        {
            return;
        }
        
        foreach(var item in pushedObjectsThatNeedResetting)
        {
            item.ResetToBeforeExplosion();
        }
        pushedObjectsThatNeedResetting.Clear();
    }
    
    /// <summary>
    /// Uses the avatar captured when the player entered the outer trigger circle.
    /// </summary>
    public void BombTouchedByPlayer()
    {
        Explode();
        avatarController.die();
    }
    
    private void FixedUpdate()
    {
        if(!didExplode)
        {
            if(didTrigger)
            {
                float time = Time.timeSinceLevelLoad;
                if(triggerTimestamp < time)
                {
                
                    Explode();
                }
                else
                {
                    // Progress runs from 0 at trigger time to 1 at the deadline and scales the
                    // ring linearly from initialTimerScale up to its full initial scale. With
                    // explosionTimer 2, one second left and initialTimerScale 0.25, progress is
                    // 0.5 and the factor is 0.25 + 0.5 × 0.75 = 0.625.
                    bombTimer.localScale = bombTimerInitialScale * (initialTimerScale + (1-((triggerTimestamp - time) / explosionTimer)) * (1 - initialTimerScale));
                }
            }
        }
        
        // Once the player who lit the fuse is back to Idle, the bomb and any pushed bricks are
        // restored, whether or not it exploded.
        if(didTrigger && avatarController != null && avatarController.publicCurrentState == AvatarStates.Idle)
        {
            resetBomb();
        }
    }
    
    void Explode()
    {
        // Only an explosion that reached the player blocks later calls; one that missed can run
        // again, for example from the touch callback.
        if(explosionDidHit)
        { 
            return;
        }
            
        didExplode = true;
        
        bombReady = false;
        
        //Push walls
        RaycastHit2D[] hits = Physics2D.CircleCastAll(transform.position, explosionRangeRadius, Vector2.zero, 0, wallLayerMask);
        // CircleCastAll with a zero direction and zero distance returns the Wall-layer colliders
        // that overlap the blast circle.
        for(var i = 0; i < hits.Length; i++)
        {        
            if(pushedObjectsThatNeedResetting == null)
            {
                pushedObjectsThatNeedResetting = new List<ExplodableBrickHelper>();
            }
            
            RaycastHit2D hit = hits[i];
            ExplodableBrickHelper explodableObjectHelper = hit.collider.gameObject.GetComponent<ExplodableBrickHelper>();
            if(explodableObjectHelper)
            {        
                var diff = hit.point - (Vector2)transform.position;
                // The force points from the bomb to the hit point and grows as the hit gets
                // closer. With range 2, distance 0.5 and power 30 its magnitude is 1.5 × 30 = 45.
                var forceFromCentreToPoint = (explosionRangeRadius-hit.distance) * diff.normalized * explosionPower;                
                print(hit.collider.name);
                explodableObjectHelper.AddExplosionForce(new ForceAtPointCointainer(forceFromCentreToPoint, hit.point));
                // Recorded so that resetBomb can call ResetToBeforeExplosion on it.
                pushedObjectsThatNeedResetting.Add(hit.collider.gameObject.GetComponent<ExplodableBrickHelper>());
            }
        }
        
        //Push player        
        if(avatarController != null)
        {
            var diff = playerTransform.position - transform.position;
            // Casts toward the player within the blast radius on the Avatar layer only, so only
            // avatar colliders can be hit.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, playerTransform.position - transform.position, explosionRangeRadius, playerLayerMask);
            if(hit.collider != null && hit.distance < explosionRangeRadius)
            {
                avatarController.addExplosionForceAtPoint((explosionRangeRadius-hit.distance) * diff.normalized * explosionPower, hit.point);
                // Marks the hit, so later Explode calls return early until resetBomb clears the
                // flag.
                explosionDidHit = true;
            }
        }
        
        explosion.Play();
        // Hides the bomb visuals; resetBomb re-enables them.
        BombSpriteGO.SetActive(false);
        BombOutlineSpriteGO.SetActive(false);
        bombTimer.gameObject.SetActive(false);
        bombFuzePS.Stop();
        
        if(shaker)
        {
            shaker.ShakeBomb();
        }        
    }
    
    void drawPlusAtPoint(Vector3 point, Color col)
    {
        Debug.DrawLine(point + new Vector3(-0.5f, 0, 0), point + new Vector3(0.5f, 0, 0), col, 300);
        Debug.DrawLine(point + new Vector3(0, -0.5f, 0), point + new Vector3(0, 0.5f, 0), col, 300);
    }
    
    void _OnDrawGizmosSelected()
    {
    }
    
    void OnTriggerEnter2D(Collider2D collider)
    {
        
        // Only the first Player entry lights the fuse. Later entries are ignored until resetBomb
        // clears didTrigger.
        if(didTrigger || !collider.gameObject.CompareTag("Player"))
        {
            return;
        }
        
        GameObject playerGO = collider.gameObject;
        
        avatarController = playerGO.GetComponent<AvatarController>();
        playerTransform = playerGO.transform;
        
        triggerTimestamp = Time.timeSinceLevelLoad + explosionTimer;
        didTrigger = true;
        bombFuzePS.Play();
    }
    
    void testTriggerBomb()
    {
        // Lights the fuse on a fixed two-second timer without capturing an avatar, so unless one
        // was captured earlier, the player push and the Idle reset are skipped.
        triggerTimestamp = Time.timeSinceLevelLoad + 2;
        didTrigger = true;
        bombFuzePS.Play();
    }
    
    public void BombBecameVisible()
    {
        if(gameObject.activeInHierarchy)
        {
            // Only an active object can start a coroutine, hence the check.
            StartCoroutine(enableOnNextFrame(true));
        }
    }
    
    public void BombBecameInvisible()
    {
        if(gameObject.activeInHierarchy)
        {
            StartCoroutine(enableOnNextFrame(false));
        }
    }
    
    private IEnumerator enableOnNextFrame(bool enable)
    {
        // The collider change waits for the end of the current frame instead of happening inside
        // the visibility callback.
        yield return new WaitForEndOfFrame();
        this.GetComponent<Collider2D>().enabled = enable;
    }
}
