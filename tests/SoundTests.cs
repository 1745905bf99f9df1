using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// Sound: world music, volumes through the curve, brick clips, the destroyer explosion and
/// the avatar's sounds. Muting for ads is tried in AdTests.
/// </summary>
public class SoundTests : GameTest {

	static SoundController Sound {
		get { return Grid.Instance.SoundController; }
	}

	static AudioSource Source(string field) {
		return (AudioSource)typeof(SoundController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Sound);
	}

	internal static float Mixer(string parameter) {
		float value;
		Sound.MasterAudioMixer.GetFloat(parameter, out value);
		return value;
	}

	[Fact]
	public void LevelMusicFollowsTheWorldAndMenuMusicComesBack() {
		Boot();
		Assert.Equal("menuMusic", Sound.menuMusicSource.clip.name);
		Grid.Instance.PlayerPrefsHelper.UnlockDependenciesForFinishedLevel(0, 3);
		Click("StartPlayButton");
		Host.Run(1f);
		Click("Dungeon_Level1");
		Host.Run(3f);

		Assert.Equal("DungeonStart", Sound.levelMusicSource.clip.name);
		Assert.True(Sound.levelMusicSource.isPlaying);
		Assert.Equal(1f, Sound.levelMusicSource.volume);
		Assert.Equal(0f, Sound.menuMusicSource.volume);

		Click("PauseButton");
		Click("PauseMenuButton");
		Host.Run(2f);
		Assert.Equal(UIStates.WorldSelect, UI.publicCurrentState);
		Assert.Equal("menuMusic", Sound.menuMusicSource.clip.name);
		Assert.True(Sound.menuMusicSource.isPlaying);
		Assert.Equal(1f, Sound.menuMusicSource.volume);
		Assert.Equal(0f, Sound.levelMusicSource.volume);
	}

	[Fact]
	public void VolumeBarsMapThroughTheCurveToMixerDecibels() {
		Boot();
		// A designer's steeper curve than the example's linear one: its output is mapped to
		// -80..0 dB, and what passes 1 stays at 0 dB.
		Sound.volumeBarCurve = AnimationCurve.Linear(0f, 0f, 1f, 2f);
		Click("StartSettingsButton");
		Host.Run(1f);
		Assert.True(Host.Slide("SettingsSoundScrollbar", 0.25f));
		Assert.True(Host.Slide("SettingsMusicScrollbar", 0.75f));
		Assert.Equal(-40f, Mixer("SoundVolume"));
		Assert.Equal(0f, Mixer("MusicVolume"));
	}

	[Fact]
	public void BrickBreaksCycleThroughEveryClipOfTheWorld() {
		Boot();
		// Clips told apart by their lengths.
		Sound.worldMusicList[0].WorldBricks = new[] { Art.Clip("Brick1", 0.1f), Art.Clip("Brick2", 0.5f), Art.Clip("Brick3", 1f) };
		AudioSource[] bricks = Sound.GetComponents<AudioSource>().Where(s => s.outputAudioMixerGroup == Sound.HazardsAudioMixerGroup).ToArray();
		Assert.Equal(5, bricks.Length);

		// Each break takes the next idle source: the clips go 1, 2, 3 and then 1 again.
		for (int i = 0; i < 4; i++) {
			Sound.PlayBrickBreakSound();
		}
		Host.Run(0.3f);
		Assert.Equal(new[] { false, true, true, false, false }, bricks.Select(s => s.isPlaying));
		Host.Run(0.4f);
		Assert.Equal(new[] { false, false, true, false, false }, bricks.Select(s => s.isPlaying));
	}

	[Fact]
	public void DestroyerExplosionIsNotRestartedWhileItSounds() {
		Boot();
		AudioSource explosion = Source("explosionSource");
		Sound.PlayDestroyerExplosion();
		Host.Run(1f);
		Sound.PlayDestroyerExplosion();
		Host.Run(0.6f);
		// The clip lasts 1.5 s from the first call.
		Assert.False(explosion.isPlaying);
		Sound.PlayDestroyerExplosion();
		Assert.True(explosion.isPlaying);
	}

	[Fact]
	public void JumpRotateSoundPlaysOncePerJumpAndNeverOverAnother() {
		Boot();
		AudioSource avatar = Source("avatarSource");
		Sound.Jump();
		Sound.JumpRotateStart();
		Assert.NotSame(Sound.jumpRotate, avatar.clip);
		Host.Run(0.4f);
		Sound.JumpRotateStart();
		Assert.Same(Sound.jumpRotate, avatar.clip);
		Assert.True(avatar.isPlaying);

		Sound.JumpRotateStop(1f);
		Sound.JumpRotateStart();
		Assert.False(avatar.isPlaying);
		Sound.Jump();
		Host.Run(0.4f);
		Sound.JumpRotateStart();
		Assert.True(avatar.isPlaying);
	}
}
