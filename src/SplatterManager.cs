/*
 * Paints splatters on sprites. On a sprite's first hit it gives the sprite a splatter-surface
 * material and adds a child "SplatterArea", both set to a fresh stencil reference. Each hit then
 * spawns a branch through SplatterUtils into that area. The per-sprite materials are kept in a
 * list, so the grayscale calls can set _EffectAmount on them together with grayscaleSpriteMat;
 * quitting resets them to 0.
 */
using UnityEngine;
using System.Collections.Generic;

using SplatterSystem;

public class SplatterManager : MonoBehaviour
{

	public Material SpriteSplatterSurfaceMat;

	public GameObject BitmapSplatterAreaSelectiveGO;
	public SplatterSettings defaultSettings;

	public GameObject splatterBranchPrefab;

	public Material grayscaleSpriteMat;

	List<Material> splatteredSpritesMats;

	/// <summary>
	/// Starts at 100 and rises by one per newly splattered sprite, so each sprite and its splatter
	/// area share a reference no other pair uses.
	/// </summary>
	private float nextStencilRef = 100f;

	void Awake()
	{
		splatteredSpritesMats = new List<Material>();
	}

	// Update is called once per frame
	void Update () 
	{
	}

	public void splatterGO(GameObject pressedSpriteGO, Vector3 position )
	{
		// A zero direction is passed on when the caller gives none.
		this.splatterGO(pressedSpriteGO, position, Vector3.zero );

	}

	public void splatterGO(GameObject pressedSpriteGO, Vector3 position, Vector3 direction )
	{
		SpriteRenderer pressedSprite = pressedSpriteGO.GetComponent<SpriteRenderer>();

			
		if(pressedSprite == null)
		{
			Debug.Log("Splatter Manager object does not have Sprite Renderer attached!");
			return;
		}

		// The child's name is the marker: a sprite that already has "SplatterArea" reuses it, so
		// setup and the stencil increment happen once per sprite.
		Transform splatterAreaTransform = pressedSpriteGO.transform.FindChild("SplatterArea");
		GameObject splatterGO = null;
		SpriteRenderer splatterSprite = null;
		SplatterArea splatterArea = null;


		if(splatterAreaTransform == null)
		{
			// Reading .material after assigning it gives this renderer its own material instance.
			// That instance receives the stencil value and is stored for the grayscale changes.
			pressedSprite.material = SpriteSplatterSurfaceMat;
			pressedSprite.material.SetFloat( "_StencilRef", nextStencilRef );
			splatteredSpritesMats.Add(pressedSprite.material);
			Quaternion oldRotation = pressedSpriteGO.transform.rotation;
			// The rotation is cleared while the area is created and sized, so the world-space
			// bounds match the unrotated sprite. It is restored once setup is done.
			pressedSpriteGO.transform.rotation = Quaternion.identity;
			splatterGO = Instantiate(BitmapSplatterAreaSelectiveGO, pressedSpriteGO.transform, true);
			splatterGO.transform.position = pressedSpriteGO.transform.position;
			splatterGO.name = "SplatterArea";
			splatterSprite = splatterGO.GetComponent<SpriteRenderer>();

			// Draws the splatter area one sorting step above the sprite.
			splatterSprite.sortingOrder = pressedSprite.sortingOrder + 1;
			splatterSprite.material.SetFloat( "_StencilRef", nextStencilRef );

			RectTransform splatterAreaRect = splatterGO.GetComponent<RectTransform>();
			splatterAreaRect.localRotation = Quaternion.Euler(0, 0, -pressedSpriteGO.transform.rotation.eulerAngles.z);
			splatterAreaRect.sizeDelta = new Vector2(1,1);
			splatterAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, pressedSprite.bounds.size.x);
			splatterAreaRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, pressedSprite.bounds.size.y);


			splatterArea = splatterGO.GetComponent<SplatterArea>();
			splatterArea.Init();


			pressedSpriteGO.transform.rotation = oldRotation;


			nextStencilRef++;
		}
		else
		{
			splatterGO = splatterAreaTransform.gameObject;
			splatterSprite = splatterGO.GetComponent<SpriteRenderer>();
			splatterArea = splatterGO.GetComponent<SplatterArea>();
		}

		// Converts the hit into local space and back through the sprite's transform, so its
		// rotation and scale are applied, for the branch spawn.
		Vector3 localHitPoint = pressedSpriteGO.transform.InverseTransformPoint(position);
		SplatterUtils.SpawnBranch(splatterBranchPrefab, pressedSpriteGO.transform, splatterArea, defaultSettings, pressedSpriteGO.transform.TransformPoint(localHitPoint), direction);

	}


	public void ChangeAllSpriteMatsToGrayscale()
	{
		setSpritesMatGrayscaleToValue(1f);
	}

	public void setSpritesMatGrayscaleToValue(float value)
	{

		grayscaleSpriteMat.SetFloat("_EffectAmount", value);
		// Holds only the materials of sprites splattered since Awake.
		foreach (Material currentMat in splatteredSpritesMats) 
		{			
			currentMat.SetFloat("_EffectAmount", value);
		}
	}


	public void ChangeAllSpriteMatsToNormal()
	{
		grayscaleSpriteMat.SetFloat("_EffectAmount", 0);
		foreach (Material currentMat in splatteredSpritesMats) 
		{			
			currentMat.SetFloat("_EffectAmount", 0);
		}
	}




	void OnApplicationQuit()
	{
		// Resets the effect on quit, so the grayscale material and the collected materials end at
		// 0.
		ChangeAllSpriteMatsToNormal();
	}


}
