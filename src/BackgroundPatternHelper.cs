using UnityEngine;

/// <summary>
/// Runs in the editor too, so the tiling follows scale edits without entering play mode.
/// </summary>
[ExecuteInEditMode()]
public class BackgroundPatternHelper : MonoBehaviour
{
    Vector3 localScale;
    public float tileMultiplier = 1;
    // No multiplier written yet, so the first call writes the tiling.
    float currentTileMultiplier = -1;
    // Use this for initialization
    void Awake ()
    {
        localScale = transform.localScale;
        updateTextureSize();
    }
    
    // Update is called once per frame
    void Update ()
    {
        updateTextureSize();
    }
    
    void updateTextureSize()
    {
        // Only writes the material when scale or multiplier changed since the last write, e.g.
        // scale (4, 2) with multiplier 0.5 tiles the texture 2 by 1.
        if(localScale != transform.localScale || tileMultiplier != currentTileMultiplier)
        {
            // sharedMaterial is changed, so every renderer using this material gets the same
            // tiling.
            gameObject.GetComponent<Renderer>().sharedMaterial.mainTextureScale = new Vector2(transform.localScale.x * tileMultiplier, transform.localScale.y * tileMultiplier);
            
            localScale = transform.localScale;
            currentTileMultiplier = tileMultiplier;
        }
    }
}
