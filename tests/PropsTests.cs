/*
 * Builds small GameObject setups with Art for level props and helpers, drives the game frame by
 * frame through Host, and asserts on positions, states, colliders and particle systems. Props go
 * either into a scene of their own through LoadScene, or, through startLevel, beside a booted game
 * whose first forest level already plays, placed on the avatar's first jump arc so that one tap
 * takes the avatar through them. The static builders return the pieces that the asserts then read,
 * and the timings in those asserts depend on that arc and on the fields the builders set. The last
 * tests cover scroll snapping, the Entities registry and StateKit's Mecanim state machine.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGSpline.Components;
using BansheeGz.BGSpline.Curve;
using Prime31.StateKit;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Level props and small tools, in small scenes or added to the example's first
/// level on the arc of the avatar's first jump.
/// </summary>
public class PropsTests : GameTest {

	// Starts the first forest level as the player does and adds the props. The avatar waits at
	// (-3, 3.5); a tap jumps it along an arc through (-0.85, 4.7), (0.4, 5.15) and (1.5, 5.3).
	void startLevel(Action props) {
		Boot();
		StartLevel();
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		// AddScene builds the props additively once the level plays, so they sit beside the
		// level's own objects and wake on the next frame.
		AddScene(props);
	}

	/// <summary>
	/// The avatar is read after one frame so the tap has reached it, and tests keep this reference
	/// for later asserts.
	/// </summary>
	static AvatarController tap() {
		Host.Tap();
		Host.Step();
		return GlobalVars.AvatarController;
	}

	// A spike block where the arc comes down: the avatar lands and dies on it 1 s after the tap
	// and is back at its start, Idle, 1.3 s later.
	static GameObject spikes() {
		// Centre (3.3, 4.2) and size 1.2 by 0.4 put the block's top at 4.2 + 0.4 / 2 = 4.4 and its
		// x span at 2.7 to 3.9; it is tagged Hazard on the Default layer.
		return Art.Block("Spikes", null, new Vector2(3.3f, 4.2f), new Vector2(1.2f, 0.4f), 0f, "Hazard", "Default");
	}

	/// <summary>
	/// A sprite with a trigger box on the given layer; callers set the tag afterwards where the
	/// game needs one, as for the exit and the shield pickups.
	/// </summary>
	static GameObject trigger(string name, Vector2 at, Vector2 size, string layer = "Default") {
		GameObject go = Art.SpriteObject(name, null, at, size.x, size.y).gameObject;
		go.layer = LayerMask.NameToLayer(layer);
		go.AddComponent<BoxCollider2D>().isTrigger = true;
		return go;
	}

	// ---- bomb ----

	static BombBehaviour bomb(Vector2 at, bool explodeOnTouch) {
		// The root's trigger circle of radius 1 is the bomb's range. The sprite carries the touch
		// colliders and BombTouchedHelper, and the outline carries DetectBombSpriteVisible.
		GameObject root = Art.Object("Bomb", null, at);
		CircleCollider2D range = root.AddComponent<CircleCollider2D>();
		range.radius = 1f;
		range.isTrigger = true;
		BombBehaviour bomb = root.AddComponent<BombBehaviour>();
		// The fuse length the fuse test times against: lit as the avatar nears, the bomb has blown
		// by 0.65 s after the tap.
		bomb.explosionTimer = 0.3f;
		bomb.ExplodeOnTouch = explodeOnTouch;
		bomb.BombSpriteGO = Art.SpriteObject("BombSprite", root.transform, at, 0.6f, 0.6f).gameObject;
		for (int i = 0; i < 2; i++) {
			CircleCollider2D touch = bomb.BombSpriteGO.AddComponent<CircleCollider2D>();
			touch.radius = 0.3f;
			touch.isTrigger = true;
		}
		bomb.BombSpriteGO.AddComponent<BombTouchedHelper>();
		bomb.BombOutlineSpriteGO = Art.SpriteObject("BombOutline", root.transform, at, 0.7f, 0.7f).gameObject;
		bomb.BombOutlineSpriteGO.AddComponent<DetectBombSpriteVisible>();
		bomb.bombTimer = Art.Object("BombTimer", root.transform, at).transform;
		bomb.explosion = Art.Particles("Explosion", root.transform);
		bomb.bombFuzePS = Art.Particles("Fuze", root.transform);
		return bomb;
	}

	static Rigidbody2D brick(Vector2 at, bool resetAtDeath) {
		// A 0.3-unit block, kinematic until a blast frees it; ResetAtDeath decides whether the
		// avatar's reset puts it back.
		GameObject go = Art.Block("Brick", null, at, new Vector2(0.3f, 0.3f));
		go.AddComponent<ExplodableBrickHelper>().ResetAtDeath = resetAtDeath;
		Rigidbody2D body = go.AddComponent<Rigidbody2D>();
		body.isKinematic = true;
		return body;
	}

	[Fact]
	public void TouchedBombExplodesKillsAndIsRearmedWithItsBricksAtIdle() {
		BombBehaviour touchBomb = null;
		Rigidbody2D kept = null, lost = null;
		startLevel(() => {
			touchBomb = bomb(new Vector2(1.5f, 5.3f), true);
			// Both bricks sit near the bomb at (1.5, 5.3): this one 0.8 straight above, the other
			// 0.6 left and 0.8 up, a distance of 1.0.
			kept = brick(new Vector2(1.5f, 6.1f), true);
			lost = brick(new Vector2(0.9f, 6.1f), false);
		});
		AvatarController avatar = tap();
		// The bomb sits on the arc point (1.5, 5.3), so within 0.8 s the touch sets it off and
		// kills the avatar.
		Host.Run(0.8f);
		Assert.Equal(AvatarStates.Death, avatar.publicCurrentState);
		Assert.False(touchBomb.BombSpriteGO.activeSelf);
		Assert.True(touchBomb.explosion.isPlaying);
		Assert.False(kept.isKinematic);
		Assert.False(lost.isKinematic);
		Assert.NotEqual(6.1f, kept.transform.position.y);

		// 1.5 s more passes the 1.3 s from death back to Idle that the spikes note gives, so the
		// bomb has been rearmed.
		Host.Run(1.5f);
		Assert.Equal(AvatarStates.Idle, avatar.publicCurrentState);
		Assert.True(touchBomb.BombSpriteGO.activeSelf);
		// The timer ring is back for the next fuse, at zero size until it burns.
		Assert.True(touchBomb.bombTimer.gameObject.activeSelf);
		Assert.Equal(Vector3.zero, touchBomb.bombTimer.localScale);
		Assert.True(kept.isKinematic);
		Assert.Equal(new Vector3(1.5f, 6.1f, 0f), kept.transform.position);
		// The brick without ResetAtDeath stays free after the rearm.
		Assert.False(lost.isKinematic);
	}

	[Fact]
	public void BombFuseGrowsItsRingThenBlastsWithoutKilling() {
		BombBehaviour fuseBomb = null;
		Rigidbody2D pushed = null;
		startLevel(() => {
			fuseBomb = bomb(new Vector2(0.4f, 5.15f), false);
			pushed = brick(new Vector2(0.4f, 6f), true);
		});
		// The ring starts at zero scale before any fuse has been lit.
		Assert.Equal(Vector3.zero, fuseBomb.bombTimer.localScale);
		AvatarController avatar = tap();
		Host.Run(0.35f);
		Assert.True(fuseBomb.bombFuzePS.isPlaying);
		// Without ExplodeOnTouch the avatar passing through the range lights the fuse, and the
		// ring grows over the 0.3 s timer.
		Assert.InRange(fuseBomb.bombTimer.localScale.x, 0.35f, 0.95f);
		Host.Run(0.3f);
		Assert.False(fuseBomb.BombSpriteGO.activeSelf);
		Assert.False(fuseBomb.bombFuzePS.isPlaying);
		Assert.False(pushed.isKinematic);
		// The blast frees the brick 0.85 above, yet the avatar, which has moved on, is still
		// Jumping.
		Assert.Equal(AvatarStates.Jumping, avatar.publicCurrentState);
	}

	// ---- breakable items and coin box ----

	[Fact]
	public void AvatarBreaksThroughAPieceNudgesItsNeighbourAndEmptiesACoinBox() {
		BreakableItemHelper piece = null, neighbour = null;
		CoinBoxHelper box = null;
		startLevel(() => {
			piece = trigger("Piece", new Vector2(-0.85f, 4f), new Vector2(0.6f, 1f), "Wall").AddComponent<BreakableItemHelper>();
			piece.NumberOfHits = 1;
			piece.isBreakThrough = true;
			// The neighbour is 4 - 3.4 = 0.6 below the piece, inside this 0.7 radius, so breaking
			// the piece reaches it.
			piece.breakNeighboursRadious = 0.7f;
			neighbour = Art.Block("Neighbour", null, new Vector2(-0.85f, 3.4f), new Vector2(0.3f, 0.3f)).AddComponent<BreakableItemHelper>();
			GameObject coins = trigger("CoinBox", new Vector2(1.5f, 5.3f), new Vector2(0.5f, 0.5f));
			coins.AddComponent<AudioSource>();
			box = coins.AddComponent<CoinBoxHelper>();
			box.NumberOfHits = 1;
			// A single hit and a coin chance of 1 make one contact empty the box.
			box.CoinChanceOnHit = 1f;
			box.coinPS = Art.Particles("CoinBoxParticles", coins.transform);
			box.coinClips = new[] { Art.Clip("coins", 1f) };
		});
		tap();
		// 0.45 s after the tap the avatar has passed through (-0.85, 4.7) and the piece below that
		// point.
		Host.Run(0.45f);
		// The piece flies away from the avatar, down; its neighbour is only nudged.
		Assert.False(piece.GetComponent<Collider2D>().enabled);
		Assert.True(piece.transform.position.y < 3.8f);
		Assert.NotEqual(new Vector3(-0.85f, 3.4f, 0f), neighbour.transform.position);
		Host.Run(0.5f);
		Assert.False(piece.gameObject.activeSelf);
		Assert.True(neighbour.gameObject.activeSelf);
		Assert.True(box.coinPS.isPlaying);
		Assert.True(box.GetComponent<AudioSource>().isPlaying);
		// The emptied box fades to alpha 0 with its collider off, and is deactivated a second
		// later.
		Assert.Equal(0f, box.GetComponent<SpriteRenderer>().color.a);
		Assert.False(box.GetComponent<Collider2D>().enabled);
		Host.Run(1f);
		Assert.False(box.gameObject.activeSelf);
	}

	/// <summary>
	/// Kinematic unless asked to be dynamic, and with gravity off, so a body stays where a test
	/// puts it or keeps the velocity it is given; its 0.35 circle is what touches.
	/// </summary>
	static GameObject body(string name, Vector3 at, string tag = "Untagged", bool dynamic = false) {
		GameObject go = Art.Object(name, null, at);
		go.tag = tag;
		Rigidbody2D rb = go.AddComponent<Rigidbody2D>();
		rb.isKinematic = !dynamic;
		rb.gravityScale = 0f;
		go.AddComponent<CircleCollider2D>().radius = 0.35f;
		return go;
	}

	[Fact]
	public void PieceCountsOneHitPerContactAndGoesOnItsLast() {
		GameObject player = null;
		BreakableItemHelper piece = null;
		LoadScene(() => {
			player = body("Player", new Vector3(0, 2, 0), "Player");
			piece = trigger("Piece", Vector2.zero, Vector2.one).AddComponent<BreakableItemHelper>();
			piece.NumberOfHits = 2;
		});
		// One frame inside the piece and one frame back out at (0, 2): a single enter and exit.
		Action bump = () => {
			player.transform.position = Vector3.zero;
			Host.Step();
			player.transform.position = new Vector3(0, 2, 0);
			Host.Step();
		};
		// A second contact within 0.1 s of a hit is the same hit.
		bump();
		bump();
		// After a 0.2 s gap the next bump is a new contact, the second of two hits, and the piece
		// goes.
		Host.Run(0.2f);
		Assert.True(piece.gameObject.activeSelf);
		bump();
		Host.Run(0.2f);
		Assert.False(piece.gameObject.activeSelf);
	}

	// ---- cages and rope ----

	static Transform cage(Transform level, string name, Vector3 at, bool playerCage) {
		// Each cage has a CageHelper over New and Old variants, each with a hinged kinematic Mid
		// link, and a Rope of two hinged links one unit apart above it.
		Transform root = Art.Object(name, level, at).transform;
		Transform cage = Art.Object("Cage", root, at).transform;
		cage.gameObject.AddComponent<CageHelper>().PlayerCage = playerCage;
		foreach (string variant in new[] { "New", "Old" }) {
			GameObject link = Art.Object("Mid", Art.Object(variant, cage, at).transform, at);
			link.AddComponent<BoxCollider2D>();
			link.AddComponent<Rigidbody2D>().isKinematic = true;
			link.AddComponent<HingeJoint2D>();
		}
		Transform rope = Art.Object("Rope", root, at + Vector3.up).transform;
		for (int i = 0; i < 2; i++) {
			Art.Object("Link", rope, at + Vector3.up * (1 + i)).AddComponent<HingeJoint2D>();
		}
		rope.gameObject.AddComponent<Rope>();
		return root;
	}

	/// <summary>
	/// True when every joint under Rope is enabled, so one disabled link counts as broken; a rope
	/// without joints would count as joined.
	/// </summary>
	static bool joined(Transform root) {
		foreach (Joint2D joint in root.Find("Rope").GetComponentsInChildren<Joint2D>()) {
			if (!joint.enabled) {
				return false;
			}
		}
		return true;
	}

	[Fact]
	public void CagesBreakAtTheStartAndTheStartOrACheckpointRebuildsThem() {
		CageManager manager = null;
		Transform playerCage = null, otherCage = null;
		Boot();
		AddScene(() => {
			Transform level = new GameObject("Level").transform;
			playerCage = cage(level, "PlayerCage", new Vector3(0, 3, 0), true);
			otherCage = cage(level, "OtherCage", new Vector3(3, 3, 0), false);
			// The manager sits a level down, so it finds the cages under its grandparent.
			Transform start = Art.Object("Start", level, Vector3.zero).transform;
			manager = Art.Object("CageManager", start, Vector3.zero).AddComponent<CageManager>();
		});
		// The manager takes the player cage's Cage/New/Mid link as the avatar's transform.
		Transform mid = playerCage.Find("Cage/New/Mid");
		Assert.Same(mid, manager.avatarTransform);

		// The avatar leaves its start: every cage and chain breaks.
		manager.StartElementBegin();
		Assert.False(joined(playerCage));
		Assert.False(joined(otherCage));
		Assert.False(mid.GetComponent<HingeJoint2D>().enabled);
		// The link is moved away so the rebuild has to put it back at local zero.
		mid.localPosition += new Vector3(1f, -2f, 0f);

		// Back at the start after a death: rebuilt where they were.
		manager.MoveToStartPosition();
		Assert.True(joined(playerCage));
		Assert.True(joined(otherCage));
		Assert.True(mid.GetComponent<HingeJoint2D>().enabled);
		Assert.Equal(Vector3.zero, mid.localPosition);
		Assert.Equal(new Vector3(0, 3, 0), playerCage.position);

		// From a checkpoint only the avatar's cage moves there and breaks.
		manager.MoveToCheckpointPosition(new Vector2(1f, 8f));
		Assert.Equal(new Vector3(1, 8, 0), playerCage.position);
		manager.StartElementBegin();
		Assert.False(joined(playerCage));
		Assert.True(joined(otherCage));
	}

	// ---- end-game destroyer ----

	static GameObject destroyerPrefab() {
		// An 8 by 16 trigger zone with DestroyerBehaviour at speed 4 over a kinematic hazard with
		// explosion particles.
		GameObject root = new GameObject("Destroyer");
		BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
		zone.size = new Vector2(8f, 16f);
		zone.isTrigger = true;
		root.AddComponent<DestroyerBehaviour>().speed = 4f;
		GameObject hazard = Art.Object("DestroyerHazard", root.transform, new Vector3(1f, -8f, 0f));
		hazard.AddComponent<Rigidbody2D>().isKinematic = true;
		EndGameDestroyerHazard rising = hazard.AddComponent<EndGameDestroyerHazard>();
		rising.hazardExplosionParticles = Art.Particles("HazardExplosion", hazard.transform);
		// Two trail smokes, over the sprite's upper and lower right quarters.
		for (int i = 0; i < 2; i++) {
			// 0.25 - 0.5 × i gives y offsets of 0.25 and -0.25, both at x 0.25.
			Art.Particles("TrailSmoke", hazard.transform).transform.position += new Vector3(0.25f, 0.25f - 0.5f * i, 0f);
		}
		SpriteBreaker breaker = Art.SpriteObject("HazardSprite", hazard.transform, hazard.transform.position).gameObject.AddComponent<SpriteBreaker>();
		// The shards fly up and right and turn along these.
		foreach (string curves in new[] { "m_xCurves", "m_yCurves", "m_rCurves" }) {
			// Set by serialized field name; each curve rises linearly from 0 at time 0 to 2 at
			// time 1.
			Art.SetSerialized(breaker, curves, new List<AnimationCurve> { AnimationCurve.Linear(0, 0, 1, 2) });
		}
		// Host.Prefab turns the built hierarchy into a prefab that the randomizer can instantiate.
		return Host.Prefab(root);
	}

	[Fact]
	public void DestroyerRisesBreaksAtTheExitGreysOnDeathAndHidesAtIdle() {
		startLevel(() => {
			spikes();
			// The zone's x of 3 matches the randomizer's 2 plus the hazard's local 1, and its y of
			// -6.5 lies above the hazard's local -8.
			trigger("ExitZone", new Vector2(3f, -6.5f), new Vector2(2f, 0.5f)).tag = "Exit";
			DestroyerRandomizer randomizer = Art.Object("DestroyerRandomizer", null, new Vector3(2f, 0f, 0f)).AddComponent<DestroyerRandomizer>();
			randomizer.worldType = WorldType.Forest;
			randomizer.possibleDestroyerPrefabs = new[] { destroyerPrefab() };
		});
		// The true argument includes inactive objects, which is needed because the hazard starts
		// hidden.
		EndGameDestroyerHazard hazard = Find<DestroyerBehaviour>().GetComponentInChildren<EndGameDestroyerHazard>(true);
		SpriteRenderer sprite = hazard.GetComponentInChildren<SpriteRenderer>(true);
		Assert.False(hazard.gameObject.activeInHierarchy);

		tap();
		Host.Run(0.6f);
		Assert.True(hazard.gameObject.activeInHierarchy);
		// 0.6 s after the tap the hazard has risen above local -7.5 and met the exit, which broke
		// its sprite into four shards.
		Assert.True(hazard.transform.localPosition.y > -7.5f);
		Assert.False(sprite.enabled);
		MeshRenderer[] shards = sprite.GetComponentsInChildren<MeshRenderer>();
		Assert.Equal(4, shards.Length);
		Assert.All(shards, shard => Assert.True(shard.enabled));
		Assert.True(hazard.hazardExplosionParticles.isPlaying);
		// The shards over the trail smokes carry them.
		ParticleSystem[] smokes = sprite.GetComponentsInChildren<ParticleSystem>(true);
		Assert.Equal(2, smokes.Length);
		// Each smoke's parent is a shard, so the smokes were moved onto the shards over them.
		Assert.All(smokes, smoke => Assert.StartsWith("Shard", smoke.transform.parent.name));

		Host.Run(0.6f);
		Assert.Equal(AvatarStates.Death, GlobalVars.AvatarController.publicCurrentState);
		// The shard material's _EffectAmount is 1 during the death and back to 0 after the reset.
		Assert.Equal(1f, shards[0].sharedMaterial.GetFloat("_EffectAmount"));

		Host.Run(1.5f);
		Assert.Equal(AvatarStates.Idle, GlobalVars.AvatarController.publicCurrentState);
		Assert.False(hazard.gameObject.activeInHierarchy);
		Assert.Equal(new Vector3(1f, -8f, 0f), hazard.transform.localPosition);
		Assert.Equal(0f, shards[0].sharedMaterial.GetFloat("_EffectAmount"));
	}

	[Fact]
	public void DestroyerRandomizersTakeTheirWorldsPrefabsInTurn() {
		List<Transform> spots = new List<Transform>();
		Boot();
		AddScene(() => {
			GameObject[] prefabs = { Host.Prefab(new GameObject("First")), Host.Prefab(new GameObject("Second")) };
			// Three forest spots and one dungeon spot: the forest ones take First, Second, then
			// First again, and the dungeon starts its own turn at First.
			foreach (WorldType world in new[] { WorldType.Forest, WorldType.Forest, WorldType.Dungeon, WorldType.Forest }) {
				DestroyerRandomizer randomizer = new GameObject("Randomizer").AddComponent<DestroyerRandomizer>();
				randomizer.worldType = world;
				randomizer.possibleDestroyerPrefabs = prefabs;
				spots.Add(randomizer.transform);
			}
		});
		// One frame lets the randomizers wake and instantiate before their children are read.
		Host.Step();
		Assert.Equal(new[] { "First(Clone)", "Second(Clone)", "First(Clone)", "First(Clone)" }, spots.ConvertAll(spot => spot.GetChild(0).name));
	}

	// ---- end level gate ----

	[Fact]
	public void GateOpensAsTheAvatarComesAndShutsWhenItDies() {
		EndLevelGateController gate = null;
		Transform frame = null, bars = null;
		startLevel(() => {
			spikes();
			GameObject zone = trigger("GateZone", new Vector2(-0.85f, 4.7f), Vector2.one);
			gate = zone.AddComponent<EndLevelGateController>();
			gate.gateOpenDuration = 1f;
			gate.gateOpenY = 2.3f;
			// The frame's local y starts at 6 - 4.7 = 1.3 under the zone, and the gate opens
			// toward 2.3; halfway through the 1 s opening it lies between the two.
			frame = Art.Object("Gate", zone.transform, new Vector3(-0.85f, 6f, 0f)).transform;
			bars = Art.Object("GateBars", frame, frame.position).transform;
			// The Shaker moves the bars off local zero while the gate opens; they are back at zero
			// once it shuts.
			bars.gameObject.AddComponent<Shaker>();
			gate.gateTransform = bars;
			gate.skullTransform = Art.Object("Skull", zone.transform, new Vector3(-0.85f, 7f, 0f)).transform;
			gate.gateSparks = Art.Particles("GateSparks", zone.transform);
			gate.debrisParticleSystem = Art.Particles("GateDebris", zone.transform);
		});
		tap();
		Host.Run(0.5f);
		Assert.InRange(frame.localPosition.y, 1.35f, 2.25f);
		Assert.NotEqual(Vector3.zero, bars.localPosition);
		Assert.True(gate.debrisParticleSystem.isPlaying);

		Host.Run(1.2f);
		Assert.Equal(AvatarStates.Death, GlobalVars.AvatarController.publicCurrentState);
		// Shut means the frame is back at its starting local y of 1.3.
		Assert.Equal(1.3f, frame.localPosition.y, 0.001f);
		Assert.Equal(Vector3.zero, bars.localPosition);
		Assert.True(gate.gateSparks.isPlaying);
		Assert.False(gate.debrisParticleSystem.isPlaying);
	}

	// ---- falling rock and rock rain ----

	static GameObject mainCamera() {
		// Placed at z -10 and tagged MainCamera, so Camera.main finds it and it looks at the
		// origin.
		GameObject cam = Art.Object("MainCamera", null, new Vector3(0, 0, -10));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		return cam;
	}

	static GameObject rock(Vector3 at, bool fromCamera) {
		GameObject go = Art.SpriteObject("Rock", null, at, 0.5f, 0.5f).gameObject;
		go.AddComponent<Rigidbody2D>().isKinematic = true;
		go.AddComponent<FallingRock>().useCameraTransform = fromCamera;
		return go;
	}

	[Fact]
	public void RockRainDropsRocksFromTheTopOfTheViewThatComeBackAboveIt() {
		RockRainController rain = null;
		GameObject unseen = null, seen = null;
		LoadScene(() => {
			mainCamera();
			// The rock at x 20 is outside the view of the camera at the origin, and the one at (0,
			// 3) is inside it.
			unseen = rock(new Vector3(20, 0, 0), false);
			seen = rock(new Vector3(0, 3, 0), false);
			rain = new GameObject("RockRain").AddComponent<RockRainController>();
			// The prefab's rocks use the camera transform, which is how the spawned rocks are told
			// apart from the two placed ones.
			rain.rock = Host.Prefab(rock(Vector3.zero, true));
			rain.minSpawnDelta = 0.2f;
			rain.maxSpawnDelta = 0.3f;
		});
		// 1 s of rain at one rock per 0.2 to 0.3 s gives 1 / 0.3 ≈ 3 up to 1 / 0.2 = 5 rocks, the
		// range asserted below; the rain is then disabled so the count stays fixed.
		Host.Run(1f);
		rain.enabled = false;
		Host.Step(2);
		// A rock falls once seen (a camera rock at once).
		Assert.True(unseen.GetComponent<Rigidbody2D>().isKinematic);
		Assert.True(seen.transform.position.y < 2f);
		List<FallingRock> rocks = new List<FallingRock>(UnityEngine.Object.FindObjectsOfType<FallingRock>()).FindAll(r => r.useCameraTransform);
		Assert.InRange(rocks.Count, 3, 5);
		// From the top edge (y 5), up to half a view left or right of it.
		foreach (FallingRock fallen in rocks) {
			Assert.InRange(fallen.transform.position.x, -5.63f, 5.63f);
			Assert.InRange(fallen.transform.position.y, 0f, 4.999f);
		}
		// Twenty units below their respawn height, 10 above the camera, they are put back there.
		bool cameBack = false;
		// The flag is or-ed every frame, so one frame with a rock above 9.5 is enough.
		for (int i = 0; i < 75; i++) {
			Host.Step();
			cameBack |= rocks.Exists(r => r.transform.position.y > 9.5f);
		}
		Assert.True(cameBack);
	}

	// ---- skeleton ----

	[Fact]
	public void SkeletonFallsApartWhenTheAvatarHitsABone() {
		List<GameObject> bones = new List<GameObject>();
		// Seeds Unity's random generator so the joints the skeleton releases come out the same on
		// every run.
		UnityEngine.Random.InitState(1);
		LoadScene(() => {
			Transform skeleton = new GameObject("Skeleton").transform;
			skeleton.gameObject.AddComponent<SkeletHelper>();
			for (int i = 0; i < 4; i++) {
				GameObject bone = Art.Block("Bone", skeleton, new Vector2(i, 0f), new Vector2(0.5f, 0.5f), 0f, "Untagged", "Default");
				bone.AddComponent<Rigidbody2D>().isKinematic = true;
				bone.AddComponent<HingeJoint2D>();
				bones.Add(bone);
			}
			// The ball falls at 10 units a second onto bone 3 and meets it after (1.5 - 0.25 -
			// 0.35) / 10 ≈ 0.09 s; the player needs (3 - 0.6) / 10 = 0.24 s to reach bone 0, so
			// only the ball has hit by the 0.15 s check.
			body("Ball", new Vector3(3, 1.5f, 0), "Untagged", true).GetComponent<Rigidbody2D>().velocity = Vector2.down * 10f;
			body("Player", new Vector3(0, 3, 0), "Player", true).GetComponent<Rigidbody2D>().velocity = Vector2.down * 10f;
		});
		Host.Run(0.15f);
		// Another body leaves it whole.
		Assert.All(bones, bone => Assert.True(bone.GetComponent<HingeJoint2D>().enabled));
		Host.Run(0.2f);
		// The player hit bone 0, whose collider goes off, while bone 3, touched only by the ball,
		// keeps its own.
		Assert.False(bones[0].GetComponent<Collider2D>().enabled);
		Assert.True(bones[3].GetComponent<Collider2D>().enabled);
		Assert.True(bones.FindAll(bone => !bone.GetComponent<HingeJoint2D>().enabled).Count >= 3);
	}

	// ---- moving and rotating props ----

	[Fact]
	public void MovingPropsFollowTheirTweensAndCurvesAndTurnOnlyOnceSeen() {
		Transform mover = null, turner = null, spinner = null, boomerang = null, unseen = null;
		HingeJoint2D swing = null;
		GameObject cam = null;
		LoadScene(() => {
			cam = mainCamera();
			mover = new GameObject("Mover").transform;
			// The mover tweens from the origin to x 2 and back as a yoyo: at 1 s it is at x 2, and
			// 0.5 s later at x 1.
			mover.gameObject.AddComponent<DTMoveObjectHelper>().motionEndCoordinates = new Vector3(2, 0, 0);
			swing = new GameObject("Swing").AddComponent<HingeJoint2D>();
			// The anchor starts at (1, 1); the asserts expect x to reach 1 + 2 = 3 and y to stay
			// 1.
			swing.connectedAnchor = new Vector2(1, 1);
			DTMoveJointHelper anchor = swing.gameObject.AddComponent<DTMoveJointHelper>();
			anchor.joint = swing;
			anchor.motionEndCoordinates = new Vector2(2, 5);
			turner = new GameObject("Turner").transform;
			// 90 degrees over 0.5 s, a 0.2 s wait, then -45 over 0.3 s: 0.5 + 0.2 + 0.3 = 1 s, so
			// the turner ends at 45 degrees at the 1 s check.
			turner.gameObject.AddComponent<DTRotateObjectStartEndDelay>().rotations = new[] {
				new RotationParams { Degrees = 90, Duration = 0.5f },
				new RotationParams { Degrees = -45, StartDelay = 0.2f, Duration = 0.3f }
			};
			spinner = new GameObject("Spinner").transform;
			RotateObjectHelper rotate = spinner.gameObject.AddComponent<RotateObjectHelper>();
			// A turn of (0, 0, 1) with alwaysRotate, asserted at 58 to 64 degrees after 1 s of
			// about 60 frames.
			rotate.rotation = new Vector3(0, 0, 1);
			rotate.alwaysRotate = true;
			// The wheel at x 20 is outside the view and does not have alwaysRotate, so it stays at
			// 0 until it is seen.
			unseen = Art.SpriteObject("Wheel", null, new Vector3(20, 0, 0)).transform;
			unseen.gameObject.AddComponent<RotateObjectHelper>().rotation = new Vector3(0, 0, 1);
			BGCurve path = new GameObject("Path").AddComponent<BGCurve>();
			path.AddPoint(new BGCurvePoint(path, Vector3.zero));
			path.AddPoint(new BGCurvePoint(path, new Vector3(4, 0, 0)));
			BGCcCursor cursor = path.gameObject.AddComponent<BGCcCursor>();
			// At speed 2 along the 4-unit path, the boomerang is at x 2 after 1 s.
			cursor.Speed = 2f;
			boomerang = new GameObject("Boomerang").transform;
			BoomerangController thrower = path.gameObject.AddComponent<BoomerangController>();
			thrower.BoomerangCurve = cursor;
			thrower.BoomerangTransform = boomerang;
			thrower.BoomerangRotationSpeed = 5f;
		});
		Host.Run(1f);
		Assert.Equal(2f, mover.position.x, 0.1f);
		Assert.Equal(3f, swing.connectedAnchor.x, 0.1f);
		Assert.Equal(1f, swing.connectedAnchor.y);
		Assert.Equal(45f, turner.eulerAngles.z, 3f);
		Assert.InRange(spinner.eulerAngles.z, 58f, 64f);
		Assert.Equal(2f, boomerang.position.x, 0.1f);
		Assert.InRange(boomerang.eulerAngles.z, 290f, 320f);
		Assert.Equal(0f, unseen.eulerAngles.z);
		// Both tweens come back (yoyo); once seen, the wheel makes up the turns it missed.
		cam.transform.position = new Vector3(20, 0, -10);
		Host.Run(0.5f);
		Assert.Equal(1f, mover.position.x, 0.1f);
		Assert.Equal(2f, swing.connectedAnchor.x, 0.1f);
		// Once seen, the wheel ends within 2 degrees of the spinner, which turned all along.
		Assert.Equal(spinner.eulerAngles.z, unseen.eulerAngles.z, 2f);
	}

	/// <summary>
	/// Wraps one listener in a new UnityEvent, so each flight event calls one DartLineHelper
	/// method.
	/// </summary>
	static UnityEvent calls(UnityAction action) {
		UnityEvent unityEvent = new UnityEvent();
		unityEvent.AddListener(action);
		return unityEvent;
	}

	[Fact]
	public void DartWaitsToBeSeenThenFliesOutAndBackDrivingItsLine() {
		GameObject cam = null, dart = null;
		DartLineHelper line = null;
		LoadScene(() => {
			cam = mainCamera();
			dart = Art.SpriteObject("Dart", null, new Vector3(20, 0, 0), 0.5f, 0.2f).gameObject;
			dart.AddComponent<TrailRenderer>().enabled = false;
			dart.AddComponent<ParticleSystem>();
			dart.AddComponent<SuperSpriteFade>();
			line = dart.AddComponent<DartLineHelper>();
			line.sparkPS = Art.Particles("Sparks", dart.transform);
			DTMoveObjectStartEndDelay flight = dart.AddComponent<DTMoveObjectStartEndDelay>();
			flight.moveOnlyOnCamera = true;
			// The coordinates are offsets from the dart's place at x 20: while unseen it waits at
			// 20 - 1 = 19, and after flying out it is at 20 + 3 = 23.
			flight.motionStartCoordinates = new Vector3(-1, 0, 0);
			flight.motionEndCoordinates = new Vector3(3, 0, 0);
			flight.moveToEndDuration = 0.5f;
			flight.moveToStartDuration = 0.5f;
			flight.endDelay = 0.5f;
			flight.StartBegin = calls(line.TrailStart);
			flight.StartFinish = calls(line.TriggerEndLine);
			flight.EndBegin = calls(line.TrailStop);
			flight.EndFinish = calls(line.TriggerFadeStart);
		});
		TrailRenderer trail = dart.GetComponent<TrailRenderer>();
		Host.Run(0.5f);
		// Unseen, the dart sits at its start offset and does not move.
		Assert.Equal(19f, dart.transform.position.x);
		cam.transform.position = new Vector3(20, 0, -10);
		Host.Run(0.7f);
		// 0.7 s after being seen it has made the 0.5 s flight out and waits in the 0.5 s end
		// delay, with trail and sparks on.
		Assert.Equal(23f, dart.transform.position.x, 0.001f);
		Assert.True(trail.enabled);
		Assert.True(line.sparkPS.isPlaying);
		Host.Run(0.55f);
		// 1.25 s after being seen (0.5 out, 0.5 waiting, 0.25 back) it is on the way back with the
		// trail off.
		Assert.InRange(dart.transform.position.x, 19.1f, 22.9f);
		Assert.False(trail.enabled);
		Host.Run(0.45f);
		// At 1.7 s, past the 1.5 s round trip, the fade has begun and the trail is on again.
		Assert.True(dart.GetComponent<SpriteRenderer>().color.a < 1f);
		Assert.True(trail.enabled);
	}

	// ---- visual helpers ----

	[Fact]
	public void DeathSplattersTheHazardGreysItShakesTheScreenAndPlaysTheDieAnimation() {
		GameObject hazard = null;
		startLevel(() => hazard = spikes());
		AvatarController avatar = tap();
		Animator animator = avatar.GetComponent<PlayerSpriteAnimationController>().animator;
		// The main scene's ScreenShake transform, whose local position leaves zero while the death
		// shakes the screen.
		Transform screen = GameObject.Find("ScreenShake").transform;
		Host.Run(1.2f);
		Assert.Equal(AvatarStates.Death, avatar.publicCurrentState);
		Assert.NotNull(hazard.transform.Find("SplatterArea"));
		// The branch grows where the avatar hit the top of the (scaled) spike block.
		Vector3 branch = hazard.transform.Find("SplatterBranch(Clone)").position;
		// 4.4 is the spike block's top, 4.2 + 0.4 / 2, and x must fall within its span of 3.3 ±
		// 0.6.
		Assert.Equal(4.4f, branch.y, 2);
		Assert.InRange(branch.x, 2.7f, 3.9f);
		Material surface = hazard.GetComponent<SpriteRenderer>().sharedMaterial;
		Assert.Equal(100f, surface.GetFloat("_StencilRef"));
		Assert.Equal(1f, surface.GetFloat("_EffectAmount"));
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Die"));
		Assert.NotEqual(Vector3.zero, screen.localPosition);

		// 3.4 s after the tap the reset is done: grey off, Idle animation, screen back at zero.
		Host.Run(2.2f);
		Assert.Equal(AvatarStates.Idle, avatar.publicCurrentState);
		Assert.Equal(0f, surface.GetFloat("_EffectAmount"));
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
		Assert.Equal(Vector3.zero, screen.localPosition);
	}

	[Fact]
	public void ShieldTakesTheHitAndBreaksIntoShardsThatFlyThenGo() {
		// Two shields on the arc, two more up by the left wall.
		startLevel(() => {
			spikes();
			foreach (Vector2 at in new[] { new Vector2(-0.85f, 4.7f), new Vector2(0.4f, 5.15f), new Vector2(-3f, 9f), new Vector2(-3f, 11f) }) {
				GameObject pickup = trigger("ShieldPickup", at, new Vector2(0.6f, 0.6f));
				pickup.tag = "Shield";
				pickup.AddComponent<MoveObjectHelper>();
				ShieldPickUpHelper helper = pickup.AddComponent<ShieldPickUpHelper>();
				helper.EnableOnPickUp = true;
				helper.pickupParticleSystem = Art.Particles("PickupParticles", pickup.transform);
				helper.sparkParticleSystem = Art.Particles("SparkParticles", pickup.transform);
			}
		});
		AvatarController avatar = tap();
		ShieldMotionController shield = avatar.shieldMotionController;
		SpriteRenderer sprite = shield.GetComponent<SpriteRenderer>();
		// By 0.5 s the avatar has picked up a shield on the arc; it shows and sits off the
		// avatar's centre.
		Host.Run(0.5f);
		Assert.True(sprite.enabled);
		Assert.NotEqual(Vector3.zero, shield.transform.localPosition);

		Host.Run(0.7f);
		// The shield takes the spike hit, so no death is counted, and its sprite breaks into four
		// shards.
		Assert.Equal(0, avatar.NumberOfDeaths);
		Assert.False(sprite.enabled);
		MeshRenderer[] shards = shield.GetComponentsInChildren<MeshRenderer>();
		Assert.Equal(4, shards.Length);
		Assert.All(shards, shard => Assert.True(shard.enabled));
		Host.Run(1f);
		Assert.Empty(shield.GetComponentsInChildren<MeshRenderer>());

		// Armed again and broken on the spikes, then armed while its shards fly: they go, and the
		// new shield keeps its own hidden set.
		avatar.transform.position = new Vector3(-3f, 9f, 0f);
		// Two frames at each spot let the trigger register the pickup or the hit before the next
		// move.
		Host.Step(2);
		avatar.transform.position = new Vector3(3.3f, 4.7f, 0f);
		Host.Step(2);
		Assert.False(sprite.enabled);
		avatar.transform.position = new Vector3(-3f, 11f, 0f);
		Host.Step(2);
		Assert.True(sprite.enabled);
		// 1.2 s later the flying shards are gone, and the new shield holds its own four shards,
		// all hidden.
		Host.Run(1.2f);
		shards = shield.GetComponentsInChildren<MeshRenderer>();
		Assert.Equal(4, shards.Length);
		Assert.All(shards, shard => Assert.False(shard.enabled));
	}

	[Fact]
	public void RumblerShakesTheScreenEachIntervalAndShakesSettleAtTheirRest() {
		Transform screen = null;
		ShakerManager presets = null;
		LoadScene(() => {
			screen = Art.Object("ScreenShake", null, new Vector3(0, 1, 0)).transform;
			screen.gameObject.AddComponent<Shaker>();
			presets = screen.gameObject.AddComponent<ShakerManager>();
			presets.durationRumble = 0.3f;
			Rumbler rumbler = new GameObject("Rumbler").AddComponent<Rumbler>();
			rumbler.shakeManager = presets;
			// An interval of 0.5 and a rumble of 0.3 s: at 0.4 s the screen is still at rest, at
			// 0.6 s it is shaking, and by 0.9 s, past 0.5 + 0.3 = 0.8, it has settled.
			rumbler.rumbleInterval = 0.5f;
		});
		Vector3 rest = new Vector3(0, 1, 0);
		// The preset manager is the one GlobalVars hands out once the scene has woken.
		Assert.Same(presets, GlobalVars.ShakeManager);
		Host.Run(0.4f);
		Assert.Equal(rest, screen.localPosition);
		Host.Run(0.2f);
		Assert.NotEqual(rest, screen.localPosition);
		Host.Run(0.3f);
		Assert.Equal(rest, screen.localPosition);

		// A shake started during another keeps the first rest; Stop goes back there at once.
		presets.ShakeDeath();
		Host.Step(3);
		presets.ShakeHeadBump();
		Host.Step(3);
		Assert.NotEqual(rest, screen.localPosition);
		screen.GetComponent<Shaker>().Stop();
		Assert.Equal(rest, screen.localPosition);
	}

	[Fact]
	public void SpriteEffectsTileTheirPatternFlickerAndSweepTheGlare() {
		SpriteRenderer pattern = null, flame = null, glare = null;
		LoadScene(() => {
			pattern = Art.SpriteObject("Pattern", null, Vector3.zero);
			pattern.transform.localScale = new Vector3(4, 2, 1);
			pattern.sharedMaterial = Art.Material("Pattern");
			// A multiplier of 0.5 on scale (4, 2) gives a texture scale of (2, 1), and (3, 1) once
			// x becomes 6.
			pattern.gameObject.AddComponent<BackgroundPatternHelper>().tileMultiplier = 0.5f;
			flame = Art.SpriteObject("Flame", null, Vector3.zero);
			flame.color = new Color(1, 1, 1, 0.5f);
			flame.gameObject.AddComponent<FlickerTransform>();
			glare = Art.SpriteObject("Glare", null, Vector3.zero);
			glare.gameObject.AddComponent<SpriteGlareEfect>();
		});
		Assert.Equal(new Vector2(2, 1), pattern.sharedMaterial.mainTextureScale);
		pattern.transform.localScale = new Vector3(6, 2, 1);
		Host.Step();
		Assert.Equal(new Vector2(3, 1), pattern.sharedMaterial.mainTextureScale);

		// The glare waits 1-1.3 s, sweeps x from 1 to 0 in 1-1.3 s, then starts over.
		Material shine = glare.material;
		Assert.Equal(1f, shine.GetTextureOffset("_GlareTex").x);
		float least = 1f, smallest = 2f, largest = 0f;
		// 160 frames, about 2.7 s at 60 a second, cover at least one full glare cycle of at most
		// 1.3 + 1.3 = 2.6 s and end in the next wait, with the offset back at 1.
		for (int i = 0; i < 160; i++) {
			Host.Step();
			least = Mathf.Min(least, shine.GetTextureOffset("_GlareTex").x);
			float scale = flame.transform.localScale.x;
			smallest = Mathf.Min(smallest, scale);
			largest = Mathf.Max(largest, scale);
			// Scale (up to +0.5) and alpha (up to +0.2) pulse together.
			Assert.Equal((scale - 1f) * 0.4f, flame.color.a - 0.5f, 0.001f);
		}
		Assert.True(least < 0.05f);
		Assert.Equal(1f, shine.GetTextureOffset("_GlareTex").x);
		// The flicker's scale stays between 1 and 1.5 and must vary by at least 0.05.
		Assert.InRange(smallest, 1f, 1.5f);
		Assert.InRange(largest, smallest + 0.05f, 1.5f);

		// The glare's material copy goes with its sprite.
		UnityEngine.Object.Destroy(glare.gameObject);
		Host.Step();
		// == uses Unity's overloaded equality, which is true for a destroyed object even though
		// the C# reference is not null.
		Assert.True(shine == null);
	}

	// ---- small tools ----

	[Fact]
	public void ToolButtonsPlayARandomClipAndCycleTheJumpSound() {
		PlayRandomSound random = null;
		// Two short named clips; the switch's label shows the chosen clip's name.
		AudioClip[] jumps = { Art.Clip("jumpA", 0.3f), Art.Clip("jumpB", 0.3f) };
		Text label = null;
		Boot();
		SoundController sound = Grid.Instance.SoundController;
		AddScene(() => {
			random = new GameObject("RandomSound").AddComponent<PlayRandomSound>();
			random.gameObject.AddComponent<AudioSource>();
			random.audioClips = new[] { Art.Clip("a", 1f), Art.Clip("b", 1f) };
			Art.Button("PlaySoundButton", null, random.PlaySound);
			SwitchPlayerJumpSound jumpSwitch = new GameObject("JumpSwitch").AddComponent<SwitchPlayerJumpSound>();
			jumpSwitch.sounds = jumps;
			// The switch writes into the main scene's SoundController, taken from the Grid after
			// Boot.
			jumpSwitch.soundController = sound;
			jumpSwitch.text = label = Art.Text("JumpSoundLabel", null, "");
			Art.Button("SwitchJumpButton", null, jumpSwitch.SwitchSound);
		});
		Click("PlaySoundButton");
		AudioSource source = random.GetComponent<AudioSource>();
		Assert.True(source.isPlaying);
		Assert.Contains(source.clip, random.audioClips);
		// The first press moves to the second clip and labels it with its name; the second press
		// wraps back to the first.
		Click("SwitchJumpButton");
		Assert.Same(jumps[1], sound.jump);
		Assert.Equal("jumpB", label.text);
		Click("SwitchJumpButton");
		Assert.Same(jumps[0], sound.jump);
	}

	[Fact]
	public void ScrollSnapFlickMovesOneScreenAndASmallDragSnapsBack() {
		ScrollRect scroll = null;
		ScrollRectSnapHelper snap = null;
		List<int> screens = new List<int>();
		LoadScene(() => {
			scroll = Art.Rect("Pages", null).gameObject.AddComponent<ScrollRect>();
			snap = scroll.gameObject.AddComponent<ScrollRectSnapHelper>();
			snap.OnDragEnded = new OnDragEnded();
			// Each snap after a drag passes its new screen index to the list.
			snap.OnDragEnded.AddListener(screens.Add);
		});
		Assert.True(Host.Drag("Pages", 0.1f));
		Host.Run(1.5f);
		Assert.Equal(1, snap.CurrentScreenIndex);
		Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 0.01f);
		// A drag of 0.53 snaps back to screen 1 and adds nothing to the list, while 0.58 moves on
		// to screen 2; hence only 1 and 2 are logged.
		Host.Drag("Pages", 0.53f);
		Host.Run(1.5f);
		Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 0.01f);
		Host.Drag("Pages", 0.58f);
		Host.Run(1.5f);
		Assert.Equal(1f, scroll.horizontalNormalizedPosition, 0.01f);
		Assert.Equal(new[] { 1, 2 }, screens);
	}

	[Fact]
	public void EntitiesHoldOneComponentPerExactTypeAndReplaceOnlyWhenForced() {
		AudioSource first = null, second = null;
		AudioListener listener = null;
		Entities entities = null;
		LoadScene(() => {
			entities = new GameObject("Entities").AddComponent<Entities>();
			first = new GameObject("First").AddComponent<AudioSource>();
			second = new GameObject("Second").AddComponent<AudioSource>();
			listener = first.gameObject.AddComponent<AudioListener>();
		});
		// The registry is keyed by exact type, so AudioListener gets its own entry beside
		// AudioSource, and a second AudioSource is refused without the force flag.
		Assert.True(Entities.RegisterComponent(first));
		Assert.True(Entities.RegisterComponent(listener));
		Assert.False(Entities.RegisterComponent(second));
		Assert.Same(first, Entities.GetRegisteredComponent(typeof(AudioSource)));
		Assert.True(Entities.RegisterComponent(second, true));
		// Looking up by a component uses that component's type, so it finds the forced
		// replacement.
		Assert.Same(second, Entities.GetRegisteredComponent(first));
		// The replaced component is no longer the registered one, so unregistering it fails.
		Assert.False(Entities.UnregisterComponent(first));
		// Leaves the static registry empty.
		Assert.True(Entities.UnregisterComponent(second));
		Assert.Null(Entities.GetRegisteredComponent(typeof(AudioSource)));
		Assert.True(Entities.UnregisterComponent(typeof(AudioListener)));

		// The singleton goes with its scene; the scene loaded again finds its new one.
		Assert.Same(entities, Entities.Instance);
		SceneManager.LoadScene(0);
		Host.Step();
		// The reload runs the build action again, which reassigns the captured entities variable,
		// so this compares Instance with the new scene's object.
		Assert.Same(entities, Entities.Instance);
	}

	/// <summary>
	/// Writes begin, update and end with the state's name into the context list, so the order of
	/// calls can be checked.
	/// </summary>
	class Logged : SKMecanimState<List<string>> {
		readonly string name;
		/// <summary>
		/// The name given to the base is the animator state name that the machine matches, as with
		/// animator.Play("Run").
		/// </summary>
		protected Logged(string name) : base(name) { this.name = name; }
		public override void begin() { _context.Add("begin " + name); }
		public override void update(float deltaTime, AnimatorStateInfo stateInfo) { _context.Add("update " + name); }
		public override void end() { _context.Add("end " + name); }
	}

	class Run : Logged { public Run() : base("Run") { } }
	class Jump : Logged { public Jump() : base("Jump") { } }
	class Fly : Logged { public Fly() : base("Fly") { } }

	[Fact]
	public void MecanimMachineFollowsTheAnimatorIntoItsRegisteredStates() {
		Animator animator = null;
		LoadScene(() => animator = new GameObject("Runner").AddComponent<Animator>());
		List<string> log = new List<string>();
		// The log list is the machine's context, which every Logged state reaches through
		// _context.
		SKMecanimStateMachine<List<string>> machine = new SKMecanimStateMachine<List<string>>(animator, log);
		machine.addState(new Run());
		machine.addState(new Jump());
		animator.Play("Run");
		// The first update begins Run and updates it; after Play("Jump") the next update ends Run,
		// begins Jump and updates it.
		machine.update(0.1f);
		animator.Play("Jump");
		machine.update(0.1f);
		// An animator state with no machine state keeps the current one.
		animator.Play("Fall");
		machine.update(0.1f);
		Assert.Equal(new[] { "begin Run", "update Run", "end Run", "begin Jump", "update Jump", "update Jump" }, log);
		Assert.IsType<Jump>(machine.currentState);
		// changeState returns the state it switched to. Fly was never added, so asking for it
		// throws, and Assert.Throws requires exactly Exception, not a subclass.
		Assert.IsType<Run>(machine.changeState<Run>());
		Assert.Throws<Exception>(() => machine.changeState<Fly>());
	}
}
