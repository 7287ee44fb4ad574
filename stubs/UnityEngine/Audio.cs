// Stand-in for Unity's audio (AudioModule): clips, sources and mixers keep what is set; no sound is decoded or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new() { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public sealed class AudioSource : Behaviour
    {
        private float _playingUntil = float.NegativeInfinity;
        private bool _playing;
        private bool _clipStarted; // Play started the source's own clip, which repeats while loop is on

        public AudioClip? clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float dopplerLevel { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public Audio.AudioMixerGroup? outputAudioMixerGroup { get; set; }
        /// <summary>The clips played, in order (Play and PlayOneShot), and the volume scale each was played at.</summary>
        public readonly List<AudioClip> playedClips = new();
        public readonly List<float> playedVolumeScales = new();

        private bool Looping => _clipStarted && loop;
        public bool isPlaying => _playing && (Looping || Time.time < _playingUntil);

        private void Start(AudioClip c, float speed, float volumeScale = 1f)
        {
            playedClips.Add(c);
            playedVolumeScales.Add(volumeScale);
            _playing = true;
            // Play time is clip length over pitch size, pitch floored at 0.01: pitch 2 ends a 1 s
            // clip after 0.5 s of Time.time. Unity's audio runs on its own clock, untouched by
            // Time.timeScale, so at timeScale 0 a clip ends there but never here.
            _playingUntil = MathF.Max(_playingUntil, Time.time + c.length / MathF.Max(MathF.Abs(speed), 0.01f));
        }
        public void Play() { if (clip != null && isActiveAndEnabled) { Stop(); Start(clip, pitch); _clipStarted = true; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null && isActiveAndEnabled) Start(clip, pitch, volumeScale); }
        public void Stop() { _playing = _clipStarted = false; _playingUntil = float.NegativeInfinity; }
        public void Pause() => _playing = false;
        public void UnPause() { if (Looping || _playingUntil > Time.time) _playing = true; }

        private void Awake() { if (playOnAwake) Play(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; } = null!;
    }

    public class AudioMixer : Object
    {
        private readonly List<AudioMixerGroup> _groups = new();

        public AudioMixer() { AddGroup("Master"); }

        /// <summary>Adds a group under the mixer, as the game's mixer asset has them (host/game-stand-in API).</summary>
        public AudioMixerGroup AddGroup(string name)
        {
            var g = new AudioMixerGroup { name = name, audioMixer = this };
            _groups.Add(g);
            return g;
        }
        /// <summary>The groups whose name contains the given text (all for an empty one).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
            => _groups.Where(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath, StringComparison.OrdinalIgnoreCase)).ToArray();
    }
}
