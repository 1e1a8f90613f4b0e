// Stand-in for Unity's audio and 2D physics components, written from the callers in src/ and not
// from Unity's source. No sound is played: a source only keeps its values and whether it plays.
// Physics is not simulated: triggers are delivered with SendMessage, as the physics engine would.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public float spread;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public bool loop;
        public bool mute;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }

    public class Collider2D : Behaviour
    {
    }
}
