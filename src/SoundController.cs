/*
 * Owns the game's audio sources on one object that persists across scene loads. It registers
 * itself with Grid.Instance and creates its AudioSources in Init. It then offers play and stop
 * calls for the player, music, hazards, bricks and UI. Volume sliders pass a 0–1 value through
 * volumeBarCurve and scale it onto the -80..0 dB mixer parameters. Music moves between the menu
 * and level sources with DOTween fades, and each world's clips come from worldMusicList at the
 * index set by SetCurrentWorldIndex. Run, slide, jump and death all share avatarSource, so each
 * start call replaces what was playing there. Init must run before any play call, since it creates
 * the sources.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

using DG.Tweening;

public class SoundController : MonoBehaviour 
{
	public AnimationCurve volumeBarCurve;

	[Header("Sound")]
	public AudioMixer MasterAudioMixer;
	public AudioMixer SoundAudioMixer;

	public AudioMixerGroup PlayerAudioMixerGroup;
	public AudioMixerGroup MusicAudioMixerGroup;
	public AudioMixerGroup HazardsAudioMixerGroup;
	public AudioMixerGroup UIAudioMixerGroup;

	[Range(0.0f, 1.0f)]
	public float effectsVolume = 1.0f;

	private AudioSource effectsSource;
	private AudioSource endLevelEfects;
	//_________general___________
	public AudioClip death;
	[Range(0.0f, 1.0f)]
	public float deathVolume = 1.0f;
	public AudioClip chainExplosion;
	public AudioClip wallCollision;
	public AudioClip ceilingCollision;
	public AudioClip eyesFlameSound;

	[Header("Shield")]
	public AudioClip shieldCollision;
	public AudioClip shieldPickup;
	[HideInInspector]
	private AudioSource avatarSource;
	[Range(0.0f, 1.0f)]
	public float avatarSourceVolume = 1.0f;
	public AudioClip jump;

	public AudioClip jumpRotate;
	public AudioClip runLoop;
	public AudioClip slideLoop;
	public AudioClip obliqueSlideLoop;
	public AudioClip menuTransition;

	public List<WorldMusic> worldMusicList;
	[Header("World Music")]
	[Range(0.0f, 1.0f)]
	public float musicVolume = 1.0f;


	[Header("Menu")]
	public AudioClip menuMusic;
	public AudioClip popupMusic;

	public AudioClip menuFireLoop;
	public AudioClip introCrashOneShot;
	public AudioClip introRunLoop;

	[HideInInspector]
	public AudioSource menuMusicSource;
	[HideInInspector]
	public AudioSource levelMusicSource;
	[HideInInspector]
	public AudioSource menuFireSource;

	private float currentHazarsdLevel = -1;

	private int currentLevel;
	private int currentWorld;

	private AudioListener audioListener;
	private Transform _avatarTransform;

	protected SoundController()
		: base() {
	}

	private void Awake()
	{
		// When Grid.Instance refuses the registration, this copy deletes its AudioListener
		// component and then itself. The return skips the rest of Awake, so this copy is never
		// kept across scene loads.
		if(!Grid.Instance.RegisterSoundController(this))
		{
			AudioListener audioListener = base.gameObject.GetComponent<AudioListener>();
			if(audioListener != null && audioListener != Grid.Instance.SoundController)
			{
				Destroy(audioListener);
			}
			Destroy(this);
			return;
		}

		audioListener = base.gameObject.GetComponent<AudioListener>();

		// Unity applies DontDestroyOnLoad to the whole GameObject, so the listener and the sources
		// added in Init survive scene changes.
		DontDestroyOnLoad(this);
	}

	private void Start()
	{
		Init();
	}

	private bool didInit;

	/// <summary>
	/// didInit makes repeat calls do nothing, so callers may run Init before Start. Every play
	/// method depends on the sources created here.
	/// </summary>
	public void Init()
	{
		if(didInit)
		{
			return;
		}
		didInit = true;

		// Seeds the cached target with the mixer's current hazards level, so a first
		// AdjustHazardsLevel call with that same value starts no fade.
		SoundAudioMixer.GetFloat("HazardsVolume", out currentHazarsdLevel);


		// The effects and end-level sources are 2D sources (spatialBlend 0) on the player group,
		// at effectsVolume.
		effectsSource = base.gameObject.AddComponent<AudioSource>();
		effectsSource.outputAudioMixerGroup = PlayerAudioMixerGroup;
		effectsSource.spatialize = false;
		effectsSource.volume = effectsVolume;
		effectsSource.spatialBlend = 0.0f;
		effectsSource.reverbZoneMix = 0.0f;
		effectsSource.spread = 0.0f;

		endLevelEfects = base.gameObject.AddComponent<AudioSource>();
		endLevelEfects.outputAudioMixerGroup = PlayerAudioMixerGroup;
		endLevelEfects.volume = effectsVolume;
		endLevelEfects.spatialize = false;
		endLevelEfects.spatialBlend = 0.0f;
		endLevelEfects.reverbZoneMix = 0.0f;
		endLevelEfects.spread = 0.0f;

		avatarSource = base.gameObject.AddComponent<AudioSource>();
		avatarSource.outputAudioMixerGroup = PlayerAudioMixerGroup;
		avatarSource.volume = avatarSource.volume;
		avatarSource.spatialBlend = 0.0f;
		avatarSource.spatialize = false;
		avatarSource.reverbZoneMix = 0.0f;
		avatarSource.spread = 0.0f;		
		// Unlike the other sources, avatarSource also bypasses effects, reverb zones and listener
		// effects.
		avatarSource.bypassEffects = true;
		avatarSource.bypassReverbZones = true;
		avatarSource.bypassListenerEffects = true;

		menuMusicSource = base.gameObject.AddComponent<AudioSource>();
		menuMusicSource.outputAudioMixerGroup = MusicAudioMixerGroup;
		menuMusicSource.loop = true;

		menuFireSource = base.gameObject.AddComponent<AudioSource>();
		menuFireSource.outputAudioMixerGroup = UIAudioMixerGroup;
		menuFireSource.loop = true;

		levelMusicSource = base.gameObject.AddComponent<AudioSource>();
		levelMusicSource.outputAudioMixerGroup = MusicAudioMixerGroup;
		levelMusicSource.loop = true;

		// Runs only after all three music sources exist, because it fades levelMusicSource and
		// starts menuMusicSource and menuFireSource.
		PlayMenuMusic();
		
		// Applies the saved settings, then a level scene overrides them with full volume on the
		// mixer only, so the saved settings stay.
		SetMusicVolume(PlayerPrefsHelper.MusicVolume);
		SetSoundVolume(PlayerPrefsHelper.SoundVolume);

		initBrickSounds();
		initiDestroyerExplosion();

		if(Grid.Instance.LevelLoadingManager.IsInLevelScene)
		{
			MasterAudioMixer.SetFloat("SoundVolume", scale(0, 1, -80, 0, volumeBarCurve.Evaluate(1f)));
			MasterAudioMixer.SetFloat("MusicVolume", scale(0, 1, -80, 0, volumeBarCurve.Evaluate(1f)));
		}
	}

	private void LateUpdate()
	{
		// Moves this object, which carries the AudioListener, onto the avatar each frame after
		// movement, so the listener follows the player. The object stays put while AvatarTransform
		// is null.
		if(_avatarTransform != null)
		{
			transform.position = _avatarTransform.position;
		}
	}

	public Transform AvatarTransform
	{
		get
		{
			return _avatarTransform;
		}
		set
		{
			_avatarTransform = value;
		}
	}
	

	/// <summary>
	/// Muting drives MasterVolume to -80 dB. Unmuting sets -10 dB rather than 0 dB.
	/// </summary>
	public void MuteSound(bool mute)
	{
		if(mute)
		{
			MasterAudioMixer.SetFloat("MasterVolume", -80);
		}
		else
		{
			MasterAudioMixer.SetFloat("MasterVolume", -10);
		}

	
	}

	/// <summary>
	/// Stores the raw slider value in PlayerPrefsHelper, then sets the mixer from the curved value.
	/// A curve result of 0.5 becomes -40 dB, 1 becomes 0 dB and 0 becomes -80 dB.
	/// </summary>
	public void SetSoundVolume(float /* 0 - 1*/ normalizedValue)
	{
		PlayerPrefsHelper.SoundVolume = normalizedValue;
		float ev = volumeBarCurve.Evaluate(normalizedValue);

		float volumeValue = scale(0, 1, -80, 0, ev);
		MasterAudioMixer.SetFloat("SoundVolume", volumeValue);
		
	}

	public void SetMusicVolume(float /* 0 - 1*/ normalizedValue)
	{
		PlayerPrefsHelper.MusicVolume = normalizedValue;
		float ev = volumeBarCurve.Evaluate(normalizedValue);
		float volumeValue = scale(0, 1, -80, 0, ev);
		MasterAudioMixer.SetFloat("MusicVolume", volumeValue);
		
	}

	/// <summary>
	/// Linear remap from [OldMin, OldMax] onto [NewMin, NewMax], clamped to the new range. For
	/// example, (0, 1, -80, 0, 0.25) gives 0.25 * 80 / 1 - 80 = -60.
	/// </summary>
	float scale(float OldMin, float OldMax, float NewMin, float NewMax, float OldValue){
		float OldRange = (OldMax - OldMin)  ;
		float NewRange = (NewMax - NewMin)  ;
		float NewValue = (((OldValue - OldMin) * NewRange) / OldRange) + NewMin;
		return Mathf.Clamp(NewValue, NewMin, NewMax);
		
	}


	private Tween hazardsTween;
	/// <summary>
	/// Fades the hazards mixer level to the target over 1.5 s. A new target kills any running fade,
	/// and the next fade starts from the level the mixer is at, even if the previous one was cut
	/// short.
	/// </summary>
	public void AdjustHazardsLevel(float value)
	{
		// Compares with the last requested target, not the mixer's live value. Asking again for
		// the same target while a fade runs leaves that fade alone.
		if(currentHazarsdLevel != value)
		{
			if(hazardsTween != null)
			{
				hazardsTween.Kill();
			}
			SoundAudioMixer.GetFloat("HazardsVolume", out currentHazarsdLevel);
			hazardsTween = DOVirtual.Float(currentHazarsdLevel, value, 1.5f, setHazardsLevel);
			// Caches the target rather than the start value, because the comparison above checks
			// against targets.
			currentHazarsdLevel = value;
		}

	}

	/// <summary>
	/// DOVirtual calls this with each interpolated value of the fade.
	/// </summary>
	void setHazardsLevel(float value)
	{
		SoundAudioMixer.SetFloat("HazardsVolume", value);

	}

	public void SetCurrentLevelIndex(int levelIndex)
	{
	}

	public void SetCurrentWorldIndex(int worldIndex)
	{
		// Only indices 0 and 1 reach worldMusicList: 5 becomes 1 and -2 becomes 0.
		currentWorld = Mathf.Clamp(worldIndex, 0, 1);
	}

	/// <summary>
	/// Both paths fade level music out over 0.3 s. The normal path fades menu music in over 0.9 s
	/// and starts the fire loop. The popup path finishes any running menu fade at once, switches to
	/// popupMusic at full volume and fades hazards down to -50 dB.
	/// </summary>
	public void PlayMenuMusic(bool isPopup = false)
	{


		levelMusicSource.DOFade(0, .3f);


		isPlayingStartLoop = true;

		if(!isPopup)
		{
			menuMusicSource.volume = 0;
			menuMusicSource.DOFade(1, .9f);

			menuMusicSource.clip = menuMusic;

			menuFireSource.volume = 0;
			menuFireSource.clip = menuFireLoop;
			menuFireSource.DOFade(1, .5f);
			menuFireSource.Play();
		}
		else
		{
			menuMusicSource.DOComplete();
			menuMusicSource.volume = 1;

			menuMusicSource.clip = popupMusic;

			AdjustHazardsLevel(-50);

		}
		menuMusicSource.Play();
	}

	/// <summary>
	/// Resets hazards to 0 dB and cross-fades over 0.5 s from the menu and fire sources to the
	/// level source. If the world has no start clip, the fade still runs on whatever clip the level
	/// source already holds.
	/// </summary>
	public void PlayLevelStartMusic()
	{
		isPlayingLeveEndMusic = false;
		AdjustHazardsLevel(0);

		levelMusicSource.volume = 0;
		levelMusicSource.DOFade(1, .5f);
		
		menuMusicSource.DOFade(0, .5f);
		menuFireSource.DOFade(0, .5f);


		isPlayingStartLoop = true;
		AudioClip clip = worldMusicList[currentWorld].LevelMusicStart;
		if(clip != null)
		{
			levelMusicSource.clip = clip;
			levelMusicSource.Play();
		}
	}

	/// <summary>
	/// isPlayingStartLoop is cleared only when a loop clip exists and starts.
	/// </summary>
	public void PlayLevelLoopMusic()
	{
		isPlayingLeveEndMusic = false;

		levelMusicSource.DOFade(1, .5f);
		menuMusicSource.DOFade(0, .5f);

		AudioClip clip = worldMusicList[currentWorld].LevelMusicLoop;
		if(clip != null)
		{
			levelMusicSource.clip = clip;
			levelMusicSource.Play();
			isPlayingStartLoop = false;
		}

	}

	/// <summary>
	/// Restores volumes and the hazards level only; the level source keeps its clip and playback
	/// position.
	/// </summary>
	public void ResumeLevelLoopMusic()
	{
		AdjustHazardsLevel(0);

		levelMusicSource.DOFade(1, .5f);
		menuMusicSource.DOFade(0, .5f);

	}

	/// <summary>
	/// Without an end clip, the flag and the current music are left unchanged.
	/// </summary>
	public void PlayLevelEndMusic()
	{
		AudioClip clip = worldMusicList[currentWorld].LevelMusicEnd;
		if(clip != null)
		{
			isPlayingLeveEndMusic = true;
			levelMusicSource.clip = clip;
			levelMusicSource.Play();
		}


	}

	/// <summary>
	/// Both one-shots play on effectsSource and can overlap. Level music stops at once instead of
	/// fading.
	/// </summary>
	public void PlayLevelEndFinishOneShot()
	{
		effectsSource.PlayOneShot(eyesFlameSound);
		levelMusicSource.Stop();

		AudioClip clip = worldMusicList[currentWorld].LevelEndFinishOneShot;
		if(clip != null)
		{
			effectsSource.PlayOneShot(clip);
		}
	}

	public void PlayLevelEndDeathOneShot()
	{
		levelMusicSource.Stop();

		AudioClip clip = worldMusicList[currentWorld].LevelEndDeathOneShot;
		if(clip != null)
		{
			effectsSource.PlayOneShot(clip);
		}
	}

	public void IntroCrash()
	{
		avatarSource.volume = 1f;
		avatarSource.loop = false;
		avatarSource.clip = introCrashOneShot;
		avatarSource.Play();
	}

	public void Jump()
	{
		avatarSource.Stop();

		avatarSource.loop = false;
		avatarSource.volume = avatarSourceVolume;
		avatarSource.pitch = 1;
		avatarSource.PlayOneShot(jump);

		didPlayRotate = false;
	}

	/// <summary>
	/// The death clip replaces any loop on avatarSource. If end-of-level music was playing, the
	/// level source stops and the world's death sting plays. Loop music then restarts, which clears
	/// the end-music flag.
	/// </summary>
	public void PlayDeath()
	{
		avatarSource.volume = deathVolume;
		avatarSource.loop = false;
		avatarSource.clip = death;
		avatarSource.Play();

		if(isPlayingLeveEndMusic)
		{
			PlayLevelEndDeathOneShot();
			PlayLevelLoopMusic();
		}
	}

	public void ExplodeChains()
	{
		// The effect calls from here to HitCeiling set effectsSource.clip and call Play. Each one
		// therefore restarts the source with its own clip, cutting off the last clip played this
		// way.
		effectsSource.clip = chainExplosion;
		effectsSource.Play();
	}

	public void PickupShield()
	{
		effectsSource.clip = shieldPickup;
		effectsSource.Play();
	}

	public void HitShield()
	{
		effectsSource.clip = shieldCollision;
		effectsSource.Play();
	}


	public void PlayMenuTransitionSound()
	{
		effectsSource.clip = menuTransition;
		effectsSource.Play();
	}

	public void HitWall()
	{
		effectsSource.clip = wallCollision;
		effectsSource.Play();
	}

	public void HitCeiling()
	{
		effectsSource.clip = ceilingCollision;
		effectsSource.Play();
	}

	bool didPlayRotate = false;
	/// <summary>
	/// Plays at most once per jump, because Jump resets didPlayRotate. It is also skipped while
	/// avatarSource is busy, for example with a slide loop.
	/// </summary>
	public void JumpRotateStart()
	{
		if(avatarSource.isPlaying || didPlayRotate)
		{
			return;
		}

		didPlayRotate = true;

		avatarSource.loop = false;
		avatarSource.volume = 0.3f;
		avatarSource.clip = jumpRotate;
		avatarSource.Play();
	}

	public void JumpRotateStop(float volume)
	{
		// Stops whatever avatarSource is playing, loops included.
		if(avatarSource.isPlaying)
		{
			avatarSource.Stop();
		}
	}

	/// <summary>
	/// Slide, oblique slide, run and intro run all loop on avatarSource, so starting one replaces
	/// another. Each Stop call stops whichever of them is playing.
	/// </summary>
	public void SlideStart()
	{
		avatarSource.volume = avatarSourceVolume;
		avatarSource.loop = true;
		avatarSource.clip = slideLoop;
		avatarSource.Play();
	}

	public void SlideStop()
	{
		avatarSource.Stop();
	}

	public void ObliqueSlideStart()
	{

		avatarSource.loop = true;
		avatarSource.volume = avatarSourceVolume;
		avatarSource.clip = obliqueSlideLoop;
		avatarSource.Play();
	}

	public void ObliqueSlideStop()
	{
		avatarSource.Stop();
	}


	public void RunStart()
	{
		avatarSource.loop = true;
		avatarSource.volume =avatarSourceVolume;
		avatarSource.clip = runLoop;
		avatarSource.Play();
	}

	public void RunStop()
	{
		avatarSource.Stop();
	}

	public void IntroRunStart()
	{
		avatarSource.loop = true;
		avatarSource.volume =1f;
		avatarSource.clip = introRunLoop;
		avatarSource.Play();
	}

	public void IntroRunStop()
	{
		avatarSource.Stop();
	}

	[Header("Bricks")]
	AudioSource[] brickSources;
	int currentBrickClipindex = 0;
	/// <summary>
	/// Caps simultaneous brick sounds at five. These sources route to the hazards group, so
	/// AdjustHazardsLevel fades them too.
	/// </summary>
	int totalBrickSources = 5;
	private void initBrickSounds()
	{


		brickSources = new AudioSource[totalBrickSources];

		for (int i = 0; i < totalBrickSources; i++)
		{

			AudioSource brickSource = base.gameObject.AddComponent<AudioSource>();
			brickSource.outputAudioMixerGroup = HazardsAudioMixerGroup;
			brickSources[i] = brickSource;
			              
		}
	}

	/// <summary>
	/// Takes the first idle source of the five; if all are busy the sound is dropped. The index
	/// cycles through every clip in WorldBricks.
	/// </summary>
	public void PlayBrickBreakSound()
	{
		for (int i = 0; i < totalBrickSources; i++)
		{
			AudioSource brickSource = brickSources[i];

			if(!brickSource.isPlaying)
			{
				// The index wraps at the clip count: with 3 clips it plays 0, 1, 2, 0 and so on.
				// It is kept across world changes and bounded against the current world's array.
				if(currentBrickClipindex >= worldMusicList[currentWorld].WorldBricks.Length)
				{
					currentBrickClipindex = 0;
				}
				brickSource.PlayOneShot( worldMusicList[currentWorld].WorldBricks[currentBrickClipindex++] );
				return;
			}
		}

	}

	[Header("Destroyer")]
	public AudioClip exlosionClip;
	private AudioSource explosionSource;
	private void initiDestroyerExplosion()
	{
		explosionSource  = base.gameObject.AddComponent<AudioSource>();
		explosionSource.outputAudioMixerGroup = PlayerAudioMixerGroup;
	}

	public void PlayDestroyerExplosion()
	{
		// A new explosion is dropped while one is still sounding, rather than layered on it.
		if(!explosionSource.isPlaying)
		{
			explosionSource.PlayOneShot( exlosionClip );
		}
	}

	/// <summary>
	/// Set by the menu and level-start music calls, and cleared once a loop clip starts.
	/// </summary>
	private bool isPlayingStartLoop;

	/// <summary>
	/// True while the world's end clip is on levelMusicSource. PlayDeath reads it to decide whether
	/// to swap back to loop music.
	/// </summary>
	private bool isPlayingLeveEndMusic;
}
