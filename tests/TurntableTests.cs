/*
 * Drives a Turntable through short test tones in MP3, OGG and WAV and checks its duration, sample
 * count, elapsed time and position, the order of its events, seeking, pause, restart, loop and
 * stop, volume, pan, mute and pitch, failed downloads, caching and the captured decoded stream.
 * Several tests wait until audio is playing before acting, then advance time with Play.Wait and
 * assert within tolerances. Events subscribes to every turntable event and records them in order,
 * so whole sequences can be compared with expected lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.DJ;
using Crosstales.DJ.Model;
using Crosstales.DJ.Util;
using UnityEngine;
using Xunit;
using Record = Crosstales.DJ.Model.Record;

public class TurntableTests
{
    // the events of the turntable, each run of one kind of event as one entry
    static List<string> Events(Turntable tt)
    {
        var events = new List<string>();
        // An event equal to the last recorded one is dropped, so a burst of play time or buffering
        // updates becomes one entry, while the same event after a different one is kept.
        Action<string> add = e => { if (events.LastOrDefault() != e) events.Add(e); };
        tt.OnPlaybackStarted.AddListener(r => add("playback start"));
        tt.OnBufferingStarted += r => add("buffering start");
        tt.OnBufferingProgressUpdated += (r, p) => add("buffering " + p);
        tt.OnBufferingEnded += r => add("buffering end");
        tt.OnAudioStarted.AddListener(r => add("audio start"));
        tt.OnAudioPlayTimeUpdated += (r, t) => add("play time");
        tt.OnAudioEnded.AddListener(r => add("audio end"));
        tt.OnPlaybackEnded.AddListener(r => add("playback end"));
        tt.OnError.AddListener((r, e) => add("error " + e));
        return events;
    }

    [Theory]
    [InlineData("tone.mp3", 1.045f)]
    [InlineData("tone.ogg", 1f)]
    [InlineData("tone.wav", 1f)]
    public void PlaysAFileStreamedAndTheDeviceHearsIt(string file, float duration)
    {
        string music = Dj.Music(file);
        Turntable tt = Dj.Start(Path.Combine(music, file));
        List<string> events = Events(tt);
        Dj.Until(() => tt.isAudioPlaying);
        // The frame count is taken only once audio plays, so the later output checks count from
        // the start of sound.
        int start = Time.frameCount;
        Play.Wait(0.5f);
        Assert.Equal(duration, tt.Duration, 3);
        // The cast truncates: 1.045 × 44100 = 46084.5 gives 46084 samples, and a one-second tone
        // gives 44100.
        Assert.Equal((int)(duration * 44100), tt.Samples);
        Assert.InRange(tt.Elapsed, 0.45f, 0.56f);
        // Position is elapsed divided by duration, compared to one decimal place; for example 0.5
        // / 1.045 is about 0.48.
        Assert.Equal(tt.Elapsed / tt.Duration, tt.Position, 1);
        // The extra 0.7 s takes the total past the tone's end, so the ending events have fired.
        Play.Wait(0.7f);
        var expected = new List<string> { "playback start", "buffering start", "buffering 0", "buffering 1", "buffering end", "audio start", "play time", "audio end", "playback end" };
        // A WAV file is expected to report no zero buffering progress, only full progress.
        if (file.EndsWith(".wav")) expected.Remove("buffering 0");
        Assert.Equal(expected, events);
        float[] heard = Dj.Output(start + 1, start + 55);
        Assert.InRange(Dj.Rms(heard), 0.3f, 0.4f);
        Assert.InRange(Dj.Frequency(heard), 430f, 450f);
        Assert.Equal(0f, Dj.Rms(Dj.Output(start + 70)));
    }

    [Theory]
    [InlineData("tone.mp3")]
    [InlineData("tone.ogg")]
    [InlineData("tone.wav")]
    public void SeeksByPositionElapsedAndSamples(string file)
    {
        Turntable tt = Dj.Start(Path.Combine(Dj.Music(file), file));
        Dj.Until(() => tt.isAudioPlaying);
        tt.Position = 0.5f;
        // The 0.01 s subtracted allows for play that has already happened since the seek, and the
        // 0.03 s below half the duration allows for landing early.
        Assert.InRange(tt.Elapsed - 0.01f, 0.5f * tt.Duration - 0.03f, 0.5f * tt.Duration);
        tt.Elapsed = 0.25f;
        Assert.InRange(tt.Elapsed - 0.01f, 0.22f, 0.25f);
        tt.SamplePosition = 30000;
        // A seek may land up to 1152 samples early, one MP3 frame, but never later than asked.
        Assert.InRange(tt.SamplePosition, 30000 - 1152, 30000);
        Play.Wait(0.1f);
        // A 0.1 s wait at 44100 samples per second adds 4410 samples to both bounds.
        Assert.InRange(tt.SamplePosition, 30000 - 1152 + 4410, 30000 + 4410);
        if (file == "tone.mp3") return; // NLayer 3.0.1 reads one frame short after a seek, so the MP3 doesn't end by itself
        // From 90% of the tone, 0.2 s is enough to pass its end, so playback has to stop without a
        // call to Stop.
        tt.Position = 0.9f;
        Play.Wait(0.2f);
        Assert.False(tt.isPlayback);
    }

    [Fact]
    public void PausesResumesRestartsLoopsAndStops()
    {
        string file = Path.Combine(Dj.Music("tone.mp3"), "tone.mp3");
        Turntable tt = Dj.Start(file);
        Dj.Until(() => tt.isAudioPlaying);
        Dj.Hold();
        Play.Wait(0.2f);
        tt.Pause();
        float at = tt.Elapsed;
        Play.Wait(0.3f);
        // Pausing keeps isPlayback true; only the elapsed time stands still.
        Assert.True(tt.isPlayback);
        Assert.Equal(at, tt.Elapsed);
        tt.UnPause();
        Play.Wait(0.2f);
        Assert.InRange(tt.Elapsed - at, 0.18f, 0.22f);
        // Listeners are attached only now, so the earlier pause and resume add no entries.
        List<string> events = Events(tt);
        tt.Play();
        Dj.Until(() => events.Contains("audio start"));
        Assert.InRange(tt.Elapsed, 0f, 0.05f);
        // Calling Play while playing restarts: the old audio and playback end before the new ones
        // start, with play time and buffering entries filtered out.
        Assert.Equal(new[] { "audio end", "playback end", "playback start", "audio start" }, events.Where(e => e != "play time" && !e.StartsWith("buffering")).Take(4));
        int loops = 0;
        tt.OnLoopPositionReached += r => loops++;
        tt.isLoop = true;
        // With the loop on, 1.5 s on a tone of about one second reaches the loop position exactly
        // once and the audio keeps playing.
        Play.Wait(1.5f);
        Assert.Equal(1, loops);
        Assert.True(tt.isAudioPlaying);
        tt.Stop();
        Play.Wait(0.1f);
        Assert.False(tt.isPlayback);
        // Stop ends the run with playback end as the last recorded event.
        Assert.Equal("playback end", events.Last());
    }

    [Fact]
    public void VolumePanMuteAndPitchReachTheDevice()
    {
        string file = Path.Combine(Dj.Music("tone.wav"), "tone.wav");
        Turntable tt = Dj.Start(file);
        Dj.Until(() => tt.isAudioPlaying);
        Dj.Hold();
        // The loop keeps the tone sounding through all the 0.2 s checks below.
        tt.isLoop = true;
        // Applies the change, waits 0.2 s, and passes Dj.Output the frames from the one after the
        // change up to the current one and the channel to examine.
        Func<Action, int, float[]> heard = (change, channel) =>
        {
            change();
            int from = Time.frameCount + 1;
            Play.Wait(0.2f);
            return Dj.Output(from, Time.frameCount, channel);
        };
        // Half volume is expected to give roughly half of the 0.34–0.36 measured at full volume.
        Assert.InRange(Dj.Rms(heard(() => tt.Volume = 0.5f, 0)), 0.17f, 0.19f);
        // A pan of −1 must leave channel 1 silent while channel 0, checked over the last ten
        // frames, stays at full level.
        Assert.Equal(0f, Dj.Rms(heard(() => { tt.Volume = 1f; tt.StereoPan = -1f; }, 1)));
        Assert.InRange(Dj.Rms(Dj.Output(Time.frameCount - 10, Time.frameCount, 0)), 0.34f, 0.36f);
        Assert.Equal(0f, Dj.Rms(heard(() => { tt.StereoPan = 0f; tt.Mute(); }, 0)));
        // A pitch of 2 doubles the 430–450 range from the first test to 860–900.
        Assert.InRange(Dj.Frequency(heard(() => { tt.UnMute(); tt.Pitch = 2f; }, 1)), 860f, 900f);
        Assert.True(tt.isAudioPlaying);
    }

    [Fact]
    public void ReportsADownloadThatEndsShortOrFails()
    {
        string music = Dj.Music("tone.mp3");
        string file = Path.Combine(music, "tone.mp3");
        Turntable tt = Dj.Start(file);
        Dj.Hold();
        List<string> events = Events(tt);
        var listed = new Record(file, false, true); // its size is read now, then the file loses half
        // Cutting the file to half its length leaves the record's earlier size larger than what
        // can be read.
        using (var f = File.OpenWrite(file)) f.SetLength(f.Length / 2);
        tt.Play(listed);
        Dj.Until(() => events.Contains("playback end"));
        Assert.Contains(events, e => e.StartsWith("error"));
        // Clearing the list means the second error check cannot pass on the first error.
        events.Clear();
        // With streaming off, a file that does not exist must still end with an error and then the
        // end of playback.
        tt.Streaming = false;
        tt.Play(new Record(Path.Combine(music, "missing.mp3")));
        Dj.Until(() => events.Contains("playback end"));
        Assert.Contains(events, e => e.StartsWith("error"));
    }

    [Fact]
    public void CachesARecordAndPlaysItFromTheCache()
    {
        string music = Dj.Music("tone.ogg", "tone.mp3");
        string file = Path.Combine(music, "tone.ogg"), mp3 = Path.Combine(music, "tone.mp3");
        Turntable tt = Dj.Start(file);
        Dj.Hold();
        List<string> events = Events(tt);
        int cached = 0;
        tt.OnCached += r => cached++;
        tt.Cache(new Record(file));
        Dj.Until(() => cached == 1);
        // The cached bytes must equal the file's bytes exactly.
        Assert.Equal(File.ReadAllBytes(file), GlobalCache.Instance.GetData(file));
        // Caching alone must not start the audio.
        Assert.DoesNotContain("audio start", events);
        events.Clear();
        tt.Play();
        Play.Wait(1.2f);
        // Unlike the streamed run in the first test, this list has no buffering entries.
        Assert.Equal(new[] { "playback start", "audio start", "play time", "audio end", "playback end" }, events);
        // Caching is also expected to work with streaming off, for an MP3; the counter reaching 2
        // marks the second cache.
        tt.Streaming = false;
        tt.Cache(new Record(mp3));
        Dj.Until(() => cached == 2);
        Assert.Equal(File.ReadAllBytes(mp3), GlobalCache.Instance.GetData(mp3));
    }

    [Fact]
    public void CapturesTheDecodedStream()
    {
        string file = Path.Combine(Dj.Music("tone.ogg"), "tone.ogg");
        Turntable tt = Dj.Start(file);
        Dj.Hold();
        tt.CaptureDataStream = true;
        var captured = new MemoryStream();
        // Each play time update copies whatever the data stream holds into one buffer, so the
        // buffer collects the decoded audio in order.
        tt.OnAudioPlayTimeUpdated += (r, t) => tt.DataStream.CopyTo(captured);
        tt.Play(new Record(file));
        Dj.Until(() => tt.isAudioPlaying);
        Play.Wait(1.2f);
        var decoded = new float[40000];
        using (var ogg = new NVorbis.VorbisReader(file)) ogg.ReadSamples(decoded, 0, decoded.Length);
        var floats = new float[decoded.Length];
        // A float takes 4 bytes, so 40000 floats read the first 160000 captured bytes; the capture
        // must hold at least that many.
        Buffer.BlockCopy(captured.ToArray(), 0, floats, 0, floats.Length * 4);
        Assert.Equal(decoded, floats);
    }
}
