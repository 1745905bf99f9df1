using System;
using Prime31;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The ends of a try: the retry screen after a death past the checkpoint and the finish screen.
/// The avatar is put on the checkpoint, the spikes, the coin or the exit of the
/// example's level; the game does the rest.
/// </summary>
public class FinishTests : GameTest {

	static readonly Vector3 CheckpointPosition = new Vector3(3f, 0.6f, 0f);

	static PlayerPrefsHelper Prefs {
		get { return MenuTests.Prefs; }
	}

	static AvatarController Avatar {
		get { return MenuTests.Avatar; }
	}

	static void MoveAvatar(float x, float y) {
		Avatar.transform.position = new Vector3(x, y, 0f);
		Host.Step(3);
	}

	static void StepUntil(Func<bool> condition) {
		for (int i = 0; i < 600 && !condition(); i++) {
			Host.Step();
		}
	}

	/// <summary>
	/// From the level's start: a tap, through the checkpoint into the spikes, until the retry screen.
	/// </summary>
	static void DieAfterTheCheckpoint() {
		Host.Tap();
		Host.Run(0.2f);
		MoveAvatar(CheckpointPosition.x, CheckpointPosition.y);
		MoveAvatar(-0.5f, -1.8f);
		Assert.Equal(AvatarStates.Death, Avatar.publicCurrentState);
		StepUntil(() => UI.publicCurrentState == UIStates.Retry);
	}

	/// <summary>
	/// From the level's start: a tap, maybe through the coin, onto the exit, until the finish screen.
	/// </summary>
	static void FinishLevel(bool coin) {
		Host.Tap();
		Host.Run(0.2f);
		if (coin) {
			MoveAvatar(1.5f, 0.4f);
		}
		MoveAvatar(-2.4f, 0.3f);
		Assert.Equal(AvatarStates.Finish, Avatar.publicCurrentState);
		StepUntil(() => UI.publicCurrentState == UIStates.Finish);
	}

	[Fact]
	public void RetryContinuesFromTheCheckpointForCoinsOnlyWhenThePlayerHasThem() {
		Boot();
		StartLevel("Forest_Level1");
		DieAfterTheCheckpoint();
		Assert.True(UI.RetryView.activeSelf);
		Assert.Equal("CONTINUE 5x", MenuTests.Label("UseCoinButtonLabel"));
		Assert.False(MenuTests.Interactable("UseCoinButton"));
		Assert.False(Host.Click("UseCoinButton"));

		// A watched ad pays 10 coins, which pay for the continue.
		Click("UseAdButton");
		StepUntil(() => !UI.PreloaderView.activeSelf);
		Assert.Equal(10, Prefs.TotalCurrency);
		Assert.True(MenuTests.Interactable("UseCoinButton"));
		Click("UseCoinButton");
		Assert.Equal(5, Prefs.TotalCurrency);
		Host.Run(0.3f);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		Assert.False(UI.RetryView.activeSelf);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(CheckpointPosition, Avatar.transform.position);

		// A pause while it waits there does not count as a new respawn: no retry screen again.
		Click("PauseButton");
		Click("ResumeButton");
		Host.Run(0.2f);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		Assert.Equal(CheckpointPosition, Avatar.transform.position);

		// It plays on from there.
		Host.Tap();
		Host.Run(0.2f);
		Assert.NotEqual(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(1, Avatar.NumberOfDeaths);
	}

	[Fact]
	public void RetryRestartsTheLevelFromItsStartOrLeavesForTheMenu() {
		Boot();
		StartLevel("Forest_Level1");
		DieAfterTheCheckpoint();
		Click("RetryButton");
		Host.Run(0.6f);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);
		Assert.Equal(LevelScenes.StartPosition, Avatar.transform.position);
		Assert.False(Avatar.useCheckpoints);

		DieAfterTheCheckpoint();
		Click("RetryMenuButton");
		Host.Run(1.5f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.Null(Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel);
		Assert.Null(Find<AvatarController>());
	}

	[Fact]
	public void FinishScoresCoinsAndLevelIndexAndOnlyAnImprovementAddsToTheTotal() {
		Boot();
		// The prefab's score settings, different so that each product shows.
		Prefs.CoinToScoreConversionFactor = 10;
		Prefs.LevelIndexScoreMultiplier = 50;
		Prefs.UnlockDependenciesForFinishedLevel(0, 0);
		Prefs.TotalScore = 1000;
		MenuTests.Level(0, 1).bestScore = 90;
		StartLevel("Forest_Level2");

		// 1 coin x 10 + level 2 x 50 = 110: 20 better than the best, so the total gains 20.
		FinishLevel(true);
		Assert.Equal(110, MenuTests.Level(0, 1).bestScore);
		Assert.Equal(1020, Prefs.TotalScore);
		Assert.Equal(1020L, PlayGameServices.BestScore("YOUR_LEADERBOARD_ID"));
		Host.Run(5.5f);
		Assert.Equal("100", MenuTests.Label("FinishBonusField"));
		Assert.Equal("10", MenuTests.Label("CoinBonusField"));
		Assert.Equal("110", MenuTests.Label("CurrentScoreField"));
		Assert.Equal("110", MenuTests.Label("BestScoreField"));
		Assert.Equal("1020", MenuTests.Label("TotalScoreField"));
		Click("HighscoresButton");

		// Again without the coin: 100 is no better, nothing changes.
		Click("FinishMenuButton");
		Host.Run(1.5f);
		Click("Forest_Level2");
		Host.Run(2f);
		FinishLevel(false);
		Assert.Equal(110, MenuTests.Level(0, 1).bestScore);
		Assert.Equal(1020, Prefs.TotalScore);
		Assert.Equal("110", MenuTests.Label("BestScoreField"));
	}

	[Fact]
	public void FinishUnlocksTheNextLevelWhichNextLoadsAndMenuShowsOpen() {
		Boot();
		StartLevel("Forest_Level1");
		FinishLevel(false);
		Assert.True(UI.FinishView.activeSelf);
		Click("NextButton");
		Assert.True(MenuTests.Level(0, 1).IsUnlocked);
		Assert.True(MenuTests.Level(0, 0).isFinished);
		Assert.Equal(LevelConsumable.Collected, MenuTests.Level(0, 0).star);
		Host.Run(2f);
		Assert.Equal(UIStates.Play, UI.publicCurrentState);
		Assert.Equal("Forest2", Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel.SceneName);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<AvatarController>());
		Assert.Equal(AvatarStates.Idle, Avatar.publicCurrentState);

		FinishLevel(false);
		Click("FinishMenuButton");
		Host.Run(1.5f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.True(MenuTests.Interactable("Forest_Level3"));
		Assert.False(MenuTests.Interactable("Forest_Level4"));
		Assert.Equal("2/4", MenuTests.Label("WorldStarsLabel"));
	}

	[Fact]
	public void FinishingAWorldsLastLevelOpensTheNextWorldOrGoesBackToWorldSelect() {
		Boot();
		MenuTests.Level(0, 3).IsUnlocked = true;
		MenuTests.Level(1, 3).IsUnlocked = true;
		StartLevel("Forest_Level4");
		FinishLevel(false);
		Click("NextButton");
		Host.Run(1.5f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.True(UI.UnlockedDungeonView.activeSelf);
		Assert.Null(Grid.Instance.LevelLoadingManager.CurrentlyLoadedLevel);
		Assert.False(MenuTests.Level(0, 3).showUnlockMessage);

		Click("UnlockedDungeonOkButton");
		Host.Run(1f);
		Assert.False(UI.UnlockedDungeonView.activeSelf);
		Assert.Equal(1, PlayerPrefsHelper.WorldIndex);
		Assert.True(MenuTests.Interactable("Dungeon_Level1"));
		Assert.False(MenuTests.Interactable("Dungeon_Level2"));

		// The dungeon's last level has no next one and no message: Next is the way to world select.
		Click("Dungeon_Level4");
		Host.Run(2f);
		FinishLevel(false);
		Click("NextButton");
		Host.Run(1f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.False(UI.UnlockedDungeonView.activeSelf);
		Assert.Null(Find<AvatarController>());
		Assert.Equal(LevelConsumable.Collected, MenuTests.Level(1, 3).star);
	}
}
