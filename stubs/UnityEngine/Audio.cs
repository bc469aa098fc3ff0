// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, UnityEngine.Audio's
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

        // Unity's factory; the stand-in's clips are silent.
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
    }

    public sealed class AudioListener : Behaviour
    {
    }

    public sealed class AudioSource : Behaviour
    {
        // Not Unity: the host hears of each sound started (Play, PlayDelayed) with its clip.
        public static event Action<AudioSource, AudioClip> SoundStarted;

        float _start = float.NegativeInfinity;  // unscaled time the clip starts (or started)
        bool _playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        bool Active { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        float ClipLength { get { return clip == null ? 0f : clip.length; } }

        public bool isPlaying
        {
            get
            {
                if (!_playing || clip == null) return false;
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
                float t = Time.unscaledTime - _start;
                if (t < 0f) return 0f;
                return loop && ClipLength > 0f ? t % ClipLength : Mathf.Min(t, ClipLength);
            }
            set { _start = Time.unscaledTime - value; }
        }

        void Begin(float delay)
        {
            if (clip == null || !Active) return;
            _start = Time.unscaledTime + delay;
            _playing = true;
            var h = SoundStarted; if (h != null) h(this, clip);
        }

        public void Play() { Begin(0f); }
        public void PlayDelayed(float delay) { Begin(Mathf.Max(0f, delay)); }
        public void Stop() { _playing = false; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
