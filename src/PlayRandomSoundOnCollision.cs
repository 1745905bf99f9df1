using UnityEngine;

/// <summary>
/// Plays a random clip of the list when something collides with this object, at most timesToPlay
/// times until ResetTimesToPlay.
/// </summary>
public class PlayRandomSoundOnCollision : MonoBehaviour
{
    public AudioClip[] audioClips;
    public int timesToPlay = 1;

    int timesLeft;
    AudioSource audioSource;

    void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        timesLeft = timesToPlay;
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (timesLeft <= 0 || audioSource == null || audioClips == null || audioClips.Length == 0)
        {
            return;
        }
        timesLeft--;
        // Integer Random.Range excludes the max, so the index stays within the array.
        audioSource.clip = audioClips[Random.Range(0, audioClips.Length)];
        audioSource.Play();
    }

    public void ResetTimesToPlay()
    {
        timesLeft = timesToPlay;
    }
}
