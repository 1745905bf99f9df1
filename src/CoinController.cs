using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Controls a single coin (collectible), by employing simple small-scale animations.
/// </summary>
public class CoinController:MonoBehaviour {

    /// <summary>
    /// Minimum time between coin animation frames
    /// </summary>
    public float minAnimDelay = 1.0f;
    /// <summary>
    /// Maximum time between coin animation frames
    /// </summary>
    public float maxAnimDelay = 3.0f;

    /// <summary>
    /// Particles to be played at consumption
    /// </summary>
    public ParticleSystem coinParticleSystem;

    /// <summary>
    /// Used to determine whether the coins have been consumed and removed
    /// </summary>
    public bool isConsumed = false;

    /// <summary>
    /// Saves the time this isntance should take another animation frame
    /// </summary>
    private float animationDelayStamp;

    /// <summary>
    /// Used to hold the time between this instance's animation frames
    /// </summary>
    private float animationDelay;

    /// <summary>
    /// Keep a referece to this instance's unity 'Animator'
    /// </summary>
    private Animator animator;

    //The 2 coin animations: one with 6 frames, one with 8 frames
    private const string k6Frames = "Coin 6 frames";
    /// <summary>
    /// The 6-frame clip is unused here; every play call uses the 8-frame clip.
    /// </summary>
    private const string k8Frames = "Coin 8 frames";

    private AudioSource audioSource;

    void Start()
    {

        // Needs an Animator, an AudioSource, a SpriteRenderer, a Collider2D and a MoveObjectHelper
        // on this object for the calls below.
        animator = GetComponent<Animator>();

        //Initialize the coin animation, but don't forward it to a frame yet
        animator.Play(k8Frames, 0, 0);
        // Playing at time 0 at speed 0 shows the first frame without running the clip.
        animator.speed = 0;


        //Generate a random delay between 2 animation frames
        animationDelay = Random.Range(minAnimDelay, maxAnimDelay);

        //Record the delay point from now on (since a random delay also happens from the beginning)
        animationDelayStamp = Time.time + animationDelay;

        audioSource = GetComponent<AudioSource>();
    }
	

    /// <summary>
    /// Called each frame - animates the coin at random times
    /// </summary>
    void Update() {

        //Determine whether the current time is after the delay point
        if (animationDelayStamp < Time.time) {
            //If so, restart that point in time to the future (via a random delay calculation)
            animationDelayStamp = Time.time + animationDelay;

            //Play an animation frame at that moment
            animator.speed = 1;
            animator.Play(k8Frames, 0, 0);
        }
    }

    /// <summary>
    /// Called when this instance has been consumed (the main character floats above it,
    /// but doesn't hit into it)
    /// 
    /// </summary>
    public void Consume() {

        //Keep consumption status flag
        isConsumed = true;

        //Play the sound
        audioSource.Play();

        //Disable physical aspecs of this coin: rendering, collisions, movement
        this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        // Turning off the collider prevents a second collection.
        this.gameObject.GetComponent<Collider2D>().enabled = false;
        // The object stays active so the sound and particles can finish playing.
        this.GetComponent<MoveObjectHelper>().enabled = false;

        //Play consumption particle effects
        coinParticleSystem.Play(true);
    }


    /// <summary>
    /// Hides the coin like Consume but without sound, particles or setting isConsumed.
    /// </summary>
    public void Disable() {
        this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
        this.gameObject.GetComponent<Collider2D>().enabled = false;
        this.GetComponent<MoveObjectHelper>().enabled = false;
    }
}
