using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Crosstales.DJ;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests
{
    static Session.MindSyncSettings Tones(bool binaural, bool isochronic, bool strobe)
    {
        return new Session.MindSyncSettings { UseBinauralBeats = binaural, UseIsochronicTones = isochronic, UseSlowStrobe = strobe, WakeFrequency = 10, TranceFrequency = 10, BringDownTime = 1, WakeUpTime = 1, BinauralBaseFrequency = 200 };
    }

    // a new data folder (the device's output goes to out.wav there) with the session in its library:
    // test.mmmcore, with 1 s of 440 Hz as its audio and with a picture and a text file as its
    // subliminal pictures when asked for
    static string Library(Session session, bool audio = false, bool pictures = false)
    {
        Dj.Dir = Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("AUDIO_OUT", Dj.Dir + "/out.wav");
        string library = Dj.Dir + "/.v1Sessions";
        Directory.CreateDirectory(library + "/test/sublimpics");
        if (audio)
        {
            Dj.Tone(library + "/test/tone.wav");
            session.audiofile = new Session.AudioFile { Path = "tone.wav" };
        }
        if (pictures)
        {
            File.WriteAllBytes(library + "/test/sublimpics/eye.png", new Texture2D(3, 3).EncodeToPNG());
            File.WriteAllText(library + "/test/sublimpics/notes.txt", "not a picture");
        }
        session.formatVersion = 1;
        using (FileStream file = File.Create(library + "/test.mmmcore"))
        {
            var bf = new BinaryFormatter();
            bf.Serialize(file, session);
            bf.Serialize(file, new SessionAddendumV1());
        }
        return library + "/test.mmmcore";
    }

    // the player started on the session file, as `Player.exe player FILE` does; the silent preload of
    // the audio takes its second on the wall clock
    static void PlayFile(Session session, bool audio = false, bool pictures = false)
    {
        Program.SceneArgs = new[] { Library(session, audio, pictures) };
        Play.Start("player", Dj.Dir);
        EngineLoop.RealTime = audio;
        Play.Wait(audio ? 1.1f : 0.1f);
        EngineLoop.RealTime = false;
    }

    // the hub on the data folder of the last Library, at its main menu, the health warning switched off
    static void Hub()
    {
        Play.Start("hub", Dj.Dir);
        PlayerPrefs.SetInt(SettingsUiManager.startWithWarningPrefString, 0);
        Play.Wait(0.1f);
    }

    static string Text(string path) { return Play.Find<TextMeshProUGUI>(path).text; }

    static string ScriptText() { return Object.FindObjectOfType<HypnoScriptPresenter>().GetComponentInChildren<TextMeshProUGUI>().text; }

    // runs frames until the condition holds, for a minute of the session at most
    static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 3600 && !condition(); i++) EngineLoop.RunFrame();
        Assert.True(condition());
    }

    static bool InHub() { return SceneManager.GetActiveScene().name == "hub"; }

    static bool Shown(string spiral) { return Object.FindObjectOfType<SpiralChanger>().transform.Find(spiral).gameObject.activeSelf; }

    // the largest amplitude of a channel in windows of 5 ms: a pulsing tone has windows near silence
    static float[] Envelope(int fromFrame, int toFrame, int channel)
    {
        float[] pcm = Dj.Output(fromFrame, toFrame, channel);
        return Enumerable.Range(0, pcm.Length / 240).Select(i => pcm.Skip(i * 240).Take(240).Max(Math.Abs)).ToArray();
    }

    // the frequency of a tone from its first and last rising zero crossings, to a fraction of a sample
    static double Pitch(float[] pcm)
    {
        double[] rises = Enumerable.Range(1, pcm.Length - 1).Where(i => pcm[i - 1] < 0 && pcm[i] >= 0).Select(i => i - 1 + pcm[i - 1] / (double)(pcm[i - 1] - pcm[i])).ToArray();
        return 48000 * (rises.Length - 1) / (rises.Last() - rises.First());
    }

    [Fact]
    public void PlaysASessionFileWithItsAudioScriptSpiralAndMindSync()
    {
        PlayFile(new Session { HypnoticEffect = "Fraktal", textScript = "0 | 1 | One\n1.5 | 1 | Two", mindSyncSettings = Tones(true, false, true) }, true);
        Turntable turntable = Play.Find<Turntable>("Turntable");
        Assert.False(turntable.isPlayback);
        Until(() => ScriptText() == "One");
        int start = Time.frameCount;
        Assert.True(Shown("Fraktal") && !Shown("Spiral"));
        using (FileStream file = File.OpenRead((string)Program.SceneArgs[0]))
        {
            var bf = new BinaryFormatter();
            Assert.Equal(1, ((Session)bf.Deserialize(file)).formatVersion);
            var lengths = (SessionAddendumV1)bf.Deserialize(file);
            Assert.Equal(new[] { 1f, 2.5f }, new[] { lengths.Audiolength, lengths.textscriptLength });
        }

        Play.Wait(0.5f);
        Assert.True(turntable.isPlayback);
        Image left = Play.Find<Image>("BrainSyncDown/Strobe/LeftImage2D"), right = Play.Find<Image>("BrainSyncDown/Strobe/RightImage2D");
        var seen = Enumerable.Range(0, 12).Select(i => { EngineLoop.RunFrame(); return (left.color.a, right.color.a); }).ToArray();
        Assert.Contains((0.75f, 0f), seen);
        Assert.Contains((0f, 0.75f), seen);
        Until(() => ScriptText() == "");
        Assert.InRange(Time.frameCount - start, 59, 61);
        Until(() => ScriptText() == "Two");
        Assert.InRange(Time.frameCount - start, 89, 91);

        // the audio (440 Hz) ends after 1 s; the tones go on: 200 Hz -+ 5 Hz in the two channels
        Assert.InRange(Dj.Frequency(Dj.Output(start + 10, start + 50)), 430f, 450f);
        Assert.InRange(Pitch(Dj.Output(start + 70, start + 140, 0)), 194.95, 195.05);
        Assert.InRange(Pitch(Dj.Output(start + 70, start + 140, 1)), 204.95, 205.05);
        Until(InHub);
        Assert.InRange(Time.frameCount - start, 149, 151);
    }

    [Fact]
    public void SessionLastsForItsAudioScriptOrCustomLengthThenQuitsOrLoops()
    {
        // the audio is longer than the script
        PlayFile(new Session { textScript = "0 | 0.5 | Short" }, true);
        Until(() => ScriptText() == "Short");
        int start = Time.frameCount;
        Until(InHub);
        Assert.InRange(Time.frameCount - start, 59, 61);

        // an invalid script counts for nothing, the custom length of mind sync does
        var sync = Tones(true, false, false);
        sync.CustomLength = 2;
        PlayFile(new Session { textScript = "broken", mindSyncSettings = sync });
        Until(() => Object.FindObjectOfType<Sinus>() != null);
        start = Time.frameCount;
        Until(InHub);
        Assert.InRange(Time.frameCount - start, 119, 121);

        // a looping file starts again
        PlayFile(new Session { textScript = "0 | 1 | Again", IsLooping = true });
        Until(() => ScriptText() == "Again");
        Until(() => ScriptText() == "");
        Until(() => ScriptText() == "Again");
        Play.Wait(1);
        Assert.False(InHub());

        // the hub's override loops a file that does not, and without the menu Escape quits
        Library(new Session { Name = "Test", textScript = "0 | 1 | Again" });
        Hub();
        HubTests.OpenLibrary();
        HubTests.Click(HubTests.Item + "3");
        foreach (string toggle in new[] { "Toggle_Override", "Toggle_Loop", "Toggle_NoMenu" }) HubTests.Click("Canvas/SessionInfoMenuRoot/CustomSettings/" + toggle);
        HubTests.Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Until(() => Object.FindObjectOfType<HypnoScriptPresenter>() != null && ScriptText() == "Again");
        Until(() => ScriptText() == "");
        Until(() => ScriptText() == "Again");
        Assert.Null(Object.FindObjectOfType<MenuManager>());
        Commands.Run("key Escape");
        Play.Wait(0.1f);
        Assert.True(InHub());
    }

    [Fact]
    public void PlaysTheHubsMindMassageForTheLengthOfItsStages()
    {
        Library(new Session());
        Hub();
        HubTests.OpenLibrary();
        // shorter stages than the built-in ten minutes: 14 Hz beats on 220 Hz for 2 s, then 1 s of fading out
        var stages = new List<BrainSyncSequenceStage>
        {
            new BrainSyncSequenceStage { Intensity = 1, TargetFrequency = 14, LengthInSeconds = 2, TimeToReachTarget = 0.1f, oscillationTime = -1, BaseFrequency = 220 },
            new BrainSyncSequenceStage { Intensity = 0, TargetFrequency = 14, LengthInSeconds = 1, TimeToReachTarget = 1, oscillationTime = -1, BaseFrequency = 220 },
        };
        GameObject prefab = Object.FindObjectOfType<SessionContainer>().session.mindMassagePrefab;
        typeof(MindMassage).GetField("BrainSyncSequence", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(prefab.GetComponent<MindMassage>(), stages);
        HubTests.Click(HubTests.Item + "1");
        HubTests.Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Until(() => Object.FindObjectOfType<Sinus>() != null);
        int start = Time.frameCount;
        Assert.Null(Object.FindObjectOfType<HypnoScriptPresenter>());

        // isochronic: the tone pulses; and the strobe is on
        Play.Wait(1);
        float[] envelope = Envelope(Time.frameCount - 60, Time.frameCount, 0);
        Assert.InRange(envelope.Min(), 0f, 0.01f);
        Assert.InRange(envelope.Max(), 0.045f, 0.05f);
        Assert.True(Play.Find<BlinkManager>("BrainSyncDown/Strobe").TurnedOn);
        Until(InHub);
        Assert.InRange(Time.frameCount - start, 179, 181);
    }

    [Fact]
    public void PlaysTheHardCodedSessionSceneFromTheHub()
    {
        Library(new Session());
        Hub();
        HubTests.OpenLibrary();
        HubTests.Click(HubTests.Item + "2");
        HubTests.Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Play.Wait(0.1f);
        Assert.Equal("journey", SceneManager.GetActiveScene().name);
        Assert.Equal("MainCamera", Play.Find<Transform>("PlayerRig/MainCamera/Effects").parent.name);
        Until(() => ScriptText() == "Welcome to the spiral journey");
        int start = Time.frameCount;
        Assert.True(Object.FindObjectOfType<BlinkManager>().TurnedOn);
        Until(() => ScriptText() == "Breathe slowly");
        Assert.InRange(Time.frameCount - start, 479, 481);
        // the spirals change by themselves every 6.66 s from the scene's start
        Assert.True(Shown("DreamStar"));
        Until(InHub);
        Assert.InRange(Time.frameCount - start, 659, 661);
    }

    [Fact]
    public void MenuOpensLocksRealignsChangesSpiralsClosesAndQuits()
    {
        PlayFile(new Session { HypnoticEffect = "Spiral" });
        MenuManager menu = Object.FindObjectOfType<MenuManager>();
        CanvasGroup panel = menu.MenuGameObject.GetComponent<CanvasGroup>();
        Transform effects = Play.Find<Transform>("Effects");
        Assert.Null(Commands.Find("PlayerRig/Controller/FallbackRemoteRoot"));
        Commands.Run("key Escape");
        Play.Wait(0.3f);
        Assert.InRange(panel.alpha, 0.1f, 0.99f);
        Play.Wait(0.3f);
        Assert.Equal(1f, panel.alpha);
        Assert.NotNull(Commands.Find("PlayerRig/Controller/FallbackRemoteRoot"));

        HubTests.Click("Menu/Panel/LockSpiralRow/Toggle_LockSpiral");
        Assert.Equal("MainCamera", effects.parent.name);
        Assert.Null(Commands.Find("Menu/Panel/RealignButton"));
        HubTests.Click("Menu/Panel/LockSpiralRow/Toggle_LockSpiral");
        Assert.Null(effects.parent);

        // realign: the menu dims and the hook effect plays; a press after a second places the
        // effects in front of the head, which has turned to the right meanwhile
        HubTests.Click("Menu/Panel/RealignButton");
        Assert.Equal(0.25f, panel.alpha);
        Assert.True(Play.Find<ParticleSystem>("PlayerRig/MainCamera/SpiralLockHook").isPlaying);
        Play.Find<Transform>("PlayerRig").rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        Play.Wait(1.1f);
        Commands.Run("key Space");
        Play.Wait(0.1f);
        Assert.Null(Commands.Find("Menu/Panel/TapToSetText"));
        Effects.Near(new Vector3(4, 1.2f, 0), effects.position);
        Assert.Null(effects.parent);

        HubTests.Click("Menu/Panel/NextSpiralButton");
        Assert.True(Shown("DreamStar") && !Shown("Spiral"));
        HubTests.Click("Menu/Panel/PreviousSpiralButton");
        HubTests.Click("Menu/Panel/PreviousSpiralButton");
        Assert.True(Shown("Clouds"));
        Assert.Equal("Clouds", PlayerPrefs.GetString("SpiralStyle"));

        Commands.Run("key Escape");
        Play.Wait(0.6f);
        Assert.False(menu.MenuGameObject.activeSelf);
        Commands.Run("key Escape");
        Play.Wait(0.6f);
        HubTests.Click("Menu/Panel/QuitButton");
        Play.Wait(0.1f);
        Assert.True(InHub());
    }

    [Fact]
    public void SubliminalsFlashInTurnWithinTheirSettings()
    {
        var settings = new Session.SubliminalSettings { StayMin = 0.2f, StayMax = 0.5f, ScaleMin = 1, ScaleMax = 2, FadeInTime = 0.1f, FadeOutTime = 0.2f, MaxOpacity = 0.8f, Interval = 0.5f };
        var pictureSettings = new Session.SubliminalSettings { StayMin = 1, StayMax = 1, ScaleMin = 1, ScaleMax = 1, FadeInTime = 0, FadeOutTime = 0, MaxOpacity = 1, Interval = 1 };
        PlayFile(new Session { textSubliminals = new Session.TextSubliminals { Subliminals = "calm\n\n warm \n" }, TextSubliminalsSettings = settings, ImageSubliminalsSettings = pictureSettings }, false, true);
        TextMeshProUGUI text = Object.FindObjectOfType<TextSubliminalsManager>().GetComponentInChildren<TextMeshProUGUI>();
        Image picture = Object.FindObjectOfType<PictureSubliminalManager>().GetComponentInChildren<Image>();
        var frames = new List<(string text, float alpha, float scale, string picture)>();
        for (int i = 0; i < 600; i++)
        {
            EngineLoop.RunFrame();
            frames.Add((text.text, text.color.a, text.transform.localScale.x, picture.sprite?.name));
        }

        // the flashes: runs of frames with a phrase, and the gaps between them
        var flashes = new List<(string phrase, int length, int gap)>();
        for (int i = 1, gap = 0; i < frames.Count; i++)
        {
            if (frames[i].text == "") gap++;
            else if (frames[i - 1].text == "")
            {
                int end = frames.FindIndex(i, f => f.text == "");
                if (end < 0) break;
                flashes.Add((frames[i].text, end - i, gap));
                Assert.Single(frames.Skip(i).Take(end - i).Select(f => f.scale).Distinct());
                Assert.InRange(frames[i].scale, 1f, 2f);
                Assert.Equal(0.8f, frames.Skip(i).Take(end - i).Max(f => f.alpha), 3);
                gap = 0;
                i = end - 1;
            }
        }
        Assert.True(flashes.Count >= 5);
        Assert.Equal(new[] { "calm", "warm", "calm", "warm", "calm" }, flashes.Take(5).Select(f => f.phrase));
        Assert.All(flashes, f => Assert.InRange(f.length, 29, 49));
        Assert.All(flashes.Skip(1), f => Assert.InRange(f.gap, 29, 31));
        Assert.True(frames.Where(f => f.text != "").All(f => f.alpha <= 0.8f));
        // the picture of the two files, shown for a second after each second
        int[] changes = Enumerable.Range(1, frames.Count - 1).Where(i => frames[i].picture != frames[i - 1].picture).ToArray();
        Assert.Equal(new[] { "eye.png", null, "eye.png", null }, changes.Take(4).Select(i => frames[i].picture));
        Assert.All(changes.Skip(1).Take(3).Select((c, i) => c - changes[i]), d => Assert.InRange(d, 59, 61));
    }

    [Fact]
    public void MindSyncFollowsTheFileAndTheSoundAndStrobePreferences()
    {
        // isochronic tones alone: both channels at the base tone, pulsing; no strobe
        PlayFile(new Session { mindSyncSettings = Tones(false, true, false) });
        Until(() => Object.FindObjectOfType<Sinus>() != null);
        Play.Wait(0.5f);
        Assert.Equal(Dj.Output(Time.frameCount - 20, Time.frameCount, 0), Dj.Output(Time.frameCount - 20, Time.frameCount, 1));
        Assert.InRange(Envelope(Time.frameCount - 20, Time.frameCount, 0).Min(), 0f, 0.01f);
        Assert.Null(Object.FindObjectOfType<BlinkManager>());
        // it sounds and falls silent 10 times a second, the rate of its beats
        Play.Wait(0.5f);
        float[] envelope = Envelope(Time.frameCount - 60, Time.frameCount, 0);
        Assert.InRange(Enumerable.Range(1, envelope.Length - 1).Count(i => envelope[i - 1] < 0.01f && envelope[i] >= 0.01f), 9, 11);

        // the strobe alone, on beats of 7.5 Hz: the images flip 15 times a second
        var strobe = Tones(false, false, true);
        strobe.WakeFrequency = strobe.TranceFrequency = 7.5f;
        PlayFile(new Session { mindSyncSettings = strobe });
        Until(() => Object.FindObjectOfType<BlinkManager>()?.TurnedOn == true);
        Play.Wait(0.5f);
        Image left = Play.Find<Image>("BrainSyncDown/Strobe/LeftImage2D");
        float[] alphas = Enumerable.Range(0, 240).Select(i => { EngineLoop.RunFrame(); return left.color.a; }).ToArray();
        Assert.InRange(Enumerable.Range(1, 239).Count(i => alphas[i] != alphas[i - 1]), 59, 61);

        // with sound and strobe switched off in the hub's settings, a session with all three has none
        Library(new Session { Name = "Test", textScript = "0 | 1 | Go", mindSyncSettings = Tones(true, true, true) });
        Hub();
        HubTests.Click("Canvas/MainMenuRoot/SettingsButton");
        Play.Wait(0.1f);
        HubTests.Click("Canvas/SettingsMenuRoot/Toggle_Strobe");
        HubTests.Click("Canvas/SettingsMenuRoot/Toggle_Sound");
        HubTests.Click("Canvas/SettingsMenuRoot/BackButton");
        HubTests.OpenLibrary();
        HubTests.Click(HubTests.Item + "3");
        HubTests.Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Until(() => Object.FindObjectOfType<HypnoScriptPresenter>() != null && ScriptText() == "Go");
        Play.Wait(0.5f);
        Assert.Null(Object.FindObjectOfType<Sinus>());
        Assert.Null(Object.FindObjectOfType<BlinkManager>());
        Assert.Equal(0f, Dj.Rms(Dj.Output(Time.frameCount - 20, Time.frameCount)));
    }
}
