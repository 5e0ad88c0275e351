/*
 * Plays one audio record through the attached AudioSource, either with Unity's own loader (the
 * FMOD path) or by decoding MP3 and OGG bytes itself with NLayer or NVorbis. playOrCache picks the
 * path. It first looks for bytes or clips already in GlobalCache and otherwise downloads the file,
 * and in cache mode it only fills the cache. The internal path runs the ctPlayAudio coroutine,
 * which works in three steps. It buffers the file, either streamed by a worker thread or fetched
 * in one UnityWebRequest. It then builds a decoder. Finally it feeds a streaming AudioClip through
 * the readPCMData callback, or decodes everything up front and hands the samples to a clip. The
 * coroutine, the worker and timer threads and the audio callback share the flags playback,
 * stopped, error and bufferAvailable. The coroutine's finally block resets these flags and
 * disposes the decoders. Position, elapsed-time and sample queries read the decoder while it
 * streams, and Source.timeSamples otherwise.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Net.Security;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using Crosstales.Common.Util;
using Crosstales.DJ.Util;
using Crosstales.DJ.Model;
using Crosstales.DJ.Model.Enum;
using NVorbis;
using NLayer;

namespace Crosstales.DJ
{
   /// <summary>Main component for the DJ asset. Requires an AudioSource!</summary>
   [ExecuteInEditMode]
   [RequireComponent(typeof(AudioSource))]
   [HelpURL("https://docs.dj-player.example/api/class_turntable.html")]
   public class Turntable : BasePlayer
   {
      #region Variables

      /// <summary>
      /// The record to play or cache. playOrCache may swap it for an equal instance already held in
      /// Context.AllPlayedRecords, so metadata gathered on an earlier play (sample rate, channels,
      /// duration) is reused.
      /// </summary>
      [FormerlySerializedAs("Record")]
      [Tooltip("Record for this Turntable.")]
      [SerializeField]
      private Model.Record record;

      /// <summary>
      /// Seconds that Start waits before calling Play when playOnStart is set. Both the Delay
      /// setter and OnValidate keep it non-negative.
      /// </summary>
      [FormerlySerializedAs("Delay")]
      [Tooltip("Delay in seconds until the Turntable starts playing (default: 0.1).")]
      [SerializeField]
      private float delay = 0.1f;

      [FormerlySerializedAs("PlayOnStart")]
      [Header("Behaviour Settings")]
      [Tooltip("Play the Turntable on start on/off (default: false).")]
      [SerializeField]
      private bool playOnStart;

      /// <summary>
      /// Read only by OnApplicationFocus, which pauses and resumes on focus changes. It does so
      /// only on mobile platforms or when the application does not run in the background.
      /// </summary>
      [FormerlySerializedAs("HandleFocus")]
      [Tooltip("Starts and stops the Turntable depending on the focus and running state (default: false).")]
      [SerializeField]
      private bool handleFocus;

      /// <summary>
      /// When set, ctPlayAudio stores the whole encoded file in GlobalCache after a successful
      /// play, and unityPlayAudio stores the loaded clip there. Cache() switches it on permanently.
      /// </summary>
      [FormerlySerializedAs("Caching")]
      [Header("Memory Settings")]
      [Tooltip("Caches the tracks if possible on/off (default: true).")]
      [SerializeField]
      private bool caching = true;

      [Tooltip("Enable or disable the streaming of audio files (default: true).")]
      [SerializeField]
      private bool streaming = true;

      /// <summary>
      /// Stored in KB. readStream allocates a read buffer of ChunkSize bytes (this value times
      /// 1024) and copies each network read into the cache stream.
      /// </summary>
      [FormerlySerializedAs("ChunkSize")]
      [Tooltip("Size of the streaming-chunk in KB (default: 4096, CT-decoder only).")]
      [SerializeField]
      private int chunkSize = Config.DEFAULT_CHUNKSIZE;

      [FormerlySerializedAs("UseAutomaticCacheStreamSize")]
      [Tooltip("Automatically set the size of the cache stream (default: true, CT-decoder only).")]
      [SerializeField]
      private bool useAutomaticCacheStreamSize = true;

      /// <summary>
      /// Stored in KB and kept at 64 KB or more by both the CacheStreamSize setter and OnValidate.
      /// A streamed file larger than this is rejected before any bytes are read.
      /// </summary>
      [FormerlySerializedAs("CacheStreamSize")]
      [Tooltip("Size of the cache stream in KB (default: 32768, CT-decoder only).")]
      [SerializeField]
      private int cacheStreamSize = Config.DEFAULT_CACHESTREAMSIZE;

      /// <summary>
      /// When set, decoded PCM is written to DataStream. The streaming callback appends each buffer
      /// it fills, and full decodes replace DataStream with the whole sample array.
      /// </summary>
      [FormerlySerializedAs("CaptureDataStream")]
      [Tooltip("Capture the encoded PCM-stream from this Turntable (default: false).")]
      [SerializeField]
      private bool captureDataStream;

      [Header("Advanced Settings")] [Tooltip("Force internal MP3 codec instead of FMOD (Unity) (default: true)")]
      [SerializeField]
      private bool forceInternalMP3Codec = true;

      [Tooltip("Force internal OGG codec instead of FMOD (Unity) (default: true)")] [SerializeField]
      private bool forceInternalOGGCodec = true;

      /// <summary>
      /// When set, the internal decoders decode the whole file into a float array that is loaded
      /// into a non-streaming clip. It also forces Streaming off and both ForceInternal codec
      /// properties on. Awake clears it on WSA players.
      /// </summary>
      [Tooltip("Read PCM data directly with the internal codecs (default: false). This is the standard behaviour for WebGL.")]
      [SerializeField]
      private bool internalCodecsReadPCM;

      /// <summary>
      /// True after ctPlayWithData chose the internal decoders and false after unityPlayWithClip.
      /// Every position, sample and elapsed-time member combines it with the web and
      /// InternalCodecsReadPCM checks to decide whether the decoder or Source.timeSamples is
      /// authoritative.
      /// </summary>
      private bool ctdecoder;

      /// <summary>
      /// Written by the coroutine, by the worker thread through readStream's ref parameters and by
      /// logDataError on the audio thread. The finally block of ctPlayAudio reports errorMessage
      /// through onErrorInfo once when this is set.
      /// </summary>
      private bool error;
      private string errorMessage;

      /// <summary>
      /// Created in ctPlayAudio once the bytes are available, read by readPCMData and the position
      /// members, and disposed and nulled in ctPlayAudio's finally block. Only the one that matches
      /// Codec is used.
      /// </summary>
      private VorbisReader nVorbisReader;
      private MpegFile nLayerReader;

      /// <summary>
      /// The worker streams the download and the timer adds to Context.TotalPlayTime. Both receive
      /// the playback field by ref, so clearing playback ends their loops, and killWorker aborts
      /// them if they are still alive.
      /// </summary>
      private Thread worker;
      private Thread timer;

      /// <summary>
      /// False while a download is in progress. readPCMData outputs silence until it is set, and
      /// isBuffering is its inverse, which also pauses timerTask's play-time counting.
      /// </summary>
      private bool bufferAvailable;
      /// <summary>
      /// Set by onPlaybackStart, by readStream on the worker thread and by unityPlayAudio. It is
      /// cleared by Stop, by errors and by cache mode. Every wait loop, both thread loops and
      /// readPCMData test it.
      /// </summary>
      private bool playback;

      /// <summary>
      /// Holds the encoded bytes that the decoders read. In the streaming branch it is passed by
      /// ref to the worker, which writes into it while the coroutine watches its Length for
      /// progress.
      /// </summary>
      private Stream ms;

      /// <summary>
      /// Set by Stop and at the end of each coroutine, and cleared when a coroutine starts.
      /// Together with playback it ends the wait loops and makes readPCMData output silence.
      /// </summary>
      private bool stopped = true;

      /// <summary>
      /// Records played by this component, each added once. Context.AllPlayedRecords holds the list
      /// shared by all players.
      /// </summary>
      private List<Model.Record> playedRecords = new List<Model.Record>();

      /// <summary>
      /// Last value given to Position, clamped to 0..1. Position returns it while nothing plays, so
      /// after a natural end it reads 1 or 0.999999 rather than 0.
      /// </summary>
      private float ctPosition;

      private bool paused;

      /// <summary>
      /// In the editor, Update compares these with the record's clip and path to detect inspector
      /// edits and rebuild Record.
      /// </summary>
      private AudioClip lastClip;
      private string lastPath;

      /// <summary>
      /// Assigned once in Awake through the Source setter, which keeps existsSource in step so the
      /// properties can test a bool instead of comparing a Unity object with null.
      /// </summary>
      private AudioSource source;
      private bool existsSource;

      /// <summary>
      /// Copy of Pitch taken by Update on the main thread each frame, so timerTask can scale play
      /// time without touching the AudioSource from its own thread.
      /// </summary>
      private float pitch;

      /// <summary>
      /// Extra floats added to the decode buffer in readPCMNLayer and readPCMNVorbis on top of the
      /// whole-second estimate.
      /// </summary>
      private const int sampleReserve = 256;

      private static Turntable instance;

      #endregion


      #region Properties

      /// <summary>Singleton-instance of the Turntable.</summary>
      public static Turntable Instance
      {
         get
         {
            // While the application is quitting, the stored value is returned as it is and nothing
            // is searched for or created.
            if (SingletonHelper.isQuitting)
               return instance;

            if (instance == null)
            {
               // Lookup order: an existing Turntable in the scene, then an instance of the
               // Resources prefab, then, outside edit mode only, a new GameObject with the
               // component added. In edit mode the result can be null.
               instance = (Turntable)FindObjectOfType(typeof(Turntable));

               if (instance == null)
               {
                  string prefabPath = "Prefabs/Turntable";

                  if (!string.IsNullOrEmpty(prefabPath))
                  {
                     Turntable prefab = Resources.Load<Turntable>(prefabPath);

                     if (prefab == null)
                     {
                        Debug.LogWarning("Prefab missing: " + prefabPath);
                     }
                     else
                     {
                        instance = Instantiate(prefab);
                     }
                  }

                  if (instance == null && !BaseHelper.isEditorMode)
                  {
                     instance = new GameObject("Turntable (Singleton)").AddComponent<Turntable>();
                  }
               }
            }

            return instance;
         }
         // Used by Awake, where each awakening Turntable replaces the stored one, and by
         // OnDestroy, which clears it only when the destroyed object is the stored one.
         private set => instance = value;
      }

      /// <summary>Record for this Turntable.</summary>
      public override Model.Record Record
      {
         get => record;
         set => record = value;
      }

      /// <summary>Play the Turntable on start on/off (default: false).</summary>
      public bool PlayOnStart
      {
         get => playOnStart;
         set => playOnStart = value;
      }

      /// <summary>Delay in seconds until the Turntable starts playing (default: 0.1).</summary>
      public float Delay
      {
         get => delay;
         set => delay = Mathf.Abs(value);
      }

      /// <summary>Starts and stops the Turntable depending on the focus and running state (default: false).</summary>
      public override bool HandleFocus
      {
         get => handleFocus;
         set => handleFocus = value;
      }

      /// <summary>Caches the tracks if possible on/off (default: true).</summary>
      public override bool Caching
      {
         get => caching;
         set => caching = value;
      }

      /// <summary>Enable or disable the streaming of audio files (default: true).</summary>
      public override bool Streaming
      {
         // Web, WSA and InternalCodecsReadPCM force this to false whatever was set. ctPlayAudio
         // then downloads the whole file with one UnityWebRequest instead of streaming it on a
         // worker thread.
         get => Helper.isWebPlatform || Helper.isWSABasedPlatform || InternalCodecsReadPCM ? false : streaming;
         set => streaming = value;
      }

      /// <summary>Size of the streaming-chunk in bytes (default: 4096, CT-decoder only).</summary>
      public override int ChunkSize
      {
         // Stored in KB and exposed in bytes. The setter rounds down, so 5000 bytes are stored as
         // 4 KB, and values below 1024 bytes are stored as 1 KB.
         get => chunkSize * 1024;
         set
         {
            if (value <= 0)
            {
               chunkSize = Config.DEFAULT_CHUNKSIZE;
            }
            else if (value > Config.MAX_CACHESTREAMSIZE * 1024)
            {
               // Anything above the cache-stream maximum is capped at that maximum in KB, so a
               // chunk is at most as large as the largest cache stream.
               chunkSize = Config.MAX_CACHESTREAMSIZE;
            }
            else
            {
               chunkSize = Mathf.Max(1, value / 1024);
            }
         }
      }

      /// <summary>Automatically set the size of the cache stream (default: true, CT-decoder only).</summary>
      public bool UseAutomaticCacheStreamSize
      {
         get => useAutomaticCacheStreamSize;
         set => useAutomaticCacheStreamSize = value;
      }

      /// <summary>Size of the cache stream in bytes (default: 32768, CT-decoder only).</summary>
      public override int CacheStreamSize
      {
         get => cacheStreamSize * 1024;
         set
         {
            // The value is given in bytes and stored in whole KB, rounded down. For example,
            // 65,536 bytes or less gives 64 KB, and 100,000 bytes gives 97 KB (99,328 bytes). This
            // rounding is why ctPlayAudio adds 1024 before assigning a file size.
            if (value <= 65536)
            {
               cacheStreamSize = 64;
            }
            else if (value > Config.MAX_CACHESTREAMSIZE * 1024)
            {
               cacheStreamSize = Config.MAX_CACHESTREAMSIZE;
            }
            else
            {
               cacheStreamSize = value / 1024;
            }
         }
      }

      /// <summary>Capture the encoded PCM-stream from this Turntable (default: false).</summary>
      public override bool CaptureDataStream
      {
         get => captureDataStream;
         set => captureDataStream = value;
      }

      /// <summary>Force internal MP3 codec instead of FMOD (Unity) (default: true).</summary>
      public override bool ForceInternalMP3Codec
      {
         // Windows, macOS, Linux or InternalCodecsReadPCM force true, and web and WSA force false.
         // Because InternalCodecsReadPCM is tested first, it wins even on web. Only on the
         // remaining platforms does the stored value decide.
         get =>
            Helper.isWindowsPlatform || Helper.isMacOSPlatform || Helper.isLinuxPlatform || InternalCodecsReadPCM ? true :
            Helper.isWebPlatform || Helper.isWSABasedPlatform ? false :
            forceInternalMP3Codec;
         set => forceInternalMP3Codec = value;
      }

      /// <summary>Force internal OGG codec instead of FMOD (default: true).</summary>
      public override bool ForceInternalOGGCodec
      {
         // Same order as the MP3 property without the desktop rule: InternalCodecsReadPCM forces
         // true, web and WSA force false, and otherwise the stored value decides.
         get => InternalCodecsReadPCM ? true :
            Helper.isWebPlatform || Helper.isWSABasedPlatform ? false :
            forceInternalOGGCodec;
         set => forceInternalOGGCodec = value;
      }

      /// <summary>Read PCM data directly with the internal codecs (default: false).</summary>
      public bool InternalCodecsReadPCM
      {
         get => internalCodecsReadPCM;
         set => internalCodecsReadPCM = value;
      }

      /// <inheritdoc />
      public override bool isLoop
      {
         // Always false in edit mode, and the setter does nothing there. Outside edit mode it
         // reads and writes Source.loop, which waitController and unityPlayAudio consult near the
         // end of a track.
         get => Helper.isEditorMode ? false : existsSource && Source.loop;
         set
         {
            if (!Helper.isEditorMode && existsSource)
            {
               Source.loop = value;
            }
         }
      }
      /// <inheritdoc />
      public override AudioSource Source
      {
         get => source;

         protected set
         {
            existsSource = value != null;
            source = value;
         }
      }

      /// <inheritdoc />
      public override float Position
      {
         get
         {
            // Decoder branch: the internal decoder streams through readPCMData. The fraction comes
            // from SamplePosition over Samples, for example 220,500 of 441,000 samples gives 0.5.
            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               if (playback)
               {
                  return (float)SamplePosition / Samples;

               }

               return ctPosition;
            }
            else
            {
               if (playback)
               {
                  if (existsSource && Source.clip != null)
                  {
                     // Clip branch: fraction of the clip played. If playback is set but there is
                     // no clip yet, execution falls through to 0.
                     return (float)Source.timeSamples / Source.clip.samples;
                  }
               }
               else
               {
                  return ctPosition;
               }
            }

            return 0f;
         }
         set
         {
            // Stored even when nothing plays, so an idle getter returns it. Seeking happens only
            // while playback is active on the decoder path, or whenever a clip is assigned on the
            // Unity path.
            ctPosition = Mathf.Clamp01(value);

            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               if (playback)
               {
                  // Converts the fraction into seconds of the record. For example, 0.25 of a 200 s
                  // record gives 50 s, which is handed to the active decoder.
                  System.TimeSpan ts = System.TimeSpan.FromSeconds(Duration * ctPosition);

                  if (Codec == AudioCodec.MP3_NLayer)
                  {
                     if (nLayerReader != null)
                     {
                        nLayerReader.Time = ts;
                     }
                  }
                  else if (Codec == AudioCodec.OGG_NVorbis)
                  {
                     if (nVorbisReader != null)
                     {
                        nVorbisReader.DecodedTime = ts;
                     }
                  }
               }
            }
            else
            {
               if (existsSource && Source.clip != null)
               {
                  AudioClip ac = Source.clip;
                  // Clip branch: seconds times clip frequency, with 44100 used when the frequency
                  // is 0. For example, 0.5 of 200 s at 48000 Hz gives sample 4,800,000.
                  Source.timeSamples = (int)(Duration * (ac.frequency > 0 ? ac.frequency : 44100) * ctPosition);
               }
            }
         }
      }

      /// <inheritdoc/>
      public override int SamplePosition
      {
         get
         {
            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               if (playback)
               {
                  if (Codec == AudioCodec.MP3_NLayer)
                  {
                     // The NLayer position is treated as a byte offset into interleaved float
                     // samples, so it is divided by 4 bytes times channels. For example, 352,800
                     // in stereo gives frame 44,100.
                     if (nLayerReader != null)
                        return (int)(nLayerReader.Position / (sizeof(float) * Channels));
                  }
                  else if (Codec == AudioCodec.OGG_NVorbis)
                  {
                     if (nVorbisReader != null)
                        return (int)nVorbisReader.DecodedPosition;
                  }
               }
            }
            else if (playback && existsSource && Source.clip != null)
            {
               return Source.timeSamples;
            }

            return 0;
         }
         set
         {
            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               if (playback)
               {
                  if (Codec == AudioCodec.MP3_NLayer)
                  {
                     if (nLayerReader != null)
                        nLayerReader.Position = value * sizeof(float) * Channels;
                  }
                  else if (Codec == AudioCodec.OGG_NVorbis)
                  {
                     if (nVorbisReader != null)
                        nVorbisReader.DecodedPosition = value;
                  }
               }
            }
            else
            {
               if (existsSource && Source.clip != null)
               {
                  Source.timeSamples = value;
               }
            }
         }
      }

      /// <inheritdoc />
      public override float Elapsed
      {
         get
         {
            // Adds 0.01 s while playback is active on top of the decoder or clip time from
            // elapsedDuration.
            return elapsedDuration() + (isPlayback ? 0.01f : 0f);
         }
         set
         {
            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               if (playback)
               {
                  // Seeks by seconds. The decoder path only seeks while playback is active, and
                  // the clip path converts to samples, for example 12.5 s at 44100 Hz gives
                  // 551,250.
                  System.TimeSpan ts = System.TimeSpan.FromSeconds(value);

                  if (Codec == AudioCodec.MP3_NLayer)
                  {
                     if (nLayerReader != null)
                     {
                        nLayerReader.Time = ts;
                     }
                  }
                  else if (Codec == AudioCodec.OGG_NVorbis)
                  {
                     if (nVorbisReader != null)
                     {
                        nVorbisReader.DecodedTime = ts;
                     }
                  }
               }
            }
            else
            {
               if (existsSource && Source.clip != null)
               {
                  AudioClip ac = Source.clip;
                  Source.timeSamples = (int)(value * (ac.frequency > 0 ? ac.frequency : 44100));
               }
            }
         }
      }

      /// <inheritdoc />
      public override float Duration => Record != null ? Record.Duration : 0f;

      /// <inheritdoc />
      public override int Samples
      {
         get
         {
            if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
            {
               // On the decoder path the count is derived from the record's duration, for example
               // 10.5 s at 44100 Hz gives 463,050. The count is 0 when not playing.
               return playback ? (int)(Duration * SampleRate) : 0;
            }
            else if (playback && existsSource && Source.clip != null)
            {
               return Source.clip.samples;
            }

            return 0;
         }
      }

      /// <inheritdoc />
      public override int Channels => Record != null ? Record.Channels : 0;

      /// <inheritdoc />
      public override int SampleRate => Record != null ? Record.SampleRate : 0;

      /// <inheritdoc />
      public override AudioCodec Codec { get; protected set; }

      /// <inheritdoc />
      public override float BufferProgress { get; protected set; }

      /// <inheritdoc />
      public override bool isPlayback => playback;

      /// <inheritdoc />
      public override bool isAudioPlaying { get; protected set; }

      /// <inheritdoc />
      public override bool isBuffering => !bufferAvailable;

      /// <inheritdoc />
      public override bool isPaused
      {
         get => paused;
         set
         {
            // Pausing the AudioSource also stops Unity from pulling data through readPCMData for
            // streamed clips. The flag is stored even when there is no source.
            if (existsSource)
            {
               if (value)
               {
                  Source.Pause();
               }
               else
               {
                  Source.UnPause();
               }
            }

            paused = value;
         }
      }

      /// <inheritdoc />
      public override Stream DataStream { get; protected set; }

      /// <inheritdoc />
      public override float Volume
      {
         // Without an AudioSource the getters report neutral defaults: volume, pitch and stereo
         // pan return 1, and muted returns false.
         get => existsSource ? Source.volume : 1f;
         set
         {
            if (existsSource)
            {
               Source.volume = value;
            }
         }
      }

      /// <inheritdoc />
      public override float Pitch
      {
         get => existsSource ? Source.pitch : 1f;
         set
         {
            if (existsSource)
            {
               Source.pitch = value;
            }
         }
      }

      /// <inheritdoc />
      public override float StereoPan
      {
         get => existsSource ? Source.panStereo : 1f;
         set
         {
            if (existsSource)
            {
               Source.panStereo = value;
            }
         }
      }

      /// <inheritdoc />
      public override bool isMuted
      {
         get => existsSource && Source.mute;
         set
         {
            if (existsSource)
            {
               Source.mute = value;
            }
         }
      }

      /// <inheritdoc />
      public override List<Model.Record> PlayedRecords => playedRecords;

      #endregion

      #region Events

      //Events

      /// <summary>An event triggered whenever the Turntable caches.</summary>
      public event Cached OnCached;

      /// <summary>An event triggered whenever the Turntable starts playback.</summary>
      [Header("Events")] public PlaybackStartEvent OnPlaybackStarted;

      /// <summary>An event triggered whenever the Turntable ends playback.</summary>
      public PlaybackEndEvent OnPlaybackEnded;

      /// <summary>An event triggered whenever the Turntable starts playing.</summary>
      public AudioStartEvent OnAudioStarted;

      /// <summary>An event triggered whenever the Turntable ends playing.</summary>
      public AudioEndEvent OnAudioEnded;

      /// <summary>An event triggered whenever an error appears.</summary>
      public ErrorEvent OnError;

      /// <inheritdoc />
      protected override PlaybackStartEvent onPlaybackStarted => OnPlaybackStarted;

      /// <inheritdoc />
      protected override PlaybackEndEvent onPlaybackEnded => OnPlaybackEnded;

      /// <inheritdoc />
      protected override AudioStartEvent onAudioStarted => OnAudioStarted;

      /// <inheritdoc />
      protected override AudioEndEvent onAudioEnded => OnAudioEnded;

      /// <inheritdoc />
      protected override ErrorEvent onError => OnError;

      #endregion

      #region MonoBehaviour methods

      private void Awake()
      {
         // Stores the play state so helper code can tell edit mode from play mode.
         BaseHelper.ApplicationIsPlaying = Application.isPlaying;

         // Every awakening Turntable becomes the singleton and replaces any earlier one.
         Instance = this;
         Source = GetComponent<AudioSource>();

         if (existsSource)
         {
            // Stops the AudioSource so it does not start its own clip. Playback begins only
            // through Play or Cache.
            Source.playOnAwake = false;
            Source.Stop(); //prevents the default auto-running
         }
         else
         {
            Debug.LogError("No 'AudioSource' found on the gameobject! Please attach one.", this);
         }

         // WSA players cannot decode to a PCM array, so that option is switched off outside the
         // editor.
         if (Helper.isWSABasedPlatform && !Helper.isEditorMode)
         {
            InternalCodecsReadPCM = false;
         }
      }

      private void Start()
      {
         if (PlayOnStart && !Helper.isEditorMode)
         {
            // Invoke calls the parameterless Play by name after Delay seconds, which plays the
            // serialized record.
            Invoke("Play", Delay);
         }
      }

      private void Update()
      {
         // Editor only: when the inspector's record changes its clip or path while nothing plays,
         // Record is rebuilt from the path if one is set, and otherwise from the clip.
         if (Helper.isEditorMode && !isAudioPlaying && Record != null)
         {
            if (Record.Clip != lastClip || Record.FilePath != lastPath)
            {
               lastPath = Record.FilePath;
               lastClip = Record.Clip;
               if (System.String.IsNullOrEmpty(Record.FilePath))
                  Record = new Model.Record(lastClip);
               else
                  Record = new Model.Record(lastPath);
            }
         }
         if (isAudioPlaying)
         {
            // Copies Pitch for timerTask, which cannot read the AudioSource from its thread.
            pitch = Pitch;
            // only increment if thread is not running
            if (timer == null || !timer.IsAlive)
               Context.TotalPlayTime = Context.TotalPlayTime + Time.deltaTime * Source.pitch;
            onAudioPlayTimeUpdate(Record, Elapsed);
         }
      }

      private void OnDisable()
      {
         // Stop clears playback and sets stopped, so running coroutines and threads leave their
         // loops on their next check.
         Stop();
      }

      private void OnValidate()
      {
         // Inspector values are in KB and kept in the same ranges the property setters enforce.
         if (delay < 0f)
         {
            delay = 0f;
         }

         if (cacheStreamSize <= 64)
         {
            cacheStreamSize = 64;
         }
         else if (cacheStreamSize > Config.MAX_CACHESTREAMSIZE)
         {
            cacheStreamSize = Config.MAX_CACHESTREAMSIZE;
         }

         if (chunkSize <= 0)
         {
            chunkSize = Config.DEFAULT_CHUNKSIZE;
         }
         else if (chunkSize > Config.MAX_CACHESTREAMSIZE)
         {
            chunkSize = Config.MAX_CACHESTREAMSIZE;
         }
      }

      private void OnApplicationFocus(bool hasFocus)
      {
         // Only on mobile platforms or when the application does not run in the background, and
         // only when HandleFocus is on.
         if ((Helper.isMobilePlatform || !Application.runInBackground) && HandleFocus)
         {
            if (hasFocus)
            {
               UnPause();
            }
            else
            {
               Pause();
            }
         }
      }

      private void OnDestroy()
      {
         // Aborts the worker and timer threads first, then stops any running coroutine of this
         // component.
         killWorker();

         StopAllCoroutines();

         if (instance == this)
         {
            Instance = null;
         }
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Plays a specific Record.
      /// </summary>
      /// <param name="_record">Record to play.</param>
      public void Play(Model.Record _record)
      {
         // Replaces the current record and starts it through the same path as Play().
         Record = _record;

         Play();
      }

      /// <inheritdoc />
      public override void Play()
      {
         playOrCache();
      }

      /// <summary>
      /// Caches a specific Record.
      /// </summary>
      /// <param name="_record">Record to cache.</param>
      public void Cache(Model.Record _record)
      {
         Record = _record;

         Cache();
      }

      /// <summary>
      /// Cache the current Record.
      /// </summary>
      public void Cache()
      {
         // Turns Caching on for good, then runs the load path without starting audio, so the
         // record's bytes or clip end up in GlobalCache.
         Caching = true;

         playOrCache(true);
      }

      /// <inheritdoc />
      public override void Next()
      {
         // Next and Previous both replay the current Record through Play.
         Play();
      }

      /// <inheritdoc />
      public override void Previous()
      {
         Play();
      }

      /// <inheritdoc />
      public override void Pause()
      {
         isPaused = true;
      }

      /// <inheritdoc />
      public override void UnPause()
      {
         isPaused = false;
      }

      /// <inheritdoc />
      public override void Stop()
      {
         // playback is cleared first because the threads hold it by ref. The coroutines then leave
         // their wait loops and run their cleanup on the next frame.
         playback = false;

         if (existsSource)
         {
            Source.Stop();
            Source.clip = null;
         }

         stopped = true;
      }

      /// <inheritdoc />
      public override void Restart()
      {
         Stop();

         if (!Helper.isEditorMode)
         {
            // Play runs after Constants.INVOKE_DELAY instead of at once. By then Source is no
            // longer playing, so playOrCache takes its loading path.
            Invoke("Play", Constants.INVOKE_DELAY);
         }
      }

      /// <inheritdoc />
      public override void Mute()
      {
         isMuted = true;
      }

      /// <inheritdoc />
      public override void UnMute()
      {
         isMuted = false;
      }
      #endregion

      #region Private methods

      /// <summary>
      /// Entry point for both Play and Cache. It validates the record, updates the played lists and
      /// counters, and then chooses the decoding path and whether cached data can be used.
      /// </summary>
      private void playOrCache(bool cache = false)
      {
         if (Helper.isSupportedPlatform)
         {
            // The load path runs only with an AudioSource that is not playing. Otherwise,
            // including when no source exists, the else branch restarts instead, but only outside
            // cache mode.
            if (existsSource && !Source.isPlaying)
            {
               // A record needs either a file path or a clip. With neither, the error is raised
               // and nothing is loaded.
               if (Record == null || (string.IsNullOrEmpty(Record.FilePath) && Record.Clip == null))
               {
                  errorMessage = "'Record', 'FilePath' or 'Clip' is null! Please add a valid record before calling 'Play()'!";
                  onErrorInfo(Record, errorMessage);
                  Debug.LogError(errorMessage, this);
               }
               else
               {
                  if (!PlayedRecords.Contains(Record))
                  {
                     PlayedRecords.Add(Record);
                  }

                  if (!Context.AllPlayedRecords.Contains(Record))
                  {
                     Context.AllPlayedRecords.Add(Record);
                  }
                  else
                  {
                     // Contains and IndexOf compare with the record's Equals, so an equal record
                     // already in the global list replaces Record and carries over the metadata
                     // stored on it.
                     Record = Context.AllPlayedRecords[Context.AllPlayedRecords.IndexOf(Record)];
                  }

                  // Rewinds the source and clears pause before any new coroutine starts. The
                  // record counter grows in cache mode too.
                  Source.timeSamples = 0;

                  isPaused = false;
                  Context.TotalRecordsPlayed++;

                  // The internal decoders are used only for records without their own clip, and
                  // only when the format matches a forced codec. Other formats and clip records go
                  // to the Unity path below.
                  if (Record.Clip == null)
                  {
                     if (Record.Format == AudioFormat.MP3 && ForceInternalMP3Codec)
                     {
                        // Cached bytes are played directly. In cache mode nothing further happens
                        // because the data is already cached.
                        byte[] data = GlobalCache.Instance.GetData(Record.FilePath);

                        if (data != null)
                        {
                           if (Util.Config.DEBUG)
                           {
                              Debug.Log("Data CACHED: " + Record.FilePath, this);
                           }

                           Context.NumberOfCachedData++;
                           if (!cache)
                              ctPlayWithData(data);
                        }
                        else
                        {
                           if (Util.Config.DEBUG)
                           {
                              Debug.Log("Data NOT cached: " + Record.FilePath, this);
                           }

                           Context.NumberOfNonCachedData++;
                           // Not cached: ctPlay downloads the file and, in cache mode, stores it
                           // without playing.
                           ctPlay(cache);
                        }

                        // Returns so the Unity clip path below is not also started for the same
                        // record.
                        return;
                     }

                     if (Record.Format == AudioFormat.OGG && ForceInternalOGGCodec)
                     {
                        byte[] data = GlobalCache.Instance.GetData(Record.FilePath);

                        if (data != null)
                        {
                           if (Util.Config.DEBUG)
                           {
                              Debug.Log("Data CACHED: " + Record.FilePath, this);
                           }

                           Context.NumberOfCachedData++;
                           if (!cache)
                              ctPlayWithData(data);
                        }
                        else
                        {
                           if (Util.Config.DEBUG)
                           {
                              Debug.Log("Data NOT cached: " + Record.FilePath, this);
                           }

                           Context.NumberOfNonCachedData++;
                           ctPlay(cache);
                        }

                        return;
                     }
                  }

                  // Unity path: a clip from GlobalCache is played directly, and otherwise
                  // unityPlay downloads and decodes it through Unity.
                  if (Record.Clip == null)
                  {
                     AudioClip clip = GlobalCache.Instance.GetClip(Record.FilePath);

                     if (clip != null)
                     {
                        if (Util.Config.DEBUG)
                           Debug.Log("Clip CACHED: " + Record.FilePath, this);
                        Context.NumberOfCachedClips++;
                        if (!cache)
                           unityPlayWithClip(clip);
                     }
                     else
                     {
                        if (Util.Config.DEBUG)
                        {
                           Debug.Log("Clip NOT cached: " + Record.FilePath, this);
                        }

                        Context.NumberOfNonCachedClips++;
                        unityPlay(cache);
                     }
                  }
                  else
                  {
                     if (Util.Config.DEBUG)
                     {
                        Debug.Log("Clip: " + Record.Clip, this);
                     }

                     // A record carrying its own clip is played as it is. In cache mode nothing is
                     // done for it.
                     if (!cache)
                        unityPlayWithClip(Record.Clip);
                  }
               }
            }
            else
            {
               if (Util.Config.DEBUG)
               {
                  Debug.Log("Restart: " + Record, this);
               }

               if (!cache)
                  Restart();
            }
         }
         else
         {
            logUnsupportedPlatform();
         }
      }

      private void logUnsupportedPlatform()
      {
         errorMessage = "'DJ' is not supported on the current platform!";
         Debug.LogWarning(errorMessage, this);
         onErrorInfo(Record, errorMessage);
      }

      /// <summary>Log a data error, either decoder failure or stream underrun.</summary>
      private void logDataError(Exception ex)
      {
         // Called from readPCMData on Unity's audio thread. It only sets the flags, so
         // ctPlayAudio's wait loop ends on the next frame and its finally block raises
         // onErrorInfo.
         error = true;
         errorMessage = $"{Record}{Environment.NewLine}Could not read audio after {BaseHelper.FormatSecondsToHourMinSec(Elapsed)}! This is typically a sign of a buffer underun:{Environment.NewLine}{ex}";
         Debug.LogError(errorMessage, this);
         playback = false;
      }

      /// <summary>Calculate the elapsed time of the AudioSource in seconds.</summary>
      private float elapsedDuration()
      {
         // Returns seconds from the active decoder, or from the clip's sample position divided by
         // its frequency (44100 if that is 0). For example, 88,200 samples at 44100 Hz gives 2 s.
         float elapsed = 0;

         if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
         {
            if (Codec == AudioCodec.MP3_NLayer)
            {
               if (nLayerReader != null)
               {
                  elapsed = (float)nLayerReader.Time.TotalSeconds;
               }
            }
            else if (Codec == AudioCodec.OGG_NVorbis)
            {
               if (nVorbisReader != null)
               {
                  elapsed = (float)nVorbisReader.DecodedTime.TotalSeconds;
               }
            }
         }
         else if (existsSource && Source.clip != null)
         {
            AudioClip ac = Source.clip;
            elapsed = (float)Source.timeSamples / (ac.frequency > 0 ? ac.frequency : 44100);
         }

         return elapsed;
      }

      /// <summary>
      /// Used by waitController when a loop point is reached. It rewinds the active decoder on the
      /// decoder path and the AudioSource whenever it has a clip.
      /// </summary>
      private void resetReaderPosition()
      {
         if (ctdecoder && !Helper.isWebPlatform && !InternalCodecsReadPCM)
         {
            if (Codec == AudioCodec.MP3_NLayer)
            {
               if (nLayerReader != null)
               {
                  nLayerReader.Position = 0;
               }
            }
            else if (Codec == AudioCodec.OGG_NVorbis)
            {
               if (nVorbisReader != null)
               {
                  nVorbisReader.DecodedPosition = 0;
               }
            }
         }

         if (existsSource && Source.clip != null)
         {
            Source.timeSamples = 0;
         }
      }

      /// <summary>Reads PCM-data from a stream.</summary>
      private void readPCMData(float[] data)
      {
         if (data != null)
         {
            // Decoder data is read only while playing, not stopped and with the buffer complete.
            // Otherwise the buffer is overwritten with zeros and Unity plays silence.
            if (playback && !stopped && bufferAvailable)
            {
               if (Codec == AudioCodec.MP3_NLayer)
               {
                  if (nLayerReader != null)
                  {
                     try
                     {
                        nLayerReader.ReadSamples(data, 0, data.Length);
                     }
                     catch (System.Exception ex)
                     {
                        // Any decoder exception stops playback through logDataError instead of
                        // escaping into Unity's audio callback.
                        logDataError(ex);
                     }
                  }
               }
               else if (Codec == AudioCodec.OGG_NVorbis)
               {
                  if (nVorbisReader != null)
                  {
                     try
                     {
                        nVorbisReader.ReadSamples(data, 0, data.Length);
                     }
                     catch (System.Exception ex)
                     {
                        logDataError(ex);
                     }
                  }
               }
            }
            else
            {
               Array.Copy(new float[data.Length], 0, data, 0, data.Length);
            }

            // Capture appends every buffer handed to Unity, silence included, as bytes to
            // DataStream.
            if (CaptureDataStream && DataStream != null)
            {
               byte[] encoded = data.CTToByteArray();
               DataStream.Write(encoded, 0, encoded.Length);
            }
         }
      }

      /// <summary>
      /// Runs on the timer thread. Every 100 ms it adds wall-clock time scaled by pitch to the
      /// total play time, for example 0.1 s at pitch 2 adds 0.2 s. It ends after the sleep that
      /// follows playback being cleared.
      /// </summary>
      private void timerTask(ref bool _playback)
      {
         const int targetSleepMs = 100;
         DateTime last = System.DateTime.Now;
         float delta = 0f;

         do
         {
            DateTime cur = System.DateTime.Now;
            // Only accumulate if not buffering to avoid playTime drifting ahead during stalls.
            if (!isBuffering)
            {
               delta = (float)(cur - last).TotalSeconds * pitch;
               Context.TotalPlayTime = Context.TotalPlayTime + delta;
            }
            // last moves forward even while buffering, so a stall is dropped rather than added
            // once buffering ends.
            last = cur;

            System.Threading.Thread.Sleep(targetSleepMs);
         } while (_playback);
      }


      /// <summary>
      /// Runs on the worker thread. Each ref parameter aliases a field or a coroutine local, so
      /// flags and the stream written here are seen live by ctPlayAudio.
      /// </summary>
      private void readStream(ref Model.Record _record, ref bool _playback, ref Stream _ms, ref bool _error, ref string _errorMessage, ref bool _buffered)
      {
         try
         {
            WebRequest request = WebRequest.Create(_record.Url);

            using (WebResponse response = request.GetResponse())
            {
               using (Stream responseStream = response.GetResponseStream())
               {
                  if (responseStream != null)
                  {
                     // Reads at most ChunkSize bytes per call and appends them to the cache stream
                     // until the response ends or playback is cleared.
                     byte[] bufferChunk = new byte[ChunkSize];

                     // In cache mode onPlaybackStart was not called, so this is what ends the
                     // coroutine's wait for the download to begin.
                     _playback = true;
                     do
                     {
                        int read;

                        if ((read = responseStream.Read(bufferChunk, 0, bufferChunk.Length)) > 0)
                        {
                           // After Stop, bytes already read are dropped and the loop ends.
                           if (_playback)
                           {
                              _ms.Write(bufferChunk, 0, read);
                           }
                        }
                        else
                        {
                           break;
                        }
                     } while (_playback);

                     // A response that ends before the file size has arrived fails like a broken
                     // one, so the coroutine does not wait for bytes that never come.
                     if (_playback && _ms.Length < _record.FileSize)
                        throw new EndOfStreamException($"Only {_ms.Length} of {_record.FileSize} bytes received");
                  }
               }
            }
         }
         catch (ThreadAbortException)
         {
            Debug.LogError("Thread aborted!");
            // killWorker aborts this thread. playback is cleared so the coroutine leaves its
            // buffering loop.
            _playback = false;
         }
         catch (System.Exception ex)
         {
            // Any other failure sets the error flag and message for the coroutine, which reports
            // them in its finally block.
            _error = true;
            _errorMessage = $"{_record}{Environment.NewLine}Could not read file after {BaseHelper.FormatSecondsToHourMinSec(Elapsed)}!{Environment.NewLine}{ex}";
            Debug.LogError(_errorMessage, this);

            _playback = false;
         }

         // Marks the download as finished, whether it ended normally or failed.
         _buffered = true;
      }

      private static AudioType determineAudioType(AudioFormat audioFormat)
      {
         // Maps the record's format to the type Unity's multimedia request expects. Any other
         // format yields UNKNOWN, which unityPlayAudio reports as having no decoder.
         AudioType result = AudioType.UNKNOWN;

         switch (audioFormat)
         {
            case AudioFormat.MP3:
               result = AudioType.MPEG;
               break;
            case AudioFormat.OGG:
               result = AudioType.OGGVORBIS;
               break;
            case AudioFormat.XM:
               result = AudioType.XM;
               break;
            case AudioFormat.IT:
               result = AudioType.IT;
               break;
            case AudioFormat.MOD:
               result = AudioType.MOD;
               break;
            case AudioFormat.S3M:
               result = AudioType.S3M;
               break;
            case AudioFormat.WAV:
               result = AudioType.WAV;
               break;
            case AudioFormat.AIFF:
               result = AudioType.AIFF;
               break;
            default:
               Debug.LogWarning("Could not determine audio type from format: " + audioFormat);
               break;
         }

         return result;
      }

      private void ctPlay(bool cache)
      {
         ctPlayWithData(null, cache);
      }

      private void ctPlayWithData(byte[] data, bool cache = false)
      {
         // Marks the decoder path for the position members before the format is checked.
         ctdecoder = true;

         switch (Record.Format)
         {
            case AudioFormat.MP3:
               // ctPlayAudio handles only MP3_NLayer and OGG_NVorbis, and any other codec chosen
               // here reaches its unsupported-codec branch.
               Codec = Helper.isWindowsPlatform && !Helper.isMacOSEditor && !Helper.isLinuxEditor ? Constants.DEFAULT_CODEC_MP3_WINDOWS : AudioCodec.MP3_NLayer;
               break;
            case AudioFormat.OGG:
               Codec = AudioCodec.OGG_NVorbis;
               break;
            default:
               errorMessage = $"{Record}{Environment.NewLine}Audio format not supported: {Record.Format}";
               Debug.LogError(errorMessage, this);
               onErrorInfo(Record, errorMessage);
               return;
         }

         // data is null when the bytes still have to be downloaded.
         StartCoroutine(ctPlayAudio(data, cache));
      }

      private IEnumerator ctPlayAudio(byte[] data, bool cache)
      {
         // Keeps the record in a local so this run works on the same record even if Record is
         // reassigned meanwhile.
         Model.Record _record = Record;

         AudioClip ac = null;

         playback = false;
         error = false;
         errorMessage = string.Empty;

         // playback is still false here, so this only resets the stored position, or rewinds a
         // clip on the clip path.
         Position = 0f;
         int totalSamples = 0;

         stopped = false;
         if (!cache)
         {
            // onPlaybackStart sets playback to true. In cache mode playback stays false until the
            // worker sets it.
            onPlaybackStart(_record);
         }

         // All exits, including errors and Stop, go through the finally block, which disposes
         // decoders and reports errors.
         try
         {
            bool success;

            // Three sources of bytes: a streamed download on a worker thread, a whole download in
            // one request, or bytes handed in from GlobalCache.
            if (data == null)
            {
               if (Streaming)
               {
                  BufferProgress = 0f;
                  bufferAvailable = false;
                  float bufferCurrentProgress = 0f;
                  bool buffered = false;
                  // FileSize reads the size itself when it is not loaded yet, so the wait for
                  // isFileSizeLoaded below passes at once.
                  int bufferSize = (int)_record.FileSize;

                  // Adding 1024 makes up for the setter rounding down to whole KB. For example,
                  // 3,000,000 bytes becomes 3,001,024, stored as 2,930 KB (3,000,320 bytes), which
                  // is still not smaller than the file.
                  if (UseAutomaticCacheStreamSize && bufferSize > 0)
                     CacheStreamSize = bufferSize + 1024;//1024 - just to be sure :)

                  // The stream is created with the current CacheStreamSize and the configured
                  // maximum, and the using block below disposes it when this branch ends.
                  ms = new MemoryCacheStream(CacheStreamSize, Config.MAX_CACHESTREAMSIZE * 1024);

                  using (ms)
                  {
                     yield return null;
                     while (!_record.isFileSizeLoaded)
                     {
                        yield return null;
                     }

                     if (bufferSize <= 0)
                     {
                        errorMessage = "File has an invalid size: " + _record;
                        Debug.LogError(errorMessage, this);

                        error = true;
                        playback = false;
                     }
                     else if (bufferSize > CacheStreamSize)
                     {
                        errorMessage = "File is larger than the 'Cache Stream Size'! Please increase the 'Cache Stream Size' or choose another file: " + _record;
                        Debug.LogError(errorMessage, this);

                        error = true;
                        playback = false;
                     }
                     else
                     {
                        onBufferingStart(_record);
                        onBufferingProgressUpdate(_record, BufferProgress);

                        // Any previous worker or timer is aborted before a new download starts.
                        killWorker();
                        worker = new Thread(() => readStream(ref _record, ref playback, ref ms, ref error, ref errorMessage, ref buffered));
                        worker.Start();

                        do
                        {
                           // Non-cache runs pass at once because playback is already set. Cache
                           // runs wait here until readStream sets it, a Stop arrives or an error
                           // is set.
                           yield return null;
                        } while (!playback && !stopped && !error);

                        // Buffering continues until the whole file is in memory, because the
                        // decoders are created only after the full size has arrived. If the worker
                        // stops early, it reports an error and the loop ends once playback goes
                        // false.
                        do
                        {
                           // Fraction of the file received, for example 1,500,000 of 3,000,000
                           // bytes gives 0.5. Progress events are raised only when it moved by
                           // more than 0.0001.
                           BufferProgress = ms.Length / (float)bufferSize;

                           if (Mathf.Abs(BufferProgress - bufferCurrentProgress) > 0.0001f)
                           {
                              onBufferingProgressUpdate(_record, BufferProgress);
                              bufferCurrentProgress = BufferProgress;
                           }

                           yield return null;
                        } while (playback && !stopped && ms.Length < bufferSize);

                        // Reported as complete and made available even when the download ended
                        // early. The following check decides whether decoding happens.
                        BufferProgress = 1f;
                        onBufferingProgressUpdate(_record, BufferProgress);
                        bufferAvailable = true;
                        onBufferingEnd(_record);

                        if (playback && !stopped)
                        {
                           success = true;

                           // Play time from here on is counted by the timer thread, and Update
                           // stops counting while it is alive.
                           timer = new Thread(() => timerTask(ref playback));
                           timer.Start();

                           try
                           {
                              if (Codec == AudioCodec.MP3_NLayer)
                              {
                                 nLayerReader = new MpegFile(ms);
                                 _record.SampleRate = nLayerReader.SampleRate;
                                 // Sample rates outside 32 to 48 kHz are rejected, for example
                                 // 22050 Hz.
                                 if (SampleRate < 32000 || SampleRate > 48000)
                                 {
                                    error = true;
                                    playback = false;
                                    success = false;
                                    errorMessage = "Only MP3 with layer 3 specs is supported! MPEG-1 (Audio Layer III) allows the following sample rates: 32kHz, 44.1kHz and 48kHz!";
                                    Debug.LogError(errorMessage, this);
                                 }
                                 else
                                 {
                                    _record.Channels = nLayerReader.Channels;
                                    _record.Duration = (float)nLayerReader.Duration.TotalSeconds;
                                 }
                              }
                              else if (Codec == AudioCodec.OGG_NVorbis)
                              {
                                 nVorbisReader = new VorbisReader(ms, false);
                                 _record.SampleRate = nVorbisReader.SampleRate;
                                 _record.Channels = nVorbisReader.Channels;
                                 _record.Duration = (float)nVorbisReader.TotalTime.TotalSeconds;
                              }
                              else
                              {
                                 success = false;
                                 errorMessage = $"{_record}{Environment.NewLine}Unsupported codec: {Codec}";
                                 Debug.LogError(errorMessage, this);
                              }

                              // Sample count per channel for the clip, for example 180.5 s at
                              // 44100 Hz gives 7,960,050.
                              totalSamples = (int)(_record.Duration * SampleRate);
                           }
                           catch (Exception ex)
                           {
                              Debug.LogError($"{_record}{Environment.NewLine}Could not read data from file!{Environment.NewLine}{ex}", this);
                              success = false;
                           }

                           // Any failed step clears playback, so the wait loop below exits at once
                           // and the finally block reports the error.
                           if (!success)
                           {
                              error = true;
                              errorMessage = $"{_record}{Environment.NewLine}Could not play the file -> Please try another one!";
                              Debug.LogError(errorMessage, this);

                              playback = false;
                           }
                           else
                           {
                              if (Codec == AudioCodec.OGG_NVorbis)
                              {
                                 ms.Position = 0L;
                              }

                              if (!cache)
                              {
                                 if (CaptureDataStream)
                                 {
                                    // A fresh capture stream per play, filled by readPCMData as
                                    // Unity pulls data.
                                    DataStream = new MemoryCacheStream(131072, 524288);
                                 }

                                 // Streamed clip: Unity calls readPCMData for data, so the decoder
                                 // is read on demand while the source plays.
                                 ac = AudioClip.Create(_record.FilePath, totalSamples, Channels, SampleRate, true, readPCMData);
                                 Source.clip = ac;

                                 Source.Play();

                                 onAudioStart(_record);
                              }
                              else
                              {
                                 // Cache mode: clearing playback makes the wait loop exit after
                                 // one frame so the bytes are stored at once.
                                 playback = false;
                              }
                           }

                           do
                           {
                              yield return null;

                              // Once per frame: waitController loops or stops playback near the
                              // end. The loop also ends when the source no longer has an active
                              // clip.
                              waitController(_record);
                           } while (playback && !stopped && BaseHelper.hasActiveClip(Source));

                           if (success && !error)
                           {
                              // Stores the complete encoded file under its path, but only after a
                              // run without errors and only if that path is not already cached.
                              // The next playOrCache then uses the cached-bytes branch.
                              if (Caching && !GlobalCache.AudioDatas.ContainsKey(_record.FilePath))
                              {
                                 if (Util.Config.DEBUG)
                                 {
                                    Debug.Log("Adding record to data-cache: " + _record, this);
                                 }

                                 ms.Position = 0L;
                                 byte[] audioData = new byte[ms.Length];
                                 ms.Read(audioData, 0, (int)ms.Length);
                                 GlobalCache.Instance.AddData(_record.FilePath, audioData);

                                 onCached(_record);
                              }

                              if (!cache)
                              {
                                 onAudioEnd(_record);
                              }
                           }
                        }
                     }
                  }
               }
               else
               {
                  // Whole-file download used on web, WSA or with InternalCodecsReadPCM. No
                  // progress is reported until the request finishes.
                  BufferProgress = 0f;
                  bufferAvailable = false;

                  float[] pcmData = null;

                  onBufferingStart(_record);

                  using (UnityWebRequest www = UnityWebRequest.Get(Record.Url))
                  {
                     yield return www.SendWebRequest();
                     if (!(www.isHttpError || www.isNetworkError))
                     {
                        // Wraps the downloaded bytes so the decoders can read them as a stream.
                        ms = new MemoryStream(www.downloadHandler.data);
                        using (ms)
                        {
                           BufferProgress = 1f;
                           onBufferingProgressUpdate(_record, BufferProgress);
                           bufferAvailable = true;
                           onBufferingEnd(_record);

                           // playback was set by onPlaybackStart (in cache mode it is false and
                           // only stopped counts); a Stop during the download skips decoding.
                           if ((playback || cache) && !stopped)
                           {
                              success = true;
                              if (Codec == AudioCodec.MP3_NLayer)
                              {
                                 try
                                 {
                                    nLayerReader = new MpegFile(ms);
                                    _record.SampleRate = nLayerReader.SampleRate;
                                    _record.Channels = nLayerReader.Channels;
                                    _record.Duration = (float)nLayerReader.Duration.TotalSeconds;
                                 }
                                 catch (System.Exception ex)
                                 {
                                    Debug.LogError($"{_record}{Environment.NewLine}Could not read data from file with NLayer!{Environment.NewLine}{Environment.NewLine}{ex}", this);
                                    success = false;
                                 }

                                 // Same 32 to 48 kHz limit as the streaming branch. A rejected
                                 // rate skips the PCM decode.
                                 if (SampleRate < 32000 || SampleRate > 48000)
                                 {
                                    error = true;
                                    playback = false;
                                    success = false;
                                    errorMessage = "Only MP3 with layer 3 specs is supported! MPEG-1 (Audio Layer III) allows the following sample rates: 32kHz, 44.1kHz and 48kHz!";
                                    Debug.LogError(errorMessage, this);
                                 }
                                 else if (Helper.isWebPlatform)
                                 {
                                    // On web the whole file is decoded to a float array on the
                                    // main thread within this frame.
                                    readPCMNLayer(out pcmData, (int)_record.Duration);
                                 }
                                 else if (InternalCodecsReadPCM)
                                 {
                                    // With InternalCodecsReadPCM the full decode runs on its own
                                    // thread, and the coroutine polls each frame until that thread
                                    // ends. The duration is copied to a local for the lambda.
                                    int duration = (int)_record.Duration;

                                    Thread reader = new Thread(() => readPCMNLayer(out pcmData, duration));

                                    reader.Start();

                                    do
                                    {
                                       yield return null;
                                    } while (reader.IsAlive);
                                 }
                              }
                              else if (Codec == AudioCodec.OGG_NVorbis)
                              {
                                 try
                                 {
                                    nVorbisReader = new VorbisReader(ms, false);
                                    _record.SampleRate = nVorbisReader.SampleRate;
                                    _record.Channels = nVorbisReader.Channels;
                                    _record.Duration = (float)nVorbisReader.TotalTime.TotalSeconds;
                                 }
                                 catch (System.Exception ex)
                                 {
                                    Debug.LogError($"{_record}{Environment.NewLine}Could not read data from file with NVorbis!{Environment.NewLine}{Environment.NewLine}{ex}", this);
                                    success = false;
                                 }

                                 if (Helper.isWebPlatform)
                                 {
                                    readPCMNVorbis(out pcmData, (int)_record.Duration);
                                 }
                                 else if (InternalCodecsReadPCM)
                                 {
                                    int duration = (int)_record.Duration;

                                    Thread reader = new Thread(() => readPCMNVorbis(out pcmData, duration));

                                    reader.Start();

                                    do
                                    {
                                       yield return null;
                                    } while (reader.IsAlive);
                                 }
                              }
                              else
                              {
                                 success = false;
                                 errorMessage = $"{_record}{Environment.NewLine}Unsupported codec: {Codec}";
                                 Debug.LogError(errorMessage, this);
                              }

                              // Used only for streamed clips. Full decodes size the clip from the
                              // array instead.
                              totalSamples = (int)(_record.Duration * SampleRate);

                              if (!success)
                              {
                                 error = true;
                                 errorMessage = $"{_record}{Environment.NewLine}Could not play the file -> Please try another one!";
                                 Debug.LogError(errorMessage, this);
                                 playback = false;
                              }
                              else
                              {
                                 if (Codec == AudioCodec.OGG_NVorbis)
                                 {
                                    ms.Position = 0L;
                                 }

                                 if (!cache)
                                 {
                                    if (Helper.isWebPlatform || InternalCodecsReadPCM)
                                    {
                                       // Full decode: the clip length is the float count divided
                                       // by channels, for example 882,000 floats in stereo gives
                                       // 441,000 samples (10 s at 44.1 kHz), and SetData loads it
                                       // all at once.
                                       ac = AudioClip.Create(_record.FilePath, pcmData.Length / Channels, Channels, SampleRate, false);
                                       ac.SetData(pcmData, 0);
                                       yield return null;
                                    }
                                    else
                                    {
                                       if (CaptureDataStream)
                                       {
                                          DataStream = new MemoryCacheStream(131072, 524288);
                                       }

                                       // Otherwise a streamed clip is created and fed by
                                       // readPCMData, as in the streaming branch.
                                       ac = AudioClip.Create(_record.FilePath, totalSamples, Channels, SampleRate, true, readPCMData);
                                    }

                                    Source.clip = ac;

                                    Source.Play();
                                    onAudioStart(_record);
                                 }
                                 else
                                 {
                                    playback = false;
                                 }
                              }

                              do
                              {
                                 yield return null;

                                 waitController(_record);
                              } while (playback && !stopped && BaseHelper.hasActiveClip(Source));

                              if (success && !error)
                              {
                                 if (Caching && !GlobalCache.AudioDatas.ContainsKey(_record.FilePath))
                                 {
                                    if (Util.Config.DEBUG)
                                    {
                                       Debug.Log("Adding record to data-cache: " + _record, this);
                                    }

                                    ms.Position = 0L;
                                    byte[] audioData = new byte[ms.Length];
                                    ms.Read(audioData, 0, (int)ms.Length);
                                    GlobalCache.Instance.AddData(_record.FilePath, audioData);

                                    onCached(_record);
                                 }

                                 if (!cache)
                                 {
                                    onAudioEnd(_record);
                                 }
                              }
                           }
                        }
                     }
                     else
                     {
                        // HTTP or network failure: the error is set and the finally block reports
                        // it.
                        error = true;
                        errorMessage = $"{_record}{Environment.NewLine}Could not download the file: {www.error}";
                        Debug.LogError(errorMessage, this);
                     }
                  }
               }
            }
            else
            {
               // Bytes from GlobalCache are already complete, so no buffering events are raised.
               bufferAvailable = true;

               float[] pcmData = null;

               ms = new MemoryStream(data);
               using (ms)
               {
                  // This branch is reached only from playOrCache's cached-bytes path, which never
                  // runs in cache mode, so playback was set by onPlaybackStart.
                  if (playback && !stopped)
                  {
                     success = true;
                     if (Codec == AudioCodec.MP3_NLayer)
                     {
                        try
                        {
                           nLayerReader = new MpegFile(ms);
                           _record.SampleRate = nLayerReader.SampleRate;
                           _record.Channels = nLayerReader.Channels;
                           _record.Duration = (float)nLayerReader.Duration.TotalSeconds;
                        }
                        catch (System.Exception ex)
                        {
                           Debug.LogError($"{_record}{Environment.NewLine}Could not read data from file with NLayer!{Environment.NewLine}{Environment.NewLine}{ex}", this);
                           success = false;
                        }

                        // Only the lower sample-rate limit is checked for cached bytes.
                        if (SampleRate < 32000)
                        {
                           error = true;
                           playback = false;
                           success = false;
                           errorMessage = "Only MP3 with layer 3 specs is supported!";
                           Debug.LogError(errorMessage, this);
                        }
                        else if (Helper.isWebPlatform)
                        {
                           readPCMNLayer(out pcmData, (int)_record.Duration);
                        }
                        else if (InternalCodecsReadPCM)
                        {
                           int duration = (int)_record.Duration;

                           Thread reader = new Thread(() => readPCMNLayer(out pcmData, duration));

                           reader.Start();

                           do
                           {
                              yield return null;
                           } while (reader.IsAlive);
                        }
                     }
                     else if (Codec == AudioCodec.OGG_NVorbis)
                     {
                        try
                        {
                           nVorbisReader = new VorbisReader(ms, false);
                           _record.SampleRate = nVorbisReader.SampleRate;
                           _record.Channels = nVorbisReader.Channels;
                           _record.Duration = (float)nVorbisReader.TotalTime.TotalSeconds;
                        }
                        catch (System.Exception ex)
                        {
                           Debug.LogError($"{_record}{Environment.NewLine}Could not read data from file with NVorbis!{Environment.NewLine}{Environment.NewLine}{ex}", this);
                           success = false;
                        }

                        if (Helper.isWebPlatform)
                        {
                           readPCMNVorbis(out pcmData, (int)_record.Duration);
                        }
                        else if (InternalCodecsReadPCM)
                        {
                           int duration = (int)_record.Duration;

                           Thread reader = new Thread(() => readPCMNVorbis(out pcmData, duration));

                           reader.Start();

                           do
                           {
                              yield return null;
                           } while (reader.IsAlive);
                        }
                     }
                     else
                     {
                        success = false;
                        errorMessage = $"{_record}{Environment.NewLine}Unsupported codec: {Codec}";
                        Debug.LogError(errorMessage, this);
                     }

                     totalSamples = (int)(_record.Duration * SampleRate);

                     if (!success)
                     {
                        error = true;
                        errorMessage = $"{_record}{Environment.NewLine}Could not play the file -> Please try another one!";
                        Debug.LogError(errorMessage, this);
                        playback = false;
                     }
                     else
                     {
                        if (Codec == AudioCodec.OGG_NVorbis)
                        {
                           ms.Position = 0L;
                        }

                        if (Helper.isWebPlatform || InternalCodecsReadPCM)
                        {
                           ac = AudioClip.Create(_record.FilePath, pcmData.Length / Channels, Channels, SampleRate, false);
                           ac.SetData(pcmData, 0);
                           yield return null;
                        }
                        else
                        {
                           if (CaptureDataStream)
                           {
                              DataStream = new MemoryCacheStream(131072, 524288);
                           }

                           ac = AudioClip.Create(_record.FilePath, totalSamples, Channels, SampleRate, true, readPCMData);
                        }

                        Source.clip = ac;
                        Source.Play();
                        onAudioStart(_record);
                     }

                     do
                     {
                        yield return null;

                        waitController(_record);
                     } while (playback && !stopped && BaseHelper.hasActiveClip(Source));

                     // No caching step here, since the bytes came from the cache.
                     if (success && !error)
                     {
                        onAudioEnd(_record);
                     }
                  }
               }
            }
         }
         finally
         {
            // Stop runs first and detaches the clip from the source before the clip is destroyed.
            Stop();

            if (ac != null)
            {
               Destroy(ac);
            }

            // Only the decoder that matches Codec is disposed and nulled.
            if (Codec == AudioCodec.MP3_NLayer)
            {
               if (nLayerReader != null)
               {
                  nLayerReader.Dispose();
                  nLayerReader = null;
               }
            }
            else if (Codec == AudioCodec.OGG_NVorbis)
            {
               if (nVorbisReader != null)
               {
                  nVorbisReader.Dispose();
                  nVorbisReader = null;
               }
            }

            // Nulled as well, so the audio thread stops writing into the disposed stream.
            if (DataStream != null)
            {
               DataStream.Dispose();
               DataStream = null;
            }

            // Errors from any step, thread or callback are reported here once with the last
            // message.
            if (error)
            {
               onErrorInfo(_record, errorMessage);
            }

            if (!cache)
            {
               onPlaybackEnd(_record);
            }

            // Covers cache mode, where onPlaybackEnd is not called to reset these flags.
            playback = false;
            stopped = true;
         }
      }

      private void waitController(Model.Record _record)
      {
         // Fires within 128 samples of the end. For example, with 441,000 samples it fires at
         // 440,872 or later.
         if (isPlayback && SamplePosition >= Samples - 128)
         {
            if (isLoop)
            {
               // handle looping
               onLoopPositionReached(_record);

               // Looping: raises the loop event and rewinds both decoder and source, so playback
               // continues from the start.
               resetReaderPosition();
            }
            else
            {
               // Not looping: after Stop, playback is false, so setting Position only stores 1 for
               // the idle getter.
               Stop();
               Position = 1f;
            }
         }
      }

      private void readPCMNLayer(out float[] pcmData, int duration)
      {
         pcmData = null;

         if (nLayerReader != null)
         {
            // The buffer size is whole seconds times rate times channels plus a 256-float reserve.
            // The callers cast the duration to int, which drops the fractional second, so one
            // second more is taken to decode the tail as well. For example, 10.5 s at 44100 Hz in
            // stereo gives 970,456 floats.
            int count = (duration + 1) * SampleRate * Channels + sampleReserve;
            float[] tmpData = new float[count];
            // numRead is the number of floats actually decoded, and the result is trimmed to
            // exactly that length.
            int numRead = nLayerReader.ReadSamples(tmpData, 0, count);
            pcmData = new float[numRead];
            Array.Copy(tmpData, 0, pcmData, 0, numRead);

            writeDataStream(pcmData);
         }
      }

      private void readPCMNAudio(out float[] pcmData, int duration)
      {
         pcmData = null;
      }

      private void readPCMNVorbis(out float[] pcmData, int duration)
      {
         pcmData = null;

         if (nVorbisReader != null)
         {
            // Same sizing as readPCMNLayer, for example 3.9 s at 48000 Hz in mono gives 4 × 48000
            // + 256 = 192,256 floats.
            int count = (duration + 1) * SampleRate * Channels + sampleReserve;
            float[] tmpData = new float[count];
            int numRead = nVorbisReader.ReadSamples(tmpData, 0, count);
            pcmData = new float[numRead];
            Array.Copy(tmpData, 0, pcmData, 0, numRead);

            writeDataStream(pcmData);
         }
      }

      /// <summary>
      /// Full decodes replace DataStream with the whole PCM array as bytes, 4 per float, so 970,456
      /// floats become 3,881,824 bytes.
      /// </summary>
      private void writeDataStream(float[] pcmData)
      {
         if (CaptureDataStream)
         {
            DataStream = new MemoryStream(pcmData.CTToByteArray());
         }
      }

      private void unityPlay(bool cache)
      {
         unityPlayWithClip(null, cache);
      }

      private void unityPlayWithClip(AudioClip clip, bool cache = false)
      {
         // Marks the Unity path, so position, elapsed and sample members use Source.timeSamples.
         ctdecoder = false;

         StartCoroutine(unityPlayAudio(clip, cache));
      }

      private IEnumerator unityPlayAudio(AudioClip clip, bool cache)
      {
         Model.Record _record = Record;
         // playback is set directly here, not only through onPlaybackStart, so cache runs also
         // pass the checks below.
         Codec = AudioCodec.FMOD;
         Position = 0.0f;

         stopped = false;
         playback = true;

         if (!cache)
         {
            onPlaybackStart(_record);
         }

         // clip is null when the record has to be downloaded and decoded by Unity.
         Source.clip = clip;

         if (Source.clip == null)
         {
            bufferAvailable = false;

            onBufferingStart(_record);

            AudioType at = determineAudioType(_record.Format);

            if (at != AudioType.UNKNOWN)
            {
               // Unity downloads and decodes the file itself with the audio type derived from the
               // record's format.
               using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(_record.Url, at))
               {
                  yield return www.SendWebRequest();
                  if (!(www.isHttpError || www.isNetworkError))
                  {
                     AudioClip ac = DownloadHandlerAudioClip.GetContent(www);
                     // Yields each frame while the clip is still loading its data.
                     do
                     {
                        yield return ac;
                     } while (ac != null && ac.loadState == AudioDataLoadState.Loading);

                     BufferProgress = 1f;
                     onBufferingProgressUpdate(_record, BufferProgress);

                     if (ac != null && ac.loadState == AudioDataLoadState.Loaded)
                     {
                        ac.name = _record.Name;
                        Source.clip = ac;
                        yield return null;

                        bufferAvailable = true;
                        // The record's duration is taken from the decoded clip.
                        _record.Duration = Source.clip.length;

                        onBufferingEnd(_record);

                        // Caches the loaded clip under its path unless that path is already
                        // cached.
                        if (Caching && !GlobalCache.Clips.ContainsKey(_record.FilePath))
                        {
                           if (Util.Config.DEBUG)
                           {
                              Debug.Log("Adding record to clips-cache: " + _record, this);
                           }

                           GlobalCache.Instance.AddClip(_record.FilePath, ac);

                           onCached(_record);
                        }

                        if (!cache)
                        {
                           Source.Play();

                           onAudioStart(_record);
                        }
                        else
                        {
                           // Cache mode: clearing playback ends the wait loop after the next
                           // frames without playing.
                           playback = false;
                        }

                        yield return null;

                        do
                        {
                           yield return null;

                           // Raises the loop event while looping inside the last 1024 samples of
                           // the clip.
                           if (playback && Source.clip != null && Source.timeSamples > Source.clip.samples - 1024 && isLoop)
                              onLoopPositionReached(_record);
                        } while (playback && !stopped && BaseHelper.hasActiveClip(Source));

                        // On a natural end, this sets the position just short of the end while the
                        // clip is still assigned. The stored 0.999999 is then what the idle getter
                        // returns.
                        if (!stopped)
                           Position = 0.999999f;
                        Stop();

                        // A downloaded clip is destroyed only when caching is off, because
                        // GlobalCache keeps the clip otherwise.
                        if (!Caching && ac != null)
                        {
                           Destroy(ac);
                        }

                        if (!cache)
                        {
                           onAudioEnd(_record);
                        }
                     }
                     else
                     {
                        // The message includes the clip's load state, or "fail" when no clip was
                        // produced.
                        errorMessage = $"Could not load the record: {_record} ({(ac == null ? "fail" : ac.loadState.ToString())})";
                        Debug.LogError(errorMessage, this);
                        onErrorInfo(_record, errorMessage);
                     }
                  }
                  else
                  {
                     errorMessage = $"Could not play the record: {_record} ({www.error})";
                     Debug.LogError(errorMessage, this);
                     onErrorInfo(_record, errorMessage);
                  }
               }
            }
            else
            {
               errorMessage = $"Could not play record because there is no valid decoder available: {_record}";
               Debug.LogError(errorMessage, this);
               onErrorInfo(_record, errorMessage);
            }
         }
         else
         {
            // A clip passed in, from the record or from GlobalCache, plays at once and is not
            // destroyed afterwards.
            bufferAvailable = true;
            Source.Play();

            onAudioStart(_record);

            yield return null;

            do
            {
               yield return null;
            } while (playback && !stopped && BaseHelper.hasActiveClip(Source));

            if (!stopped)
               Position = 0.999999f;
            Stop();

            onAudioEnd(_record);
         }

         // Runs after every branch, including failures. The flags are reset so the next Play
         // starts cleanly.
         if (!cache)
         {
            onPlaybackEnd(_record);
         }

         playback = false;
         stopped = true;
      }

      /// <summary>
      /// Aborts the worker and timer threads when they are alive. readStream catches the abort and
      /// clears playback.
      /// </summary>
      protected void killWorker()
      {
         // stop the worker and timer threads if they are still running
         if (worker?.IsAlive == true)
         {
            if (BaseConstants.DEV_DEBUG)
               Debug.Log("Killing worker", this);

            worker.Abort();
         }
         if (timer?.IsAlive == true)
         {
            if (BaseConstants.DEV_DEBUG)
               Debug.Log("Killing timer", this);

            timer.Abort();
         }
      }

      #endregion

      /// <inheritdoc />
      public override string ToString()
      {
         // Lists only configuration, not playback state. Values come from the property getters, so
         // platform rules show, for example ForceInternalMP3Codec reads true on desktop.
         StringBuilder result = new StringBuilder();
         result.Append(GetType().Name);
         result.Append(BaseConstants.TEXT_TOSTRING_START);
         result.Append(nameof(Record));
         result.Append("='");
         result.Append(Record);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(PlayOnStart));
         result.Append("='");
         result.Append(PlayOnStart);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(Delay));
         result.Append("='");
         result.Append(Delay);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(HandleFocus));
         result.Append("='");
         result.Append(HandleFocus);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(Caching));
         result.Append("='");
         result.Append(Caching);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(ChunkSize));
         result.Append("='");
         result.Append(ChunkSize);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(CacheStreamSize));
         result.Append("='");
         result.Append(CacheStreamSize);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(CaptureDataStream));
         result.Append("='");
         result.Append(CaptureDataStream);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(ForceInternalMP3Codec));
         result.Append("='");
         result.Append(ForceInternalMP3Codec);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(ForceInternalOGGCodec));
         result.Append("='");
         result.Append(ForceInternalOGGCodec);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER);
         result.Append(nameof(InternalCodecsReadPCM));
         result.Append("='");
         result.Append(InternalCodecsReadPCM);
         result.Append(BaseConstants.TEXT_TOSTRING_DELIMITER_END);
         result.Append(BaseConstants.TEXT_TOSTRING_END);
         result.Append("}");

         return result.ToString();
      }

      #region Overridden methods

      protected override void onPlaybackStart(Model.Record _record)
      {
         // Sets the flags before the base raises the start event. playCounter is paired with the
         // decrement in onPlaybackEnd.
         playback = true;
         stopped = false;

         playCounter++;

         base.onPlaybackStart(_record);
      }


      protected override void onPlaybackEnd(Model.Record _record)
      {
         // Clears playback and sets stopped, which ends thread loops and makes readPCMData output
         // silence.
         playback = false;
         stopped = true;

         playCounter--;

         base.onPlaybackEnd(_record);
      }


      protected override void onAudioStart(Model.Record _record)
      {
         // isAudioPlaying gates Update's play-time counting and editor record refresh.
         // audioCounter pairs with the decrement in onAudioEnd.
         isAudioPlaying = true;

         audioCounter++;

         base.onAudioStart(_record);
      }


      protected override void onAudioEnd(Model.Record _record)
      {
         isAudioPlaying = false;

         audioCounter--;

         base.onAudioEnd(_record);
      }

      protected virtual void onCached(Model.Record _record)
      {
         // Logs in debug builds, then raises the C# OnCached event for subscribers.
         if (Util.Config.DEBUG)
         {
            Debug.Log("onCached: " + _record, this);
         }

         OnCached?.Invoke(_record);
      }

      #endregion
   }
}
