// Stand-in for the Unity engine's audio (UnityEngine.AudioClip, AudioSource and their enums, and
// UnityEngine.Audio.AudioMixerGroup). There is no sound device: a source that starts a clip
// prints one line naming the clip, the object and the volume, and it counts as playing for the
// clip's length (or until stopped, when it loops).
using System;

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Linear, Custom }
    public enum AudioSourceCurveType { CustomRolloff }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        float[] data;

        public float length => (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake = true, loop;
        public float spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, volume = 1f;
        public AudioRolloffMode rolloffMode;
        public AudioClip clip;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        AnimationCurve customRolloff;
        bool playing;
        float playingUntil;

        public bool isPlaying => playing && (loop || Time.time < playingUntil);

        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { customRolloff = curve; }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playingUntil = Time.time + clip.length;
            Console.WriteLine($"[sound] {clip.name}{(loop ? " (loop)" : "")} on {name}, volume {volume:0.##}");
        }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) return;
            playing = true;
            playingUntil = Math.Max(playingUntil, Time.time + oneShot.length);
            Console.WriteLine($"[sound] {oneShot.name} on {name}, volume {volume * volumeScale:0.##}");
        }

        public void Stop() { playing = false; }
    }
}
