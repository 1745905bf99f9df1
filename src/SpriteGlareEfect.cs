using UnityEngine;
using DG.Tweening;

/// <summary>
/// Loops a glare sweep by tweening the "_GlareTex" offset, with random direction and timing each
/// pass.
/// </summary>
public class SpriteGlareEfect : MonoBehaviour {
	private SpriteRenderer cachedSpriteRenderer;
	private Material cachedMaterial;

	public float duration = 1;
	public float delay = 1;
	public Ease easeType = Ease.Linear;

	public Vector2 startOffset = Vector3.one;
	public Vector2 endOffset = Vector3.zero;

	// Use this for initialization
	void Start () 
	{
		cachedSpriteRenderer = GetComponent<SpriteRenderer>();
		// Accessing .material gives this renderer its own instance, so each sprite sweeps
		// independently.
		cachedMaterial = cachedSpriteRenderer.material;

		tweenOffset();
	}

	void tweenOffset()
	{
		var randomStart = startOffset;
		var randomEnd = endOffset;
		// Half the passes flip the glare vertically, with y offset set to 1 to match the flip.
		if( Random.value > .5f ){
			cachedMaterial.SetTextureScale( "_GlareTex" , new Vector2( 1 , -1 ) );
			randomStart = new Vector2( startOffset.x , 1f );
			randomEnd = new Vector2( endOffset.x , 1f );
		}else{
			cachedMaterial.SetTextureScale( "_GlareTex" , new Vector2( 1 , 1 ) );
		}
		cachedMaterial.SetTextureOffset( "_GlareTex" , randomStart );

		// Duration and delay get up to +30% random extra; OnComplete restarts the pass, so the
		// loop only stops when this object is destroyed.
		cachedMaterial.DOOffset( randomEnd , "_GlareTex" , duration + ( duration - Random.value * duration ) * 0.3f ).SetDelay( delay + ( delay - Random.value * delay ) * 0.3f).OnComplete( tweenOffset ).SetLink( gameObject );
	}

	void OnDestroy()
	{
		// The material instance made in Start goes with the sprite.
		Destroy( cachedMaterial );
	}
}
