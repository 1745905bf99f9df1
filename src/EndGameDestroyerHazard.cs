/*
 * Runs an end-game destroyer that shakes while it is moved up, then breaks apart. Init collects
 * the collider, the rotation helper, every child particle system except the explosion one, and the
 * child sprite breakers. ShardSmokeParticleSystem must be set before Init, because Init passes it
 * to each breaker. An Exit-tagged trigger or Explode() turns off the collider, rotation and
 * joints, stops the trails, plays the explosion and breaks the shards one after another. A
 * coroutine then waits for the avatar to be Idle and calls Reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class EndGameDestroyerHazard : MonoBehaviour
{

    [Tooltip("- All particles that are not assigned as explosion are considered smoke \n- custom smoke particles are assigned to shards and move with shards after explosion \n- custom smoke particles that cannot be assigned to shards are turned off after explosion \n- if there are more than 2 custom smoke particles there will be no random smoke particles \n- ALL PARTICLS MUST HAVE PLAY ON AWAKE ON")]
    public ParticleSystem hazardExplosionParticles;
    /// <summary>
    /// Filled by Init with every child ParticleSystem except hazardExplosionParticles. These are
    /// stopped when the destroyer explodes.
    /// </summary>
    private List<ParticleSystem> hazardTrailParticleSystems;
    private Transform initialParent;
    private Vector3 initialPosition;
    private Quaternion initialRotation;
    private Collider2D cachedCollider;
    private Collider2D cachedTrigger;
    /// <summary>
    /// Set by explode and cleared by Reset, so repeated triggers or Explode calls only act once per
    /// run.
    /// </summary>
    private bool           wasHit;
	private IEnumerator    checkForResetCorutine;
	private int            initialSortingOrder;
    private int            numCuts;
    private SpriteBreaker[] spriteBreakers;
    private RotateObjectHelper rotateObjectHelper;
    private Material _spriteBreakerSharedMaterial;
    private GameObject _shardSmokeParticleSystem;


    /// <summary>
    /// Random offsets into the Perlin noise, so each destroyer shakes on its own pattern.
    /// </summary>
    private Vector2 seed;
    /// <summary>
    /// The unshaken local position. MoveUp raises it, and shake places the transform at small
    /// offsets around it.
    /// </summary>
    private Vector3 movingPosition;
    /// <summary>
    /// Set at the end of the staggered shard coroutine and cleared by Reset. While it is set,
    /// MoveUp does nothing.
    /// </summary>
    private bool finishedExploding;
    private bool isShaking;

    private void Awake()
    {
        // Captured before any shaking, so that OnEnable and Reset start from this resting local
        // position.
        initialPosition = transform.localPosition;
        // Each seed component lies in 0..1000 and is added to the noise time input.
        seed = new Vector2(Random.value * 1000, Random.value * 1000);
    }

    public void Init()
    {
        cachedCollider = GetComponent<Collider2D>();

        rotateObjectHelper = gameObject.GetComponent<RotateObjectHelper>();

        hazardTrailParticleSystems = new List<ParticleSystem>();

        var pSystems = transform.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < pSystems.Length; ++i)
        {
            if(pSystems[i] != hazardExplosionParticles)
                hazardTrailParticleSystems.Add(pSystems[i]);
        }

        spriteBreakers = GetComponentsInChildren<SpriteBreaker>();
        foreach (var spriteBreaker in spriteBreakers)
        {

            spriteBreaker.UseSmokeParticlePrefab(_shardSmokeParticleSystem);
            // When more than one trail system exists, no breaker holds particles.
            if (hazardTrailParticleSystems.Count > 1)
            {
                spriteBreaker.canHoldParticles = false;
            }

            // Every breaker gets the same list of trail systems.
            spriteBreaker.Init(hazardTrailParticleSystems);
        }
    }

    [HideInInspector]
    public Material SpriteBreakerSharedMaterial
    {
        get { return _spriteBreakerSharedMaterial; }
        set
        {
            _spriteBreakerSharedMaterial = value;
        }
    }

    [HideInInspector]
    public GameObject ShardSmokeParticleSystem
    {
        get { return _shardSmokeParticleSystem; }
        set { _shardSmokeParticleSystem = value; }
    }

    public void SetGrayscaleFloat(float value)
    {
        foreach (var spriteBreaker in spriteBreakers)
        {
            spriteBreaker.SetGrayscaleFloat(value);
        }
    }

    public void MoveUp(float upDelta)
    {
        //While it is expoding cancel shaky movement
        if (finishedExploding)
            return;

        //get the destroyers new position. theres a "glitch" when it is moved. we need to calculate the next position, instead of doing it on == fixed update.

        movingPosition = new Vector3(movingPosition.x, movingPosition.y + upDelta, movingPosition.z);
        // A speed of 20 and a magnitude of .1 give offsets of roughly ±0.05 on x and y around
        // movingPosition.
        shake(movingPosition, 20, .1f);

    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Exit"))
        {
            explode();
        }
    }

    public void Explode()
    {
        explode();
    }

    void explode()
    {
		// Makes the explosion run once until Reset clears wasHit.
		if ( wasHit )
			return;

		wasHit = true;

        if (cachedCollider != null)
            cachedCollider.enabled = false;

        if (rotateObjectHelper != null)
            rotateObjectHelper.enabled = false;

        // The shards break over a few frames while the rest of explode runs right away.
        StartCoroutine(explodeSpriteBreakersDelayed());

        for (int i = 0, length = hazardTrailParticleSystems.Count; i < length; ++i)
		    hazardTrailParticleSystems[i].Stop();

	    if (hazardExplosionParticles != null)
		    hazardExplosionParticles.Play();

        PrefabSingleton<Grid>.Instance.SoundController.PlayDestroyerExplosion();

        // Joints are turned off so the parts are no longer held together.
        var jointList = GetComponentsInChildren<AnchoredJoint2D>();
        foreach( var joint in jointList )
        {
            joint.enabled = false;
        }

        isShaking = false;

        GlobalVars.ShakeManager.ShakeRumble();
		// The coroutine is stored in a field before it starts. It polls until the avatar is idle
		// and then puts everything back.
		checkForResetCorutine = checkForReset();
		StartCoroutine(checkForResetCorutine);
    }

    IEnumerator explodeSpriteBreakersDelayed()
    {

        float delay = 0;

        // The first breaker explodes at once (delay 0). Each later one waits a random 0–0.05 s, so
        // three breakers finish within about 0.1 s.
        for (int childIndex = 0; childIndex < spriteBreakers.Length; childIndex++)
        {
            yield return new WaitForSeconds(delay);

            spriteBreakers[childIndex].Explode();
            delay = Random.value * .05f;
        }

        finishedExploding = true;

    }

    void OnEnable()
    {
        // explode and Reset both clear isShaking. The next enable therefore restarts
        // movingPosition from initialPosition.
        if (!isShaking)
        {
            movingPosition = initialPosition;
            isShaking = true;
        }
    }

    /// <summary>
    /// Restores the state from before the explosion so the hazard can be triggered again. It does
    /// not touch movingPosition; OnEnable resets that.
    /// </summary>
    public void Reset()
    {
        wasHit = false;
        finishedExploding = false;
        isShaking = false;

        if (cachedCollider != null)
            cachedCollider.enabled = true;

		for (int i = 0, length = hazardTrailParticleSystems.Count; i < length; ++i)
		{
			hazardTrailParticleSystems[i].Stop();
		}
        if (hazardExplosionParticles != null)
        {
            hazardExplosionParticles.Stop();
        }

        foreach (var spriteBreaker in spriteBreakers)
        {
            spriteBreaker.Reset(true);
        }

        transform.localPosition = initialPosition;

        if (rotateObjectHelper != null)
        {
            rotateObjectHelper.enabled = true;
        }

    }

    /// <summary>
    /// Checks the avatar state once per frame, because yield return 0 waits one frame. When the
    /// avatar is Idle it calls Reset and ends.
    /// </summary>
    private IEnumerator checkForReset()
	{
		bool didReset = false;

		AvatarController avatar = GlobalVars.AvatarController;

		while (!didReset)
		{
			if (avatar.publicCurrentState == AvatarStates.Idle)
			{
                Reset();
				didReset = true;
			}
			yield return 0;
		}
	}

    private void shake(Vector3 originalPosition, float speed, float magnitude)
	{		
        // PerlinNoise returns about 0..1. Multiplying by magnitude and subtracting half of it
        // centres the offset on zero. With magnitude .1 the offset is about -0.05..0.05.
        float valueX = Mathf.PerlinNoise(Time.time * speed + seed.x, 0) * magnitude - magnitude / 2;
        float valueY = Mathf.PerlinNoise(Time.time * speed + seed.y, 0) * magnitude - magnitude / 2;
        transform.localPosition = new Vector3(originalPosition.x + valueX, originalPosition.y + valueY, originalPosition.z);
    }
}
