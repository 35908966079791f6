// A stand-in for Unity's audio (AudioSource, AudioClip, AudioMixer, AudioMixerGroup); not Unity.
// Nothing is heard: a source keeps its settings and whether it is playing; one that wakes with
// playOnAwake set and a clip plays it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying { get; private set; }
        public AudioClip lastOneShot { get; private set; }
        private bool awoken;

        internal void Wake()
        {
            if (awoken) return;
            awoken = true;
            if (playOnAwake && clip != null) Play();
        }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
        {
            lastOneShot = oneShot;
            isPlaying = true;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}
