// Stand-in for the engine's audio output (no Unity type of this name): at the end of every frame it
// takes a frame's time (1/60 s at 48000 Hz, stereo) from each playing AudioSource, runs the
// OnAudioFilterRead(float[] data, int channels) of the scripts on the source's GameObject, applies the
// source's volume, pan and mute, and mixes. When the environment variable AUDIO_OUT names a file, the
// mix is written there as a 16-bit WAV file whose header stays valid as it grows.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    internal static class AudioDevice
    {
        public const int SampleRate = 48000;
        public const int Channels = 2;

        static readonly List<AudioSource> sources = new List<AudioSource>();
        static FileStream output;
        static bool opened;

        static AudioDevice() { EngineLoop.FrameEnd += Mix; }

        internal static void Add(AudioSource source) { sources.Add(source); }

        static void Mix()
        {
            int frames = (int)Math.Round(SampleRate * EngineLoop.FrameTime);
            var mix = new float[frames * Channels];
            sources.RemoveAll(s => s.destroyed);
            foreach (AudioSource source in sources.ToArray())
            {
                bool active = source.isActiveAndEnabled;
                if (active != source.wasActive)
                {
                    source.wasActive = active;
                    if (!active) source.Stop();
                    else if (source.playOnAwake) source.Play();
                }
                if (!active || !source.isPlaying) continue;
                float[] block = Render(source, frames);
                foreach (MonoBehaviour mb in source.GetComponents<MonoBehaviour>())
                {
                    if (mb.isActiveAndEnabled) mb.SendMessageNow("OnAudioFilterRead", block, Channels);
                }
                float gain = source.mute ? 0f : source.volume;
                float left = gain * Mathf.Min(1f, 1f - source.panStereo), right = gain * Mathf.Min(1f, 1f + source.panStereo);
                for (int i = 0; i < block.Length; i += Channels)
                {
                    mix[i] += block[i] * left;
                    mix[i + 1] += block[i + 1] * right;
                }
            }
            Write(mix);
        }

        // the source's clip over the next frames of output, resampled by its frequency and pitch; a
        // clip that is not looped stops at its end
        static float[] Render(AudioSource source, int frames)
        {
            var block = new float[frames * Channels];
            AudioClip clip = source.clip;
            double step = clip == null ? 0 : clip.frequency * (double)source.pitch / SampleRate;
            if (step <= 0) return block;
            int start = (int)source.position;
            int count = (int)(source.position - start + step * frames);
            float[] pcm = clip.Read(start, count, source.loop);
            for (int i = 0; i < frames && count > 0; i++)
            {
                int frame = (int)((long)i * count / frames);
                for (int c = 0; c < Channels; c++) block[i * Channels + c] = pcm[frame * clip.channels + Math.Min(c, clip.channels - 1)];
            }
            source.position += step * frames;
            if (source.position >= clip.samples)
            {
                if (source.loop) source.position %= clip.samples;
                else source.Stop();
            }
            return block;
        }

        static void Write(float[] mix)
        {
            if (!opened)
            {
                opened = true;
                string path = Environment.GetEnvironmentVariable("AUDIO_OUT");
                if (!string.IsNullOrEmpty(path))
                {
                    output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                    WriteHeader();
                }
            }
            if (output == null) return;
            var bytes = new byte[mix.Length * 2];
            for (int i = 0; i < mix.Length; i++)
            {
                short v = (short)(Math.Max(-1f, Math.Min(1f, mix[i])) * short.MaxValue);
                bytes[2 * i] = (byte)v;
                bytes[2 * i + 1] = (byte)(v >> 8);
            }
            output.Write(bytes, 0, bytes.Length);
            WriteHeader();
        }

        // the RIFF header for the data written so far, at the start of the file
        static void WriteHeader()
        {
            int dataSize = (int)Math.Max(0, output.Length - 44);
            var w = new BinaryWriter(output);
            output.Position = 0;
            w.Write(new[] { 'R', 'I', 'F', 'F' });
            w.Write(36 + dataSize);
            w.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
            w.Write(16);
            w.Write((short)1);
            w.Write((short)Channels);
            w.Write(SampleRate);
            w.Write(SampleRate * Channels * 2);
            w.Write((short)(Channels * 2));
            w.Write((short)16);
            w.Write(new[] { 'd', 'a', 't', 'a' });
            w.Write(dataSize);
            w.Flush();
            output.Seek(0, SeekOrigin.End);
        }

        // forgets the sources and ends the output file, for a new start of the player
        internal static void Reset()
        {
            sources.Clear();
            output?.Dispose();
            output = null;
            opened = false;
        }
    }
}
