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
    /// Times in seconds, scales as factors, opacity from 0 to 1.
    /// </summary>
    [Serializable]
    public class SubliminalSettings
    {
        public float StayMin;
        public float StayMax;
        public float ScaleMin;
        public float ScaleMax;
        public float FadeInTime;
        public float FadeOutTime;
        public float MaxOpacity;
        public float Interval;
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
