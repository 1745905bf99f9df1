using System.Collections.Generic;
using SplatterSystem;
using StandIn;
using Teltavex.WorkSpacer;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

/// <summary>
/// The splash scene and the main scene: the Grid prefab with its managers and the menu UI, the menu
/// camera under the screen shake, the splatter manager and the event system.
/// </summary>
public static class MainSceneBuilder {

	public static void BuildSplash() {
		new GameObject("SplashScreen").AddComponent<SplashScreenBehavior>();
		Art.Object("SplashCamera", null, new Vector3(0, 0, -10)).AddComponent<Camera>().orthographicSize = 9.6f;
	}

	public static void Build() {
		// The Grid prefab is the menu canvas too: GameUIController reads the canvas size from it, and
		// the managers it finds with GetComponent live on it.
		GameObject grid = new GameObject("Grid", typeof(RectTransform));
		((RectTransform)grid.transform).sizeDelta = new Vector2(1080, 1920);
		grid.AddComponent<Grid>();
		grid.AddComponent<WorkSpacer>();

		PersistentConfigurationHolder holder = grid.AddComponent<PersistentConfigurationHolder>();
		grid.AddComponent<PlayerPrefsHelper>();
		CharacterPersistenceHelper characters = grid.AddComponent<CharacterPersistenceHelper>();
		GameUIController ui = grid.AddComponent<GameUIController>();
		HUDFPS hudFPS = grid.AddComponent<HUDFPS>();
		AdController adController = grid.AddComponent<AdController>();
		grid.AddComponent<AnalyticsController>();
		grid.AddComponent<GameCenterHelper>();
		grid.AddComponent<IAPController>();
		grid.AddComponent<LevelLoadingManager>();

		adController.adConditionsURL = GameSetup.AdConditionsURL;
		adController.adConditionsString = GameSetup.AdConditionsJson;

		// The sound follows the avatar, so it sits on its own child rather than moving the canvas.
		GameObject sound = Art.Object("SoundController", grid.transform, Vector3.zero);
		sound.AddComponent<AudioListener>();
		setUpSound(sound.AddComponent<SoundController>());

		MenuUI.Build(ui, holder, characters, grid.transform);

		// A development tool: off until the settings' FPS button turns it on.
		hudFPS.fpsText = Art.Text("FPSText", grid.transform, "", -440, 900);
		hudFPS.enabled = false;

		GameObject screenShake = new GameObject("ScreenShake");
		screenShake.AddComponent<Shaker>();
		screenShake.AddComponent<ShakerManager>();
		// The menu's camera; while a level plays, the level's camera is the main one.
		GameObject camera = Art.Object("MenuCamera", screenShake.transform, new Vector3(0, 0, -10));
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 9.6f;

		setUpSplatter(new GameObject("SplatterManager").AddComponent<SplatterManager>());

		new GameObject("EventSystem").AddComponent<EventSystem>();
	}

	static void setUpSound(SoundController sound) {
		sound.volumeBarCurve = AnimationCurve.Linear(0, 0, 1, 1);
		sound.MasterAudioMixer = new AudioMixer("MasterVolume", "SoundVolume", "MusicVolume") { name = "MasterMixer" };
		sound.SoundAudioMixer = new AudioMixer("HazardsVolume") { name = "SoundMixer" };
		sound.PlayerAudioMixerGroup = new AudioMixerGroup(sound.SoundAudioMixer) { name = "Player" };
		sound.HazardsAudioMixerGroup = new AudioMixerGroup(sound.SoundAudioMixer) { name = "Hazards" };
		sound.MusicAudioMixerGroup = new AudioMixerGroup(sound.MasterAudioMixer) { name = "Music" };
		sound.UIAudioMixerGroup = new AudioMixerGroup(sound.MasterAudioMixer) { name = "UI" };

		sound.death = Art.Clip("death", 1.2f);
		sound.chainExplosion = Art.Clip("chainExplosion", 1.5f);
		sound.wallCollision = Art.Clip("wallCollision", 0.2f);
		sound.ceilingCollision = Art.Clip("ceilingCollision", 0.3f);
		sound.eyesFlameSound = Art.Clip("eyesFlame", 2f);
		sound.shieldCollision = Art.Clip("shieldCollision", 0.4f);
		sound.shieldPickup = Art.Clip("shieldPickup", 0.5f);
		sound.jump = Art.Clip("jump", 0.3f);
		sound.jumpRotate = Art.Clip("jumpRotate", 0.6f);
		sound.runLoop = Art.Clip("runLoop", 1f);
		sound.slideLoop = Art.Clip("slideLoop", 1f);
		sound.obliqueSlideLoop = Art.Clip("obliqueSlideLoop", 1f);
		sound.menuTransition = Art.Clip("menuTransition", 0.5f);
		sound.menuMusic = Art.Clip("menuMusic", 60f);
		sound.popupMusic = Art.Clip("popupMusic", 30f);
		sound.menuFireLoop = Art.Clip("menuFireLoop", 5f);
		sound.introCrashOneShot = Art.Clip("introCrash", 1f);
		sound.introRunLoop = Art.Clip("introRunLoop", 1f);
		sound.exlosionClip = Art.Clip("explosion", 1.5f);

		// SetCurrentWorldIndex clamps to 0..1, so there is one entry for each of the two worlds.
		sound.worldMusicList = new List<WorldMusic> { worldMusic("Forest"), worldMusic("Dungeon") };
	}

	static WorldMusic worldMusic(string world) {
		return new WorldMusic {
			LevelMusicStart = Art.Clip(world + "Start", 8f),
			LevelMusicLoop = Art.Clip(world + "Loop", 30f),
			LevelMusicEnd = Art.Clip(world + "End", 10f),
			LevelEndFinishOneShot = Art.Clip(world + "Finish", 2f),
			LevelEndDeathOneShot = Art.Clip(world + "EndDeath", 2f),
			WorldBricks = new[] { Art.Clip(world + "Brick1", 0.4f), Art.Clip(world + "Brick2", 0.4f), Art.Clip(world + "Brick3", 0.4f) }
		};
	}

	static void setUpSplatter(SplatterManager splatter) {
		splatter.SpriteSplatterSurfaceMat = Art.Material("SpriteSplatterSurface", "Sprites/SplatterSurface");
		splatter.grayscaleSpriteMat = Art.Material("GrayscaleSprite", "Sprites/Grayscale");
		splatter.defaultSettings = new SplatterSettings();

		// The prefabs it instantiates.
		GameObject area = new GameObject("BitmapSplatterAreaSelective", typeof(RectTransform));
		area.AddComponent<SpriteRenderer>().sprite = Art.Sprite("SplatterArea");
		area.AddComponent<SplatterArea>();
		splatter.BitmapSplatterAreaSelectiveGO = Host.Prefab(area);

		SpriteRenderer branch = Art.SpriteObject("SplatterBranch", null, Vector3.zero, 0.3f, 0.1f);
		splatter.splatterBranchPrefab = Host.Prefab(branch.gameObject);
	}
}
