/*
 * Plays a randomly picked clip through the object's AudioSource, which Start fetches, so PlaySound
 * depends on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayRandomSound : MonoBehaviour {
    public AudioClip[] audioClips;
    AudioSource audioSource;
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlaySound () 
    {
        if(audioClips.Length == 0)
        {
            Debug.LogWarning("Play Random Sound audio clips not assigned!");
            return;
        }
        // Integer Random.Range excludes its upper bound, so with 3 clips the index is 0, 1 or 2.
        audioSource.clip = audioClips[Random.Range(0,audioClips.Length)];
        audioSource.Play();
    }
}
