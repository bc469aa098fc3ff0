// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, UnityEngine.Audio's AudioMixer and
// AudioMixerGroup). Not Unity: nothing is heard; a source plays for its clip's length in real (unscaled) time, as Unity's audio ignores Time.timeScale,
// and each sound started is reported through AudioSource.SoundStarted.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] _data;
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency <= 0 ? 0f : (float)samples / frequency; } }
        public bool loadInBackground { get { return false; } }

        // Unity's factory; the stand-in's clips are silent until SetData.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = Math.Max(1, channels), frequency = frequency };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            int total = samples * channels, start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                int k = start + i;
                data[i] = _data != null && total > 0 ? _data[k % total] : 0f;
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int total = samples * channels;
            if (total <= 0) return false;
            if (_data == null) _data = new float[total];
            for (int i = 0; i < data.Length; i++) _data[(offsetSamples * channels + i) % total] = data[i];
            return true;
        }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        // Not Unity: the host hears of each sound started (Play, PlayDelayed, PlayOneShot) with its clip.
        public static event Action<AudioSource, AudioClip> SoundStarted;

        float _start = float.NegativeInfinity;  // game time the clip starts (or started)
        bool _playing;
        float _pausedAt = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float dopplerLevel { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        bool Active { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        float ClipLength { get { return clip == null ? 0f : clip.length; } }

        public bool isPlaying
        {
            get
            {
                if (!_playing || _pausedAt >= 0f || clip == null) return false;
                if (!Active) { _playing = false; return false; }
                if (Time.unscaledTime < _start) return true;
                if (loop) return true;
                if (Time.unscaledTime - _start < ClipLength) return true;
                _playing = false;
                return false;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || clip == null) return 0f;
                float t = (_pausedAt >= 0f ? _pausedAt : Time.unscaledTime) - _start;
                if (t < 0f) return 0f;
                return loop && ClipLength > 0f ? t % ClipLength : Mathf.Min(t, ClipLength);
            }
            set { _start = (_pausedAt >= 0f ? _pausedAt : Time.unscaledTime) - value; }
        }

        void Begin(float delay)
        {
            if (clip == null || !Active) return;
            _start = Time.unscaledTime + delay;
            _playing = true;
            _pausedAt = -1f;
            var h = SoundStarted; if (h != null) h(this, clip);
        }

        public void Play() { Begin(0f); }
        public void Play(ulong delay) { Begin(clip == null ? 0f : (float)delay / 44100f); }
        public void PlayDelayed(float delay) { Begin(Mathf.Max(0f, delay)); }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !Active) return;
            var h = SoundStarted; if (h != null) h(this, clip);
        }
        void OnEnable() { if (playOnAwake && clip != null) Begin(0f); }
        void OnDisable() { Stop(); }
        public void Stop() { _playing = false; _pausedAt = -1f; }
        public void Pause() { if (isPlaying) _pausedAt = Time.unscaledTime; }
        public void UnPause() { if (_pausedAt >= 0f) { _start += Time.unscaledTime - _pausedAt; _pausedAt = -1f; } }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return _values.Remove(name); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
