/*
 * Marks a checkpoint active the first time an object tagged Player enters its trigger, and
 * switches on every object in enableOnActivation.
 */
using UnityEngine;

public class CheckpointBehavior : MonoBehaviour
{
    public GameObject[] enableOnActivation;

    private bool isActive = false;

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            decorateActive();
        }
    }

    private void decorateActive()
    {
        // Later entries return here, so the objects are enabled only once.
        if (isActive) return;

        isActive = true;
        for (int i = 0; i < enableOnActivation.Length; i++)
        {
            enableOnActivation[i].SetActive(true);
        }
    }
}
