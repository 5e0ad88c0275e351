// The `dj` scene: the audio component's example. Each argument is loaded through the record provider
// that fits it (a folder: a path provider for each format the engine stand-in plays; an .m3u, .m3u8
// or .pls playlist; audio files, a list for each run of them), the records are played in turn on a
// Turntable and its events are logged. The player quits when all are played.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Crosstales.DJ;
using Crosstales.DJ.Model;
using Crosstales.DJ.Model.Enum;
using Crosstales.DJ.Provider;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// A folder argument gets one path provider for each of these three formats, in this order.
    /// </summary>
    static readonly AudioFormat[] DjFolderFormats = { AudioFormat.MP3, AudioFormat.OGG, AudioFormat.WAV };

    static void Dj()
    {
        var turntable = Add<Turntable>(Node("Turntable"));
        var dj = Add<DjPlayer>(Node("Dj"));
        dj.turntable = turntable;
        LogEvents(turntable);
        // Registered after LogEvents, which replaces OnPlaybackEnded with a new event; a listener
        // added earlier would be lost. Clearing playing lets DjPlayer start the next record.
        turntable.OnPlaybackEnded.AddListener(r => dj.playing = false);
        GameObject providers = Node("Providers");
        // The file provider for the current run of audio-file arguments; a folder or playlist ends
        // the run. For a.mp3 b.mp3 DIR c.mp3 the providers are Files0 (a, b), Path1 to Path3, then
        // Files4 (c), each named after the count of providers added before it.
        RecordProviderFile files = null;
        foreach (string arg in Program.SceneArgs)
        {
            // Lower-cased, so .M3U and .PLS also count as playlists.
            string ext = Path.GetExtension(arg).ToLowerInvariant();
            // A folder is checked first, so a folder whose name ends in .m3u is read as a folder.
            if (Directory.Exists(arg))
            {
                files = null;
                foreach (AudioFormat format in DjFolderFormats)
                {
                    var path = Add<RecordProviderPath>(Node("Path" + dj.providers.Count, providers));
                    Set(path, "path", arg);
                    Set(path, "format", format);
                    // Each event is created here, stored on the provider and handed to DjPlayer,
                    // which listens on it.
                    dj.Add(path, path.OnRecordsChanged = new RecordsChangeEvent(), path.OnErrorProviderInfo = new ErrorProviderEvent());
                }
            }
            else if (ext == ".m3u" || ext == ".m3u8" || ext == ".pls")
            {
                files = null;
                var playlist = Add<RecordProviderPlaylist>(Node("Playlist" + dj.providers.Count, providers));
                Set(playlist, "url", arg);
                dj.Add(playlist, playlist.OnRecordsChanged = new RecordsChangeEvent(), playlist.OnErrorProviderInfo = new ErrorProviderEvent());
            }
            else
            {
                if (files == null)
                {
                    files = Add<RecordProviderFile>(Node("Files" + dj.providers.Count, providers));
                    dj.Add(files, files.OnRecordsChanged = new RecordsChangeEvent(), files.OnErrorProviderInfo = new ErrorProviderEvent());
                }
                files.Files.Add(arg);
            }
        }
    }

    static void LogEvents(Turntable turntable)
    {
        // Shared by the audio-start and play-time listeners; it is reset at each audio start, so
        // every record counts its seconds from zero.
        int second = 0;
        (turntable.OnPlaybackStarted = new PlaybackStartEvent()).AddListener(r => Debug.Log("Playback start: " + r.Name));
        turntable.OnBufferingStarted += r => Debug.Log("Buffering start: " + r.Name);
        turntable.OnBufferingProgressUpdated += (r, progress) => Debug.Log("Buffering: " + r.Name + " " + progress.ToString("P0"));
        turntable.OnBufferingEnded += r => Debug.Log("Buffering end: " + r.Name);
        (turntable.OnAudioStarted = new AudioStartEvent()).AddListener(r =>
        {
            second = 0;
            Debug.Log($"Audio start: {r.Name} ({turntable.Codec}, {r.Duration:0.000} s)");
        });
        turntable.OnAudioPlayTimeUpdated += (r, elapsed) =>
        {
            // Logs one line per whole second: elapsed 0.4 and 0.9 log nothing, 1.2 logs 1 s, 1.7
            // nothing, 2.05 logs 2 s, and a jump from 2.05 to 4.5 logs only 4 s.
            if ((int)elapsed <= second) return;
            second = (int)elapsed;
            Debug.Log("Play time: " + r.Name + " " + second + " s");
        };
        turntable.OnLoopPositionReached += r => Debug.Log("Loop: " + r.Name);
        turntable.OnCached += r => Debug.Log("Cached: " + r.Name);
        (turntable.OnAudioEnded = new AudioEndEvent()).AddListener(r => Debug.Log("Audio end: " + r.Name));
        (turntable.OnError = new ErrorEvent()).AddListener((r, error) => Debug.Log("Error: " + r?.Name + ": " + error));
        (turntable.OnPlaybackEnded = new PlaybackEndEvent()).AddListener(r => Debug.Log("Playback end: " + r.Name));
    }

    // plays the providers' records in turn once each provider has loaded (or failed)
    class DjPlayer : MonoBehaviour
    {
        public Turntable turntable;
        public readonly List<BaseRecordProvider> providers = new List<BaseRecordProvider>();
        /// <summary>
        /// A set, so a provider that reports records or errors more than once is counted once.
        /// </summary>
        readonly HashSet<BaseRecordProvider> loaded = new HashSet<BaseRecordProvider>();
        // the next record plays in the frame after the playback of the last one ended
        public bool playing;
        /// <summary>
        /// Built once, when all providers have reported; later changes to their records do not
        /// reach it.
        /// </summary>
        List<Record> queue;
        int next;

        public void Add(BaseRecordProvider provider, RecordsChangeEvent changed, ErrorProviderEvent failed)
        {
            providers.Add(provider);
            changed.AddListener(() =>
            {
                Debug.Log("Records: " + provider.name + " " + provider.Records.Count + " (" + string.Join(", ", provider.Records.Select(r => r.Name)) + ")");
                loaded.Add(provider);
            });
            failed.AddListener(error =>
            {
                Debug.Log("Provider error: " + provider.name + ": " + error);
                loaded.Add(provider);
            });
        }

        void Update()
        {
            if (queue == null)
            {
                // Waits until each provider has loaded or failed. With no providers the queue is
                // empty at once, and the player quits on the first frame.
                if (loaded.Count < providers.Count) return;
                // Records play in provider order, which is argument order, and each provider's
                // records keep their own order.
                queue = providers.SelectMany(p => p.Records).ToList();
            }
            if (playing) return;
            if (next < queue.Count)
            {
                // next advances before it is known whether the record starts, so a record that
                // fails is passed over.
                turntable.Play(queue[next++]);
                // a record that cannot start ends no playback
                playing = turntable.isPlayback;
                return;
            }
            Debug.Log("All records played: " + queue.Count);
            // Disabled so that Update runs no more, whatever Quit does.
            enabled = false;
            Application.Quit();
        }
    }
}
