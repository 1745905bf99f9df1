using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While isActive, leaves a copy of this object's sprite behind every few frames; each copy fades
/// out and is destroyed. Disabling the component removes the copies left.
/// </summary>
public class SuperSpriteTrail : MonoBehaviour
{
    [HideInInspector]
    public bool isActive = false;

    public int framesBetweenCopies = 2;
    public float fadeDuration = 0.25f;
    [Range(0f, 1f)]
    public float startAlpha = 0.5f;

    class TrailCopy
    {
        public SpriteRenderer renderer;
        public float startTime;
        public Color color;
    }

    SpriteRenderer spriteRenderer;
    List<TrailCopy> copies = new List<TrailCopy>();
    int framesSinceCopy;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        fadeCopies();

        if (!isActive || spriteRenderer == null || !spriteRenderer.enabled)
        {
            // The first frame of a new trail leaves a copy straight away.
            framesSinceCopy = framesBetweenCopies;
            return;
        }
        framesSinceCopy++;
        if (framesSinceCopy >= framesBetweenCopies)
        {
            framesSinceCopy = 0;
            leaveCopy();
        }
    }

    void leaveCopy()
    {
        // The copy has no parent, so it stays where the sprite was.
        GameObject copyGO = new GameObject(gameObject.name + " Trail");
        copyGO.layer = gameObject.layer;
        copyGO.transform.position = transform.position;
        copyGO.transform.rotation = transform.rotation;
        copyGO.transform.localScale = transform.lossyScale;

        SpriteRenderer copyRenderer = copyGO.AddComponent<SpriteRenderer>();
        copyRenderer.sprite = spriteRenderer.sprite;
        copyRenderer.flipX = spriteRenderer.flipX;
        copyRenderer.sharedMaterial = spriteRenderer.sharedMaterial;
        copyRenderer.sortingLayerID = spriteRenderer.sortingLayerID;
        // Drawn just behind the sprite it copies.
        copyRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;

        TrailCopy copy = new TrailCopy();
        copy.renderer = copyRenderer;
        copy.startTime = Time.time;
        copy.color = spriteRenderer.color;
        copy.color.a *= startAlpha;
        copyRenderer.color = copy.color;
        copies.Add(copy);
    }

    void fadeCopies()
    {
        for (int i = copies.Count - 1; i >= 0; i--)
        {
            TrailCopy copy = copies[i];
            float progress = (Time.time - copy.startTime) / fadeDuration;
            if (progress >= 1f || copy.renderer == null)
            {
                if (copy.renderer != null)
                {
                    Destroy(copy.renderer.gameObject);
                }
                copies.RemoveAt(i);
                continue;
            }
            Color color = copy.color;
            color.a *= 1f - progress;
            copy.renderer.color = color;
        }
    }

    void OnDisable()
    {
        foreach (TrailCopy copy in copies)
        {
            if (copy.renderer != null)
            {
                Destroy(copy.renderer.gameObject);
            }
        }
        copies.Clear();
    }
}
