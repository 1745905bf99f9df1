// Stand-in for UnityEngine.Audio (AudioMixer, AudioMixerGroup): a mixer keeps its exposed float
// parameters; nothing is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // Stand-in's own: the exposed parameters start at 0 (dB), like a fresh mixer's.
        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string p in exposedParameters) parameters[p] = 0f;
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer audioMixer)
        {
            this.audioMixer = audioMixer;
        }

        public AudioMixer audioMixer { get; private set; }
    }
}
