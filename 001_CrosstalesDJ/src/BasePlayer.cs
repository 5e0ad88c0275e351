using System;
using System.Collections.Generic;
using System.IO;
using Crosstales.DJ.Model.Enum;
using UnityEngine;

namespace Crosstales.DJ
{
   /// <summary>Base class for the players: the playback interface and the events of a player.</summary>
   public abstract class BasePlayer : MonoBehaviour
   {
      #region Variables

      /// <summary>Number of playbacks running on this player.</summary>
      protected int playCounter;

      /// <summary>Number of audios running on this player.</summary>
      protected int audioCounter;

      #endregion


      #region Properties

      /// <summary>Record of the player.</summary>
      public abstract Model.Record Record { get; set; }

      /// <summary>Starts and stops the player depending on the focus and running state.</summary>
      public abstract bool HandleFocus { get; set; }

      /// <summary>Caches the records if possible on/off.</summary>
      public abstract bool Caching { get; set; }

      /// <summary>Enable or disable the streaming of audio files.</summary>
      public abstract bool Streaming { get; set; }

      /// <summary>Size of the streaming-chunk in bytes.</summary>
      public abstract int ChunkSize { get; set; }

      /// <summary>Size of the cache stream in bytes.</summary>
      public abstract int CacheStreamSize { get; set; }

      /// <summary>Capture the decoded PCM-stream of the player into 'DataStream'.</summary>
      public abstract bool CaptureDataStream { get; set; }

      /// <summary>Force the internal MP3 codec.</summary>
      public abstract bool ForceInternalMP3Codec { get; set; }

      /// <summary>Force the internal OGG codec.</summary>
      public abstract bool ForceInternalOGGCodec { get; set; }

      /// <summary>Loop the record on/off.</summary>
      public abstract bool isLoop { get; set; }

      /// <summary>AudioSource of the player.</summary>
      public abstract AudioSource Source { get; protected set; }

      /// <summary>Position of the record as fraction (0-1).</summary>
      public abstract float Position { get; set; }

      /// <summary>Position of the record in samples (per channel).</summary>
      public abstract int SamplePosition { get; set; }

      /// <summary>Elapsed time of the record in seconds.</summary>
      public abstract float Elapsed { get; set; }

      /// <summary>Duration of the record in seconds.</summary>
      public abstract float Duration { get; }

      /// <summary>Number of samples (per channel) of the record.</summary>
      public abstract int Samples { get; }

      /// <summary>Number of channels of the record.</summary>
      public abstract int Channels { get; }

      /// <summary>Sample rate of the record.</summary>
      public abstract int SampleRate { get; }

      /// <summary>Codec of the current record.</summary>
      public abstract AudioCodec Codec { get; protected set; }

      /// <summary>Buffer progress (0-1).</summary>
      public abstract float BufferProgress { get; protected set; }

      /// <summary>Is the player in playback (from the start to the end of a playback)?</summary>
      public abstract bool isPlayback { get; }

      /// <summary>Is the audio of the player playing?</summary>
      public abstract bool isAudioPlaying { get; protected set; }

      /// <summary>Is the player buffering?</summary>
      public abstract bool isBuffering { get; }

      /// <summary>Pause the player on/off.</summary>
      public abstract bool isPaused { get; set; }

      /// <summary>Captured PCM-stream of the player (floats as bytes, see 'CaptureDataStream').</summary>
      public abstract Stream DataStream { get; protected set; }

      /// <summary>Volume of the player.</summary>
      public abstract float Volume { get; set; }

      /// <summary>Pitch of the player.</summary>
      public abstract float Pitch { get; set; }

      /// <summary>Stereo pan of the player (-1 left to 1 right).</summary>
      public abstract float StereoPan { get; set; }

      /// <summary>Mute the player on/off.</summary>
      public abstract bool isMuted { get; set; }

      /// <summary>Records played by this player.</summary>
      public abstract List<Model.Record> PlayedRecords { get; }

      #endregion


      #region Events

      /// <summary>An event triggered whenever the player starts buffering.</summary>
      public event Action<Model.Record> OnBufferingStarted;

      /// <summary>An event triggered whenever the buffer progress changes (0-1).</summary>
      public event Action<Model.Record, float> OnBufferingProgressUpdated;

      /// <summary>An event triggered whenever the player ends buffering.</summary>
      public event Action<Model.Record> OnBufferingEnded;

      /// <summary>An event triggered on every frame the audio plays, with the elapsed time in seconds.</summary>
      public event Action<Model.Record, float> OnAudioPlayTimeUpdated;

      /// <summary>An event triggered whenever a looped record reaches its end.</summary>
      public event Action<Model.Record> OnLoopPositionReached;

      protected abstract PlaybackStartEvent onPlaybackStarted { get; }

      protected abstract PlaybackEndEvent onPlaybackEnded { get; }

      protected abstract AudioStartEvent onAudioStarted { get; }

      protected abstract AudioEndEvent onAudioEnded { get; }

      protected abstract ErrorEvent onError { get; }

      #endregion


      #region Public methods

      /// <summary>Plays the record.</summary>
      public abstract void Play();

      /// <summary>Plays the next record.</summary>
      public abstract void Next();

      /// <summary>Plays the previous record.</summary>
      public abstract void Previous();

      /// <summary>Pauses the player.</summary>
      public abstract void Pause();

      /// <summary>Resumes the paused player.</summary>
      public abstract void UnPause();

      /// <summary>Stops the player.</summary>
      public abstract void Stop();

      /// <summary>Restarts the player.</summary>
      public abstract void Restart();

      /// <summary>Mutes the player.</summary>
      public abstract void Mute();

      /// <summary>Unmutes the player.</summary>
      public abstract void UnMute();

      #endregion


      #region Event-trigger methods

      protected virtual void onPlaybackStart(Model.Record record)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onPlaybackStart: " + record, this);

         onPlaybackStarted?.Invoke(record);
      }

      protected virtual void onPlaybackEnd(Model.Record record)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onPlaybackEnd: " + record, this);

         onPlaybackEnded?.Invoke(record);
      }

      protected virtual void onAudioStart(Model.Record record)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onAudioStart: " + record, this);

         onAudioStarted?.Invoke(record);
      }

      protected virtual void onAudioEnd(Model.Record record)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onAudioEnd: " + record, this);

         onAudioEnded?.Invoke(record);
      }

      protected void onErrorInfo(Model.Record record, string info)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onErrorInfo: " + record + " - " + info, this);

         onError?.Invoke(record, info);
      }

      protected void onBufferingStart(Model.Record record)
      {
         OnBufferingStarted?.Invoke(record);
      }

      protected void onBufferingProgressUpdate(Model.Record record, float progress)
      {
         OnBufferingProgressUpdated?.Invoke(record, progress);
      }

      protected void onBufferingEnd(Model.Record record)
      {
         OnBufferingEnded?.Invoke(record);
      }

      protected void onAudioPlayTimeUpdate(Model.Record record, float playtime)
      {
         OnAudioPlayTimeUpdated?.Invoke(record, playtime);
      }

      protected void onLoopPositionReached(Model.Record record)
      {
         OnLoopPositionReached?.Invoke(record);
      }

      #endregion
   }
}
