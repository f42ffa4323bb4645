// Stand-in for Unity's audio, not the engine: there is no sound. A clip is a name and a length;
// what plays and what mixers are set to goes to Engine.log.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool playOnAwake;
        public AudioMixerGroup outputAudioMixerGroup;
        double end, left;
        bool paused;

        // True from Play until the clip's length has played; paused time does not count.
        public bool isPlaying => !paused && Engine.time < end;

        public void Play()
        {
            end = Engine.time + clip.length;
            paused = false;
            Engine.log.Add("sound " + clip.name);
        }

        public void Pause()
        {
            if (!isPlaying) return;
            left = end - Engine.time;
            paused = true;
            Engine.log.Add("paused " + clip.name);
        }

        public void UnPause()
        {
            if (!paused) return;
            end = Engine.time + left;
            paused = false;
            Engine.log.Add("unpaused " + clip.name);
        }
    }

    public static class AudioSettings
    {
        public static double dspTime => Engine.time;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            Engine.log.Add(this.name + " " + name + " " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }
    }

    public class AudioMixerGroup : Object { }
}
