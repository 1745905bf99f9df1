/*
 * Makes a sprite flicker every frame. One Perlin noise sample, offset by a random seed, raises
 * both its scale and its alpha above their starting values.
 */
using UnityEngine;

public class FlickerTransform : MonoBehaviour {

    private Vector2 seed;
    private float initialAlphaValue;
    private Vector3 initialLocalScale;

    private Transform cachedTransform;
    private SpriteRenderer cachedSpriteRenderer;
    private Color cachedColor;

    private float speed = 10;
    private float magnitude = .5f;

    void Start () {
        seed = new Vector2(Random.value * 1000, Random.value * 1000);

        cachedTransform = transform;

        initialLocalScale = cachedTransform.localScale;

        cachedSpriteRenderer = GetComponent<SpriteRenderer>();
        initialAlphaValue = cachedSpriteRenderer.color.a;
        cachedColor = cachedSpriteRenderer.color;
    }

    void Update () {
        float perlinNoiseValue = Mathf.PerlinNoise(Time.time * speed + seed.x, 0);
        
        // Noise of about 0..1 times 0.5 adds up to about 0.5 to the x and y scale. The z scale
        // stays unchanged.
        cachedTransform.localScale = initialLocalScale + (Vector3)Vector2.one * perlinNoiseValue * magnitude;
        // The same noise value adds up to about 0.2 to the starting alpha.
        cachedColor.a = initialAlphaValue + perlinNoiseValue * .2f;
        cachedSpriteRenderer.color = cachedColor;
    }
}
