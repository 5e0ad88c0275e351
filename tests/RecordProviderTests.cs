/*
 * Exercises the file, folder and playlist record providers that Dj.Start builds from the paths it
 * is given; each provider is fetched from the scene by its name under Providers, numbered in start
 * order. The file test reads its records after a short fixed wait. The folder and playlist tests
 * instead wait through Dj.Until on the providers' own events (OnRecordsChanged,
 * OnErrorProviderInfo), because scans, watching and playlist reads finish frames later. Each test
 * first builds its own music folder with Dj.Music and writes any extra files or playlists into it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.DJ.Model.Enum;
using Crosstales.DJ.Provider;
using UnityEngine;
using Xunit;

public class RecordProviderTests
{
    [Fact]
    public void FileProviderMakesARecordOfEachFile()
    {
        string music = Dj.Music("tone.mp3", "tone.ogg");
        // notes.txt is passed by path only and never written, yet the assertion expects a record
        // for it with format UNKNOWN, so a record is made for every path given, in the order
        // given.
        Dj.Start(Path.Combine(music, "tone.mp3"), Path.Combine(music, "tone.ogg"), Path.Combine(music, "notes.txt"));
        Dj.Hold();
        // A tenth of a second lets the provider build its records before they are read.
        Play.Wait(0.1f);
        var files = Play.Find<RecordProviderFile>("Providers/Files0");
        Assert.Equal(new[] { AudioFormat.MP3, AudioFormat.OGG, AudioFormat.UNKNOWN }, files.Records.Select(r => r.Format).ToArray());
    }

    [Fact]
    public void PathProviderScansTheFolderWatchesItAndKeepsItsPath()
    {
        string music = Dj.Music("tone.mp3", "tone.ogg");
        // Copying the mp3 into a subfolder makes recursive and flat scans differ by exactly one
        // file, deep.mp3.
        Directory.CreateDirectory(Path.Combine(music, "sub"));
        File.Copy(Path.Combine(music, "tone.mp3"), Path.Combine(music, "sub", "deep.mp3"));
        Dj.Start(music);
        Dj.Hold();
        var mp3 = Play.Find<RecordProviderPath>("Providers/Path0");
        int scans = 0;
        // Counting change events is how scan tells that a load has finished.
        mp3.OnRecordsChanged.AddListener(() => scans++);
        // Sets both flags, reloads unless this is the first call (the load started by Dj.Start is
        // already under way), waits for one more change event, then returns the paths relative to
        // the music folder, sorted so scan order does not matter; for example, the first call
        // waits for scans to go from 0 to 1.
        System.Func<bool, bool, string[]> scan = (recursive, managed) =>
        {
            mp3.Recursive = recursive;
            mp3.SlowAndSave = managed;
            if (scans > 0) mp3.Load(true);
            int before = scans;
            Dj.Until(() => scans > before || before == 0 && scans == 1);
            // Substring keeps the leading separator, so the results read "/tone.mp3" rather than
            // "tone.mp3".
            return mp3.Records.Select(r => r.FilePath.Substring(music.Length)).OrderBy(n => n).ToArray();
        };
        // All four combinations of Recursive and SlowAndSave are tried; only Recursive changes
        // which files appear.
        Assert.Equal(new[] { "/sub/deep.mp3", "/tone.mp3" }, scan(true, true));
        Assert.Equal(new[] { "/tone.mp3" }, scan(false, true));
        Assert.Equal(new[] { "/tone.mp3" }, scan(false, false));
        Assert.Equal(new[] { "/sub/deep.mp3", "/tone.mp3" }, scan(true, false));

        mp3.WatchDog = true;
        // With WatchDog on and a fresh recursive scan holding two records, copying new.mp3 must
        // raise the count to three without any Load call.
        scan(true, true);
        File.Copy(Path.Combine(music, "tone.mp3"), Path.Combine(music, "new.mp3"));
        Dj.Until(() => mp3.Records.Count == 3);

        // Deactivating around Instantiate leaves the copy inactive, so it starts only after the
        // original has been given a new path and destroyed; the last assertion expects it to come
        // up with that new path, not the one it was cloned with.
        mp3.gameObject.SetActive(false);
        GameObject restarted = Object.Instantiate(mp3.gameObject);
        mp3.gameObject.SetActive(true);
        var errors = new List<string>();
        mp3.OnErrorProviderInfo.AddListener(errors.Add);
        // Setting a missing folder reports through OnErrorProviderInfo before the next line runs,
        // and Single also requires that exactly one message was sent.
        mp3.Path = Path.Combine(music, "missing");
        Assert.StartsWith("Directory does not exists: " + mp3.Path, errors.Single());
        Object.Destroy(mp3.gameObject);
        // Unity carries out Object.Destroy at the end of the frame, so the wait lets the original
        // go before the copy starts.
        Play.Wait(0.1f);
        restarted.SetActive(true);
        Assert.Equal(mp3.Path, restarted.GetComponent<RecordProviderPath>().Path);
    }

    [Fact]
    public void PlaylistProviderReadsM3UAndPLSAndReportsAPlaylistItCannotRead()
    {
        string music = Dj.Music("tone.mp3", "tone.ogg", "tone.wav");
        string mp3 = Path.Combine(music, "tone.mp3"), wav = Path.Combine(music, "tone.wav"), ogg = Path.Combine(music, "tone.ogg");
        // An extended M3U: each #EXTINF gives the duration and title of the entry after it, one
        // line ends in CRLF, tone.mp3 is relative and the ogg path absolute; notes.txt is expected
        // not to become a record.
        File.WriteAllText(Path.Combine(music, "extended.m3u"), "#EXTM3U\n#EXTINF:1,Tone one\ntone.mp3\r\n#EXTINF:2,Tone two\n" + ogg + "\nnotes.txt\n");
        // A plain list with a comment line and a blank line; relative entries are expected back as
        // full paths in the music folder.
        File.WriteAllText(Path.Combine(music, "plain.m3u8"), "# a comment\ntone.wav\n\ntone.ogg\n");
        // PLS entries with FileN, TitleN and LengthN keys; entry 2 has no length.
        File.WriteAllText(Path.Combine(music, "list.pls"), "[playlist]\nFile1=" + wav + "\nLength1=1\nTitle1=Wave\nFile2=" + mp3 + "\nTitle2=Other\nNumberOfEntries=2\n");
        Dj.Start(Path.Combine(music, "extended.m3u"), Path.Combine(music, "plain.m3u8"), "file://" + Path.Combine(music, "list.pls"), Path.Combine(music, "missing.m3u"));
        Dj.Hold();
        // Playlist0 to Playlist3 follow the order of the paths passed to Dj.Start, so index 3 is
        // missing.m3u.
        RecordProviderPlaylist[] playlists = Enumerable.Range(0, 4).Select(i => Play.Find<RecordProviderPlaylist>("Providers/Playlist" + i)).ToArray();
        var errors = new List<string>();
        playlists[3].OnErrorProviderInfo.AddListener(errors.Add);
        // The listener is added only after Dj.Hold, so the read error arrives later; the wait
        // needs that one error and two records in each readable list.
        Dj.Until(() => errors.Count == 1 && playlists.Take(3).All(p => p.Records.Count == 2));
        Assert.Equal(new[] { mp3, ogg }, playlists[0].Records.Select(r => r.FilePath));
        Assert.Equal(new[] { "Tone one", "Tone two" }, playlists[0].Records.Select(r => r.Name));
        // The durations are the EXTINF seconds, 1 and 2.
        Assert.Equal(new[] { 1f, 2f }, playlists[0].Records.Select(r => r.Duration));
        Assert.Equal(new[] { wav, ogg }, playlists[1].Records.Select(r => r.FilePath));
        Assert.Equal(new[] { wav, mp3 }, playlists[2].Records.Select(r => r.FilePath));
        Assert.Equal(new[] { "Wave", "Other" }, playlists[2].Records.Select(r => r.Name));
        Assert.StartsWith("Could not load playlist file", errors[0]);
    }
}
