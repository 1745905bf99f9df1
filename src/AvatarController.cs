/*
 * Drives the player avatar as a StateKitLite state machine over AvatarStates: each state (Idle,
 * Jumping, Sliding, ObliqueSliding, Running, Pause, Death, Finish) has Enter, Tick and Exit
 * methods, and assigning currentState switches between them. Every moving tick first probes the
 * surroundings with an overlap circle cast (getWallTypeIfColliding), which sorts each hit by angle
 * into WallType flags, records the free side and can itself kill the avatar on a close hazard. The
 * tick then writes the rigidbody velocity directly and changes state from those flags or from a
 * tap that TouchPickerUper flags in switchDirection. Hazards route through die, which spends a
 * shield and bounces the avatar back into Jumping instead of dying when one is held. Checkpoint,
 * portal, pause and ad logic share fields such as useCheckpoints, lastCheckpointPosition and
 * canTryToShowAd, and Start must fill the cached references before any state method runs.
 */
using UnityEngine;
using Prime31.StateKitLite;
using System.Linq;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// StateKitLite finds the state methods by the AvatarStates member name plus _Enter, _Tick or
/// _Exit, so renaming a state or one of these methods silently disconnects it.
/// </summary>
public sealed class AvatarController : StateKitLite<AvatarStates>
{

    public Grid GridPrefab;
    public StartElementController startElementController;

    public ShieldMotionController shieldMotionController;

    [HideInInspector]
    public float lastTouchTime = 0.0f;

    /// <summary>
    /// One-shot gate read by showAd: death reopens it, showAd closes it, and portal starts and
    /// secret-level resumes close it so no ad shows on those transitions.
    /// </summary>
    private bool canTryToShowAd = true;
    public bool isInSecretLevel = false;

    [HideInInspector]
    public float currentLevelPlayTime =0;

    [HideInInspector]
    public int wallLayerMask;


    [HideInInspector]
    public int NumberOfDeaths = 0;

    TouchPickerUper touchPickerUper = null;

    SoundController soundController;

    /// <summary>
    /// Stays false until the first jump tap; before that Jumping_Tick returns before any wall check
    /// or velocity change.
    /// </summary>
    bool started = false;
    Collider2D playerCollider;
    GameObject rotatingBackground;
    /// <summary>
    /// Static, so every instance shares it; it stays null when no "ScreenShake" object exists,
    /// which is why each shake call is null-checked.
    /// </summary>
    static ShakerManager screenShake;
    SplatterManager splatterManager;
    PlayerSpriteAnimationController animationController;
    SuperSpriteTrail trail;
    GameUIController gameUIController;
    LevelLoadingManager levelLoadingManager;

    Rigidbody2D cachedRigidbody;
    Transform cachedTransform;
    Transform cachedRotatingBackgroundTransform;

    /// <summary>
    /// Every layer except Avatar and Rope, so casts ignore the avatar's own collider and ropes.
    /// </summary>
    int sphereCastMask;

    /// <summary>
    /// True from StartFromPortalWithAnimation until Idle_Exit; while set, Idle and Pause ticks stop
    /// snapping the avatar to the start element so the entry tween can play.
    /// </summary>
    bool startingFromPortal = false;

    public Vector3 startPosition;
    public Vector3 lastCheckpointPosition;
    public bool useCheckpoints = false;

    /// <summary>
    /// Restored by ResumeFromPause; recorded before currentState becomes Pause.
    /// </summary>
    AvatarStates stateBeforePause;

    public float jumpRotationSpeed = 800f;
    /// <summary>
    /// Position saved on each free-flight and death tick; die uses the difference to the current
    /// position as the splatter direction.
    /// </summary>
    Vector3 lastTransformPosition = Vector3.zero;
    /// <summary>
    /// Extra velocity pushed in by addExplosionForceAtPoint and added to each moving state's
    /// velocity while it decays.
    /// </summary>
    Vector3 explosionForce = Vector3.zero;
    float pointInJump = 0.0f;

    /// <summary>
    /// Ticks spent in the current Jumping state; contacts are ignored for the first 3 and the
    /// secret-level ceiling check needs more than minJumpingFrames.
    /// </summary>
    float jumpingFrames = 0;
    /// <summary>
    /// Per-tick displacement of a jump; velocity is the addition divided by fixedDeltaTime, so
    /// these hold distance per tick, not speed.
    /// </summary>
    float xAddition, yAddition;
    /// <summary>
    /// True on Jumping_Enter and after a ceiling bump; it forces the spin and keeps the trail off
    /// until the next tap clears it.
    /// </summary>
    bool didHitHead = false;
    /// <summary>
    /// Ticks since the last jump tap; the trail is shown only for the first 5.
    /// </summary>
    float trailFrames = 0.0f;
    [Range(0.05f, 10f)]
    public float slidingSpeed = 0.3f;
    [Range(0.05f, 3f)]
    public float obliqueSlidingSpeed = 1.5f;
    [Range(0.05f, 10f)]
    public float runningSpeed = 5.8f;
    float currentSlidingSpeed;
    float currentObliqueSlidingSpeed;
    /// <summary>
    /// Start scales these once, so inspector values are the unscaled ones.
    /// </summary>
    public float gravity = 0.1f, xJumpSpeed = 1.0f, yJumpSpeed = 1.0f;

    /// <summary>
    /// Radius of the wall probe; decisions to leave a surface re-probe at 1.1 times this value
    /// first.
    /// </summary>
    public float wallDetectionRadius = 0.9f;

    /// <summary>
    /// Grace counter letting Running survive one tick with no contact before falling into Jumping.
    /// </summary>
    float runningFramesWithNoCollider;

    public ParticleSystem deathExplosion;
    public ParticleSystem shieldParticle;

    public static float DeathAnimationTime = 1.3f;
    private float deathEndTime = 0.0f;
    /// <summary>
    /// Eased from zero toward 5% of gravity during Death_Tick.
    /// </summary>
    private float deathGravity = 0.0f;

    /// <summary>
    /// With this on, die always goes to useShield and the shield is never used up.
    /// </summary>
    public bool GodMode = false;

    [HideInInspector]
    public bool hasShield = false;

    private float finishEnterTimeStamp;

    /// <summary>
    /// Makes goToNextScene load at most once.
    /// </summary>
    private bool loadingNextScene = false;


    /// <summary>
    /// +1 or -1, the side away from the last hit point; it only changes when the hit lies more than
    /// 0.05 to either side, and starts at 0 until then.
    /// </summary>
    private int currentlyFreeSide;

    const float minJumpingFrames = 1f;

    /// <summary>
    /// Radius of the avatar's CircleCollider2D; a hazard hit point closer than this kills even
    /// though the probe reaches wider.
    /// </summary>
    private float colliderRadious;

    /// <summary>
    /// typeOfContactPoint remembers the last oblique and vertical collider so repeated contact with
    /// the same one carries the IsLastOblique or IsLastVertical flag.
    /// </summary>
    Collider2D lastHorizontal = null, lastOblique = null, lastVertical = null, lastCeiling = null;

    private Vector2 collisionPoint;

    /// <summary>
    /// Starts far above ignoreCollisionDuration so hazards count from the first frame; useShield
    /// resets it to 0, and only Jumping_Tick advances it, giving a 0.2 s window in which hazards
    /// and wall landings are ignored.
    /// </summary>
    private float timeSinceShieldCollision = 60000f;
    private float ignoreCollisionDuration = 0.2f;

    /// <summary>
    /// Counts checkpoints reached that lie more than one unit above the previous one.
    /// </summary>
    public int CheckpointIndex = 0;


    /// <summary>
    /// Caches components and singletons, rescales the physics tuning and sets the initial state
    /// last, after the references the Idle methods use are filled.
    /// </summary>
    private void Start()
    {
        Application.targetFrameRate = 60;
        cachedRigidbody = GetComponent<Rigidbody2D>();
        cachedTransform = GetComponent<Transform>();
        // Bit shift turns the layer index into a one-bit mask.
        wallLayerMask = 1 << LayerMask.NameToLayer("Wall");

        touchPickerUper = gameObject.GetComponent<TouchPickerUper>();
        playerCollider = gameObject.GetComponent<CircleCollider2D>();
        animationController = gameObject.GetComponent<PlayerSpriteAnimationController>();

        // The "Background" child holds the spinning sprite and the trail; a missing child makes
        // this line throw and Start stops here.
        rotatingBackground = gameObject.transform.FindChild("Background").gameObject;
        cachedRotatingBackgroundTransform = rotatingBackground.transform;
        gameUIController = PrefabSingleton<Grid>.Instance.GameUIController;
        levelLoadingManager = PrefabSingleton<Grid>.Instance.LevelLoadingManager;
        trail = rotatingBackground.GetComponent<SuperSpriteTrail>();

        cachedRigidbody.freezeRotation = true;		// disable other rotation setting, otherwise there will be gaps, because of floating point imprecisions
        soundController = PrefabSingleton<Grid>.Instance.SoundController;
        startPosition = transform.position;

        GameObject shakerGO = GameObject.Find("ScreenShake");
        if (shakerGO)
        {
            screenShake = shakerGO.GetComponent<ShakerManager>();
        }
        splatterManager = Object.FindObjectOfType<SplatterManager>();

        shieldMotionController.SetAvatarTransform(transform);

        // Falls back to adding the animation controller on the background child when the avatar
        // itself has none.
        if (!animationController)
        {
            animationController = rotatingBackground.AddComponent<PlayerSpriteAnimationController>();
        }

        //convert speeds from old to new situation with 1.28 higher resolution on an ipad and move speed
        gravity *= 0.78f;
        xJumpSpeed *= 0.774f;
        yJumpSpeed *= 0.774f;


        currentSlidingSpeed = slidingSpeed;
        currentObliqueSlidingSpeed = obliqueSlidingSpeed;
        // Clears the Avatar and Rope bits from an all-ones mask.
        sphereCastMask = ~(1 << LayerMask.NameToLayer("Avatar"));
        sphereCastMask &= ~(1 << LayerMask.NameToLayer("Rope"));
        colliderRadious = GetComponent<CircleCollider2D>().radius;


        initialState = AvatarStates.Idle;

        // Publishes this instance through a static global for other scripts.
        GlobalVars.AvatarController = this;


        currentLevelPlayTime = 0;

        AnalyticsController analyticsController = PrefabSingleton<Grid>.Instance.AnalyticsController;
        if (analyticsController != null)
        {
            analyticsController.StartLevel();
        }

    }

    /// <summary>
    /// Starts the avatar at a tenth of its size, 0.4 above its spot and spun 1000 degrees, then
    /// after a 0.5 s delay tweens position, scale and spin back over 0.5 s with touch and trail off
    /// until it ends.
    /// </summary>
    public void StartFromPortalWithAnimation(Vector3 portalPosition, bool usePosition = false) {
        canTryToShowAd = false;
        startingFromPortal = true;
        trail.enabled = false; //dont create trail from portal to avatar start position.
        touchPickerUper.switchDirection = false;
        touchPickerUper.enabled = false;
        if (usePosition)
        {
            cachedTransform.position = portalPosition;
        }

        // Read after the optional move so the tween lands on the portal position when usePosition
        // is true.
        Vector3 startPositionLocal = cachedTransform.localPosition;
        cachedTransform.localPosition = cachedTransform.localPosition + new Vector3(0, 0.4f, 0);
        cachedTransform.localScale = Vector3.one * 0.1f;
        cachedRotatingBackgroundTransform.localRotation = Quaternion.Euler(0, 0, 1000f);

        float time = 0.5f;
        float delay = 0.5f;
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(delay);
        sequence.Insert(delay, cachedTransform.DOLocalMove(startPositionLocal, time).SetEase(Ease.OutSine));
        sequence.Insert(delay, cachedTransform.DOScale(Vector3.one, time).SetEase(Ease.InSine));
        // Adds -1000 degrees to the +1000 set above, so the background ends at 0 local rotation.
        sequence.Insert(delay, cachedRotatingBackgroundTransform.DOBlendableLocalRotateBy(new Vector3(0, 0, -1000f), time, RotateMode.LocalAxisAdd).SetEase(Ease.OutSine));

        // Appended after the inserted tweens, so it fires once they finish, about 1 s after the
        // call.
        sequence.AppendCallback(() =>
        {
            touchPickerUper.enabled = true;
            trail.enabled = true;
        });

    }



    /// <summary>
    /// Resets the avatar onto the start element or the last checkpoint and may offer an ad; coming
    /// back from Pause it does nothing, so resuming keeps the avatar where it was.
    /// </summary>
    void Idle_Enter()
    {
        if (previousState == AvatarStates.Pause)
        {
            return;
        }
        if (gameUIController != null) gameUIController.AvatarControllerChangedStateToIdle();

        touchPickerUper.resetStartDirection();
        touchPickerUper.switchDirection = false;
        splatterManager.ChangeAllSpriteMatsToNormal();
        animationController.IdleEnter();
        resetPosition();
        cachedRigidbody.freezeRotation = false;//for the animation
        if (useCheckpoints)
        {
            // With checkpoints, the retry screen is shown only when ad removal has not been
            // bought.
            if (gameUIController != null && PrefabSingleton<Grid>.Instance.PlayerPrefsHelper.PurchasedRemoveAds == false)
            {
                gameUIController.changeStateToRetry();
            }

            startElementController.MoveToCheckpointPosition(new Vector2(lastCheckpointPosition.x, lastCheckpointPosition.y));
        }
        else
        {
            // Without checkpoints the avatar returns to the level start and showAd decides whether
            // an ad plays.
            startElementController.MoveToStartPosition();
            showAd();
        }
        trail.isActive = false;
    }

    void Idle_Tick()
    {

        // A tap counts only when there is no UI controller or the UI is in its Play state; the
        // braceless if nests the tap check inside this condition.
        if (gameUIController == null || (gameUIController != null && gameUIController.publicCurrentState == UIStates.Play))
            if (touchPickerUper.switchDirection)
            {
                currentState = AvatarStates.Jumping;
                return;
            }

        // Keeps the avatar glued to the start element, which may be moving or rotating, until a
        // jump begins.
        if (!startingFromPortal)
        {
            cachedTransform.position = startElementController.avatarTransform.position;
            cachedTransform.rotation = startElementController.avatarTransform.rotation;
        }
        if (hasShield)
        {
            shieldMotionController.UpdatePositionForIdle(touchPickerUper.currentDirection);
        }
    }

    /// <summary>
    /// Leaving Idle for Pause skips the start routine; Idle_Enter likewise skips its reset when
    /// coming back from Pause, so pausing on the start element leaves it untouched.
    /// </summary>
    void Idle_Exit()
    {
        if (currentState == AvatarStates.Pause) {
            return; //Only exist Idle when going into a level.
        }
        if (!startingFromPortal)
        {
            // The start element's begin routine runs only for normal starts, not for portal
            // entries.
            startElementController.StartElementBegin();
        }
        soundController.PlayLevelLoopMusic();
        // Clears the rotation copied from the start element and locks it again, undoing the
        // unfreeze Idle_Enter made for the animation.
        cachedTransform.rotation = Quaternion.identity;
        cachedRigidbody.freezeRotation = true;
        startingFromPortal = false;
    }

    /// <summary>
    /// Stops all motion, straightens the sprite and places the avatar on the start element, or on
    /// startPosition when the element has no avatar transform.
    /// </summary>
    void resetPosition()
    {
        cachedRigidbody.velocity = Vector2.zero;
        cachedRigidbody.angularVelocity = 0;
        cachedRotatingBackgroundTransform.rotation = Quaternion.identity;
        if (startElementController.avatarTransform!=null)
            cachedTransform.position = startElementController.avatarTransform.position;
        else
            cachedTransform.position = startPosition;
        explosionForce = Vector3.zero;
    }

    /// <summary>
    /// Only discards a pending tap so the avatar does not jump straight away.
    /// </summary>
    public void ResumeFromCheckpoint()
    {
        touchPickerUper.switchDirection = false;
    }

    /// <summary>
    /// Drops checkpoint progress and sends the start element back to the level start.
    /// </summary>
    public void RestartFromBeginning()
    {
        useCheckpoints = false;

        CheckpointIndex = 0;
        startElementController.MoveToStartPosition();

        touchPickerUper.switchDirection = false;
        showAd();
    }

    /// <summary>
    /// Switching to Idle runs the current state's exit and Idle_Enter, which repositions the
    /// avatar.
    /// </summary>
    public void reset()
    {
        currentState = AvatarStates.Idle;
    }

    void Pause_Enter()
    {
    }

    /// <summary>
    /// While paused from Idle the avatar keeps following the start element, except during a portal
    /// entry.
    /// </summary>
    void Pause_Tick()
    {
        if (previousState == AvatarStates.Idle && !startingFromPortal)
        {
            transform.position = startElementController.avatarTransform.position;
            transform.rotation = startElementController.avatarTransform.rotation;
        }
    }

    void Pause_Exit()
    {
    }

    /// <summary>
    /// Freezes play: it clears any tap, sets the time scale to 0, makes the rigidbody kinematic so
    /// physics no longer moves it, and remembers the state to return to.
    /// </summary>
    public void ChangeStateToPause()
    {
        touchPickerUper.switchDirection = false;
        touchPickerUper.enabled = false;
        touchPickerUper.detectTouch();

        Time.timeScale = 0f;
        cachedRigidbody.isKinematic = true;
        cachedRigidbody.freezeRotation = false;
        cachedRigidbody.velocity = Vector3.zero;
        cachedRigidbody.angularVelocity = 0;
        stateBeforePause = currentState;
        currentState = AvatarStates.Pause;

        animationController.FreezeCurrentAnimation();
    }

    /// <summary>
    /// Undoes ChangeStateToPause in reverse; it is ignored unless the avatar is actually paused.
    /// </summary>
    public void ResumeFromPause()
    {
        if (currentState != AvatarStates.Pause)
            return;

        cachedRigidbody.isKinematic = false;
        cachedRigidbody.freezeRotation = true;
        transform.rotation = Quaternion.identity;
        currentState = stateBeforePause;

        animationController.ResumeCurrentAnimation();
        touchPickerUper.enabled = true;
        Time.timeScale = 1;

    }

    /// <summary>
    /// Gives the avatar an active shield at once and clears any tap made to collect it.
    /// </summary>
    public void StartHoldingShield()
    {
        touchPickerUper.switchDirection = false;
        touchPickerUper.detectTouch();
        hasShield = true;
        soundController.PickupShield();
        shieldMotionController.ShowShield(transform);
    }

    /// <summary>
    /// Additions survive a return from Pause so the jump continues; otherwise the avatar starts the
    /// state with no momentum until a tap.
    /// </summary>
    void Jumping_Enter()
    {
        jumpingFrames = 0;
        if (previousState != AvatarStates.Pause)
            xAddition = yAddition = 0;

        animationController.JumpChangeDirection(currentlyFreeSide);
        animationController.JumpEnter();


        didHitHead = true;
    }

    /// <summary>
    /// Each tick handles a tap, probes walls, then either flies freely or lands on the touched
    /// surface by switching state.
    /// </summary>
    void Jumping_Tick()
    {

        jumpingFrames++;
        trailFrames++;
        touchPickerUper.detectTouch();
        timeSinceShieldCollision += Time.deltaTime;

        if (touchPickerUper.switchDirection) //here the jumping change happens.
        {

            if (isInSecretLevel)
            {
                // In a secret level, something within 1.2 units above the avatar after its first
                // tick reverses the jump direction before it is applied.
                RaycastHit2D hit = Physics2D.Raycast(cachedTransform.position, Vector3.up, 1.2f, sphereCastMask);
                if (hit.collider != null && jumpingFrames > minJumpingFrames)//hit first game object
                {
                    touchPickerUper.currentDirection = -touchPickerUper.currentDirection;
                }
            }

            touchPickerUper.switchDirection = false;
            cachedRigidbody.velocity = Vector3.zero;


            lastTouchTime = Time.time;
            started = true;
            // Example: xJumpSpeed 1.0 becomes 0.774 in Start, giving xAddition 0.00774 per tick
            // times direction; with a fixedDeltaTime of 0.02 that is about 0.39 units per second
            // sideways.
            xAddition = xJumpSpeed * 0.01f * touchPickerUper.currentDirection;
            yAddition = yJumpSpeed * 0.01f;
            soundController.Jump();
            animationController.JumpChangeDirection(touchPickerUper.currentDirection);
            didHitHead = false;
            trailFrames = 0;
        }
        else
        {
            animationController.JumpTick();
        }

        if (!started) { 
            return; //It is called here to check for start tap, then allow for checking colliders.
        }


        // The probe can call die, so the state is checked right after it.
        WallType collisionType = getWallTypeIfColliding(wallDetectionRadius);
        if (currentState == AvatarStates.Death)
        {
            return; // a hazard in reach killed the avatar
        }

        if (HasFlag(collisionType, WallType.Ceiling))
        {
            // A ceiling bump halves sideways motion and keeps only 20% of the upward motion, then
            // flight continues below.
            xAddition = xAddition * 0.5f;
            yAddition = yAddition * 0.2f;
            if (screenShake)
                screenShake.ShakeHeadBump();
            soundController.HitCeiling();
            didHitHead = true; // restart background style
        }

        // Free flight continues with no contact, inside the shield window, during the first 3
        // ticks of the jump, or on a ceiling bump.
        if (collisionType == WallType.None || (timeSinceShieldCollision < ignoreCollisionDuration) || (jumpingFrames < 3) || HasFlag(collisionType, WallType.Ceiling))
        {

            float deltaTime = Time.fixedDeltaTime;
            updateLevelTimer(deltaTime);
            //do regular jumping motion
            xAddition = Mathf.Lerp(xAddition, 0.0f, deltaTime);
            yAddition = Mathf.Lerp(yAddition, 0.0f, deltaTime);


            // Gravity is subtracted as a constant velocity rather than accumulated, so falling
            // speed does not build up.
            Vector2 newVelocity = new Vector2(xAddition * 1 / deltaTime, yAddition * 1 / deltaTime - gravity);
            newVelocity = addExlosionForceToVector(newVelocity); //this adds the lookahead explosion force
            cachedRigidbody.velocity = newVelocity;

            if (hasShield)
            {
                shieldMotionController.UpdatePositionForJumping(touchPickerUper.currentDirection);
            }
            lastTransformPosition = cachedTransform.position;
            if (animationController.canRotate || didHitHead)
            {
                // Spin is proportional to sideways motion; below 0.05 the slow-jump animation and
                // the spin sound stop are triggered.
                cachedRotatingBackgroundTransform.Rotate(new Vector3(0, 0, (-xAddition * jumpRotationSpeed) * 2.0f));
                soundController.JumpRotateStart();
                if (Mathf.Abs(xAddition) < 0.05f)
                {
                    animationController.JumpSlow();
                    soundController.JumpRotateStop(Mathf.Abs(xAddition));
                }
            }
            else
            {
                cachedRotatingBackgroundTransform.rotation = Quaternion.identity; //dont change direction as it will change with hitting wall.
            }

            if ((trailFrames < 5) && !didHitHead)
            {
                trail.isActive = true; //otherwise jump will have a trail.
            }
            else
            {
                trail.isActive = false;
            }
            
            
        }
        else
        {
            // When several flags are set the later checks win, so Horizontal beats Oblique and
            // Oblique beats Vertical.
            if (timeSinceShieldCollision > ignoreCollisionDuration) {
                trail.isActive = false;
                if (HasFlag(collisionType, WallType.Vertical))
                    currentState = AvatarStates.Sliding;
                
                if (HasFlag(collisionType, WallType.Oblique))
                    currentState = AvatarStates.ObliqueSliding;

                if (HasFlag(collisionType, WallType.Horizontal))
                    currentState = AvatarStates.Running;
            
            }
        }
    }

    void Jumping_Exit()
    {
        trail.isActive = false;
    }

    /// <summary>
    /// Removes 15 times fixedDeltaTime of the remaining push per call, for example 30% at 0.02; it
    /// runs once per moving tick, so the push decays only while the avatar moves.
    /// </summary>
    Vector2 addExlosionForceToVector(Vector2 force)
    {
        explosionForce = Vector3.Lerp(explosionForce, Vector3.zero, 15f * Time.fixedDeltaTime);
        return new Vector2(force.x + explosionForce.x, force.y + explosionForce.y);
    }

    /// <summary>
    /// Accumulates the force; successive pushes add up before they decay.
    /// </summary>
    public void addExplosionForceAtPoint(Vector3 force, Vector2 point)
    {
        explosionForce = explosionForce + force;
    }

    /// <summary>
    /// Stops motion and straightens the sprite before the slide animation, which faces away from
    /// the free side.
    /// </summary>
    void Sliding_Enter()
    {
        cachedRigidbody.velocity = Vector3.zero;
        cachedRotatingBackgroundTransform.rotation = Quaternion.identity;

        animationController.SlideEnter(-currentlyFreeSide, previousState == AvatarStates.ObliqueSliding);

        soundController.SlideStart();
        soundController.HitWall();
    }

    /// <summary>
    /// Moves straight down at gravity times slidingSpeed; with the defaults 0.078 times 0.3 gives
    /// about 0.023 units per second.
    /// </summary>
    void doSlidingMotion()
    {


        Vector2 newVelocity = new Vector2(0, -gravity * currentSlidingSpeed);
        updateLevelTimer(Time.deltaTime);

        newVelocity = addExlosionForceToVector(newVelocity);//this adds the lookahead explosion force
        cachedRigidbody.velocity = newVelocity;

        if (hasShield)
        {
            shieldMotionController.UpdatePositionForSliding(currentlyFreeSide);
        }
    }
    /// <summary>
    /// Keeps sliding on a pure vertical contact and otherwise switches to the state matching the
    /// contact; a tap overrides any choice made here.
    /// </summary>
    void Sliding_Tick()
    {
        WallType wallType = getWallTypeIfColliding(wallDetectionRadius);
        if (currentState == AvatarStates.Death)
        {
            return; // a hazard in reach killed the avatar
        }
        // Pointing the direction at the free side makes a tap jump away from the wall.
        touchPickerUper.currentDirection = currentlyFreeSide;
        if (HasFlag(wallType, WallType.Vertical) && !HasFlag(wallType, WallType.Horizontal))
        {
            doSlidingMotion();
        }
        else if (wallType == WallType.None || wallType == WallType.Ceiling)
        {
            // A second probe at 1.1 times the radius keeps the slide going through a brief loss of
            // contact; only when that also finds nothing does the avatar drop into Jumping.
            if (getWallTypeIfColliding(wallDetectionRadius*1.1f) == WallType.None)
            {
                touchPickerUper.currentDirection = -currentlyFreeSide;
                currentState = AvatarStates.Jumping;
            }
            else {
                doSlidingMotion();
            }
        }
        else if (HasFlag(wallType, WallType.Horizontal))
        {
            currentState = AvatarStates.Running;
        }
        else if (HasFlag(wallType, WallType.Oblique))
        {
            currentState = AvatarStates.ObliqueSliding;
        }

        if (touchPickerUper.switchDirection)
        {
            currentState = AvatarStates.Jumping;
        }
        animationController.SlideTick();
    }

    void Sliding_Exit()
    {
        soundController.SlideStop();
    }

    /// <summary>
    /// Tilts the sprite 45 degrees toward the free side and stops all motion before the slope slide
    /// starts.
    /// </summary>
    void ObliqueSliding_Enter()
    {
        cachedRotatingBackgroundTransform.rotation = Quaternion.Euler(0, 0, 45 * currentlyFreeSide); //needed for the boing effect.
        print("Oblique sliding enter");
        animationController.ObliqueSlideEnter(-currentlyFreeSide);
        cachedRigidbody.velocity = Vector3.zero;
        cachedRigidbody.angularVelocity = 0;
        soundController.ObliqueSlideStart();
        soundController.HitWall();
    }

    /// <summary>
    /// Example with speed 1.5 and gravity 0.078: velocity is 0.5 toward the free side and about
    /// -0.117 downward.
    /// </summary>
    void doObliqueSlidingMotion()
    {
        updateLevelTimer(Time.deltaTime);
        Vector2 newVelocity = new Vector2(currentlyFreeSide * (currentObliqueSlidingSpeed / 3), -gravity * currentObliqueSlidingSpeed);
        newVelocity = addExlosionForceToVector(newVelocity);//this adds the lookahead explosion force
        cachedRigidbody.velocity = newVelocity;

        if (hasShield)
        {
            shieldMotionController.UpdatePositionForObliqueSliding(currentlyFreeSide);
        }
    }

    void ObliqueSliding_Tick()
    {

        WallType wallType = getWallTypeIfColliding(wallDetectionRadius);//wall detect radius was 0.09f
        if (currentState == AvatarStates.Death)
        {
            return; // a hazard in reach killed the avatar
        }

        // Only a contact that is oblique and nothing else keeps the plain slope slide; any other
        // mix is re-probed wider.
        WallType filter = WallType.Ceiling | WallType.Horizontal | WallType.Vertical;
        if (HasFlag(wallType, WallType.Oblique) && (wallType & filter) == 0)
        {

            //do regular sliding motion
            doObliqueSlidingMotion();
        }
        else
        {
            wallType = getWallTypeIfColliding(wallDetectionRadius*1.1f);//wall detect radius was 0.09f
            if (wallType == WallType.None)
            {

                currentState = AvatarStates.Jumping;
            }
            else if (HasFlag(wallType, WallType.Horizontal))
            {

                currentState = AvatarStates.Running;
            }
            else if (HasFlag(wallType, WallType.Oblique))
            {
                doObliqueSlidingMotion();
            }
            else if (HasFlag(wallType, WallType.Vertical))
            {
                currentState = AvatarStates.Sliding;
            }
        }

        touchPickerUper.currentDirection = currentlyFreeSide;
        if (touchPickerUper.switchDirection)
        {
            currentState = AvatarStates.Jumping;
        }

        Debug.DrawRay(cachedTransform.position, lastTransformPosition - cachedTransform.position, Color.green, 1000);
        animationController.ObliqueSlideTick();
    }

    void ObliqueSliding_Exit()
    {
        soundController.ObliqueSlideStop();
    }

    /// <summary>
    /// Also moves the avatar 0.05 down toward the floor it just landed on.
    /// </summary>
    void Running_Enter()
    {
        cachedRotatingBackgroundTransform.rotation = Quaternion.identity;
        animationController.ChangeDirection(touchPickerUper.currentDirection);
        animationController.RunEnter();
        soundController.RunStart();
        runningFramesWithNoCollider = 0;
        cachedTransform.position = new Vector3(cachedTransform.position.x, cachedTransform.position.y - 0.05f, cachedTransform.position.z);
    }

    /// <summary>
    /// Runs along a floor, turning around when it meets a wall or slope collider that
    /// typeOfContactPoint did not already remember, and leaves the floor only after the wider probe
    /// confirms it.
    /// </summary>
    void Running_Tick()
    {

        WallType wallType = getWallTypeIfColliding(wallDetectionRadius);//wall detect radius was 0.09f
        if (currentState == AvatarStates.Death)
        {
            return; // a hazard in reach killed the avatar
        }

        if (HasFlag(wallType, WallType.Horizontal))
        {

            if (HasFlag(wallType, WallType.Vertical) && !HasFlag(wallType, WallType.IsLastVertical))
            {
                touchPickerUper.currentDirection = -touchPickerUper.currentDirection;
                animationController.ChangeDirection(touchPickerUper.currentDirection);
                soundController.HitWall();
            }
            else if (HasFlag(wallType, WallType.Oblique) && !HasFlag(wallType, WallType.IsLastOblique))
            {
                touchPickerUper.currentDirection = -touchPickerUper.currentDirection;
                animationController.ChangeDirection(touchPickerUper.currentDirection);
                soundController.HitWall();
            }

            // Sideways speed is runningSpeed in the current direction; the constant downward
            // -gravity keeps the avatar pressed to the floor.
            float newX = runningSpeed * touchPickerUper.currentDirection;
            float newY = -gravity;
            Vector2 newVelocity = new Vector2(newX, newY); //setting the y velocity seems needed to be stable.	
            newVelocity = addExlosionForceToVector(newVelocity);//this adds the lookahead explosion force
            cachedRigidbody.velocity = newVelocity;

            runningFramesWithNoCollider = 0;
            updateLevelTimer(Time.deltaTime);

            if (hasShield)
            {
                shieldMotionController.UpdatePositionForRunning(touchPickerUper.currentDirection);
            }
        }
        else
        {
            wallType = getWallTypeIfColliding(wallDetectionRadius*1.1f);//wall detect radius was 0.09f 
            if (HasFlag(wallType, WallType.Vertical))
            {
                currentState = AvatarStates.Sliding;
                runningFramesWithNoCollider = 0;
            }
            else if (HasFlag(wallType, WallType.Oblique))
            {
                currentState = AvatarStates.ObliqueSliding;
                runningFramesWithNoCollider = 0;
            }
            else if (wallType == WallType.None)
            {
                // Example: the first tick with no contact only counts to 1, and a second one in a
                // row switches to Jumping.
                if (runningFramesWithNoCollider > 0) { 
                    currentState = AvatarStates.Jumping;
                }
                else { 
                    runningFramesWithNoCollider++;
                }
            }
        }

        if (touchPickerUper.switchDirection)
        {
            currentState = AvatarStates.Jumping;
            Debug.Log("touch running -> Jumping");
        }
        Debug.DrawRay(cachedTransform.position, lastTransformPosition - cachedTransform.position, Color.green, 1000);
    }

    void Running_Exit()
    {
        soundController.RunStop();
    }

    /// <summary>
    /// Starts a DeathAnimationTime-long death, disables the collider so no further contacts fire,
    /// and lets the UI or the level loading manager react.
    /// </summary>
    void Death_Enter()
    {
        deathEndTime = Time.time + DeathAnimationTime;
        NumberOfDeaths++;
        deathExplosion.Play();
        deathGravity = 0;

        playerCollider.enabled = false;
        soundController.PlayDeath();
        animationController.die();

        if (gameUIController)
        {
            gameUIController.OnPlayerDied();
        }
        else {
            levelLoadingManager.ResumeLevelBeforeSecretLevel(true);
        }
    }

    /// <summary>
    /// Lets the avatar drift from the bounce set in die while a small gravity eases in, then
    /// returns to Idle once the death time has passed.
    /// </summary>
    void Death_Tick()
    {
        float deltaTime = Time.fixedDeltaTime;
        xAddition = Mathf.Lerp(xAddition, 0.0f, deltaTime);
        yAddition = Mathf.Lerp(yAddition, 0.0f, deltaTime);
        deathGravity = Mathf.Lerp(deathGravity, gravity * 0.05f, deltaTime);


        // Example: with gravity 0.078 the death gravity heads toward 0.0039 per tick, about 0.2
        // units per second downward at a fixedDeltaTime of 0.02.
        Vector2 newVelocity = new Vector2(xAddition * 1 / deltaTime, yAddition * 1 / deltaTime - deathGravity * 1 / deltaTime);

        cachedRigidbody.velocity = newVelocity;

        cachedRotatingBackgroundTransform.Rotate(new Vector3(0, 0, -xAddition * jumpRotationSpeed));

        lastTransformPosition = cachedTransform.position;

        if (deathEndTime < Time.time)
        {
            deathExplosion.Stop(true);
            currentState = AvatarStates.Idle;
        }
    }

    /// <summary>
    /// Restores what the death turned off and clears leftover motion before the next state starts.
    /// </summary>
    void Death_Exit()
    {
        rotatingBackground.GetComponent<Renderer>().enabled = true;
        playerCollider.enabled = true;
        xAddition = yAddition = 0;
        cachedRigidbody.velocity = Vector3.zero;
        cachedRigidbody.angularVelocity = 0;
    }

    /// <summary>
    /// Uses the hazard's own position as the collision point.
    /// </summary>
    public void die(GameObject hazardSpriteGO)//Character death
    {
        die(hazardSpriteGO, hazardSpriteGO.transform.position);
    }
    /// <summary>
    /// Without a hazard there is no splatter and no bounce.
    /// </summary>
    public void die()
    {
        die(null, Vector3.zero);
    }
    /// <summary>
    /// A shield or GodMode turns the hit into a bounce; otherwise the hazard is splattered, the
    /// avatar is pushed away and the Death state begins.
    /// </summary>
    public void die(GameObject hazardSpriteGO, Vector3 collisionPosition)
    {
        if (GodMode || hasShield)
        {
            useShield();
            return;
        }
        if (hazardSpriteGO)
        {
            splatterManager.splatterGO(hazardSpriteGO, collisionPosition, cachedTransform.position - lastTransformPosition);
            // Bounce direction points from the collision point to the avatar; the vertical part is
            // always upward regardless of that direction.
            Vector2 boingDir = (new Vector2(cachedTransform.position.x, cachedTransform.position.y) - new Vector2(collisionPosition.x, collisionPosition.y)).normalized;
            xAddition = boingDir.x * xJumpSpeed * 0.004f;
            yAddition = yJumpSpeed * 0.004f;
        }

        splatterManager.ChangeAllSpriteMatsToGrayscale();

        currentState = AvatarStates.Death;
        // Reopens the ad gate so the following Idle_Enter may offer an ad.
        canTryToShowAd = true;

        if (screenShake)
            screenShake.ShakeDeath();

    }

    /// <summary>
    /// Reverses direction and fakes a tap, so the next Jumping tick launches the avatar away from
    /// the hazard; resetting the timer opens the 0.2 s ignore window.
    /// </summary>
    private void useShield()
    {
        if (!GodMode) hasShield = false;
        shieldMotionController.BreakShield();
        if (screenShake)
            screenShake.ShakeShield();

        soundController.HitShield();

        timeSinceShieldCollision = 0;
        touchPickerUper.currentDirection = -touchPickerUper.currentDirection;
        touchPickerUper.switchDirection = true;
        currentState = AvatarStates.Jumping;
    }

    /// <summary>
    /// Stops the avatar, hides it and its shield, and stamps the time Finish_Tick measures from.
    /// </summary>
    void Finish_Enter()
    {
        AnalyticsController analyticsController = PrefabSingleton<Grid>.Instance.AnalyticsController;
        if (analyticsController != null)
        {
            analyticsController.FinishLevel();
        }

        finishEnterTimeStamp = Time.time;
        cachedRigidbody.velocity = Vector3.zero;
        animationController.HideCharacter();
        shieldMotionController.HideShield();
        soundController.PlayLevelEndFinishOneShot();
    }
    void goToNextScene()
    {
        if (loadingNextScene)
        {
            return;
        }
        loadingNextScene = true;
        Scene currentScene = SceneManager.GetActiveScene();

        // Loads the next build index and wraps to scene 0 after the last one; for example with 5
        // scenes, index 4 loads index 0.
        if (currentScene.buildIndex < SceneManager.sceneCountInBuildSettings - 1)
        {
            SceneManager.LoadScene(currentScene.buildIndex + 1);
        }
        else
        {
            SceneManager.LoadScene(0);
        }

    }

    void Finish_Tick()
    {   //Once the player has finished the level for 2 seconds
        // Once two seconds have passed, this calls the UI every tick.
        if (finishEnterTimeStamp + 2.0f < Time.time && gameUIController != null)
        {
            gameUIController.changeStateToFinish();
        }
    }

    void Finish_Exit()
    {
    }

    public void finish()
    {
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        doCollisionCheck(coll);
    }

    void OnCollisionStay2D(Collision2D coll)
    {
        doCollisionCheck(coll);
    }

    /// <summary>
    /// Relies on the declaration order of AvatarStates: only states declared before Death react to
    /// hazards and exits here.
    /// </summary>
    void doCollisionCheck(Collision2D coll)
    {
        Collider2D collider = coll.collider;
        if (currentState < AvatarStates.Death)
        {
            if (collider.CompareTag("Hazard") && (timeSinceShieldCollision > ignoreCollisionDuration))
            {
                // Uses the first contact point of the collision as the splatter and bounce origin.
                die(collider.gameObject, coll.contacts[0].point);
            }
            else if (collider.CompareTag("Exit"))
            {
                currentState = AvatarStates.Finish;
            }
        }
    }

    /// <summary>
    /// Triggers are sorted by tag; only the first matching tag is handled.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {

        if (collider.CompareTag("Checkpoint"))
        {
            saveCheckpoint(collider.transform);
        }
        else if (collider.CompareTag("Coin"))
        {
            pickupCoin(collider);
        }
        else if (collider.CompareTag("Key"))
        {
            pickupKey(collider);
        }
        else if (collider.CompareTag("Shield"))
        {
            pickupShield(collider);
        }
        else if (collider.CompareTag("SecretLevel"))
        {
            pickupPortal(collider);
        }
    }

    /// <summary>
    /// CircleCastAll with a zero direction and distance acts as an overlap test at the current
    /// position; every hit's WallType is OR-ed together.
    /// </summary>
    WallType getWallTypeIfColliding(float radius = 0.09f)
    {
        RaycastHit2D[] hits = Physics2D.CircleCastAll(cachedTransform.position, radius, Vector2.zero, 0.0f, sphereCastMask);
        WallType result = WallType.None;

        for (int i = 0; i < hits.Length; i++)
        {

            RaycastHit2D hit = hits[i];
            if (hit.collider.CompareTag("Hazard"))
            {
                float distanceToPoint = Vector3.Distance(hit.point, cachedTransform.position);
                // Only hits inside the collider radius kill, and none during the shield window.
                if (colliderRadious > distanceToPoint && timeSinceShieldCollision > ignoreCollisionDuration)
                {
                    die(hit.collider.gameObject, hit.point);
                }

            }

            result = SetFlag(result, typeOfContactPoint(hit));
            drawPlusAtPoint(hit.point, Color.red);
        }


        // Forgets the remembered vertical collider once no vertical contact remains, so touching
        // it again counts as new.
        if (!HasFlag(result, WallType.Vertical))
        {
            lastVertical = null;
        }
        return result;
    }

    /// <summary>
    /// Classifies a hit by the angle between straight down and the direction to the hit point: up
    /// to 20 degrees Horizontal, above 20 Oblique, above 68 Vertical, above 120 Ceiling; for
    /// example a point level to the side is 90 degrees, Vertical.
    /// </summary>
    WallType typeOfContactPoint(RaycastHit2D hit)
    {
        WallType result = WallType.Horizontal;

        float deltaX = cachedTransform.position.x - hit.point.x;
        // Points directly above or below leave the free side unchanged.
        if (Mathf.Abs(deltaX) > 0.05f)
            currentlyFreeSide = (int)Mathf.Sign(deltaX);

        float angle = Vector2.Angle(Vector2.down, hit.point - new Vector2(cachedTransform.position.x, cachedTransform.position.y));

        if (angle > 20)
        {
            result = WallType.Oblique;
            // lastOblique is updated for every hit above 20 degrees, including ones that end up
            // Vertical or Ceiling.
            if (lastOblique == hit.collider)
            {
                result |= WallType.IsLastOblique;
            }
            else
            {
                lastOblique = hit.collider;
            }

        }

        if (angle > 68)
        {
            // Assignment replaces the Oblique flags, so a vertical result never carries
            // IsLastOblique.
            result = WallType.Vertical;
            if (lastVertical == hit.collider)
            {
                result |= WallType.IsLastVertical;
            }
            else if (currentState == AvatarStates.Sliding)
            {
                // A vertical collider is remembered only while Sliding.
                lastVertical = hit.collider;
            }
        }

        if (angle > 120)
        {
            result = WallType.Ceiling;
        }

        return result;
    }

    /// <summary>
    /// Debug cross drawn in the scene view for 3 seconds.
    /// </summary>
    void drawPlusAtPoint(Vector3 point, Color col)
    {
        Debug.DrawLine(point + new Vector3(-0.5f, 0, 0), point + new Vector3(0.5f, 0, 0), col, 3);
        Debug.DrawLine(point + new Vector3(0, -0.5f, 0), point + new Vector3(0, 0.5f, 0), col, 3);
    }

    private void saveCheckpoint(Transform checkpointTr)
    {
        // Example: with the last checkpoint at y 10, one at 10.5 does not raise the index but one
        // at 12 does; the position is stored either way.
        if (checkpointTr.position.y > lastCheckpointPosition.y + 1f)
        {
            CheckpointIndex++;
        }
        lastCheckpointPosition = checkpointTr.position;

        useCheckpoints = true;
    }

    /// <summary>
    /// With checkpoints this is 2.7 below the last checkpoint, otherwise the start height.
    /// </summary>
    public float PlayerRespawnHeight() {
        if (useCheckpoints) {
            return lastCheckpointPosition.y - 2.7f;
        }

        return startPosition.y;
    }

    /// <summary>
    /// A zero vector means no checkpoint was passed, so the previous checkpoint position is kept
    /// and the start element moves there.
    /// </summary>
    public void ResumeAfterSecretLevelWithCheckpoint(Vector3 checkpointPosition)
    {
        canTryToShowAd = false;

        if (checkpointPosition != Vector3.zero)
        {
            lastCheckpointPosition = checkpointPosition;
            useCheckpoints = true;
        }
        startElementController.MoveToCheckpointPosition(new Vector2(lastCheckpointPosition.x, lastCheckpointPosition.y));
    }

    public void EnableCheckpointAtPosition(Vector3 checkpointPosition)
    {
        // Zero again means none, leaving checkpoint state unchanged.
        if (checkpointPosition != Vector3.zero)
        {
            lastCheckpointPosition = checkpointPosition;
            useCheckpoints = true;
        }
    }


    void pickupCoin(Collider2D coinCollider)
    {
        coinCollider.GetComponent<CoinController>().Consume();
        if (gameUIController != null) gameUIController.IncreaseCurrency(1);	// only for visuals, does not affect wallet yet
    }


    void pickupKey(Collider2D keyCollider)
    {
        keyCollider.GetComponent<KeyBehavior>().Consume();
    }

    /// <summary>
    /// A shield that enables on pickup activates at once; otherwise it is only counted in the UI.
    /// </summary>
    void pickupShield(Collider2D collider)
    {
        ShieldPickUpHelper shieldHelper = collider.gameObject.GetComponent<ShieldPickUpHelper>();
        soundController.PickupShield();
        shieldHelper.Consume();

        if (shieldHelper.EnableOnPickUp)
        {
            hasShield = true;
            shieldMotionController.ShowShield(cachedTransform);
        }
        else if (gameUIController != null) gameUIController.IncreaseShield(1);	//only increase shield if it will be stored, otherwise it would wrongly increase the counter in UI
    }

    /// <summary>
    /// Ignored during death; a usable portal pauses the avatar, shrinks and spins it into the
    /// portal, and after 0.5 s hands checkpoint, shield and level info to the level loading
    /// manager.
    /// </summary>
    void pickupPortal(Collider2D collider)
    {
        if (currentState == AvatarStates.Death)
        {
            return;
        }
        SecretLevelPortal portal = collider.gameObject.GetComponent<SecretLevelPortal>();
        // Entering a portal pauses the avatar and then tweens it into the portal. The tweens and the
        // loader call run on unscaled time, as the time scale is 0.
        if (portal.CheckPortal())
        {
            float time = 0.5f;

            portal.UsePortal(false);
            ChangeStateToPause();
            transform.DOMove(collider.transform.position, time).SetEase(Ease.OutSine).SetUpdate(true);
            transform.DOScale(Vector3.one * 0.1f, time).SetEase(Ease.InSine).SetUpdate(true);
            cachedRotatingBackgroundTransform.DOBlendableLocalRotateBy(new Vector3(0, 0, -touchPickerUper.currentDirection * 3000), time, RotateMode.LocalAxisAdd).SetEase(Ease.InSine).SetUpdate(true);
            DOVirtual.DelayedCall(time, () =>
            {
                // The return position passed on is 0.3 below the portal.
                levelLoadingManager.AvatarPickedUpPortal(lastCheckpointPosition, collider.transform.position - new Vector3(0f, 0.3f, 0f), hasShield, portal.LevelInfo, useCheckpoints);
            }, true);
        }
    }

    void updateLevelTimer(float time)
    {
        currentLevelPlayTime += time;
    }

    /// <summary>
    /// Shows at most one ad per opening of canTryToShowAd, and none when the previous state was
    /// Idle or a secret level is being played; the result comes from the UI.
    /// </summary>
    bool showAd()
    {
        if (previousState == AvatarStates.Idle || canTryToShowAd == false || levelLoadingManager.isPlayinSecretLevel)
        {
            return false;
        }

        canTryToShowAd = false;
        if (gameUIController != null)
        {
            return gameUIController.TryToShowAdd();
        }
        return false;
    }

    /// <summary>
    /// Keeps the avatar paused after a level load until StartAfterLevelLoad resumes it.
    /// </summary>
    public void DontStartAfterLevelLoad()
    {
        ChangeStateToPause();
    }

    public void StartAfterLevelLoad()
    {
        ResumeFromPause();
        showAd();
    }

    /// <summary>
    /// Bit flags: the low four are contact kinds, while the IsLast flags mark a contact with the
    /// same collider as before.
    /// </summary>
    enum WallType { None = 0, Ceiling = 1, Oblique = 2, Horizontal = 4, Vertical = 8, IsLastVertical = 16, IsLastOblique = 32, IsLastCeiling = 64 }

    static WallType SetFlag(WallType a, WallType b)
    {
        return a | b;
    }

    static WallType UnsetFlag(WallType a, WallType b)
    {
        return a & ~b;
    }

    /// <summary>
    /// True only when every bit of b is set in a, so testing against None is always true; None
    /// checks compare with == instead.
    /// </summary>
    bool HasFlag(WallType a, WallType b)
    {
        return (a & b) == b;
    }

    static WallType ToogleFlag(WallType a, WallType b)
    {
        return a ^ b;
    }
}
