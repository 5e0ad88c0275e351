/*
 * Loads records from a playlist named by URL, which is fetched with UnityWebRequest and parsed as
 * text. The Format property picks the parser from the URL's ending: .m3u and .m3u8 go to the M3U
 * parser, while .pls and any other ending go to the PLS parser. Each parser clears Records, builds
 * one Record per entry and keeps only those whose audio format is known, then raises the
 * records-changed notification. The URL is saved in CTPlayerPrefs under a uid-based key; Awake
 * restores it and OnDestroy stores it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using Crosstales.Common.Util;
using Crosstales.DJ.Model;
using Crosstales.DJ.Model.Enum;
using Crosstales.DJ.Util;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;

namespace Crosstales.DJ.Provider
{
    /// <summary>Playlist record provider (.m3u and .pls files).</summary>
    [HelpURL("https://docs.example/api/record_provider_playlist.html")]
    public class RecordProviderPlaylist : BaseRecordProviderDB
    {
        #region Variables

        /// <summary>URL to a playlist file containing the records.</summary>
        [FormerlySerializedAs("URL")]
        [Header("Specific Settings")]
        [Tooltip("URL to a playlist file containing the records.")]
        [SerializeField]
        private string url;
        /// <summary>
        /// Timeout in seconds for both playlist downloads.
        /// </summary>
        private const int timeout = 20;

        /// <summary>
        /// Shared separators: the colon splits "#EXTINF" from its data, the comma splits length
        /// from title, and the equals sign splits PLS keys from their values.
        /// </summary>
        private static readonly char[] splitCharColon = { ':' };
        private static readonly char[] splitCharComma = { ',' };
        private static readonly char[] splitCharEquals = { '=' };

        #endregion


        #region Events

        /// <summary>An event triggered whenever the records has changed.</summary>
        [Header("Events")]
        public RecordsChangeEvent OnRecordsChanged;
        /// <summary>An event triggered whenever a file read operation fails.</summary>
        public ErrorProviderEvent OnErrorProviderInfo;

        #endregion


        #region Properties

        /// <summary>URL to a playlist file containing the records.</summary>
        public string URL
        {
            get
            {
                return url;
            }

            set
            {
                // Unlike Format, this setter has no change check: every assignment reloads when
                // the auto-update flag for the current mode is set.
                url = value;

                if ((AutoUpdate && !BaseHelper.isEditorMode) || (AutoUpdateInEditor && BaseHelper.isEditorMode))
                    Load();
            }
        }

        protected override RecordsChangeEvent onRecordsChanged => OnRecordsChanged;

        protected override ErrorProviderEvent onErrorProviderInfo => OnErrorProviderInfo;

        public PlayListFormat Format
        {
            get
            {
                // Matching ignores case and .pls is tested first. Example: list.M3U8 gives M3U,
                // while radio.txt gives UNKNOWN.
                if (!string.IsNullOrEmpty(url))
                {
                    if (url.EndsWith(".pls", StringComparison.OrdinalIgnoreCase))
                        return PlayListFormat.PLS;

                    if (url.EndsWith(".m3u", StringComparison.OrdinalIgnoreCase) || url.EndsWith(".m3u8", StringComparison.OrdinalIgnoreCase))
                        return PlayListFormat.M3U;
                }
                else
                {
                    Debug.LogWarning("'URL' is null or empty! Could not determine playlist format!", this);
                }

                return PlayListFormat.UNKNOWN;
            }
        }
        #endregion

        #region Private methods
        private string KEY_URL;
        protected override void Awake()
        {
            base.Awake();
            // The per-instance key lets each provider restore its own URL; the saved value goes
            // into the field directly, so no load is triggered.
            KEY_URL = "DJ_CFG_" + uid + "_URL";
            if (CTPlayerPrefs.HasKey(KEY_URL))
                url = CTPlayerPrefs.GetString(KEY_URL);
        }
        protected override void OnDestroy()
        {
            // Stores the current URL so the next Awake picks it up.
            CTPlayerPrefs.SetString(KEY_URL, url);
            base.OnDestroy();
        }
        /// <summary>Load the provider.</summary>
        protected override void load()
        {
            // Only M3U goes to the M3U reader; PLS and UNKNOWN both use the PLS reader, which
            // stops parsing when the first line is not [playlist].
            StartCoroutine(Format == PlayListFormat.M3U ? readFileM3U() : readFilePLS());
        }

        private IEnumerator readFileM3U()
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (Config.DEBUG)
                    Debug.Log("URL: " + url, this);

                // The trimmed URL is requested, and DownloadHandlerBuffer keeps the whole response
                // so it can be read as text afterwards.
                using (UnityWebRequest www = UnityWebRequest.Get(url.Trim()))
                {
                    www.timeout = timeout;
                    www.downloadHandler = new DownloadHandlerBuffer();
                    yield return www.SendWebRequest();

                    // On HTTP or network errors the message is logged and sent to the error event,
                    // and Records keeps its previous contents.
                    if (!www.isHttpError && !www.isNetworkError)
                    {
                        parseM3U(www.downloadHandler.text);
                    }
                    else
                    {
                        errorMessage = "Could not load playlist file: '" + url + "'" + Environment.NewLine + www.error + Environment.NewLine + "Did you set the correct 'Url'?";

                        Debug.LogError(errorMessage, this);
                        onErrorProvider(errorMessage);
                    }
                }
            }
            else
            {
                Debug.LogWarning("'Url' is null or empty!" + Environment.NewLine + "Please add a valid url.", this);
            }
        }

        private void parseM3U(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Debug.LogWarning("'text' is null!", this);
                return;
            }

            string playlistFullPath = null;
            string playlistDirectory = null;

            if (url != null)
            {
                try
                {
                    if (!url.StartsWith("http://", StringComparison.Ordinal) && !url.StartsWith("https://", StringComparison.Ordinal) && !url.StartsWith("file://"))
                    {
                        playlistFullPath = Path.GetFullPath(url);
                        playlistDirectory = Path.GetDirectoryName(url);
                    }
                }
                catch (Exception ex)
                {
                    // If the path cannot be resolved, parsing stops before Records is cleared, and
                    // no change event fires.
                    Debug.LogWarning(string.Format("Failed to determine parent directory for .m3u file: {0} - {1}", url, ex));
                    return;
                }
            }

            List<string> lines = BaseHelper.SplitStringToLines(text, false);

            // With no lines at all, Records keeps its old entries and no event is raised.
            if (lines.Count == 0)
            {
                Debug.LogWarning("Url'" + url + "' does not contain records!", this);
            }
            else
            {
                bool isExtendedFormat = false;
                // Only the first line decides whether #EXTINF data is read; without #EXTM3U every
                // comment line is skipped.
                if (lines[0].Trim().CTEquals("#EXTM3U"))
                {
                    isExtendedFormat = true;
                    if (Config.DEBUG)
                        Debug.Log("Reading 'extended' m3u playlist...");
                }

                Records.Clear();

                // Each outer pass builds one entry. The inner loop shares i and consumes comment
                // lines until the first empty or non-comment line, which is the entry's path, and
                // the outer i++ then moves past it. Example: "#EXTINF:123,Song" followed by
                // "a.mp3" gives Length 123, Title Song and path a.mp3.
                for (int i = 0; i < lines.Count; i++)
                {
                    M3UEntry e = new M3UEntry();
                    string line = null;

                    for (; i < lines.Count; i++)
                    {
                        line = lines[i];

                        // An empty line also ends the comment run; no record is built from it
                        // below, so an #EXTINF read just before it is dropped.
                        if (string.IsNullOrEmpty(line) || !line.StartsWith("#"))
                            break;

                        if (isExtendedFormat && line.StartsWith("#EXTINF"))
                        {
                            var info = line.Split(splitCharColon, StringSplitOptions.RemoveEmptyEntries);

                            if (info.Length > 1)
                            {
                                var pair = info[1].Split(splitCharComma, StringSplitOptions.RemoveEmptyEntries);

                                if (pair.Length > 1)
                                {
                                    // If the length is not a number, TryParse leaves 0; a value
                                    // such as -1 is stored unchanged.
                                    int.TryParse(pair[0], out e.Length);
                                    e.Title = pair[1];
                                }
                            }
                        }
                    }

                    // Trailing comment lines with no path after them produce no entry.
                    if (i >= lines.Count)
                        break;

                    line = lines[i];
                    if (!string.IsNullOrEmpty(line))
                    {
                        string processedPath = line.Trim();

                        if (!string.IsNullOrEmpty(processedPath))
                        {
                            // Example: the playlist C:/lists/a.m3u with the entry sub/b.mp3 gives
                            // C:/lists/sub/b.mp3, while a rooted entry is kept unchanged.
                            if (playlistFullPath != null && playlistDirectory != null)
                            {
                                if (Path.IsPathRooted(processedPath))
                                {
                                    e.FilePath = processedPath;
                                }
                                else
                                {
                                    e.FilePath = Path.Combine(playlistDirectory, processedPath);
                                }
                            }
                            else
                            {
                                e.FilePath = processedPath;
                            }

                            Record record = new Record(e, LoadTag, ReadFileSize);
                            // Entries whose Record reports AudioFormat.UNKNOWN are dropped and are
                            // logged only when Config.DEBUG is set.
                            if (record.Format != AudioFormat.UNKNOWN)
                            {
                                Records.Add(record);

                                if (BaseConstants.DEV_DEBUG)
                                    Debug.Log("Record added: " + record, this);
                            }
                            else
                            {
                                if (Config.DEBUG)
                                    Debug.LogWarning("Record was invalid: " + record, this);
                            }
                        }
                    }
                }

                // Raised once per parse that got past the empty-list check, even when every entry
                // was rejected.
                onRecordsChange();
            }
        }

        private IEnumerator readFilePLS()
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (Config.DEBUG)
                    Debug.Log("URL: " + url, this);

                using (UnityWebRequest www = UnityWebRequest.Get(url.Trim()))
                {
                    www.timeout = timeout;
                    www.downloadHandler = new DownloadHandlerBuffer();
                    yield return www.SendWebRequest();

                    if (!www.isHttpError && !www.isNetworkError)
                    {
                        parsePLS(www.downloadHandler.text);
                    }
                    else
                    {
                        errorMessage = "Could not load playlist file: '" + url + "'" + Environment.NewLine + www.error + Environment.NewLine + "Did you set the correct 'Url'?";

                        Debug.LogError(errorMessage, this);
                        onErrorProvider(errorMessage);
                    }
                }
            }
            else
            {
                Debug.LogWarning("'Url' is null or empty!" + Environment.NewLine + "Please add a valid url.", this);
            }
        }

        /// <summary>
        /// Walks the lines with a manual index. A line containing "file" (as CTContains decides)
        /// starts an entry, and the text between its first and second '=' becomes the path. The
        /// next one or two lines may supply a title and a length in either order, and i advances
        /// past each line that was used. Lines that do not contain "file" are skipped one at a
        /// time.
        /// </summary>
        private void parsePLS(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                List<string> lines = BaseHelper.SplitStringToLines(text, true);

                if (lines.Count > 0)
                {
                    Records.Clear();

                    int i = 0;
                    while (i < lines.Count)
                    {
                        string line = lines[i].Trim();
                        // When the first line is not [playlist], the loop stops at once, but
                        // Records has already been cleared and the change event below still fires.
                        if (i == 0 && !line.CTEquals("[playlist]"))
                        {
                            Debug.LogWarning("File is not in the PLS-format!", this);
                            break;
                        }

                        // Example: File1=song.mp3, Title1=My Song, Length1=200 gives path
                        // song.mp3, title My Song and length 200, and i ends on the line after
                        // Length1.
                        if (line.CTContains("file"))
                        {
                            PLSEntry e = new PLSEntry();

                            string[] lineSplit = line.Split(splitCharEquals, StringSplitOptions.RemoveEmptyEntries);
                            if (lineSplit.Length > 1)
                            {
                                e.FilePath = lineSplit[1];

                                if (i + 1 < lines.Count)
                                {
                                    i++;
                                    line = lines[i];

                                    if (line.CTContains("title"))
                                    {
                                        string[] titleSplit = line.Split(splitCharEquals, StringSplitOptions.RemoveEmptyEntries);

                                        if (titleSplit.Length > 1)
                                        {
                                            e.Title = titleSplit[1];
                                            if (i + 1 < lines.Count)
                                            {
                                                i++;
                                                line = lines[i];

                                                // If the line after a title is not a length, i stays
                                                // on that line and the outer loop examines it next.
                                                if (line.CTContains("length"))
                                                {
                                                    string[] lengthSplit = line.Split(splitCharEquals, StringSplitOptions.RemoveEmptyEntries);

                                                    if (lengthSplit.Length > 1)
                                                    {
                                                        int.TryParse(lengthSplit[1], out e.Length);
                                                        i++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else if (line.CTContains("length"))
                                    {
                                        string[] lengthSplit = line.Split(splitCharEquals, StringSplitOptions.RemoveEmptyEntries);

                                        if (lengthSplit.Length > 1)
                                        {
                                            int.TryParse(lengthSplit[1], out e.Length);

                                            if (i + 1 < lines.Count)
                                            {
                                                i++;
                                                line = lines[i];

                                                if (line.CTContains("title"))
                                                {
                                                    string[] titleSplit = line.Split(splitCharEquals, StringSplitOptions.RemoveEmptyEntries);
                                                    if (titleSplit.Length > 1)
                                                    {
                                                        e.Title = titleSplit[1];
                                                        i++;
                                                    }
                                                }
                                                else
                                                {
                                                    Debug.Log("titlenot found: " + line, this);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // When neither title nor length follows, i stays on that
                                        // line and the outer loop reads it again, so a second
                                        // consecutive "file" line still starts its own entry.
                                        Debug.Log("No entries found: " + line, this);
                                    }
                                }
                                else
                                {
                                    // A "file" line that is the last line has no lines after it; i
                                    // moves past it and the entry is still added below.
                                    i++;
                                }

                                if (!string.IsNullOrEmpty(e.FilePath))
                                {
                                    Record record = new Record(e, LoadTag, ReadFileSize);

                                    if (record.Format != AudioFormat.UNKNOWN)
                                    {
                                        Records.Add(record);

                                        if (BaseConstants.DEV_DEBUG)
                                            Debug.Log("Record added: " + record, this);
                                    }
                                    else
                                    {
                                        if (Config.DEBUG)
                                            Debug.LogWarning("Record was invalid: " + record, this);
                                    }
                                }
                            }
                            else
                            {
                                // A "file" line with no value after '=' adds nothing, and the line
                                // is skipped.
                                Debug.LogWarning(e + ": No path found for 'file': " + line, this);
                                i++;
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // Raised once after the walk, whether or not any record was accepted.
                    onRecordsChange();
                }
                else
                {
                    // An empty line list leaves Records unchanged and raises no event.
                    Debug.LogWarning("Url '" + url + "' does not contain records!", this);
                }
            }
            else
            {
                Debug.LogWarning("'text' is null!", this);
            }
        }
        #endregion
    }
}
