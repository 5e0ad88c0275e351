// Helpers of the audio tests: a folder of test audio (tone.mp3 and tone.ogg from tests/data, tone.wav
// made here: 1 s of 440 Hz, mono, 44.1 kHz), the `dj` scene started on arguments with the device's
// output in out.wav, and that output read back.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Crosstales.DJ;
using UnityEngine;

public static class Dj
{
    public static string Dir;

    // a new data folder with a music folder holding the named files
    public static string Music(params string[] names)
    {
        Dir = Path.Combine(Path.GetTempPath(), "dj-" + Guid.NewGuid().ToString("N"));
        string music = Path.Combine(Dir, "music");
        Directory.CreateDirectory(music);
        string data = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(data, "tests", "data"))) data = Path.GetDirectoryName(data);
        foreach (string name in names)
        {
            if (name.EndsWith(".wav")) Tone(Path.Combine(music, name));
            else File.Copy(Path.Combine(data, "tests", "data", name), Path.Combine(music, name));
        }
        return music;
    }

    public static void Tone(string path)
    {
        const int rate = 44100;
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + rate * 2);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(rate);
            w.Write(rate * 2);
            w.Write((short)2);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(rate * 2);
            for (int i = 0; i < rate; i++) w.Write((short)(16384 * Math.Sin(2 * Math.PI * 440 * i / rate)));
        }
    }

    // the dj scene on these arguments, in the data folder of the last Music
    public static Turntable Start(params string[] args)
    {
        Program.SceneArgs = args;
        Play.Start("dj", Dir);
        Environment.SetEnvironmentVariable("AUDIO_OUT", Path.Combine(Dir, "out.wav"));
        return Play.Find<Turntable>("Turntable");
    }

    // runs frames until the condition holds (threads such as the turntable's download worker run on
    // the wall clock, frames do not), for 10 s at most
    public static void Until(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.RunFrame();
            System.Threading.Thread.Sleep(1);
        }
        Xunit.Assert.True(condition());
    }

    // stops the scene's player from moving on to the next record (and quitting after the last)
    public static void Hold() { Play.Find<MonoBehaviour>("Dj").enabled = false; }

    // one channel of the output (0 left, 1 right) from that frame of the player on, to the end or to
    // that frame
    public static float[] Output(int fromFrame, int toFrame = int.MaxValue, int channel = 0)
    {
        byte[] wav;
        using (var f = new FileStream(Path.Combine(Dir, "out.wav"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            wav = new byte[f.Length];
            f.Read(wav, 0, wav.Length);
        }
        int samples = (wav.Length - 44) / 4;
        int from = (int)Math.Min(samples, (fromFrame - 1) * 800L), to = (int)Math.Min(samples, toFrame * 800L);
        return Enumerable.Range(from, to - from).Select(i => BitConverter.ToInt16(wav, 44 + 4 * i + 2 * channel) / 32768f).ToArray();
    }

    public static float Rms(float[] pcm) { return pcm.Length == 0 ? 0 : (float)Math.Sqrt(pcm.Average(v => v * v)); }

    // the frequency of a tone, from its zero crossings
    public static float Frequency(float[] pcm)
    {
        int crossings = Enumerable.Range(1, pcm.Length - 1).Count(i => pcm[i - 1] < 0 != pcm[i] < 0);
        return crossings / 2f / (pcm.Length / 48000f);
    }
}
