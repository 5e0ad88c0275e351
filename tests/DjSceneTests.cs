/*
 * Plays a folder holding one MP3, one OGG and one WAV tone through the dj scene, and checks that
 * each ends once, in file order, before the scene asks to quit.
 */
using System.Collections.Generic;
using System.IO;
using Crosstales.DJ;
using UnityEngine;
using Xunit;

public class DjSceneTests
{
    [Fact]
    public void PlaysTheRecordsOfAFolderInTurnThenQuits()
    {
        string music = Dj.Music("tone.mp3", "tone.ogg", "tone.wav");
        Turntable tt = Dj.Start(music);
        var played = new List<string>();
        tt.OnAudioEnded.AddListener(r => played.Add(Path.GetFileName(r.FilePath)));
        Dj.Until(() => EngineLoop.QuitRequested);
        Assert.Equal(new[] { "tone.mp3", "tone.ogg", "tone.wav" }, played);
    }
}
