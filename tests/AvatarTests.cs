using System;
using StandIn;
using UnityEngine;
using DG.Tweening;
using Xunit;

/// <summary>
/// Forest 1 of the example, started from world select, and its avatar. Tests may put the avatar at
/// a spot of the level; the game's own code goes on from there.
/// </summary>
public abstract class LevelTest : GameTest {

	protected static AvatarController Avatar {
		get { return Grid.Instance.LevelLoadingManager.avatarController; }
	}

	protected static PlayerPrefsHelper Prefs {
		get { return Grid.Instance.PlayerPrefsHelper; }
	}

	protected static AvatarStates State {
		get { return Avatar.publicCurrentState; }
	}

	protected static Vector3 Position {
		get { return Avatar.transform.position; }
	}

	protected static Vector2 Velocity {
		get { return Avatar.GetComponent<Rigidbody2D>().velocity; }
	}

	/// <summary>
	/// A touch, and the frames the avatar takes to act on it.
	/// </summary>
	protected static void Tap() {
		Host.Tap();
		Host.Step(3);
	}

	protected static void Place(float x, float y) {
		Avatar.transform.position = new Vector3(x, y, 0f);
	}

	/// <summary>
	/// Plays frames until the condition holds, for at most that long; whether it held.
	/// </summary>
	protected static bool RunUntil(Func<bool> condition, float seconds) {
		for (int frame = 0; frame < seconds * 60f; frame++) {
			if (condition()) {
				return true;
			}
			Host.Step();
		}
		return condition();
	}

	protected static bool Active(string name) {
		return GameObject.Find(name) != null;
	}
}

/// <summary>
/// The avatar's moves, death and respawn, pick-ups and shields.
/// </summary>
public class AvatarTests : LevelTest {

	[Fact]
	public void TapsJumpTurnInTheAirAndSlideDownTheWallOntoTheObliqueWall() {
		Boot();
		StartLevel();
		Assert.Equal(AvatarStates.Idle, State);

		// The start faces left, so the first tap jumps up and to the right.
		Host.Tap();
		Host.Run(0.2f);
		Assert.Equal(AvatarStates.Jumping, State);
		Assert.True(Position.x > LevelScenes.StartPosition.x + 0.5f && Position.y > LevelScenes.StartPosition.y, "jumped to " + Position);

		// A tap in the air jumps again, the other way.
		Host.Tap();
		Host.Run(0.1f);
		Assert.True(Velocity.x < 0f && Velocity.y > 0f, "velocity " + Velocity);

		// It catches the left wall and slides down it.
		Assert.True(RunUntil(() => State != AvatarStates.Jumping, 1f));
		Assert.Equal(AvatarStates.Sliding, State);
		Vector3 onWall = Position;
		Assert.InRange(onWall.x, -4.2f, -4f);
		Host.Run(0.2f);
		Assert.Equal(onWall.x, Position.x, 2);
		Assert.True(Position.y < onWall.y - 0.2f, "slid to " + Position);

		// At the 45-degree wall in the corner it slides along it, down and away from the wall.
		Assert.True(RunUntil(() => State != AvatarStates.Sliding, 3f));
		Assert.Equal(AvatarStates.ObliqueSliding, State);
		Vector3 onSlope = Position;
		Host.Run(0.1f);
		Assert.True(Position.x > onSlope.x && Position.y < onSlope.y, "slid from " + onSlope + " to " + Position);
	}

	[Fact]
	public void ContactsAreFloorCeilingOrAFloorCornerByTheirAngle() {
		Boot();
		StartLevel();
		Tap();
		Assert.True(RunUntil(() => State == AvatarStates.Sliding, 2f));

		// Taken off the right wall it drops; on the floor below it runs at the running speed,
		// towards the wall it left.
		Place(2.5f, 1.2f);
		Host.Run(0.4f);
		Assert.Equal(AvatarStates.Running, State);
		Assert.Equal(Avatar.runningSpeed, Velocity.x, 2);

		// Floor and wall in the corner: the floor wins, and the wall turns it round.
		Assert.True(RunUntil(() => Velocity.x < 0f, 1f));
		Assert.Equal(AvatarStates.Running, State);
		Assert.Equal(-Avatar.runningSpeed, Velocity.x, 2);
		Assert.InRange(Position.x, 3.5f, 4.2f);

		// A ceiling above a jump: no wall to slide on; the head bump halves the sideways speed and
		// cuts the rise, so it falls at once.
		Tap();
		Place(-2f, 13.2f);
		Host.Step();
		float jumpSpeed = Velocity.x;
		Assert.True(jumpSpeed > 5f, "jump speed " + jumpSpeed);
		Host.Run(0.3f);
		Assert.Equal(AvatarStates.Jumping, State);
		Assert.True(Position.y < 13.2f, "after the bump at " + Position);
		Assert.InRange(Velocity.x, 0f, jumpSpeed * 0.6f);
	}

	[Fact]
	public void DeathRespawnsAtTheStartThenAtTheCheckpointWithTheRetryScreen() {
		Boot();
		StartLevel();
		Tap();

		// Into the spike pit with no checkpoint: Death, then Idle back at the start, still playing.
		Place(-0.5f, -1.2f);
		Assert.True(RunUntil(() => State == AvatarStates.Death, 1f));
		Assert.Equal(1, Avatar.NumberOfDeaths);
		Assert.True(RunUntil(() => State == AvatarStates.Idle, 2f));
		Assert.Equal(LevelScenes.StartPosition, Position);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);

		// A spike block slides onto the jumping avatar: the jump's own check kills it, for good.
		Tap();
		GameObject spikes = null;
		AddScene(() => spikes = Art.Block("SlidingSpikes", null, new Vector2(4f, 8f), new Vector2(0.5f, 0.5f), 0f, "Hazard", "Default"));
		spikes.transform.DOMove(Position, 0.05f);
		Assert.True(RunUntil(() => State != AvatarStates.Jumping, 1f));
		Assert.Equal(AvatarStates.Death, State);
		UnityEngine.Object.Destroy(spikes);
		Assert.True(RunUntil(() => State == AvatarStates.Idle, 2f));
		Assert.Equal(2, Avatar.NumberOfDeaths);

		// Over the checkpoint (its flag goes up), along the floor and into the pit again.
		Tap();
		Place(3f, 0.8f);
		Host.Step(2);
		Assert.True(Active("CheckpointFlag"));
		Assert.True(RunUntil(() => State == AvatarStates.Death, 3f));
		Assert.Equal(3, Avatar.NumberOfDeaths);

		// Now it waits at the checkpoint behind the retry screen.
		Assert.True(RunUntil(() => State == AvatarStates.Idle, 2f));
		Host.Step();
		Assert.Equal(new Vector3(3f, 0.6f, 0f), Position);
		Assert.Equal(UIStates.Retry, UI.publicCurrentState);
		Assert.True(UI.RetryView.activeSelf);
	}

	[Fact]
	public void PickupsCountTheCoinStoreTheShieldAndCollectTheKeyShownAfterTheFinish() {
		Boot();
		StartLevel();

		// The first jump passes through the key.
		Host.Tap();
		Host.Run(0.6f);
		Assert.False(Active("Key"));
		Assert.Equal(LevelConsumable.Collected, Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel.key);

		// The level's shield pick-up is stored for later, not held.
		Place(3f, 9f);
		Host.Run(0.2f);
		Assert.Equal(1, Prefs.TotalShields);
		Assert.False(Avatar.hasShield);

		// One set to arm the shield at once puts it on the avatar instead.
		AddScene(() => {
			GameObject pickup = Art.Object("HeldShieldPickup", null, new Vector3(-2f, 9f, 0f));
			pickup.tag = "Shield";
			pickup.AddComponent<SpriteRenderer>().sprite = Art.Sprite("HeldShieldPickup", 0.6f, 0.6f);
			CircleCollider2D collider = pickup.AddComponent<CircleCollider2D>();
			collider.radius = 0.3f;
			collider.isTrigger = true;
			pickup.AddComponent<MoveObjectHelper>();
			ShieldPickUpHelper helper = pickup.AddComponent<ShieldPickUpHelper>();
			helper.EnableOnPickUp = true;
			helper.pickupParticleSystem = Art.Particles("HeldShieldParticles", pickup.transform);
			helper.sparkParticleSystem = Art.Particles("HeldShieldSparks", pickup.transform);
		});
		Place(-2f, 9f);
		Host.Step(2);
		Assert.True(Avatar.hasShield);
		Assert.Equal(1, Prefs.TotalShields);

		Place(1.5f, 0.6f);
		Host.Step(2);
		Assert.True(Find<CoinController>().isConsumed);
		Assert.Equal(1, Prefs.TotalCurrency);

		// Onto the exit, and from the finish screen back to world select.
		Place(-3.2f, 1f);
		Assert.True(RunUntil(() => UI.publicCurrentState == UIStates.Finish, 4f));
		Click("FinishMenuButton");
		Host.Run(2f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.Equal("1/4", UI.WorldKeysLabel.text);
		Assert.Equal("1", UI.TotalCurrencyLabel.text);
		Assert.Equal("1", UI.TotalShieldsLabel.text);
	}

	[Fact]
	public void ShieldButtonGivesASavedShieldOrOneForACoinAndAHitBreaksIt() {
		Boot();
		Prefs.TotalShields = 1;
		Prefs.TotalCurrency = 2;
		StartLevel();

		// A saved shield: the free button with the count, no coin button.
		Assert.True(Active("FreeShieldButton"));
		Assert.False(Active("ShieldCoinButton"));
		Assert.Equal("1", UI.FreeShieldLeftText.text);
		Click("FreeShieldButton");
		Assert.True(Avatar.hasShield);
		Assert.Equal(0, Prefs.TotalShields);
		Assert.False(Active("FreeShieldButton") || Active("ShieldCoinButton"));

		// The spikes break the shield instead of killing; the avatar jumps back the other way.
		Tap();
		Assert.True(Velocity.x > 0f);
		Place(-0.5f, -1.85f);
		Host.Step(2);
		Assert.Equal(AvatarStates.Jumping, State);
		Assert.False(Avatar.hasShield);
		Assert.Equal(0, Avatar.NumberOfDeaths);
		Assert.True(Velocity.x < 0f, "velocity " + Velocity);

		// Without a shield the next hit kills; the new life offers the coin button.
		Host.Run(0.3f);
		Place(-0.5f, -1.85f);
		Assert.True(RunUntil(() => State == AvatarStates.Idle, 3f));
		Assert.Equal(1, Avatar.NumberOfDeaths);
		Assert.False(Active("FreeShieldButton"));
		Click("ShieldCoinButton");
		Assert.True(Avatar.hasShield);
		Assert.Equal(1, Prefs.TotalCurrency);
		Assert.False(Active("ShieldCoinButton"));
	}

	[Fact]
	public void BrokenShieldIgnoresHazardsOnlyForTheGracePeriod() {
		Boot();
		// A level played without a screen shake: the break and the death go on without one.
		UnityEngine.Object.Destroy(GameObject.Find("ScreenShake"));
		Prefs.TotalShields = 1;
		StartLevel();
		Click("FreeShieldButton");
		Tap();
		Place(-0.5f, -1.85f);
		Host.Step();
		Assert.False(Avatar.hasShield);

		// Back on the spikes 0.1 s after the break: ignored.
		Host.Run(0.1f);
		Place(-0.5f, -1.85f);
		Host.Step(2);
		Assert.Equal(AvatarStates.Jumping, State);
		Assert.Equal(0, Avatar.NumberOfDeaths);

		// After the 0.2 s they kill again.
		Host.Run(0.15f);
		Place(-0.5f, -1.85f);
		Host.Step(2);
		Assert.Equal(AvatarStates.Death, State);
		Assert.Equal(1, Avatar.NumberOfDeaths);
	}
}
