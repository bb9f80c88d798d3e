// Stand-in for Unity's audio (UnityEngine AudioSource/AudioClip, UnityEngine.Audio mixer): no sound, it keeps what is set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float _volume = 1;
        public AudioClip clip;
        public bool loop;
        public float pitch = 1;
        public int priority = 128;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public float volume { get { return _volume; } set { _volume = Mathf.Clamp(value, 0, 1); } }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }

    public class AudioMixer : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
        /// <summary>
        /// Returns one new group named Master whatever subPath is; Unity returns the mixer's groups
        /// that match subPath.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            return new[] { new AudioMixerGroup { name = "Master" } };
        }
    }
}
