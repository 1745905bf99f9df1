/*
 * Opens a gate when the player enters this trigger. The gate's parent tweens slowly to gateOpenY
 * while a Shaker shakes the gate. Opening also starts a coroutine that watches the avatar. On
 * Death the gate snaps shut and the debris stops. On Finish the gate closes and the eye effects
 * start. On Idle the gate and skull are put back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

public class EndLevelGateController : MonoBehaviour
{


	public float  gateOpenY  = -.08f;
	public float  skullYDelta = .1f;
	public float  skullYSpeed = .2f;
	public float  gateOpenDuration = 10;

    public Transform gateTransform;
	public Transform skullTransform;
	public ParticleSystem gateSparks;
	public ParticleSystem eyeLeftPS;
	public ParticleSystem eyeRightPS;
	public ParticleSystem gateClosePS;
    public ParticleSystem debrisParticleSystem;

    private Vector3      initialGatePosition;
	private Vector3      initialSkullPosition;
	private bool         gateIsOpen;
    private AvatarController 	avatarController;
	private IEnumerator    	 checkForResetCorutine;

    private Tween gateTween;
    private Shaker gateShaker;

	void Start()
	{
		// The Shaker is read from the assigned transform. The field is then replaced by its
		// parent, so tweens move the parent while the child keeps shaking.
		gateShaker = gateTransform.GetComponent<Shaker>();
        gateTransform = gateTransform.parent;
		initialGatePosition = gateTransform.localPosition;
		initialSkullPosition = skullTransform.localPosition;
	}

	void resetGate()
	{
		closeGate();
		gateIsOpen = false;
		// Only the skull's position is restored here; the gate itself is closed by closeGate.
		skullTransform.localPosition = initialSkullPosition;
	}

	void startEyes()
	{
		eyeLeftPS.Play();
		eyeRightPS.Play();
		gateClosePS.Play();
	}
    private IEnumerator checkForReset()
    {
        bool didReset = false;

        while (!didReset)
        {
            // The Death branch does not end the loop. Polling continues until Idle or Finish is
            // reached.
            if (avatarController.publicCurrentState == AvatarStates.Idle)
            {
                resetGate();
                didReset = true;
            }
            else if (avatarController.publicCurrentState == AvatarStates.Death)
            {
                closeGate();
                debrisParticleSystem.Stop();
            }
            else if (avatarController.publicCurrentState == AvatarStates.Finish)
            {
                closeGate();
                startEyes();
                didReset = true;
            }
            yield return 0;
        }
    }

    void openGate()
    {
        // Repeated trigger entries while the gate is open neither restart the tween nor start a
        // second watcher coroutine.
        if (gateIsOpen == true)
        {
            return;
        }
        gateIsOpen = true;

        // Pauses any tween already targeting the gate's parent, so the new move does not compete
        // with a close tween.
        DOTween.Pause(gateTransform);
        gateTransform.DOLocalMoveY(gateOpenY, gateOpenDuration);

        gateShaker.Shake(gateOpenDuration);

        if (avatarController == null)
        {
            avatarController = GlobalVars.AvatarController;
        }
        checkForResetCorutine = checkForReset();
        StartCoroutine(checkForResetCorutine);
    }

    void closeGate()
    {
        // A call on an already closed gate returns early, so no second bounce or spark burst
        // plays.
        if(!gateIsOpen)
        {
            return;
        }
        gateIsOpen = false;

        DOTween.Pause(gateTransform);
        gateShaker.Stop();
        // The gate drops back to its starting Y in 0.5 s with a bounce ease.
        gateTransform.DOLocalMoveY(initialGatePosition.y, .5f).SetEase(Ease.OutBounce);

        gateSparks.Play();
        
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            openGate();
            debrisParticleSystem.Play();
        } 
    }
}
