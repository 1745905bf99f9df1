/*
 * Drives a trail's effects from outside calls: it plays sparks at the end, starts a fade, and
 * switches the trail renderer off and on.
 */
using UnityEngine;

public class DartLineHelper : MonoBehaviour {

    public ParticleSystem sparkPS;


    public TrailRenderer trailTR;
    private ParticleSystem trailPS;
    private SuperSpriteFade superTrail;

    private void Awake()
    {
        trailPS = GetComponent<ParticleSystem>();
        // Replaces any inspector value of trailTR with the TrailRenderer on this same object.
        trailTR = GetComponent<TrailRenderer>();
        superTrail = GetComponent<SuperSpriteFade>();
    }

    public void TriggerStartLine()
    {
    }

    public void TriggerEndLine()
    {
        sparkPS.Play();
    }

    public void TriggerFadeStart() {
        superTrail.StartFadeOut();
    }

    public void TrailStop() {
        trailTR.enabled = false;
    }

    public void TrailStart() {
        trailTR.enabled = true;
        // Removes particles already emitted, so a restarted trail begins empty.
        trailPS.Clear();
    }
}
