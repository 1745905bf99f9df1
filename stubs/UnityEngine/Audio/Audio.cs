// Stand-in for UnityEngine's audio (AudioSource, AudioClip, AudioListener): no sound device; a source
// only keeps track of what it plays, and for how long, by the clip's length in unscaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored in this stub; Unity uses it to decide whether the clip's
            // data is streamed.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _volume = 1f, _pitch = 1f;
        // Playback is not copied by Instantiate.
        [NonSerialized] AudioClip sounding;         // the clip started by Play, null when stopped
        [NonSerialized] float soundingEnd;          // unscaled time its playback ends (unless looping)
        [NonSerialized] List<float> oneShotEnds = new List<float>();

        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool spatialize;
        public float spatialBlend;
        public float reverbZoneMix = 1f;
        public float spread;
        public bool bypassEffects;
        public bool bypassReverbZones;
        public bool bypassListenerEffects;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public AudioClip clip
        {
            get { return _clip; }
            set
            {
                // Giving a source another clip stops what it was playing.
                if (!ReferenceEquals(_clip, value)) sounding = null;
                _clip = value;
            }
        }

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public float pitch { get { return _pitch; } set { _pitch = Mathf.Clamp(value, -3f, 3f); } }

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                oneShotEnds.RemoveAll(end => end <= now);
                if (oneShotEnds.Count > 0) return true;
                if (sounding == null) return false;
                return loop || now < soundingEnd;
            }
        }

        float EndOf(AudioClip c)
        {
            return _pitch == 0f ? float.PositiveInfinity : Time.unscaledTime + c.length / Mathf.Abs(_pitch);
        }

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay()) return;
            sounding = _clip;
            if (_clip != null) soundingEnd = EndOf(_clip);
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            // volumeScale is dropped in this stub, which only records when the one-shot ends;
            // Unity scales that one-shot's loudness by it.
            if (CanPlay()) oneShotEnds.Add(EndOf(clip));
        }

        public void Stop()
        {
            sounding = null;
            oneShotEnds.Clear();
        }

        void OnEnable()
        {
            if (playOnAwake && _clip != null) Play();
        }

        void OnDisable()
        {
            Stop();
        }
    }
}
