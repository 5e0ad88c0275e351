/*
 * Fills the record list by scanning a directory for files of one audio format. load picks one of
 * three strategies: a cmd.exe dir process on Windows, a find process on macOS or Linux, or a
 * managed file walk on a worker thread when SlowAndSave is set, on IL2CPP, or on any other
 * platform. Each strategy runs in a coroutine that polls once per frame until its process or
 * thread ends. It then optionally starts a FileSystemWatcher that triggers a full reload on any
 * matching change, and raises the records-changed notification. The path is kept in CTPlayerPrefs
 * under a key built from uid; Awake reads it, and OnDestroy writes it back and stops any running
 * scan and the watcher.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Threading;
using Crosstales.Common.Util;
using Crosstales.DJ.Model;
using Crosstales.DJ.Util;
using Crosstales.DJ.Model.Enum;
using UnityEngine;
using UnityEngine.Serialization;
using Debug = UnityEngine.Debug;

namespace Crosstales.DJ.Provider
{
    /// <summary>Path based record provider.</summary>
    [HelpURL("https://docs.example/api/record_provider_path.html")]
    public class RecordProviderPath : BaseRecordProviderDB
    {
        #region Variables

        /// <summary>Use default music library - this overrides the 'Path'-setting on supported platforms (default: false).</summary>
        [FormerlySerializedAs("UseMusicLibrary")]
        [Header("Specific Settings")]
        [Tooltip("Use default music library - this overrides the 'Path'-setting on supported platforms (default: false).")]
        [SerializeField]
        private bool useMusicLibrary;

        /// <summary>Path containing the records.</summary>
        [FormerlySerializedAs("Path")]
        [Tooltip("Path containing the records.")]
        [SerializeField]
        private string path;

        /// <summary>Audio format of the files.</summary>
        [FormerlySerializedAs("Format")]
        [Tooltip("Audio format of the files.")]
        [SerializeField]
        private AudioFormat format = AudioFormat.MP3;

        /// <summary>Scan the path recursively (incl. sub-directories) (default: true).</summary>
        [FormerlySerializedAs("Recursive")]
        [Tooltip("Scan the path recursively (incl. sub-directories) (default: true).")]
        [SerializeField]
        private bool recursive = true;

        /// <summary>Use the slow but save scan method (default: true).</summary>
        [FormerlySerializedAs("SlowAndSave")]
        [Tooltip("Use the slow but save scan method (default: true).")]
        [SerializeField]
        private bool slowAndSave = true;

        /// <summary>Add a watchdog to the path to be notified about changes, like new files etc. (default: false).</summary>
        [FormerlySerializedAs("WatchDog")]
        [Tooltip("Add a watchdog to the path to be notified about changes, like new files etc. (default: false).")]
        [SerializeField]
        private bool watchDog;

        /// <summary>
        /// Created by watch once a scan has finished; it is disposed before a replacement is made
        /// and again in OnDestroy.
        /// </summary>
        private FileSystemWatcher watcher;
        /// <summary>
        /// The external dir or find process of the current scan; the coroutines set it back to null
        /// when they end, so later HasExited checks see no live process.
        /// </summary>
        private Process scanProcess;
        /// <summary>
        /// Thread running readPath for the managed scan; aborted when it is still alive as a new
        /// scan starts or the object is destroyed.
        /// </summary>
        private Thread worker;
        /// <summary>
        /// CTPlayerPrefs key for the saved path, built in Awake from uid, so it stays null until
        /// Awake has run.
        /// </summary>
        private string KEY_PATH;
        #endregion


        #region Events

        /// <summary>An event triggered whenever the records has changed.</summary>
        [Header("Events")]
        public RecordsChangeEvent OnRecordsChanged;
        /// <summary>An event triggered whenever a file read operation fails.</summary>
        public ErrorProviderEvent OnErrorProviderInfo;

        #endregion


        #region Properties

        /// <summary>Use default music library - this overrides the 'Path'-setting on supported platforms (default: false).</summary>
        public bool UseMusicLibrary
        {
            get
            {
                return useMusicLibrary;
            }
            set
            {
                useMusicLibrary = value;
            }
        }

        /// <summary>Path to scan.</summary>
        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                // Only a value different from the stored path is validated and stored, so
                // assigning the same path again does not start a rescan.
                if (Path != value)
                {
                    path = BaseHelper.ValidatePath(value);

                    // Web platforms are excluded because Load only warns there; otherwise the
                    // auto-update flag for the current mode decides whether the new path is
                    // rescanned at once with forceReload.
                    if (!BaseHelper.isWebPlatform && ((AutoUpdate && !BaseHelper.isEditorMode) || (AutoUpdateInEditor && BaseHelper.isEditorMode)))
                        Load(true);
                }
            }
        }

        /// <summary>Audio format of the files.</summary>
        public AudioFormat Format
        {
            get
            {
                return format;
            }

            set
            {
                // A new format changes Extension and therefore which files match, so the same
                // auto-update rule as Path triggers a forced rescan.
                if (Format != value)
                {
                    format = value;

                    if (!BaseHelper.isWebPlatform && ((AutoUpdate && !BaseHelper.isEditorMode) || (AutoUpdateInEditor && BaseHelper.isEditorMode)))
                        Load(true);
                }
            }
        }

        /// <summary>Scan the path recursively (incl. sub-directories) (default: true).</summary>
        public bool Recursive
        {
            get
            {
                return recursive;
            }

            set
            {
                recursive = value;
            }
        }

        /// <summary>Use the slow but save scan method (default: true).</summary>
        public bool SlowAndSave
        {
            get
            {
                return slowAndSave;
            }

            set
            {
                slowAndSave = value;
            }
        }

        /// <summary>Add a watchdog to the path to be notified about changes, like new files etc. (default: false).</summary>
        public bool WatchDog
        {
            get
            {
                return watchDog;
            }

            set
            {
                watchDog = value;
            }
        }
        protected override RecordsChangeEvent onRecordsChanged => OnRecordsChanged;

        protected override ErrorProviderEvent onErrorProviderInfo => OnErrorProviderInfo;

        /// <summary>Audio format as extension of the files.</summary>
        public string Extension => determineAudioFormatExtension(Format);

        #endregion


        #region Private methods

        protected override void Awake()
        {
            base.Awake();
            // Building the key from uid gives each provider instance its own saved path.
            KEY_PATH = "DJ_CFG_" + uid + "_PATH";
            // A saved path overrides the serialized one and is written to the field directly,
            // which skips the setter's validation and its auto-load.
            if (CTPlayerPrefs.HasKey(KEY_PATH))
                path = CTPlayerPrefs.GetString(KEY_PATH);

            // In play mode, either UseMusicLibrary or an empty path switches to the platform's
            // music folder; that assignment goes through the Path setter and so may start a scan.
            if (UseMusicLibrary || string.IsNullOrEmpty(Path))
            {
                if (!BaseHelper.isEditorMode)
                    setMusicLibrary();
            }
        }

        protected override void OnDestroy()
        {
            // Saved and flushed before teardown so the next Awake restores the same directory.
            CTPlayerPrefs.SetString(KEY_PATH, Path);
            CTPlayerPrefs.Save();
            base.OnDestroy();

            // A running scan process, worker thread or watcher would keep writing into Records
            // after this object is gone, so all are stopped.
            if (scanProcess?.HasExited == false)
            {
                if (BaseConstants.DEV_DEBUG)
                    Debug.Log("Kill scan", this);

                scanProcess.Kill();
            }

            if (worker?.IsAlive == true)
            {
                if (BaseConstants.DEV_DEBUG)
                    Debug.Log("Kill worker", this);

                worker.Abort();
            }

            // Disposing the watcher ends the reloads triggered by file changes for this object.
            watcher?.Dispose();
        }

        /// <summary>
        /// Runs on inspector edits. setMusicLibrary overrides whatever path was typed and, through
        /// the Path setter, may start a scan in the editor; otherwise a non-empty path is
        /// normalized with ValidatePath.
        /// </summary>
        public void OnValidate()
        {
            if (useMusicLibrary)
                setMusicLibrary();

            if (!string.IsNullOrEmpty(path))
                path = BaseHelper.ValidatePath(path);
        }

        public override void Load(bool forceReload = false)
        {
            // On web platforms the scan is never started and only a warning is logged; everywhere
            // else the base Load decides whether load runs.
            if (BaseHelper.isWebPlatform)
            {
                Debug.LogWarning("'Load' is not supported for the current platform.", this);
            }
            else
            {
                base.Load(forceReload);
            }
        }

        /// <summary>Load the provider.</summary>
        protected override void load()
        {
            // A previous external process is killed and StopAllCoroutines ends every coroutine of
            // this component, including a scan that is still polling, so an older scan's coroutine
            // no longer finishes behind the new one.
            if (scanProcess?.HasExited == false)
                scanProcess.Kill();

            StopAllCoroutines();

            // For a missing directory nothing is scanned. The message goes to the log, to
            // errorMessage and to the error event, while Records and the change notification are
            // left untouched.
            if (Directory.Exists(Path))
            {
                // The fast external scans need SlowAndSave off and a non-IL2CPP build, and the
                // Windows branch also needs a non-macOS, non-Linux editor. Example: a Windows
                // player with SlowAndSave on skips both branches and uses the managed scan().
                if (!BaseHelper.isMacOSEditor && !BaseHelper.isLinuxEditor && BaseHelper.isWindowsPlatform && !SlowAndSave && !BaseHelper.isIL2CPP)
                {
                    StartCoroutine(scanWindows());
                }
                else if ((BaseHelper.isMacOSPlatform || BaseHelper.isLinuxPlatform || BaseHelper.isMacOSEditor || BaseHelper.isLinuxEditor) && !SlowAndSave && !BaseHelper.isIL2CPP)
                {
                    StartCoroutine(scanUnix());
                }
                else
                {
                    StartCoroutine(scan());
                }
            }
            else
            {
                errorMessage = "Directory does not exists: " + Path + Environment.NewLine + "Please set 'Path' to a valid directory.";
                Debug.LogError(errorMessage, this);
                onErrorProvider(errorMessage);
            }
        }

        /// <summary>Set the music library as default.</summary>
        private void setMusicLibrary()
        {
            // Windows uses USERPROFILE plus \Music, macOS and Linux use HOME plus /Music, and
            // Android uses a fixed sdcard folder; any other platform keeps the current Path. Each
            // assignment goes through the Path setter, so validation and auto-load apply.
            if ((BaseHelper.isWindowsPlatform || BaseHelper.isWindowsEditor) && !(BaseHelper.isMacOSEditor || BaseHelper.isLinuxEditor))
            {
                Path = Environment.GetEnvironmentVariable("USERPROFILE") + "\\Music";
            }
            else if (BaseHelper.isMacOSPlatform || BaseHelper.isLinuxPlatform || BaseHelper.isMacOSEditor || BaseHelper.isLinuxEditor)
            {
                Path = Environment.GetEnvironmentVariable("HOME") + "/Music";
            }
            else if (BaseHelper.isAndroidPlatform)
            {
                Path = "/storage/sdcard0/Music";
            }
        }

        private IEnumerator scan()
        {
            // A worker left over from an earlier managed scan is aborted before a new thread is
            // created.
            if (worker?.IsAlive == true)
                worker.Abort();

            // readPath does the blocking directory walk off Unity's main thread, while this
            // coroutine only checks IsAlive once per frame.
            worker = new Thread(readPath);
            worker.Start();
            do
            {
                yield return null;
            } while (worker.IsAlive);

            // The watcher starts only after the walk has finished, so the scan itself does not
            // fire reload events.
            if (WatchDog)
            {
                watch();
            }

            if (Config.DEBUG)
                Debug.Log("Scan completed", this);

            // Raised even when readPath found nothing or failed, because readPath only logs its
            // errors.
            onRecordsChange();
        }

        private IEnumerator scanWindows()
        {
            // After killing a leftover process, the coroutine waits one frame before it creates
            // the new one.
            if (scanProcess?.HasExited == false)
            {
                scanProcess.Kill();
                yield return null;
            }

            // The using block disposes the process at its end, and the field is set to null after
            // it, so OnDestroy and the next load find no process to kill.
            using (scanProcess = new Process())
            {
                // Example: with Extension mp3 and Recursive on, cmd runs "dir *.mp3 /b /s" in Path
                // and prints full paths one per line. Without /s it prints bare names, which
                // scanOutputHandler joins with Path.
                string args = "/c dir *." + Extension + " /b";
                if (Recursive)
                    args += " /s";

                if (Config.DEBUG)
                    Debug.Log("Process arguments: '" + args + "'", this);

                scanProcess.StartInfo.FileName = "cmd.exe";
                scanProcess.StartInfo.WorkingDirectory = Path;
                scanProcess.StartInfo.Arguments = args;
                scanProcess.StartInfo.CreateNoWindow = true;
                scanProcess.StartInfo.RedirectStandardOutput = true;
                scanProcess.StartInfo.RedirectStandardError = true;
                // Output is decoded with the platform default encoding, and each line is passed to
                // scanOutputHandler as dir prints it.
                scanProcess.StartInfo.StandardOutputEncoding = Encoding.Default;
                scanProcess.StartInfo.UseShellExecute = false;
                scanProcess.OutputDataReceived += new DataReceivedEventHandler(scanOutputHandler);

                // started stays true unless Start or one of the asynchronous reads throws. A
                // failed start reports the error and skips the wait and the watcher, but
                // onRecordsChange below still runs.
                bool started = true;
                try
                {
                    scanProcess.Start();
                    scanProcess.BeginOutputReadLine();
                    // Standard error is drained unread, so its lines cannot fill the pipe and block dir.
                    scanProcess.BeginErrorReadLine();
                }
                catch (Exception ex)
                {
                    started = false;
                    errorMessage = "Could not start the scan process!" + Environment.NewLine + ex;
                    Debug.LogError(errorMessage, this);
                    onErrorProvider(errorMessage);
                }

                if (started)
                {
                    // Polling HasExited once per frame keeps the main thread free while dir runs.
                    do
                    {
                        yield return null;
                    } while (!scanProcess.HasExited);

                    // The output lines still on their way are taken in before the process is done with.
                    scanProcess.WaitForExit();

                    // A non-zero exit code is not reported on this branch, and any lines that
                    // arrived stay in Records.
                    if (scanProcess.ExitCode == 0 && Config.DEBUG)
                        Debug.Log("Scan completed", this);

                    if (WatchDog)
                    {
                        watch();
                    }
                }
            }

            scanProcess = null;
            // Reached on every path through this coroutine, including a process that could not be
            // started.
            onRecordsChange();
        }

        private IEnumerator scanUnix()
        {
            if (scanProcess?.HasExited == false)
            {
                scanProcess.Kill();
                yield return null;
            }

            using (scanProcess = new Process())
            {
                // Each backslash in Path is doubled and each double quote is preceded by a
                // backslash, and the whole path is then wrapped in quotes so that spaces do not
                // split it into several arguments.
                string safePath = Path.Replace("\\", "\\\\").Replace("\"", "\\\"");
                // Example: Path /home/u/Music, Extension mp3 and Recursive off give
                // "/home/u/Music" -type f -name "*.mp3" -maxdepth 1. find prints full paths, which
                // Path.Combine in scanOutputHandler keeps as they are.
                string args = "\"" + safePath + "\" -type f -name \"*." + Extension + "\"";
                if (!Recursive)
                    args += " -maxdepth 1";

                if (Config.DEBUG)
                    Debug.Log("Process arguments: '" + args + "'", this);

                scanProcess.StartInfo.FileName = "find";
                scanProcess.StartInfo.Arguments = args;
                scanProcess.StartInfo.CreateNoWindow = true;
                scanProcess.StartInfo.RedirectStandardOutput = true;
                scanProcess.StartInfo.RedirectStandardError = true;
                scanProcess.StartInfo.StandardOutputEncoding = Encoding.Default;
                scanProcess.StartInfo.UseShellExecute = false;
                scanProcess.OutputDataReceived += new DataReceivedEventHandler(scanOutputHandler);

                bool started = true;
                try
                {
                    scanProcess.Start();
                    scanProcess.BeginOutputReadLine();
                }
                catch (Exception ex)
                {
                    started = false;
                    errorMessage = "Could not start the scan process!" + Environment.NewLine + ex;
                    Debug.LogError(errorMessage, this);
                    onErrorProvider(errorMessage);
                }

                if (started)
                {
                    // Standard error is read while find runs, so many error lines (e.g. "Permission
                    // denied") cannot fill its pipe and block the process.
                    System.Threading.Tasks.Task<string> errorOutput = scanProcess.StandardError.ReadToEndAsync();
                    do
                    {
                        yield return null;
                    } while (!scanProcess.HasExited);

                    // The output lines still on their way are taken in before the process is done with.
                    scanProcess.WaitForExit();

                    // find can exit non-zero, for example when a subdirectory cannot be read; the
                    // error is reported, but records already collected from the output are kept.
                    if (scanProcess.ExitCode == 0)
                    {
                        if (Config.DEBUG)
                            Debug.Log("Scan completed", this);
                    }
                    else
                    {
                        // Standard error, read to its end while the process ran, explains the
                        // failing exit code.
                        errorMessage = "Could not scan the path: " + scanProcess.ExitCode + Environment.NewLine + errorOutput.Result;
                        Debug.LogError(errorMessage, this);
                        onErrorProvider(errorMessage);
                    }

                    if (WatchDog)
                    {
                        watch();
                    }
                }
            }
            scanProcess = null;
            onRecordsChange();
        }

        private void watch()
        {
            // An earlier watcher is disposed first, so repeated scans do not stack several
            // watchers on the folder.
            if (watcher != null)
                watcher.Dispose();

            // Watches the scanned folder for the same extension, always including subdirectories
            // whatever Recursive says, and reacts to changes of file and directory names.
            watcher = new FileSystemWatcher
            {
                Path = path,
                IncludeSubdirectories = true,
                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName,
                Filter = "*." + Extension
            };

            // Add event handlers.
            watcher.Deleted += new FileSystemEventHandler(onDeleted);
            watcher.Created += new FileSystemEventHandler(onCreated);
            watcher.Renamed += new RenamedEventHandler(onRenamed);
            watcher.Changed += new FileSystemEventHandler(onChanged);

            // Begin watching.
            watcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Any watcher event triggers a full forced reload through Load; no single record is added
        /// or removed.
        /// </summary>
        private void onDeleted(object source, FileSystemEventArgs e)
        {
            if (Config.DEBUG)
                Debug.Log("File system delete: " + source + " - " + e, this);

            Load(true);
        }

        /// <summary>
        /// A new matching file triggers the same full reload as a deletion.
        /// </summary>
        private void onCreated(object source, FileSystemEventArgs e)
        {
            if (Config.DEBUG)
                Debug.Log("File system create: " + source + " - " + e, this);

            Load(true);
        }

        /// <summary>
        /// A rename triggers a full reload, so both the old and the new name are taken into
        /// account.
        /// </summary>
        private void onRenamed(object source, RenamedEventArgs e)
        {
            if (Config.DEBUG)
                Debug.Log("File system rename: " + source + " - " + e, this);

            Load(true);
        }

        /// <summary>
        /// A Changed event also triggers a full forced reload.
        /// </summary>
        private void onChanged(object source, FileSystemEventArgs e)
        {
            if (Config.DEBUG)
                Debug.Log("File system change: " + source + " - " + e, this);

            Load(true);
        }

        private void scanOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Each line is trimmed and must name an existing file, so blank lines and stray shell
            // output are dropped. Bare names (dir without /s) are taken inside Path; full paths
            // stay as they are.
            if (!string.IsNullOrEmpty(outLine?.Data) && File.Exists(System.IO.Path.Combine(Path, outLine.Data.Trim())))
                Records.Add(new Model.Record(System.IO.Path.Combine(Path, outLine.Data.Trim()), LoadTag, ReadFileSize));
        }
        /// <summary>
        /// Runs on the worker thread started by scan(). BaseHelper.GetFiles collects the files
        /// matching Extension, honoring Recursive, and the resulting array is handed to
        /// fillRecords. A missing directory or an exception is only logged as a warning, so scan()
        /// still raises the change notification afterwards.
        /// </summary>
        private void readPath()
        {
            try
            {
                // The directory is checked again on this thread, just before it is read.
                if (Directory.Exists(Path))
                {
                    string[] files = BaseHelper.GetFiles(Path, Recursive, new[] { Extension });

                    fillRecords(files);
                }
                else
                {
                    Debug.LogWarning("Couldn't find the path: '" + Path + "'" + Environment.NewLine + "Did you set it correct in the 'Path' variable?", this);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Format("Couldn't read the path: '{0}': {1}", Path, ex), this);
            }
        }
        #endregion
    }
}
