using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Saves: PlayerPrefs, the levels file merged into a new build's levels, the character file.
/// </summary>
public class SaveTests : GameTest {

	static PlayerPrefsHelper Prefs {
		get { return MenuTests.Prefs; }
	}

	static LevelInfoSerialisable Level(int world, int level) {
		return MenuTests.Level(world, level);
	}

	static CharacterInfoSerialisable Character(int id) {
		return CharacterPersistenceHelper.instance.getCharacterWithId(id).CharacterInfoSerialisable;
	}

	/// <summary>
	/// Quits and starts a new build of the game over the same saves: another version, with its
	/// editor data (levels and characters) changed by edit inside the main scene's builder.
	/// </summary>
	void RestartAsBuild(string version, Action<PersistentConfigurationHolder, CharacterPersistenceHelper> edit) {
		Relaunch();
		GameSetup.Configure(DataPath, false);
		Host.Version = version;
		Host.RegisterScene(GameSetup.SplashScene, MainSceneBuilder.BuildSplash);
		Host.RegisterScene(GameSetup.MainScene, () => {
			MainSceneBuilder.Build();
			GameObject grid = GameObject.Find("Grid");
			edit(grid.GetComponent<PersistentConfigurationHolder>(), grid.GetComponent<CharacterPersistenceHelper>());
		});
		Host.Boot();
		Host.Run(4f);
	}

	[Fact]
	public void ProgressSurvivesAQuitAndRestart() {
		Boot();
		Prefs.TotalCurrency = 60;
		Prefs.UnlockDependenciesForFinishedLevel(0, 0);
		Level(0, 0).bestScore = 300;
		Click("StartSettingsButton");
		Host.Run(1f);
		Assert.True(Host.Slide("SettingsMusicScrollbar", 0.25f));

		Restart();

		// The music plays at the saved volume.
		Assert.Equal(-60f, SoundTests.Mixer("MusicVolume"));
		Assert.Equal(60, Prefs.TotalCurrency);
		Assert.True(Level(0, 1).IsUnlocked);
		Assert.Equal(LevelConsumable.Collected, Level(0, 0).star);
		Assert.Equal(300, Level(0, 0).bestScore);
		// The star counts toward the secret world's levels after the restart too.
		Assert.Equal(1, Prefs.PersistentConfiguration.GameWorlds[Level(0, 0).impossibleUnlockIndex].UnlockedStars);
	}

	[Fact]
	public void SavedProgressMergesIntoANewBuildsLevels() {
		Boot();
		Prefs.UnlockDependenciesForFinishedLevel(0, 0);
		Level(0, 0).key = LevelConsumable.Collected;
		Level(0, 0).bestScore = 300;
		LevelInfoSerialisable second = Level(0, 1);
		second.key = LevelConsumable.Collected;
		second.star = LevelConsumable.Collected;
		second.showUnlockMessage = true;
		second.bestScore = 200;

		// The new build overwrites the second forest level's user data and takes its star away, and
		// adds a fifth dungeon level.
		Action<PersistentConfigurationHolder, CharacterPersistenceHelper> newBuild = (holder, characters) => {
			LevelInfoSerialisable edited = holder.GameWorlds[0].WorldLevels[1].LevelInfoSerialisable;
			edited.overwriteUserData = true;
			edited.star = LevelConsumable.Unavailable;
			LevelInfo added = new LevelInfo { LevelInfoSerialisable = new LevelInfoSerialisable { SceneName = "Dungeon5", key = LevelConsumable.Available } };
			holder.GameWorlds[1].WorldLevels = holder.GameWorlds[1].WorldLevels.Concat(new[] { added }).ToArray();
		};
		RestartAsBuild("1.1", newBuild);

		Assert.Equal(LevelConsumable.Collected, Level(0, 0).star);
		Assert.Equal(LevelConsumable.Collected, Level(0, 0).key);
		Assert.Equal(300, Level(0, 0).bestScore);
		// Overwritten on the first start of the new build: the editor's star and unlock message, but a
		// collected key stays collected; unlock and best score are always the player's.
		second = Level(0, 1);
		Assert.Equal(LevelConsumable.Unavailable, second.star);
		Assert.Equal(LevelConsumable.Collected, second.key);
		Assert.False(second.showUnlockMessage);
		Assert.True(second.IsUnlocked);
		Assert.Equal(200, second.bestScore);
		Assert.Equal("Dungeon5", Level(1, 4).SceneName);
		Assert.False(Level(1, 4).IsUnlocked);
		// Numbered in the game's order like the others, before the secret levels.
		Assert.Equal(9, Level(1, 4).levelIndexInGame);
		Assert.Equal(10, Level(2, 0).levelIndexInGame);

		// A later start of the same build is no fresh install: the saved data wins.
		Level(0, 1).showUnlockMessage = true;
		RestartAsBuild("1.1", newBuild);
		Assert.True(Level(0, 1).showUnlockMessage);
	}

	[Fact]
	public void CharacterFileMergesIntoTheEditorsCharactersAndResetDeletesIt() {
		Boot();
		Character(1).IsUnlocked = true;
		Character(2).IsUnlocked = true;

		// The new build reprices the ninja and puts a new character (id 7) in the knight's place.
		RestartAsBuild("1.0", (holder, characters) => {
			characters.Characters[1].CharacterInfoSerialisable.PurchacePrice = 20;
			characters.Characters[2].CharacterInfoSerialisable.Id = 7;
		});
		Assert.True(Character(0).IsUnlocked);
		Assert.True(Character(1).IsUnlocked);
		Assert.Equal(20, Character(1).PurchacePrice);
		Assert.False(Character(7).IsUnlocked);

		Click("StartSettingsButton");
		Host.Run(1f);
		Click("ResetProgressButton");
		Assert.False(File.Exists(Path.Combine(DataPath, "CharacterInfo.dat")));
		Assert.True(Character(0).IsUnlocked);
		Assert.False(Character(1).IsUnlocked);
		Assert.Equal(20, Character(1).PurchacePrice);
	}

	[Serializable]
	public class Gadget {
		public static bool Created;

		[OnDeserialized]
		void created(StreamingContext context) {
			Created = true;
		}
	}

	[Fact]
	public void CharacterFileOfAnotherTypeIsRefusedUnread() {
		Gadget.Created = false;
		Directory.CreateDirectory(DataPath);
		using (FileStream file = File.Create(Path.Combine(DataPath, "CharacterInfo.dat"))) {
#pragma warning disable SYSLIB0011
			new BinaryFormatter().Serialize(file, new Gadget());
#pragma warning restore SYSLIB0011
		}
		Boot();

		Assert.False(Gadget.Created);
		Assert.IsType<SerializationException>(Assert.Single(Host.Errors));
		Host.Errors.Clear();
		Assert.True(Character(0).IsUnlocked);
		Assert.False(Character(1).IsUnlocked);
	}
}
