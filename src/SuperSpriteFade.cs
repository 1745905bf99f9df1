using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fades this object's sprite out on request.
/// </summary>
public class SuperSpriteFade : MonoBehaviour
{
    public float fadeDuration = 0.5f;

    SpriteRenderer spriteRenderer;
    Tween fadeTween;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Takes the alpha from its current value down to 0; a fade already running is replaced.
    /// </summary>
    public void StartFadeOut()
    {
        if (spriteRenderer == null)
        {
            return;
        }
        if (fadeTween != null)
        {
            fadeTween.Kill();
        }
        fadeTween = DOVirtual.Float(spriteRenderer.color.a, 0f, fadeDuration, setAlpha);
    }

    void setAlpha(float alpha)
    {
        // The sprite may be gone before the fade ends.
        if (spriteRenderer == null)
        {
            return;
        }
        Color color = spriteRenderer.color;
        color.a = alpha;
        spriteRenderer.color = color;
    }
}
