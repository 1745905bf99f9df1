/*
 * Cuts a sprite into a grid of jittered quad meshes and plays a curve-driven explosion of those
 * pieces. Init must run first: it caches the renderer, adds a trigger collider and builds the
 * hidden shards. It then either spawns smoke from the prefab given earlier to
 * UseSmokeParticlePrefab or adopts the caller's smoke systems. Explode runs when called or when a
 * collider tagged Exit enters the trigger; it hides the sprite and colliders and shows the shards.
 * LateUpdate then offsets each shard from its recorded world position until blastDuration passes,
 * and Reset(false) restores and hides them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SpriteBreaker : MonoBehaviour 
{
 	public bool canHoldParticles = true;

	/// <summary>
	/// Each shard picks one curve per list at random. LateUpdate samples it at progress 0 to 1 as a
	/// world offset for x and y and as a z angle in degrees for r.
	/// </summary>
	[ Tooltip( "- can hold particles ovveride from parent hazard \n" ) ]
	[ SerializeField ] private List<AnimationCurve> m_xCurves;
	[ SerializeField ] private List<AnimationCurve> m_yCurves;
	[ SerializeField ] private List<AnimationCurve> m_rCurves;

	/// <summary>
	/// Seconds from Explode until the shards are reset.
	/// </summary>
	[ Range(.1f,10f) ][ SerializeField ] private float blastDuration = 1;

	/// <summary>
	/// Interior cut lines per axis: the sprite splits into (xCuts+1)*(yCuts+1) shards, so 1 and 1
	/// give 4.
	/// </summary>
	public int xCuts = 1;
	public int yCuts = 1;

	//––––––––––––––––––––––––––––––––––––––––––
	// PRIVATE
	//––––––––––––––––––––––––––––––––––––––––––
	private SpriteRenderer cachedSpriteRenderer;
	private Sprite cachedSprite;
	private Transform cachedTransform;
	private Shard[] shards;
	private Shard largestShard;

	/// <summary>
	/// Either the renderer's own shared material or a copy holding the sprite's texture;
	/// SetGrayscaleFloat writes only to the copy.
	/// </summary>
	private Material sharedMaterialReference;

	private GameObject smokeParticlePrefabReference;
	private List<ParticleSystem> particlesInHazard; 

	private BoxCollider2D trigger;
	private Collider2D    initialCollider;
	/// <summary>
	/// Keeps the prefab smoke from being spawned twice on the same shards.
	/// </summary>
	private bool alreadyAddedSmokeParticles;



	//––––––––––––––––––––––––––––––––––––––––––
	// EXPLOSION DESTRUCTION
	//––––––––––––––––––––––––––––––––––––––––––
	private bool    isExploding;
	/// <summary>
	/// Seconds since Explode; LateUpdate advances it only while isExploding is set.
	/// </summary>
	private float   explosionTimer;

	
	public void Init ( List<ParticleSystem> smokeParticles )
	{
		cachedSpriteRenderer 	= GetComponent<SpriteRenderer>();
		cachedSpriteRenderer.enabled  = true;
		cachedSprite 	= cachedSpriteRenderer.sprite;
		cachedTransform = transform;

		initialCollider = gameObject.GetComponent<Collider2D>();

		// A new trigger box is added on each Init call; Explode disables it and OnEnable turns it
		// back on.
		trigger			= gameObject.AddComponent<BoxCollider2D>();
		trigger.isTrigger = true;



		// Shards must exist before either smoke step, since both walk the shards array.
		breakSprite();
		if( canHoldParticles ){
			addParticleToShards();
		}else{
			if( smokeParticles != null ) distributeParticles( smokeParticles );
		}
	}


	void addParticleToShards()
	{
		// The prefab must be set through UseSmokeParticlePrefab before Init, because Init is this
		// method's only caller.
		if( shards.Length > 0 && !(alreadyAddedSmokeParticles) && smokeParticlePrefabReference != null ){
			// add particles to shards 
			for( int i = 0 ; i < shards.Length ; i++ ){
				var shard = shards[ i ];

				// Shards above 1.75 always get smoke, and those between 1.5 and 1.75 get it 30% of
				// the time. A 2 by 2 unit sprite with one cut each way has cells near 1 by 1,
				// giving about 0.5 + 0.5 + 0.7 = 1.7, which falls in the 30% band.
				if( (shard.sizeMultiplier > 1.75f) || (shard.sizeMultiplier > 1.5f && UnityEngine.Random.value > .7f) ){
					var particlesGo = Instantiate( smokeParticlePrefabReference, shard.shardTransform );
					particlesGo.transform.localPosition = Vector3.zero;
					particlesGo.SetActive( true );

					shard.smokeParticles = particlesGo.GetComponentInChildren<ParticleSystem>();

					var particles = shard.smokeParticles.GetComponentInChildren<ParticleSystemRenderer>();
					// Truncation toward zero makes the subtracted term 0 for every Random.value
					// above 0, and -1 only at exactly 0. The smoke therefore sits at the sprite's
					// order or one above it, below the shards at +100.
					particles.sortingOrder = cachedSpriteRenderer.sortingOrder - (int) ( UnityEngine.Random.value * 1.5f - 1 );
				}
			}
			alreadyAddedSmokeParticles = true;
		}
	}

	/// <summary>
	/// Gives each caller-owned smoke system to the first shard whose mesh contains it and reparents
	/// it so it follows that shard. Claimed systems are removed from the caller's list and
	/// unclaimed ones stay; a later match on the same shard replaces the earlier reference.
	/// </summary>
	void distributeParticles( List<ParticleSystem> smokeParticles )
	{
		var destroySmokeParticlesIndex = new List<int>();
		for( int i = 0 ; i < smokeParticles.Count ; i++ ){
			var smokeTransform = smokeParticles[ i ].gameObject.transform;
			for( int s = 0 ; s < shards.Length ; s++ ){
				// Z is taken from the shard so only x and y decide containment. The shard's mesh is
				// used, in its own space, because its renderer is disabled and has empty bounds.
				var shardBounds = shards[ s ].shardRenderer.GetComponent<MeshFilter>().sharedMesh.bounds;
				var smokeVector= shards[ s ].shardTransform.InverseTransformPoint( smokeTransform.position );
				smokeVector.z = shardBounds.center.z;
				if( shardBounds.Contains( smokeVector ) ){
					smokeTransform.parent = shards[ s ].shardTransform;
					shards[ s ].smokeParticles = smokeParticles[ i ];

					destroySmokeParticlesIndex.Add( i );
					break;
				}
			}
		}
		// Removal runs from the highest index down, so the indices still to be removed stay valid.
		for( int i = destroySmokeParticlesIndex.Count - 1 ; i > -1 ; i-- ){
			smokeParticles.RemoveAt( destroySmokeParticlesIndex[ i ] );
		}
	}

	public void UseSmokeParticlePrefab( GameObject smokeTrailPrefab )
	{
		smokeParticlePrefabReference = smokeTrailPrefab;
	}

	/// <summary>
	/// Builds a normalized grid of corner points, then one quad per cell whose vertices, position
	/// and UVs follow those corners. Border corners stay on the sprite's edges, and only interior
	/// corners are jittered.
	/// </summary>
	private void breakSprite() 
	{
		
		var xCutsPositions = xCuts + 1;
		var yCutsPositions = yCuts + 1;

		// Corner grid in 0..1 sprite space, with one more point than cells on each axis.
		var positions 		= new Vector2[ xCutsPositions + 1 , yCutsPositions + 1 ];

		shards = new Shard[ xCutsPositions * yCutsPositions ];

		var xInterval = 1f / xCutsPositions;
		var yInterval = 1f / yCutsPositions;

		// fill clean pixel bounaries
		for ( var x = 0 ; x < xCutsPositions + 1 ; ++x ) {
			positions [ x , 0 ] = new Vector2 ( xInterval * x , 0.0f );
			positions [ x , yCutsPositions ] = new Vector2 ( xInterval * x , (float) yCutsPositions * yInterval );
		}

		for ( var y = 0 ; y < yCutsPositions + 1 ; ++y ) {
			positions [ 0 , y ] = new Vector2 ( 0.0f , yInterval * y );
			positions [ xCutsPositions , y ] = new Vector2 ( (float) xCutsPositions * xInterval , yInterval * y );
		}

		// randomize shard boundaries
		for (var x = 1; x < xCutsPositions; ++x) {
			for (var y = 1; y < yCutsPositions; ++y) {

				var xPosition 		= positions [ x - 1 , y ].x;
				// Each interior corner lands 0.6 to 1.0 of an interval past its left neighbour.
				// With xInterval 0.5 and the border at 0, the first interior x falls between 0.3
				// and 0.5. Y works the same way from the neighbour below.
				var randomXPosition = xInterval * 0.6f + (xInterval - UnityEngine.Random.value * xInterval) * 0.4f;		
				var cornerX 		= xPosition + randomXPosition;

				var yPosition	 	= positions [ x , y - 1 ].y;
				var randomYPosition = yInterval * 0.6f + (yInterval - UnityEngine.Random.value * yInterval) * 0.4f;	
				var cornerY			= yPosition + randomYPosition;

				positions[ x , y ] = new Vector2 ( cornerX , cornerY );
			}
		}

        // assign sharedMaterial
        if( cachedSpriteRenderer.sharedMaterial.mainTexture == cachedSprite.texture ){
			// A copy is made when the material's texture differs, because the UVs below sample
			// cachedSprite.texture.
			sharedMaterialReference = cachedSpriteRenderer.sharedMaterial;
        }else{
            sharedMaterialReference = new Material( cachedSpriteRenderer.sharedMaterial );
            sharedMaterialReference.mainTexture = cachedSprite.texture;
        }
		var textureRect = cachedSprite.textureRect;

		// draw shards
		int shardIndex = 0;
		for (int x = 0; x < xCutsPositions; ++x) {
			for (int y = 0; y < yCutsPositions; ++y) {
				var shardGo = GameObject.CreatePrimitive ( PrimitiveType.Quad );
				shardGo.name = "Shard" + x + y;
				
				var renderer = shardGo.GetComponent<MeshRenderer>();
				renderer.receiveShadows 		= false;
				renderer.shadowCastingMode 		= UnityEngine.Rendering.ShadowCastingMode.Off;
				renderer.lightProbeUsage 		= UnityEngine.Rendering.LightProbeUsage.Off;
				renderer.reflectionProbeUsage 	= UnityEngine.Rendering.ReflectionProbeUsage.Off;
				renderer.sortingLayerID 		= cachedSpriteRenderer.sortingLayerID;
				// The +100 draws shards above the sprite and its smoke.
				renderer.sortingOrder			= cachedSpriteRenderer.sortingOrder + 100;
				renderer.material 				= sharedMaterialReference;

				
				// posizione nell'array di cuts
				var points = new Vector3[] {
					new Vector3 ( cachedSprite.bounds.size.x * positions [ x , y ].x ,   	cachedSprite.bounds.size.y *  positions [ x , y ].y , 0f ), // down left
					new Vector3 ( cachedSprite.bounds.size.x * positions [ x , y + 1 ].x ,  cachedSprite.bounds.size.y * positions [ x , y + 1 ].y , 0f ), // up left
					new Vector3 ( cachedSprite.bounds.size.x * positions [ x + 1 , y + 1 ].x ,  cachedSprite.bounds.size.y * positions [ x + 1 , y + 1 ].y , 0f ), // up right
					new Vector3 ( cachedSprite.bounds.size.x * positions [ x + 1 , y ].x ,  cachedSprite.bounds.size.y * positions [ x + 1 , y ].y , 0f )  // bottom right
				};

				// Corners are in sprite units from bounds.min, in the down-left, up-left,
				// up-right, down-right order that the triangles and UVs rely on.
				var center = ( points[ 0 ] + points[ 1 ] + points[ 2 ] + points[ 3 ] ) / 4f;

				shardGo.transform.parent = cachedTransform;
				// The shard's origin goes to its corner centroid, shifted by bounds.min so the
				// grid lines up with the sprite wherever its pivot is.
				shardGo.transform.localPosition = center + cachedSprite.bounds.min;

				// convert bounds to local
				var filter = renderer.gameObject.GetComponent < MeshFilter > ();
				// Corners pass through the parent's world space into the shard's own space.
				// Vertices then sit around the shard origin, so the quad rotates about its centre.
				var localCorners = new Vector3[] { shardGo.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min +   points[0] ) ),
					shardGo.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + points[ 1 ] ) ),
					shardGo.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + points[ 2 ] ) ),
					shardGo.transform.InverseTransformPoint(cachedTransform.TransformPoint(cachedSprite.bounds.min + points[ 3 ] ) ) };

				// center mesh and set vertices
				filter.mesh.vertices = localCorners;
				filter.mesh.triangles = new int[] { 0 , 1 , 2 , 2 , 3 , 0 };

				// uvs
				var uv = new Vector2[] {
					// viewpor rect in uv coordinates
					new Vector2 ( ( textureRect.xMin + textureRect.width * positions [ x , y ].x ) / cachedSprite.texture.width, ( textureRect.yMin + textureRect.height * positions [ x , y ].y ) / cachedSprite.texture.height),
					new Vector2 ( ( textureRect.xMin + textureRect.width * positions [ x, y + 1 ].x ) / cachedSprite.texture.width, ( textureRect.yMin + textureRect.height * positions [ x, y + 1 ].y ) / cachedSprite.texture.height),
					new Vector2 ( ( textureRect.xMin + textureRect.width * positions [ x + 1, y + 1 ].x ) / cachedSprite.texture.width, ( textureRect.yMin + textureRect.height * positions [ x + 1, y + 1 ].y ) / cachedSprite.texture.height),
					new Vector2 ( ( textureRect.xMin + textureRect.width * positions [ x + 1, y ].x ) / cachedSprite.texture.width, ( textureRect.yMin + textureRect.height * positions [ x + 1, y ].y ) / cachedSprite.texture.height)
				};
				// Normalized corners map into the sprite's pixel rect and are divided by texture
				// size to give atlas UVs. For a rect with xMin 64 and width 128 in a 256 texture,
				// x 0.5 gives (64 + 64) / 256 = 0.5.
				filter.mesh.uv = uv;

				// remove collider
				var collider = shardGo.GetComponent<MeshCollider>();
				// Quad primitives come with a MeshCollider, which is removed so shards collide
				// with nothing.
				DestroyImmediate ( collider );
				
				// create complete shard 
				var shard = new Shard();
				shard.shardTransform = shardGo.transform;
				shard.initialLocalPosition = shardGo.transform.localPosition;
				shard.initialLocalRotation = shardGo.transform.localRotation;
				// -1 marks an empty curve list.
				shard.xCurveIndex = m_xCurves.Count > 0 ? UnityEngine.Random.Range( 0 , m_xCurves.Count ) : -1;
				shard.yCurveIndex = m_yCurves.Count > 0 ? UnityEngine.Random.Range( 0 , m_yCurves.Count ) : -1;
				shard.rCurveIndex = m_rCurves.Count > 0 ? UnityEngine.Random.Range( 0 , m_rCurves.Count ) : -1;
				shard.shardRenderer = renderer;

				// size mulitplier to calculate direction 
				var quadSize = ( center.x - points[ 0 ].x + center.y - points[ 0 ].y ) + .7f;
				// Half width plus half height of the cell, taken as centre minus the down-left
				// corner, plus 0.7. It decides which shards get smoke and shrinks their x travel
				// in LateUpdate.
				shard.sizeMultiplier = quadSize; 
				
				shards[ shardIndex++ ] = shard;

				// Shards stay hidden until Explode.
				renderer.enabled = false;
			}
		}
	}

	public void Explode ()
	{
	
		// Further calls are ignored until Reset clears isExploding.
		if( isExploding ) return;
		
		// remove colliders
		trigger.enabled = false;
		if( initialCollider != null ) initialCollider.enabled = false;
		
		cachedSpriteRenderer.enabled = false;

		// set it to start the explosion animation 
		isExploding = true;

		foreach ( var shard in shards ) {
			// Each shard's world position at this moment is the base that the curve offsets are
			// added to.
			shard.explosionPosition = shard.shardTransform.position;
			shard.shardRenderer.enabled = true;
		}
	}

	/// <summary>
	/// Puts shards back to their built local pose, hides them, stops their smoke and clears the
	/// timer; makeVisible chooses whether the sprite shows again. Colliders stay off until
	/// OnEnable.
	/// </summary>
	public void Reset ( bool makeVisible = true )
	{
		isExploding = false;
		cachedSpriteRenderer.enabled = makeVisible;
		explosionTimer = 0;

		foreach ( var shard in shards ) {
			shard.shardTransform.localPosition = shard.initialLocalPosition;
			shard.shardTransform.localRotation = shard.initialLocalRotation;
			
			shard.shardRenderer.enabled = false;

			if( shard.smokeParticles ){
				shard.smokeParticles.Stop();
			}
		}
	}

	/// <summary>
	/// Re-enables the colliders that Explode turned off; the null checks cover OnEnable running
	/// before Init has set them.
	/// </summary>
	void OnEnable()
	{
		if( initialCollider  != null  ) initialCollider.enabled = true;
		if( trigger 		 != null  ) trigger.enabled = true;
	}

	//––––––––––––––––––––––––––––––––––––––––––
	// EXTERNAL
	//––––––––––––––––––––––––––––––––––––––––––
	public void SetGrayscaleFloat( float value	)
	{
		// Only the copied material is changed, so the shared material the renderer came with is
		// left as it was.
		if( sharedMaterialReference != cachedSpriteRenderer.sharedMaterial ){
			sharedMaterialReference.SetFloat( "_EffectAmount"  , value  );
		}
	}

	//––––––––––––––––––––––––––––––––––––––––––
	// UNITY 
	//––––––––––––––––––––––––––––––––––––––––––
	void LateUpdate ()
	{
		if ( !isExploding ) return;
		explosionTimer += Time.deltaTime;
		// When time runs out, Reset(false) hides both the sprite and the shards.
		if ( explosionTimer > blastDuration ) {
			Reset( false );
			return;
		}

		foreach ( var shard in shards ) {
			// For example, a blastDuration of 1 with 0.5 s elapsed gives progress 0.5.
			var progress = explosionTimer / blastDuration;
			
			// Dividing by sizeMultiplier, after scaling by 1.3, makes larger shards travel less
			// sideways.
			var xPosition = m_xCurves[ shard.xCurveIndex ].Evaluate( progress ) * 1.3f / shard.sizeMultiplier;
			var yPosition = m_yCurves[ shard.yCurveIndex ].Evaluate( progress );
			var position = new Vector3( xPosition , yPosition , 0 );
			var rotation = m_rCurves[ shard.rCurveIndex ].Evaluate ( progress );

			// World position and rotation are set outright each frame, so the parent's rotation
			// does not carry into the flying shards.
			shard.shardTransform.position = shard.explosionPosition + position;
			shard.shardTransform.rotation = Quaternion.Euler ( 0, 0, rotation );
		}
	}

	void OnTriggerEnter2D( Collider2D collider )
	{
		// A collider tagged Exit touching this object's trigger starts the explosion.
		if( collider.CompareTag( "Exit" ) ) {
			Explode();
		}
	}
}
