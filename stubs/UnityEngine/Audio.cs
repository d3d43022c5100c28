// Plain stand-in for the Unity engine (not Unity's code): audio clips and a source that prints what it plays.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        int channels = 1;
        AudioClip() { }

        /// <summary>
        /// The frequency and stream arguments are ignored in this stub; Unity's clip keeps the
        /// frequency.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, channels = channels, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int count = Math.Min(data.Length, this.data.Length - offsetSamples * channels);
            if (count <= 0) return false;
            Array.Copy(data, 0, this.data, offsetSamples * channels, count);
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float volume { get; set; } = 1f;
        public void PlayOneShot(AudioClip clip) { if (clip) Console.Out.WriteLine("[sound] " + clip.name); }
        public void Stop() { }
    }
}
