using System;

/// <summary>
/// The core of a session file (.mmmcore), the first object in it. Version 1 files (formatVersion 1)
/// carry a SessionAddendumV1 right after it; older files end here.
/// </summary>
[Serializable]
public class Session
{
    public string Name;
    public string Description;
    public string HypnoticEffect;

    public int formatVersion;

    //pointer traits
    public AudioFile audiofile;
    public TextSubliminals textSubliminals;

    public bool IsLooping;

    //Mindsync Settings
    public MindSyncSettings mindSyncSettings;

    //Subliminal Settings
    public SubliminalSettings TextSubliminalsSettings;
    public SubliminalSettings ImageSubliminalsSettings;

    //The Script
    public string textScript;

    public bool ContainsIconPng;
    public byte[] IconData; //PNG

    /// <summary>
    /// The audio file's name, relative to the session's asset folder.
    /// </summary>
    [Serializable]
    public class AudioFile
    {
        public string Path;
    }

    [Serializable]
    public class TextSubliminals
    {
        public string Subliminals;
    }

    /// <summary>
    /// Times in seconds, scales as factors, opacity from 0 to 1. New settings (the session maker makes
    /// them with the first subliminals) start valid: 0 < min <= max.
    /// </summary>
    [Serializable]
    public class SubliminalSettings
    {
        public float StayMin = 0.1f;
        public float StayMax = 0.3f;
        public float ScaleMin = 0.8f;
        public float ScaleMax = 1.2f;
        public float FadeInTime = 0.05f;
        public float FadeOutTime = 0.05f;
        public float MaxOpacity = 0.3f;
        public float Interval = 5f;
    }

    /// <summary>
    /// Frequencies in Hertz, times in seconds. CustomLength is the session's length when it has
    /// neither audio nor a script.
    /// </summary>
    [Serializable]
    public class MindSyncSettings
    {
        public bool UseBinauralBeats;
        public bool UseIsochronicTones;
        public bool UseSlowStrobe;
        public bool ShouldOscillateInTrance;

        public float WakeFrequency;
        public float TranceFrequency;
        public float BringDownTime;
        public float OscillationFrequencyRange;
        public float OscillationTime;
        public float WakeUpTime;
        public float BinauralBaseFrequency;
        public float CustomLength;
    }
}
