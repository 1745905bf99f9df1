using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level scenes. One layout serves every level of the two worlds, another every secret level.
///
/// The level, between two walls 9 units apart (x -4.5..4.5), played with taps:
/// the avatar waits at its start (-3, 3.5); a tap jumps it to the right (its start direction is
/// left, and a tap turns it), through the key, onto the right wall, which it slides down to the
/// right floor; it runs left over the checkpoint and the coin and falls into the spike pit. A tap
/// while it slides down the right wall jumps it back left over the pit onto the 45-degree wall in
/// the left corner, which it slides down onto the exit. Higher up: the shield, the secret portal
/// behind its breakable blocker, and the ceiling. The level's markers (y -3 and 21) are further apart
/// than the view is high, so the camera follows the avatar between them.
/// </summary>
public static class LevelScenes {

	public const int CoinsInLevel = 1;

	public static readonly Vector3 StartPosition = new Vector3(-3f, 3.5f, 0f);

	public static void BuildLevel(string secretLevel) {
		Transform level = new GameObject("Level").transform;

		Art.Block("LeftWall", level, new Vector2(-5f, 8f), new Vector2(1f, 26f));
		Art.Block("RightWall", level, new Vector2(5f, 8f), new Vector2(1f, 26f));
		Art.Block("Ceiling", level, new Vector2(0f, 14.5f), new Vector2(9f, 1f));
		Art.Block("FloorRight", level, new Vector2(2.5f, -0.5f), new Vector2(4f, 1f));
		Art.Block("PitFloor", level, new Vector2(-0.5f, -3f), new Vector2(2f, 1f));
		Art.Block("Spikes", level, new Vector2(-0.5f, -2.25f), new Vector2(2f, 0.5f), 0f, "Hazard", "Default");

		// Left of the pit the floor is the exit (but for its edge): the avatar finishes when it touches
		// it. A 45-degree wall in the corner above slides the avatar onto it; the gate opens near it.
		Art.Block("Exit", level, new Vector2(-3.25f, -0.5f), new Vector2(2.5f, 1f), 0f, "Exit");
		Art.Block("FloorLeft", level, new Vector2(-1.75f, -0.5f), new Vector2(0.5f, 1f));
		Art.Block("ObliqueWall", level, new Vector2(-3.8f, 1.2f), new Vector2(3f, 0.3f), -45f);
		buildGate(level, new Vector2(-3.25f, 1.5f));

		buildCheckpoint(level, new Vector2(3f, 0.6f));
		buildCoin(level, new Vector2(1.5f, 0.4f));
		buildKey(level, new Vector2(0f, 5f));
		buildShieldPickup(level, new Vector2(3f, 9f));
		buildPortal(level, new Vector2(0f, 11f), secretLevel, true);

		GameObject start = Art.Object("StartElement", level, StartPosition);
		StartElementController startElement = start.AddComponent<StartElementController>();
		GameObject player = buildPlayer(StartPosition, startElement, -1);

		buildYOffsetCamera(player, new Vector3(0f, 5f, -10f), -3f, 21f);
	}

	/// <summary>
	/// A secret level: a corridor to the right under a low ceiling, the camera moving on by itself;
	/// the avatar comes out of the entrance portal (which only leads back), runs right, must jump the
	/// spike pit, and drops off the floor's end onto the exit.
	/// </summary>
	public static void BuildSecretLevel() {
		Transform level = new GameObject("SecretLevel").transform;

		Art.Block("LeftWall", level, new Vector2(-6.5f, 2f), new Vector2(1f, 10f));
		Art.Block("RightWall", level, new Vector2(36.5f, 2f), new Vector2(1f, 10f));
		Art.Block("Ceiling", level, new Vector2(15f, 6.5f), new Vector2(43f, 1f));
		Art.Block("Floor", level, new Vector2(1.5f, -0.5f), new Vector2(15f, 1f));
		Art.Block("PitFloor", level, new Vector2(10f, -3f), new Vector2(2f, 1f));
		Art.Block("Spikes", level, new Vector2(10f, -2.25f), new Vector2(2f, 0.5f), 0f, "Hazard", "Default");
		Art.Block("FloorAfterPit", level, new Vector2(20.5f, -0.5f), new Vector2(19f, 1f));
		Art.Block("Exit", level, new Vector2(33f, -1.5f), new Vector2(6f, 1f), 0f, "Exit");
		buildCoin(level, new Vector2(5f, 0.4f));

		Vector3 start = new Vector3(-4f, 1.5f, 0f);
		buildPortal(level, start + new Vector3(0f, 0.3f, 0f), null, false);
		StartElementController startElement = Art.Object("StartElement", level, start).AddComponent<StartElementController>();
		GameObject player = buildPlayer(start, startElement, -1);

		GameObject camera = levelCamera("SecretLevelCamera", new Vector3(0f, 2f, -10f));
		CameraControllerSecretLevel controller = camera.AddComponent<CameraControllerSecretLevel>();
		controller.vehicleGameObject = player;
		controller.cameraXSpeed = 1f;
		controller.xOffsetToYMotionUpCurve = AnimationCurve.Linear(-1f, -0.05f, 1f, 0.05f);
		controller.yOffsetToYMotionDownCurve = AnimationCurve.Linear(-1f, -0.05f, 1f, 0.05f);
		Art.SpriteObject("CameraGradient", null, camera.transform.position + new Vector3(0, 0, 10), 10.8f, 19.2f);
	}

	// ---- the avatar ----

	/// <summary>
	/// The Player prefab: the avatar's state machine and input, its rotating Background sprite with
	/// the trail, the shield, the death and shield particles, a circle body on the Avatar layer.
	/// </summary>
	static GameObject buildPlayer(Vector3 position, StartElementController startElement, int startDirection) {
		GameObject player = Art.Object("Player", null, position);
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Avatar");

		AvatarController avatar = player.AddComponent<AvatarController>();
		TouchPickerUper touch = player.AddComponent<TouchPickerUper>();
		touch.startDirection = startDirection;
		PlayerSpriteAnimationController animation = player.AddComponent<PlayerSpriteAnimationController>();

		Rigidbody2D body = player.AddComponent<Rigidbody2D>();
		// The avatar makes its own gravity.
		body.gravityScale = 0f;
		body.freezeRotation = true;
		player.AddComponent<CircleCollider2D>().radius = 0.35f;

		SpriteRenderer background = Art.SpriteObject("Background", player.transform, position, 0.7f, 0.7f);
		background.gameObject.layer = player.layer;
		background.sortingOrder = 10;
		background.gameObject.AddComponent<SuperSpriteTrail>();
		animation.headSpriteRenderer = background;
		animation.animator = background.gameObject.AddComponent<Animator>();

		SpriteRenderer shieldSprite = Art.SpriteObject("Shield", player.transform, position, 1f, 1f);
		shieldSprite.sortingOrder = 11;
		ShieldMotionController shield = shieldSprite.gameObject.AddComponent<ShieldMotionController>();
		// The break curves the shards fly along: sideways, up then down, and a spin.
		Art.SetSerialized(shield, "m_xCurves", new List<AnimationCurve> { AnimationCurve.Linear(0, 0, 1, 1.5f), AnimationCurve.Linear(0, 0, 1, -1.5f) });
		Art.SetSerialized(shield, "m_yCurves", new List<AnimationCurve> { new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 0.8f), new Keyframe(1, -2f)) });
		Art.SetSerialized(shield, "m_rCurves", new List<AnimationCurve> { AnimationCurve.Linear(0, 0, 1, 360f), AnimationCurve.Linear(0, 0, 1, -360f) });

		avatar.startElementController = startElement;
		avatar.shieldMotionController = shield;
		avatar.deathExplosion = Art.Particles("DeathExplosion", player.transform);
		avatar.shieldParticle = Art.Particles("ShieldParticle", player.transform);
		// Speeds for a level 10.8 units wide: a jump carries about 7 units across and 1.8 up, the
		// avatar falls and slides at a steady speed (its gravity is a speed, not an acceleration).
		avatar.xJumpSpeed = 20f;
		avatar.yJumpSpeed = 26f;
		avatar.gravity = 7.7f;
		avatar.runningSpeed = 5.8f;
		avatar.slidingSpeed = 0.3f;
		avatar.obliqueSlidingSpeed = 1.5f;
		// A little more than the body's radius, so a surface is seen just before it is touched.
		avatar.wallDetectionRadius = 0.45f;
		return player;
	}

	// ---- cameras ----

	static GameObject levelCamera(string name, Vector3 position) {
		GameObject go = Art.Object(name, null, position);
		go.tag = "MainCamera";
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		return go;
	}

	static void buildYOffsetCamera(GameObject player, Vector3 position, float bottom, float top) {
		GameObject camera = levelCamera("YOffsetSampledCamera", position);
		CameraControllerYOffsetSampled controller = camera.AddComponent<CameraControllerYOffsetSampled>();
		controller.vehicleGameObject = player;
		// How much the camera keeps up with the avatar, by how far the avatar is from its ideal
		// height on the screen: more the further it is.
		controller.yOffsetToYMotionUpCurve = AnimationCurve.Linear(-10f, 0.2f, 10f, 1.5f);
		controller.yOffsetToYMotionDownCurve = AnimationCurve.Linear(-10f, 1.5f, 10f, 0.2f);
		Art.SpriteObject("CameraGradient", null, position + new Vector3(0, 0, 10), 10.8f, 19.2f);
		Art.Object("DragToLevelBottom", null, new Vector3(0f, bottom, 0f));
		Art.Object("DragToLevelTop", null, new Vector3(0f, top, 0f));
	}

	// ---- pick-ups and props ----

	static GameObject trigger(string name, Transform parent, Vector2 position, string tag, float radius) {
		GameObject go = Art.Object(name, parent, position);
		go.tag = tag;
		go.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name, radius * 2, radius * 2);
		CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
		collider.radius = radius;
		collider.isTrigger = true;
		return go;
	}

	static void buildCoin(Transform parent, Vector2 position) {
		GameObject coin = trigger("Coin", parent, position, "Coin", 0.25f);
		coin.AddComponent<Animator>().runtimeAnimatorController = Art.Controller("Coin");
		AudioSource audio = coin.AddComponent<AudioSource>();
		audio.playOnAwake = false;
		audio.clip = Art.Clip("coin", 0.5f);
		coin.AddComponent<MoveObjectHelper>();
		CoinController controller = coin.AddComponent<CoinController>();
		controller.coinParticleSystem = Art.Particles("CoinParticles", coin.transform);
	}

	static void buildKey(Transform parent, Vector2 position) {
		trigger("Key", parent, position, "Key", 0.3f).AddComponent<KeyBehavior>();
	}

	static void buildShieldPickup(Transform parent, Vector2 position) {
		GameObject pickup = trigger("ShieldPickup", parent, position, "Shield", 0.3f);
		pickup.AddComponent<MoveObjectHelper>();
		ShieldPickUpHelper helper = pickup.AddComponent<ShieldPickUpHelper>();
		helper.pickupParticleSystem = Art.Particles("ShieldPickupParticles", pickup.transform);
		helper.sparkParticleSystem = Art.Particles("ShieldSparkParticles", pickup.transform);
	}

	static void buildCheckpoint(Transform parent, Vector2 position) {
		GameObject checkpoint = Art.Object("Checkpoint", parent, position);
		checkpoint.tag = "Checkpoint";
		BoxCollider2D collider = checkpoint.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(0.5f, 1.2f);
		collider.isTrigger = true;
		GameObject flag = Art.SpriteObject("CheckpointFlag", checkpoint.transform, checkpoint.transform.position + new Vector3(0, 0.8f, 0), 0.4f, 0.3f).gameObject;
		flag.SetActive(false);
		checkpoint.AddComponent<CheckpointBehavior>().enableOnActivation = new[] { flag };
	}

	/// <summary>
	/// The gate over the exit: it opens while the avatar is in its trigger, and closes with the eyes
	/// lit when the avatar finishes.
	/// </summary>
	static void buildGate(Transform parent, Vector2 position) {
		GameObject gate = Art.Object("EndLevelGate", parent, position);
		BoxCollider2D zone = gate.AddComponent<BoxCollider2D>();
		zone.size = new Vector2(1.5f, 3f);
		zone.isTrigger = true;
		EndLevelGateController controller = gate.AddComponent<EndLevelGateController>();

		GameObject frame = Art.Object("Gate", gate.transform, (Vector3)position + new Vector3(0, 1f, 0));
		SpriteRenderer bars = Art.SpriteObject("GateBars", frame.transform, frame.transform.position, 1.5f, 0.3f);
		bars.gameObject.AddComponent<Shaker>();
		controller.gateTransform = bars.transform;
		controller.skullTransform = Art.SpriteObject("Skull", gate.transform, (Vector3)position + new Vector3(0, 1.6f, 0), 0.5f, 0.5f).transform;
		controller.gateSparks = Art.Particles("GateSparks", gate.transform);
		controller.eyeLeftPS = Art.Particles("EyeLeft", controller.skullTransform);
		controller.eyeRightPS = Art.Particles("EyeRight", controller.skullTransform);
		controller.gateClosePS = Art.Particles("GateClose", gate.transform);
		controller.debrisParticleSystem = Art.Particles("GateDebris", gate.transform);
	}

	/// <summary>
	/// A secret portal with its doors and frame. A level's portal leads to its secret level once its
	/// blocker is broken; a secret level's portal (no level, no blocker) only leads back.
	/// </summary>
	static void buildPortal(Transform parent, Vector2 position, string secretLevel, bool blocked) {
		GameObject portal = Art.Object("SecretPortal", parent, position);
		portal.tag = "SecretLevel";
		BoxCollider2D collider = portal.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(1f, 1.5f);
		collider.isTrigger = true;
		SecretLevelPortal controller = portal.AddComponent<SecretLevelPortal>();
		controller.disabledTint = new Color(0.4f, 0.4f, 0.4f, 1f);
		controller.doorOpenedMaterial = Art.Material("DoorOpened", "Sprites/BitmapAreaSelective");
		controller.doorClosedMaterial = Art.Material("DoorClosed");
		controller.doorLeft = Art.SpriteObject("DoorLeft", portal.transform, (Vector3)position + new Vector3(-0.25f, 0, 0), 0.5f, 1.5f);
		controller.doorRight = Art.SpriteObject("DoorRight", portal.transform, (Vector3)position + new Vector3(0.25f, 0, 0), 0.5f, 1.5f);
		controller.doorFrame = new[] { Art.SpriteObject("DoorFrame", portal.transform, position, 1.2f, 1.7f) };
		controller.particleEffectsGO = new[] { Art.Particles("PortalSparkles", portal.transform).gameObject };
		controller.objectsBlockingPortal = new List<BreakableItemHelper>();
		if (secretLevel != null) {
			controller.LevelInfo = new LevelInfo { LevelInfoSerialisable = new LevelInfoSerialisable { SceneName = secretLevel } };
		}
		if (blocked) {
			// A crate in front of the portal that breaks after two hits: a trigger counts the hits,
			// a slightly smaller solid box holds the avatar off.
			GameObject blocker = Art.Object("PortalBlocker", parent, position + new Vector2(0f, -1.3f));
			blocker.layer = LayerMask.NameToLayer("Wall");
			blocker.AddComponent<SpriteRenderer>().sprite = Art.Sprite("PortalBlocker", 0.8f, 0.8f);
			BoxCollider2D hitZone = blocker.AddComponent<BoxCollider2D>();
			hitZone.size = new Vector2(1.2f, 1.2f);
			hitZone.isTrigger = true;
			blocker.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
			BreakableItemHelper breakable = blocker.AddComponent<BreakableItemHelper>();
			breakable.NumberOfHits = 2;
			controller.objectsBlockingPortal.Add(breakable);
		}
	}
}
