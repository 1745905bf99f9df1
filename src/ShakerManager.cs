/*
 * Holds inspector-tuned duration, speed and magnitude for five kinds of camera shake and forwards
 * each named request to the Shaker on the same object. Awake registers the instance in
 * GlobalVars.ShakeManager so other code can reach it. The shake methods depend on that Shaker
 * being found there.
 */
using UnityEngine;

public class ShakerManager : MonoBehaviour
{
    Shaker shaker;

    [Header("Head Bump")]
    public float durationHeadBump = 2;
    public float speedHeadBump = 20;
    public float magnitudeHeadBump = 2;

    [Header("Death")]
    public float durationDeath = 2;
    public float speedDeath = 20;
    public float magnitudeDeath = 2;

    [Header("Bomb")]
    public float durationBomb = 2;
    public float speedBomb = 20;
    public float magnitudeBomb = 2;

    [Header("Rumble")]
    public float durationRumble = 1;
    public float speedRumble = 10;
    public float magnitudeRumble = 1;

    [Header("Shield")]
    public float durationShield = 0.1f;
    public float speedShield = 10;
    public float magnitudeShield = 0.02f;

    void Awake() {
        shaker = GetComponent<Shaker>();
        // Each instance overwrites the global reference, so the last one to wake is the one used.
        GlobalVars.ShakeManager = this;
    }

    public void ShakeHeadBump() {
        shaker.ShakeCamera(durationHeadBump, speedHeadBump, magnitudeHeadBump);
    }

    public void ShakeDeath() {
        shaker.ShakeCamera(durationDeath, speedDeath, magnitudeDeath);
    }

    public void ShakeBomb() {
        shaker.ShakeCamera(durationBomb, speedBomb, magnitudeBomb);
    }

    public void ShakeRumble() {
        shaker.ShakeCamera(durationRumble, speedRumble, magnitudeRumble);
    }

    public void ShakeShield() {
        shaker.ShakeCamera(durationShield, speedShield, magnitudeShield);
    }
}
