// Stand-in for UnityEngine's Animator: remembers the state last played and its normalised time (clips are
// taken as one second long, advancing with scaled time times speed); nothing is animated.
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;

        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return time; } }
        public float length { get { return 1f; } }

        public bool IsName(string name) { return Animator.StringToHash(name) == hash; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        int state;
        float startTime, since;
        float spd = 1f;

        // Time advances from (since, startTime) at the current speed.
        float Now { get { return startTime + (Time.time - since) * spd; } }

        public float speed
        {
            get { return spd; }
            set { startTime = Now; since = Time.time; spd = value; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        // Without a normalised time, replaying the current state leaves it running; a new state starts at 0.
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateNameHash == state) return;
                normalizedTime = 0f;
            }
            state = stateNameHash;
            startTime = normalizedTime;
            since = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { hash = state, time = Now };
        }

        // Leaves Unity's recorder playback mode, which the stand-in never enters.
        public void StopPlayback() { }

        // FNV-1a over the characters: deterministic, the same for equal strings.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) { h ^= c; h *= 16777619; }
            return (int)h;
        }
    }
}
