using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Secret levels: the portal's dice, its blocker and break animation, the way in and the
/// way back out.
/// </summary>
public class SecretLevelTests : LevelTest {

	static LevelLoadingManager Loader {
		get { return Grid.Instance.LevelLoadingManager; }
	}

	static float LeftDoorX(SecretLevelPortal portal) {
		return portal.doorLeft.transform.localPosition.x;
	}

	/// <summary>
	/// Two hits from below break the crate in front of the portal.
	/// </summary>
	static void BreakBlocker() {
		Place(0f, 8.85f);
		Host.Run(0.2f);
		Place(0f, 8.85f);
		Host.Run(0.3f);
		Assert.False(Active("PortalBlocker"));
	}

	static int PortalsOpened(float secondsSinceSecretLevel) {
		int opened = 0;
		for (int i = 0; i < 1000; i++) {
			PlayerPrefsHelper.LastSecretLevelPlayTime = PlayerPrefsHelper.TotalPlayTime - secondsSinceSecretLevel;
			if (SecretLevelScheduler.RollDiceForPortal()) {
				opened++;
			}
		}
		return opened;
	}

	[Fact]
	public void PortalDiceNeedPlayTimeSinceTheLastSecretLevelButNotInADevelopmentBuild() {
		Random.InitState(12);
		GameSetup.Configure(DataPath, false);
		// The chance is the cube of the play time since the last secret level over 5 minutes.
		Assert.Equal(0, PortalsOpened(0f));
		Assert.InRange(PortalsOpened(150f), 90, 160);
		Assert.Equal(1000, PortalsOpened(300f));

		// A development build opens half the portals, whatever the play time.
		GameSetup.Configure(DataPath, true);
		Assert.InRange(PortalsOpened(0f), 430, 570);
		Assert.InRange(PortalsOpened(300f), 430, 570);
	}

	[Fact]
	public void PortalWithFailedDiceBreaksShutWhenItsBlockerBreaks() {
		Boot();
		PlayerPrefsHelper.LastSecretLevelPlayTime = PlayerPrefsHelper.TotalPlayTime;
		StartLevel();
		SecretLevelPortal portal = Find<SecretLevelPortal>();
		float closed = LeftDoorX(portal);
		Tap();
		BreakBlocker();

		// Touched, the portal is checked: the doors slide open, then bounce shut for good.
		Place(0f, 11f);
		Assert.True(RunUntil(() => LeftDoorX(portal) < closed - 0.4f, 1f));
		Assert.False(portal.GetComponent<Collider2D>().enabled);
		Host.Run(1.5f);
		Assert.Equal(closed, LeftDoorX(portal), 2);

		Place(0f, 11f);
		Host.Run(0.6f);
		Assert.NotEqual(AvatarStates.Pause, State);
		Assert.False(Loader.isLoadingSecretLevel || Loader.isPlayinSecretLevel);
	}

	[Fact]
	public void PortalLeadsIntoItsSecretLevelAndDyingThereReturnsThroughItToTheCheckpoint() {
		Boot();
		// Five minutes since the last secret level: the dice always open the portal.
		PlayerPrefsHelper.LastSecretLevelPlayTime = PlayerPrefsHelper.TotalPlayTime - 300f;
		StartLevel();
		SecretLevelPortal portal = Find<SecretLevelPortal>();
		float closed = LeftDoorX(portal);
		Tap();
		Place(3f, 0.6f);
		Host.Step(2);
		BreakBlocker();

		// The first touch checks the portal, which opens and can be entered; the next one enters it.
		Place(0f, 11f);
		Host.Run(0.5f);
		Assert.True(LeftDoorX(portal) < closed - 0.05f);
		// Leaving it checks it again; its doors stay open by their width and a tenth (0.55).
		Host.Run(2.5f);
		Assert.Equal(closed - 0.55f, LeftDoorX(portal), 2);
		Assert.True(portal.GetComponent<Collider2D>().enabled);
		Place(0f, 11f);
		Host.Step();
		Assert.Equal(AvatarStates.Pause, State);
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Secret1", 3f));
		Assert.True(Loader.isPlayinSecretLevel);

		// It comes out of the secret level's own portal.
		Host.Run(1.2f);
		Assert.Equal(AvatarStates.Idle, State);
		Assert.Equal(new Vector3(-4f, 1.5f, 0f), Position);
		Assert.Equal(Vector3.one, Avatar.transform.localScale);

		// Dying there (it runs into the spike pit) leads back out of the used portal, with the
		// checkpoint kept.
		Tap();
		Assert.True(RunUntil(() => SceneManager.GetActiveScene().name == "Forest1", 6f));
		Assert.False(Loader.isPlayinSecretLevel);
		Host.Run(1.2f);
		portal = Find<SecretLevelPortal>();
		Assert.True(portal.IsUsed);
		Assert.False(portal.GetComponent<Collider2D>().enabled);
		Assert.Equal(AvatarStates.Idle, State);
		Assert.Equal(portal.transform.position - new Vector3(0f, 0.3f, 0f), Position);

		Tap();
		Place(-0.5f, -1.85f);
		Assert.True(RunUntil(() => State == AvatarStates.Idle, 3f));
		Host.Step();
		Assert.Equal(new Vector3(3f, 0.6f, 0f), Position);
	}
}
