/*
 * Drives the player character's Animator and head sprite. Movement code calls the Enter methods to
 * jump straight to an animator state and the direction methods to mirror the sprite, and polls
 * JumpTick to learn when rotation is allowed. The animator controller is chosen from
 * PlayerPrefsHelper.AvatarId.
 */
using UnityEngine;

public class PlayerSpriteAnimationController : MonoBehaviour {

    public SpriteRenderer headSpriteRenderer;

    public Animator animator;

    //animator state names
    private const string kJumpAnim = "Jump";
    private const string kJumpSlowAnim = "JumpSlow";
    private const string kJumpEnterAnim = "JumpEnter";
    private const string kJumpRotationAnim = "JumpRotation";

    private const string kSlideAnim = "Slide";
    private const string kObliqueSlideAnim = "ObliqueSliding";

    private const string kDieAnim = "Die";

    private const string kIdleAnim = "Idle";
    private const string kRunAnim = "Run";

    private const string kEpmtyAnim = "Empty";

    [Range(0.2f, 1f)]
    public float timeScale = 1f;
    public bool canRotate;

    float slideFrameRate = 9f;

    /// <summary>
    /// If no Animator is assigned, one is added and the head renderer is taken from this object;
    /// the avatar's controller is applied only when CharacterPersistenceHelper exists.
    /// </summary>
    void Awake() {

        if (!animator) {
            animator = gameObject.AddComponent<Animator>();
            headSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        }

        if (CharacterPersistenceHelper.instance) {
            animator.runtimeAnimatorController = CharacterPersistenceHelper.instance.getCharacterWithId(PlayerPrefsHelper.AvatarId).CharacterAvatarAnimation;
        }

        animator.Play(kIdleAnim);
    }

    void Update() {

        // Sets the global Time.timeScale every frame, so this slider (0.2 to 1) overrides any time
        // scale set elsewhere.
        Time.timeScale = this.timeScale;
    }

    public void IdleEnter() {

        if (!headSpriteRenderer.enabled)
            headSpriteRenderer.enabled = true;

        animator.Play(kIdleAnim);
    }

    public void ChangeDirection(int direction) {

        // Any direction other than 1, e.g. -1, mirrors the sprite.
        headSpriteRenderer.flipX = direction != 1;
    }


    public void JumpEnter() {

        animator.Play(kJumpEnterAnim);
        canRotate = false;
    }


    public void JumpChangeDirection(int direction) {

        // Restarts Jump from its beginning unless JumpEnter is still playing, so a direction
        // change does not cut the entry animation short.
        if (!animator.GetCurrentAnimatorStateInfo(0).IsName(kJumpEnterAnim))
            animator.Play(kJumpAnim, -1, 0);

        ChangeDirection(direction);
        canRotate = false;
    }

    public void JumpTick() {

        // canRotate becomes true only while JumpRotation plays; JumpEnter and JumpChangeDirection
        // reset it.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(kJumpRotationAnim)) {
            canRotate = true;
        }

    }

    public void JumpSlow() {

        animator.Play(kJumpSlowAnim, -1, 0);
    }

    public void RunEnter() {

        animator.Play(kRunAnim);
    }

    public void RunTick() {

    }

    public void SlideEnter(int direction, bool fromOblique = false) {

        // The start offset is a fraction of the clip: 1.3/9 ≈ 0.14 when coming from an oblique
        // slide, 3/9 ≈ 0.33 otherwise.
        if (fromOblique)
            animator.Play(kSlideAnim, -1, 1 / slideFrameRate * 1.3f); //skip this many frames on start
        else
            animator.Play(kSlideAnim, -1, 1 / slideFrameRate * 3); //skip 3 frames

        ChangeDirection(direction);
    }

    public void SlideTick() {

    }

    public void ObliqueSlideEnter(int direction) {

        animator.Play(kObliqueSlideAnim);
        ChangeDirection(direction);
    }

    public void ObliqueSlideTick() {

    }


    public void die() {

        animator.Play(kDieAnim);
    }

    public void HideCharacter() {

        headSpriteRenderer.enabled = false;
    }


    public void FreezeCurrentAnimation() {

        // Speed 0 halts the current state; ResumeCurrentAnimation restores 1, not any earlier
        // speed.
        animator.speed = 0f;
    }

    public void ResumeCurrentAnimation() {

        animator.speed = 1f;
    }
}
