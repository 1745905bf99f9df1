/*
 * Moves a shield sprite around an avatar and shatters it into flying pieces. Each frame, one
 * UpdatePositionFor method is called for the avatar's current movement state; each measures how
 * far the avatar moved since the last call and eases the shield's local position and rotation
 * toward a pose for that state. ShowShield records the avatar, shows the sprite and cuts a hidden
 * set of quad shards from it. BreakShield hides the sprite and releases the shards, which
 * LateUpdate moves along the serialized curves for blastDuration seconds before destroying them
 * and any copied material.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShieldMotionController : MonoBehaviour {

	private SpriteRenderer cachedSpriteRenderer;

	private AvatarController avatarController;
	private Transform cachedAvatarTransform;

	/// <summary>
	/// Avatar world position at the previous update call, used to get a per-frame movement delta;
	/// ShowShield seeds it so the first delta is zero.
	/// </summary>
	private Vector3 lastFramePosition;

	private SuperSpriteTrail shieldSpriteTrail;
	
	// jump
	bool alreadyJumping;
	/// <summary>
	/// Time.time when the current jump began; reset on a new jump or a change of direction, so the
	/// spin restarts from zero.
	/// </summary>
	float jumpingTimestamp;
	float jumpRotation;
	int oldJumpDirection;
	
	#region Break shield
	/// <summary>
	/// Shards pick one random curve from each list; x and y curves give a world offset from the
	/// break point, and r curves give an absolute z rotation in degrees.
	/// </summary>
	[Header ("Break shield")]
	[SerializeField] private List<AnimationCurve> m_xCurves;
	[SerializeField] private List<AnimationCurve> m_yCurves;
	[SerializeField] private List<AnimationCurve> m_rCurves;

	private Sprite cachedSprite;
	private Transform cachedTransform;
	/// <summary>
	/// Either the renderer's own shared material or a copy of it made for the sprite's texture;
	/// resetExplosion destroys it only in the copy case.
	/// </summary>
	private Material sharedMaterialReference;
	private Shard[] shards;
	private bool isExploding;
	/// <summary>
	/// Seconds since explode; divided by blastDuration, it gives the curve sample time from 0 to 1.
	/// </summary>
	private float explosionTimer;

	[Range (0.1f, 10f)]
	[SerializeField] private float blastDuration = 1f;
	#endregion

	// Use this for initialization
	void Start () {
		this.cachedSpriteRenderer = GetComponent <SpriteRenderer> ();
		this.cachedSprite = this.cachedSpriteRenderer.sprite;
	
		// Hidden until ShowShield; the sprite is cached first so breakSprite can cut it later.
		this.cachedSpriteRenderer.enabled = false;

		this.cachedTransform = transform;
	}
	
	
	public void UpdatePositionForJumping(int jumpDirection) {
		// jumping
		if(alreadyJumping == false || jumpDirection != oldJumpDirection) {
			alreadyJumping = true;
			jumpingTimestamp = Time.time;
			jumpRotation = 0f;
			oldJumpDirection = jumpDirection;			
		}
		
		// Avatar movement since the previous update call, in world units.
		Vector3 positionDelta = cachedAvatarTransform.position - lastFramePosition;
		lastFramePosition = cachedAvatarTransform.position; 
		
		// Clamp Y position - always show in front
		float nonNegativeYPosition = Mathf.Abs(positionDelta.y) - positionDelta.y;
		positionDelta = new Vector3(positionDelta.x, positionDelta.y + nonNegativeYPosition, positionDelta.z);
		
		// Eases 20% of the way toward twice the negated delta, so the shield trails behind the
		// avatar's motion.
		this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, - positionDelta * 2f, 0.2f);

		// jumping rotation
		jumpRotation = (Time.time - jumpingTimestamp) * 50;
		transform.localRotation = Quaternion.Euler(0f, 0f, -jumpDirection * jumpRotation);
	}
	
	public void UpdatePositionForSliding(int freeSide) {
		alreadyJumping = false;

		Vector3 positionDelta = cachedAvatarTransform.position - lastFramePosition;
		lastFramePosition = cachedAvatarTransform.position;
		float yOffset = Mathf.Sin (Time.time * 20);

		// The current offset is shifted toward the free side and up, then averaged halfway with a
		// target of the scaled delta plus a small vertical bob at 20 rad/s.
		transform.localPosition = Vector3.Lerp(this.transform.localPosition + new Vector3(-freeSide * 0.3f, 0.2f, 0), positionDelta * 2.5f + new Vector3( 0, yOffset * 0.05f, 0), 0.5f); 
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0f, 0f, - freeSide * 40), 0.6f);
	}

	public void UpdatePositionForObliqueSliding(int freeSide) {
		alreadyJumping = false;

		// No delta is used here, but the position is still stored so the next state's delta covers
		// only one frame.
		lastFramePosition = cachedAvatarTransform.position;
		float yOffset = Mathf.Sin (Time.time * 20);

		transform.localPosition = Vector3.Lerp(this.transform.localPosition + new Vector3(-freeSide * 0.39f, -0.19f, 0), new Vector3( 0, yOffset * 0.05f, 0), 0.5f); 
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0f, 0f, - freeSide * 90), 0.6f);
	}

	public void UpdatePositionForIdle(int runDirection) {
		alreadyJumping = false;

		Vector3 positionDelta = cachedAvatarTransform.position - lastFramePosition;
		lastFramePosition = cachedAvatarTransform.position;
		// Slow bob at 1 rad/s, unlike the 20 rad/s of the moving states.
		float yOffset = Mathf.Sin (Time.time);
		
		transform.localPosition = Vector3.Lerp(this.transform.localPosition + new Vector3(0, -0.45f, 0), positionDelta * 2 + new Vector3( 0, yOffset * 0.05f, 0), 0.5f);
		// The rotation is set directly, not eased, and tilts with runDirection, while running
		// tilts against it.
		transform.localRotation = Quaternion.Euler(0f, 0f, runDirection * 10);
	}
	
	public void UpdatePositionForRunning(int runDirection) {
		alreadyJumping = false;

		Vector3 positionDelta = cachedAvatarTransform.position - lastFramePosition;
		lastFramePosition = cachedAvatarTransform.position;
		float yOffset = Mathf.Sin (Time.time * 20);
		
		transform.localPosition = Vector3.Lerp(this.transform.localPosition + new Vector3(-runDirection * 0.3f, -0.15f, 0), positionDelta * 2 + new Vector3( 0, yOffset * 0.05f, 0), 0.5f);
		
		transform.localRotation = Quaternion.Euler(0f, 0f, - runDirection * 40);
	}
	
	/// <summary>
	/// Must be called after Start and before any UpdatePosition call. A new shard set is cut on
	/// each show; the previous set, hidden or still flying, is destroyed first.
	/// </summary>
	public void ShowShield(Transform avatarTransform) {
		cachedAvatarTransform = avatarTransform;

		lastFramePosition = cachedAvatarTransform.position;
		cachedSpriteRenderer.enabled = true;

		// Destroys any earlier shards and copied material before new ones are cut.
		resetExplosion();
		breakSprite();
	}
	
	public void HideShield() {
		cachedSpriteRenderer.enabled = false;
	}

	public void BreakShield() {
		cachedSpriteRenderer.enabled = false;
		explode();
	}

	public void SetAvatarTransform(Transform avatarTransform) {
		this.cachedAvatarTransform = avatarTransform;
	}

	#region Break shield
	private void explode() {
		this.isExploding = true;
		foreach (Shard item in shards) {
			item.explosionPosition = item.shardTransform.position;
			item.shardRenderer.enabled = true;
		}
	}

	private void resetExplosion() {
		this.isExploding = false;
		this.explosionTimer = 0f;
		if (shards != null) {
			for (int i = 0; i < shards.Length; i++) {
				// Destroying the GameObjects also removes the meshes' renderers; the Shard entries
				// are dropped when the array is cleared.
				Destroy(shards[i].shardTransform.gameObject);
			}
			// A copy made in breakSprite goes with its shards.
			if (sharedMaterialReference != this.cachedSpriteRenderer.sharedMaterial) {
				Destroy(sharedMaterialReference);
			}
			shards = null;
		}
	}

	void LateUpdate() {
		if (this.isExploding == false) {
			return;
		}

		// Scaled frame time, so pausing via timeScale also pauses the blast.
		this.explosionTimer += Time.deltaTime;

		if (this.explosionTimer > this.blastDuration) {
			this.resetExplosion();
			return;
		}
		
		foreach (Shard item in shards) {
			// For example, with blastDuration 2 and a timer of 0.5, every curve is sampled at
			// 0.25.
			float curveSampleTime = this.explosionTimer / this.blastDuration;
			// Horizontal travel is divided by sizeMultiplier, so larger shards drift less
			// sideways.
			Vector3 offset = new Vector3(m_xCurves[item.xCurveIndex].Evaluate(curveSampleTime) * 1.3f / item.sizeMultiplier, m_yCurves[item.yCurveIndex].Evaluate(curveSampleTime), 0);
			float rotation = m_rCurves[item.rCurveIndex].Evaluate(curveSampleTime);
			// Set in world space from where the shard was at the break, so moving the shield no
			// longer carries the shards.
			item.shardTransform.position = item.explosionPosition + offset;
			item.shardTransform.rotation = Quaternion.Euler(0f, 0f, rotation);
		}
	}
	
	
	/// <summary>
	/// Cuts the sprite into a grid of quads with jittered inner corners, in normalized 0..1 sprite
	/// space, and builds one hidden quad mesh per cell.
	/// </summary>
	private void breakSprite() {
		
		int xSide = 2;
		// With int arguments Random.Range excludes the maximum, so this is always 2, giving a 2 by
		// 2 grid of 4 shards.
		int ySide = Random.Range (2, 3);

		Vector2[,] points = new Vector2[xSide + 1, ySide + 1];
		shards = new Shard[xSide * ySide];
		float xDistance = 1f / xSide;
		float yDistance = 1f / ySide;

		// Border points stay on the sprite's edges so the shards together cover the whole sprite.
		for (int i = 0; i < xSide + 1; i++) {
			points[i, 0] = new Vector2(xDistance * i, 0);
			points[i, ySide] = new Vector2(xDistance * i, ySide * yDistance);
		}

		for (int i = 0; i < ySide + 1; i++) {
			points[0, i] = new Vector2(0, yDistance * i);
			points[xSide, i] = new Vector2(xSide * xDistance, yDistance * i);
		}

		for (int i = 1; i < xSide; i++) {
			for (int j = 1; j < ySide; j++) {
				// Lands between 0.6 and 1.0 cell widths past the left neighbour; with 2 columns
				// the width is 0.5, so the single inner point's x falls in 0.3 to 0.5, and y
				// likewise.
				float x = points[i - 1, j].x + xDistance * 0.6f + (xDistance - Random.value * xDistance) * 0.4f;
				float y = points[i, j - 1].y + yDistance * 0.6f + (yDistance - Random.value * yDistance) * 0.4f;
				points[i, j] = new Vector2(x, y);
			}
		}

		// Quad primitives take their UVs from the material's main texture, so a copy is made when
		// the renderer's material does not already use the sprite's texture.
		if (this.cachedSpriteRenderer.sharedMaterial.mainTexture == cachedSprite.texture) {
			sharedMaterialReference = this.cachedSpriteRenderer.sharedMaterial;
		}else{
			sharedMaterialReference = new Material(this.cachedSpriteRenderer.sharedMaterial);
			sharedMaterialReference.mainTexture = cachedSprite.texture;
		}

		Rect rect = this.cachedSprite.textureRect;

		int index = 0;
		for (int i = 0; i < xSide; i++) {
			for (int j = 0; j < ySide; j++) {
				GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
				go.name = "Shard" + i + j;
				MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
				meshRenderer.receiveShadows = false;
				meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				meshRenderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
				meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
				
				meshRenderer.sortingLayerID = this.cachedSpriteRenderer.sortingLayerID;
				// Draws the shards above the shield sprite on the same sorting layer.
				meshRenderer.sortingOrder = this.cachedSpriteRenderer.sortingOrder + 100;
				meshRenderer.material = sharedMaterialReference;

				Vector3 bottomLeft = new Vector3(cachedSprite.bounds.size.x * points[i, j].x, cachedSprite.bounds.size.y * points[i, j].y);
				Vector3 topLeft = new Vector3(cachedSprite.bounds.size.x * points[i, j + 1].x, cachedSprite.bounds.size.y * points[i, j + 1].y);
				Vector3 topRight = new Vector3(cachedSprite.bounds.size.x * points[i + 1, j + 1].x, cachedSprite.bounds.size.y * points[i + 1, j + 1].y);
				Vector3 bottomRight = new Vector3(cachedSprite.bounds.size.x * points[i + 1, j].x, cachedSprite.bounds.size.y * points[i + 1, j].y);

				Vector3 center = (bottomLeft + topLeft + topRight + bottomRight) / 4f;

				go.transform.parent = this.cachedTransform;
				// The shard is placed at its cell centre, shifted by bounds.min so the grid lines
				// up with the sprite's pivot.
				go.transform.localPosition = center + cachedSprite.bounds.min;
				
				MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();
				// Corners are mapped from shield-local to shard-local space, so each vertex lands
				// on its cell corner with the shard origin at the cell centre.
				meshFilter.mesh.vertices = new Vector3[] {
					go.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + bottomLeft)),
					go.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + topLeft)),
					go.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + topRight)),
					go.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + bottomRight))
				};
				meshFilter.mesh.triangles = new int[] { 0, 1, 2, // first triangle
					2, 3, 0  // second triangle
				};
				
				// The normalized corner is mapped into the sprite's pixel rect within its texture,
				// then divided by the texture size to get UVs.
				Vector2 uv1 = new Vector2((rect.xMin + rect.width * points[i, j].x) / cachedSprite.texture.width, (rect.yMin + rect.height * points[i, j].y) / cachedSprite.texture.height);
				Vector2 uv2 = new Vector2((rect.xMin + rect.width * points[i, j + 1].x) / cachedSprite.texture.width, (rect.yMin + rect.height * points[i, j + 1].y) / cachedSprite.texture.height);
				Vector2 uv3 = new Vector2((rect.xMin + rect.width * points[i + 1, j + 1].x) / cachedSprite.texture.width, (rect.yMin + rect.height * points[i + 1, j + 1].y) / cachedSprite.texture.height);
				Vector2 uv4 = new Vector2((rect.xMin + rect.width * points[i + 1, j].x) / cachedSprite.texture.width, (rect.yMin + rect.height * points[i + 1, j].y) / cachedSprite.texture.height);
				
				meshFilter.mesh.uv = new Vector2[] { uv1, uv2, uv3, uv4 };
				
				// CreatePrimitive adds a collider, which is removed so the shards do not collide.
				Destroy(go.GetComponent<MeshCollider>());
				
				Shard shard = new Shard();
				shard.shardTransform = go.transform;
				shard.initialLocalPosition = go.transform.localPosition;
				shard.initialLocalRotation = go.transform.localRotation;
				shard.xCurveIndex = m_xCurves.Count > 0 ? Random.Range(0, m_xCurves.Count) : -1;
				shard.yCurveIndex = m_yCurves.Count > 0 ? Random.Range(0, m_yCurves.Count) : -1;
				shard.rCurveIndex = m_rCurves.Count > 0 ? Random.Range(0, m_rCurves.Count) : -1;
				shard.shardRenderer = meshRenderer;
				// About half the cell's width plus half its height, plus 0.7, which keeps the
				// divisor above zero.
				shard.sizeMultiplier = center.x - bottomLeft.x + center.y - bottomLeft.y + 0.7f;
				shards[index++] = shard;
				meshRenderer.enabled = false;
			}
		}
	}
	#endregion
}
