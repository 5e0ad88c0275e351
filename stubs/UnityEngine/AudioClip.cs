// Stand-in for UnityEngine.AudioClip: PCM samples held in memory (interleaved floats), or a streamed
// clip whose samples the audio device pulls through the clip's reader callback while it plays.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Loading = 1, Loaded = 2 }

    public sealed class AudioClip : Object
    {
        public delegate void PCMReaderCallback(float[] data);

        float[] data;
        PCMReaderCallback reader;

        AudioClip(string name, int lengthSamples, int channels, int frequency)
        {
            this.name = name;
            samples = lengthSamples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples { get; }

        public int channels { get; }

        public int frequency { get; }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream, null);
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            var clip = new AudioClip(name, lengthSamples, channels, frequency);
            if (stream && pcmreadercallback != null) clip.reader = pcmreadercallback;
            else
            {
                clip.data = new float[lengthSamples * channels];
                // a clip that is not streamed reads its samples once, when it is made
                pcmreadercallback?.Invoke(clip.data);
            }
            return clip;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (this.data == null) return false;
            Array.Copy(data, 0, this.data, offsetSamples * channels, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (this.data == null) return false;
            Array.Copy(this.data, offsetSamples * channels, data, 0, Math.Min(data.Length, this.data.Length - offsetSamples * channels));
            return true;
        }

        // count frames from that frame on, for the device: a streamed clip reads its next frames
        // through its callback, a stored clip copies them (wrapping round when looped, silent past
        // its end)
        internal float[] Read(int start, int count, bool loop)
        {
            var pcm = new float[count * channels];
            if (reader != null)
            {
                int n = loop ? count : Math.Min(count, samples - start);
                if (n <= 0) return pcm;
                var pulled = new float[n * channels];
                reader(pulled);
                Array.Copy(pulled, pcm, pulled.Length);
                return pcm;
            }
            for (int k = 0; k < count; k++)
            {
                int frame = loop ? (start + k) % samples : start + k;
                if (frame < samples) Array.Copy(data, frame * channels, pcm, k * channels, channels);
            }
            return pcm;
        }
    }
}
