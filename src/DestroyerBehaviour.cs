/*
 * Runs an end-of-level hazard sequence that stays hidden until the player enters its 2D trigger.
 * On entry it plays level-end music, disables its box collider, shows its children and starts a
 * coroutine that reads the avatar's state once per frame. That loop lifts the hazards each frame.
 * It explodes them once with staggered delays when the avatar finishes, grays them once on death
 * and holds still on pause. On idle it restores the start position, hazards, collider and hidden
 * state so the sequence can run again. The hazard and child lists are gathered in Awake and shared
 * by all these steps.
 */
using UnityEngine;
using System.Collections;

public class DestroyerBehaviour : MonoBehaviour {
    public GameObject smokeTrailParticleSystem;
    [Tooltip("- smoke trail particles are distributed randomly on objects that have sprites \n- only if sprite breaker can hold sprites \n- ALL PARTICLS MUST HAVE PLAY ON AWAKE ON")]
    public float speed = 1;
    private bool didTrigger;
    private bool isGrayscale;
    private AvatarController avatarController;
    private Vector3 initialPosition;
    private EndGameDestroyerHazard[] destroyerHazards;
    private Transform[] initialChildren;
    private IEnumerator explodeChildrenCoroutine;
    private bool didExplode;
    private SoundController cachedSoundController;

    /// <summary>
    /// Collects the hazards and child transforms here, before Start hides them, because
    /// GetComponentsInChildren without arguments skips inactive objects.
    /// </summary>
    void Awake() {
        initialPosition = transform.position;
        init();
        initialChildren = GetComponentsInChildren<Transform>();
    }

    void Start() {
        cachedSoundController = Grid.Instance.SoundController;
        enableChildren(false);
    }

    private void init() {
        // Each hazard gets the shared smoke particle system assigned before its Init call.
        destroyerHazards = GetComponentsInChildren<EndGameDestroyerHazard>();
        for (int i = 0; i < destroyerHazards.Length; i++) {
            EndGameDestroyerHazard hazard = destroyerHazards[i];
            hazard.ShardSmokeParticleSystem = smokeTrailParticleSystem;
            hazard.Init();
        }
    }

    private void reset() {
        didExplode = false;
        for (int i = 0; i < destroyerHazards.Length; i++) {
            destroyerHazards[i].Reset();
        }
    }

    IEnumerator explodeChildrenHazards() {
        float delay = 0;
        // The first hazard explodes at once, and each later one waits a fresh random 0 to 0.05
        // seconds, so three hazards all go off within about 0.1 seconds.
        for (int childIndex = 0; childIndex < destroyerHazards.Length; childIndex++) {
            yield return new WaitForSeconds(delay);
            destroyerHazards[childIndex].Explode();
            delay = Random.value * 0.05f;
        }
    }

    private void enableChildren(bool enable) {
        for (int i = 0; i < initialChildren.Length; i++) {
            initialChildren[i].gameObject.SetActive(enable);
        }
        // The list includes this object's own transform, so the loop also deactivates it. This
        // line turns it back on so its trigger and coroutines keep working.
        transform.gameObject.SetActive(true);
    }

    IEnumerator updateWhileTriggered() {
        bool isActive = true;
        //While is in end game trigger.
        while (isActive) {
            // Polled once per frame until the avatar goes Idle, which ends the loop after a full
            // reset.
            switch (avatarController.publicCurrentState) {
                case AvatarStates.Idle:
                    resetAndHideDestroyer();
                    isActive = false;
                    break;
                case AvatarStates.Finish:
                    if (!didExplode) {
                        didExplode = true;
                        explodeChildrenCoroutine = explodeChildrenHazards();
                        StartCoroutine(explodeChildrenCoroutine);
                    }
                    moveHazardsUp();
                    break;
                case AvatarStates.Death:
                    if (!isGrayscale) {
                        foreach (EndGameDestroyerHazard hazard in destroyerHazards) {
                            hazard.SetGrayscaleFloat(1);
                        }
                        isGrayscale = true;
                    }
                    moveHazardsUp();
                    break;
                case AvatarStates.Pause:
                    break;
                default:
                    moveHazardsUp();
                    break;
            }
            yield return 0;
        }
    }

    private void moveHazardsUp() {
        for (int i = 0; i < destroyerHazards.Length; i++) {
            // Scaled by frame time, so a speed of 1 lifts each hazard about 1 unit per second,
            // roughly 0.017 per frame at 60 fps.
            destroyerHazards[i].MoveUp(speed * Time.deltaTime);
        }
    }

    void OnTriggerEnter2D(Collider2D collider) {
        startDestroyer(collider);
    }

    private void startDestroyer(Collider2D collider) {
        // didTrigger lets the sequence start only once per run, and the Stay callback also catches
        // a player who is already inside the trigger.
        if (!didTrigger && collider.gameObject.CompareTag("Player")) {
            avatarController = collider.gameObject.GetComponent<AvatarController>();
            didTrigger = true;
            showDestroyer();
        }
    }

    void OnTriggerStay2D(Collider2D collider) {
        startDestroyer(collider);
    }

    private void showDestroyer() {
        cachedSoundController.PlayLevelEndMusic();
        //Disable collider so it doesn't trigger again.
        GetComponent<BoxCollider2D>().enabled = false;
        enableChildren(true);
        StartCoroutine(updateWhileTriggered());
    }

    private void resetAndHideDestroyer() {
        didTrigger = false;
        isGrayscale = false;
        enableChildren(false);
        transform.position = initialPosition;
        // Still null if the avatar never reached Finish during this run.
        if (explodeChildrenCoroutine != null) {
            StopCoroutine(explodeChildrenCoroutine);
        }
        reset();
        // Re-enabled only after everything else is restored, so that a new entry restarts the
        // sequence from a clean state.
        GetComponent<BoxCollider2D>().enabled = true;
        foreach (EndGameDestroyerHazard hazard in destroyerHazards) {
            hazard.SetGrayscaleFloat(0);
        }
    }
}
