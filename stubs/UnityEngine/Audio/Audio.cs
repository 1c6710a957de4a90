// Stand-in for UnityEngine (the Unity engine, not rebuilt): audio sources and clips; they keep their values and play state, and make no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, panStereo, reverbZoneMix = 1f, minDistance = 1f, maxDistance = 500f;
        public int priority = 128;
        public bool loop, mute, playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        bool playing;
        float endTime;

        public bool isPlaying => playing && (loop || Time.unscaledTime < endTime) && isActiveAndEnabled;
        public void Play() { playing = true; endTime = Time.unscaledTime + (clip != null ? clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f) : 0f); }
        public void Stop() => playing = false;
        public void Pause() => playing = false;
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => LastOneShot = (oneShot, volumeScale);
        // for the host: the last clip played with PlayOneShot and its volume scale
        public (AudioClip clip, float volume) LastOneShot { get; private set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
