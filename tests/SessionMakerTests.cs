// The session maker's jobs through its scene (`sessionmaker`) as the program joins it: buttons, inputs
// and tabs through the player's commands, the file dialog answered directly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using TMPro;
using TorradorSessionMaker;
using TorradorSessionmaker;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SessionMakerTests
{
    /// <summary>
    /// Scene path prefixes, joined with object names to form the targets of commands and lookups.
    /// </summary>
    const string Ribbon = "Canvas/Ribbon/", Info = "Canvas/Features/General/CommonInfo/", Dialog = "Canvas/Dialog/Panel/";
    const string Pictures = "Canvas/Features/Pictures/PictureSubliminals/", Script = "Canvas/Features/Script/";

    /// <summary>
    /// The folder that holds the images, WAVs and archives each test makes, set on every start.
    /// </summary>
    static string files;

    // a new start of the maker, its static state empty as in a new process, with a new session; files
    // to pick go in `files`
    static void StartWithNewSession()
    {
        // Reflection sets the EventBus instance and every non-public static field of
        // CurrentSessionModel to null, so no bus or session from an earlier test carries over.
        typeof(EventBus).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (FieldInfo field in typeof(CurrentSessionModel).GetFields(BindingFlags.NonPublic | BindingFlags.Static)) field.SetValue(null, null);
        DialogModel.Clear();
        Play.Start("sessionmaker");
        // CreateDirectory also returns an existing folder, so a leftover folder from an earlier
        // run is reused.
        files = Directory.CreateDirectory(Play.DataPath + "-files").FullName;
        Run("wait 0.1");
        // Starting from New is why each test begins with the session named NewSession1.
        Run("click " + Ribbon + "NewButton");
    }

    // a command, then a frame
    static void Run(string command)
    {
        Commands.Run(command);
        // The short wait gives the scene a frame to apply the command before anything is asserted.
        Play.Wait(0.02f);
    }

    /// <summary>
    /// Answer replaces any dialog with one that returns these paths, so it must be set before the
    /// click that opens the dialog.
    /// </summary>
    static void Pick(params string[] paths) { NativeFileDialog.Answer = dialog => paths; }

    static string Text(string path) { return Play.Find<Text>(path).text; }

    /// <summary>
    /// Falls back to a TextMeshPro input when no legacy InputField is found at the path.
    /// </summary>
    static string Input(string path) { return Play.Find<InputField>(path)?.text ?? Play.Find<TMP_InputField>(path).text; }

    static bool Enabled(string path) { return Play.Find<Button>(path).interactable; }

    static bool Shown(string path) { return Commands.Find(path) != null; }

    static string Png(string name, int width)
    {
        // A blank texture of the given width and height 2, so pictures made with different widths
        // differ in size.
        File.WriteAllBytes(files + "/" + name, new Texture2D(width, 2).EncodeToPNG());
        return files + "/" + name;
    }

    // silence, 8 kHz, 16 bit, mono
    static string Wav(string name, int seconds)
    {
        using (var w = new BinaryWriter(File.Create(files + "/" + name)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts the 36 header bytes after this field plus the data; for 3 s
            // that is 36 + 48000 = 48036.
            w.Write(36 + 16000 * seconds);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // BinaryWriter writes little-endian, so each packed value yields two 16-bit fields:
            // chunk size 16, then format 1 (PCM) with 1 channel, rate 8000, byte rate 16000, then
            // block align 2 with 16 bits per sample.
            foreach (int value in new[] { 16, 1 | 1 << 16, 8000, 16000, 2 | 16 << 16 }) w.Write(value);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(16000 * seconds);
            w.Write(new byte[16000 * seconds]);
        }
        return files + "/" + name;
    }

    // a session with a name, an icon, audio, a picture and a script, saved as files/calm.torrador
    static string SaveFullSession()
    {
        Run("type " + Info + "Name Calm");
        Pick(Png("icon.png", 3));
        Run("click Canvas/Features/General/Icon/SelectButton");
        Run("click Canvas/Features/Tabs/Audio");
        Pick(Wav("tone.wav", 3));
        Run("click Canvas/Features/Audio/SelectButton");
        Run("click Canvas/Features/Tabs/Pictures");
        Pick(Png("pic.png", 2));
        Run("click " + Pictures + "AddButton");
        Run("click Canvas/Features/Tabs/Script");
        Run("type " + Script + "Input 0 | 5 | Relax");
        // The save dialog is answered before the click, so Save As writes calm.torrador into the
        // files folder.
        Pick(files + "/calm.torrador");
        Run("click " + Ribbon + "SaveAsButton");
        return files + "/calm.torrador";
    }

    [Fact]
    public void NewSessionAsksBeforeDroppingUnsavedChanges()
    {
        StartWithNewSession();
        Assert.Equal("Torrador Session Maker (v1.0)", Text("Canvas/Title"));
        Assert.Equal("NewSession1", Input(Info + "Name"));
        Assert.Equal("\"NewSession1\"", Text("Canvas/Summary/Name"));
        // A new session has no file yet, so only Save As is enabled.
        Assert.False(Enabled(Ribbon + "SaveButton"));
        Assert.True(Enabled(Ribbon + "SaveAsButton"));

        Run("type " + Info + "Name Calm");
        Assert.True(Enabled(Ribbon + "SaveButton"));
        Assert.Equal("\"Calm\"", Text("Canvas/Summary/Name"));
        Run("click " + Ribbon + "NewButton");
        Assert.Equal("Unsaved Changes", Text(Dialog + "Title"));
        // The negative answer cancels New and keeps the edited name.
        Run("click " + Dialog + "NegativeButton");
        Assert.False(Shown(Dialog));
        Assert.Equal("Calm", Input(Info + "Name"));

        Run("click " + Ribbon + "NewButton");
        // The positive answer drops the changes, and the new session is again NewSession1.
        Run("click " + Dialog + "PositiveButton");
        Assert.Equal("NewSession1", Input(Info + "Name"));
        Run("click " + Ribbon + "NewButton"); // nothing changed since
        Assert.False(Shown(Dialog));
    }

    [Fact]
    public void SaveAsWritesTheCoreTheAddendumAndTheAssets()
    {
        StartWithNewSession();
        string saved = SaveFullSession();
        // Saving clears the unsaved state, so Save is disabled again.
        Assert.False(Enabled(Ribbon + "SaveButton"));

        string unpacked = files + "/unpacked";
        // The .torrador file is an lzip archive holding the core plus a folder named after the
        // session with its audio and pictures.
        lzip.decompress_File(saved, unpacked, null, null, null, null);
        Assert.Equal(new[] { "calm.mmmcore", "calm/sublimpics/pic.png", "calm/tone.wav" }, Directory.GetFiles(unpacked, "*", SearchOption.AllDirectories).Select(f => f.Substring(unpacked.Length + 1)).OrderBy(f => f));
        using (FileStream core = File.OpenRead(unpacked + "/calm.mmmcore"))
        {
            // The core and the addendum are read back in the order they were written, from the
            // same stream.
            var session = (Session)new BinaryFormatter().Deserialize(core);
            Assert.Equal(1, session.formatVersion);
            Assert.Equal("tone.wav", session.audiofile.Path);
            Assert.True(session.ContainsIconPng);
            Assert.NotNull(session.ImageSubliminalsSettings);
            // The 3-second WAV gives an audio length of 3 in the addendum.
            Assert.Equal(3f, ((SessionAddendumV1)new BinaryFormatter().Deserialize(core)).Audiolength);
        }

        Run("click " + Ribbon + "NewButton"); // saved: no dialog, and the new session has no icon
        Pick(files + "/new.torrador");
        Run("click " + Ribbon + "SaveAsButton");
        lzip.decompress_File(files + "/new.torrador", files + "/new", null, null, null, null);
        // The session made after the saved one is saved without an icon, so the icon does not
        // carry over to a new session.
        using (FileStream core = File.OpenRead(files + "/new/new.mmmcore")) Assert.False(((Session)new BinaryFormatter().Deserialize(core)).ContainsIconPng);
    }

    [Fact]
    public void SavedSessionImportsInTheHub()
    {
        StartWithNewSession();
        string saved = SaveFullSession();
        HubTests.StartAtMainMenu();
        Assert.Equal("calm.mmmcore", TorradorFileHandler.UnzipTemporaryFile(saved, HubTests.Library));
        Assert.Equal(new[] { "Mind Massage", "Spiral Journey", "Calm" }, HubTests.OpenLibrary().Select(i => i.session.Title));
    }

    [Fact]
    public void OpenShowsTheSessionAndSaveWritesToItsFile()
    {
        StartWithNewSession();
        string path = SaveFullSession();
        // Restarting clears the static session state, so everything shown afterwards comes from
        // the file.
        StartWithNewSession();
        Pick(path);
        Run("click " + Ribbon + "LoadButton");
        Assert.Equal("Calm", Input(Info + "Name"));
        Assert.Equal("\"Calm\"", Text("Canvas/Summary/Name"));
        Run("click Canvas/Features/Tabs/Pictures");
        Assert.Equal("pic.png", Play.Find<Image>(Pictures + "List/Item").sprite.name);
        // The pictures settings panel is shown at scale one because the loaded session holds a
        // picture.
        Assert.Equal(Vector3.one, Play.Find<Transform>("Canvas/Features/Pictures/Settings").localScale);
        Run("click Canvas/Features/Tabs/Script");
        Assert.Equal("Length of Script: 5 seconds", Play.Find<TextMeshProUGUI>(Script + "Length").text);
        // A freshly opened session counts as unchanged.
        Assert.False(Enabled(Ribbon + "SaveButton"));

        Run("click Canvas/Features/Tabs/General");
        Run("type " + Info + "Description New words");
        Assert.True(Enabled(Ribbon + "SaveButton"));
        Run("click " + Ribbon + "SaveButton");
        Assert.False(Enabled(Ribbon + "SaveButton"));
        StartWithNewSession();
        Pick(path);
        Run("click " + Ribbon + "LoadButton");
        // After a restart and a reopen, the description typed earlier is read back from the file
        // Save wrote.
        Assert.Equal("New words", Input(Info + "Description"));

        // a file holding no session makes nothing of what it holds
        HubTests.WriteForeign(files + "/foreign.torrador");
        Pick(files + "/foreign.torrador");
        Run("click " + Ribbon + "LoadButton");
        Assert.False(HubTests.Foreign.Made);
    }

    [Fact]
    public void FinalizedSessionIsShownReadOnly()
    {
        StartWithNewSession();
        // Toggling looping leaves unsaved changes, so Load first asks; the file is picked only
        // after that click, and the positive answer then opens the file dialog.
        Run("click " + Info + "LoopRow/Looping");
        Run("click " + Ribbon + "LoadButton");
        Pick("tests/data/sealed.torrador");
        Run("click " + Dialog + "PositiveButton");
        Assert.Equal("Sealed Dream", Input(Info + "Name"));
        // A finalized session opens read-only: the name cannot be edited, the tabs, loop row and
        // summary are hidden, and none of the three save buttons is enabled.
        Assert.True(Play.Find<InputField>(Info + "Name").readOnly);
        Assert.False(Shown(Info + "LoopRow"));
        Assert.False(Shown("Canvas/Features/Tabs"));
        Assert.False(Shown("Canvas/Summary"));
        Assert.False(Enabled("Canvas/Features/General/Icon/SelectButton"));
        Assert.Equal(new[] { false, false, false }, new[] { "SaveButton", "SaveAsButton", "FinalizeButton" }.Select(b => Enabled(Ribbon + b)));
    }

    [Fact]
    public void AudioIsChosenReplacedAndCleared()
    {
        StartWithNewSession();
        Run("click Canvas/Features/Tabs/Audio");
        Pick("tests/data/tone.mp3");
        Run("click Canvas/Features/Audio/SelectButton");
        Assert.Equal("tone.mp3", Text("Canvas/Features/Audio/File"));
        // The 1.045 s mp3 is shown as "1 second".
        Assert.Equal("1 second", Text("Canvas/Features/Audio/Length"));
        Pick(Wav("long.wav", 62));
        Run("click Canvas/Features/Audio/SelectButton");
        // Choosing new audio leaves only the new file in the session's temp folder.
        Assert.Equal(new[] { "long.wav" }, Directory.GetFiles(Play.DataPath + "/temp/current_session.temp").Select(Path.GetFileName));
        // 62 s is shown as "1 minute, 2 seconds", both on the tab and in the summary.
        Assert.Equal("1 minute, 2 seconds", Text("Canvas/Features/Audio/Length"));
        Assert.Equal("1 minute, 2 seconds", Text("Canvas/Summary/Length"));

        Run("click Canvas/Features/Audio/ClearButton");
        Assert.Equal("- None -", Text("Canvas/Features/Audio/File"));
        Assert.False(Enabled("Canvas/Features/Audio/ClearButton"));
        // Clearing the audio also deletes its file from the temp folder.
        Assert.Empty(Directory.GetFiles(Play.DataPath + "/temp/current_session.temp"));
    }

    [Fact]
    public void TextSubliminalsBringTheirSettings()
    {
        StartWithNewSession();
        Run("click Canvas/Features/Tabs/Subliminals");
        Transform settings = Play.Find<Transform>("Canvas/Features/Subliminals/Settings");
        // The settings panel is hidden at scale zero while there is no text.
        Assert.Equal(Vector3.zero, settings.localScale);
        // The command's backslash-n becomes a real newline in the model.
        Run("type Canvas/Features/Subliminals/TextSubliminals/Input relax\\nlet go");
        Run("submit Canvas/Features/Subliminals/TextSubliminals/Input");
        Assert.Equal("relax\nlet go", CurrentSessionModel.TextSubliminals.Subliminals);
        Assert.Equal(Vector3.one, settings.localScale);
        // The interval field shows its value of 5 once the settings appear.
        Assert.Equal("5", Input("Canvas/Features/Subliminals/Settings/Interval"));

        Pick(files + "/s.torrador");
        Run("click " + Ribbon + "SaveAsButton");
        // Editing the text after Save As makes the session unsaved again.
        Run("type Canvas/Features/Subliminals/TextSubliminals/Input breathe");
        Run("submit Canvas/Features/Subliminals/TextSubliminals/Input");
        Assert.True(Enabled(Ribbon + "SaveButton"));
    }

    [Theory]
    [InlineData("Subliminals")]
    [InlineData("Pictures")]
    public void SubliminalSettingsTakeOnlyValidValues(string tab)
    {
        StartWithNewSession();
        // A picture and a line of text are both added so that both settings panels are visible.
        Run("click Canvas/Features/Tabs/Pictures");
        Pick(Png("pic.png", 2));
        Run("click " + Pictures + "AddButton");
        Run("click Canvas/Features/Tabs/Subliminals");
        Run("type Canvas/Features/Subliminals/TextSubliminals/Input relax");
        Run("submit Canvas/Features/Subliminals/TextSubliminals/Input");
        Run("click Canvas/Features/Tabs/" + tab);
        string panel = "Canvas/Features/" + tab + "/Settings/";
        Session.SubliminalSettings model = tab == "Pictures" ? CurrentSessionModel.ImageSubliminalsSettings : CurrentSessionModel.TextSubliminalSettings;

        // Each value is refused: the field turns red while typed, and on submit the model keeps
        // its previous value, the ones checked below.
        foreach (string[] edit in new[] { new[] { "StayTimeMin", "1" }, new[] { "ScaleMax", "0" }, new[] { "Opacity", "1.5" }, new[] { "FadeTimeIn", "-1" }, new[] { "Interval", "soon" } })
        {
            Run("type " + panel + edit[0] + " " + edit[1]);
            Assert.Equal(Color.red, Play.Find<Image>(panel + edit[0]).color);
            Run("submit " + panel + edit[0]);
        }
        Assert.Equal(new[] { 0.1f, 1.2f, 0.3f, 0.05f, 5f }, new[] { model.StayMin, model.ScaleMax, model.MaxOpacity, model.FadeInTime, model.Interval });

        Run("type " + panel + "StayTimeMax 2");
        Run("submit " + panel + "StayTimeMax");
        // The StayTimeMin value of 1 that was refused above is accepted once StayTimeMax is 2, and
        // its field turns white again.
        Run("type " + panel + "StayTimeMin 1");
        Run("submit " + panel + "StayTimeMin");
        Assert.Equal(new[] { 1f, 2f }, new[] { model.StayMin, model.StayMax });
        Assert.Equal(Color.white, Play.Find<Image>(panel + "StayTimeMin").color);
    }

    [Fact]
    public void PicturesAreAddedPreviewedAndRemoved()
    {
        StartWithNewSession();
        Run("click Canvas/Features/Tabs/Pictures");
        // Both pictures come from a single pick, in that order.
        Pick(Png("a.png", 2), Png("b.png", 3));
        Run("click " + Pictures + "AddButton");
        // Saving first makes the later removal show up as an unsaved change.
        Pick(files + "/s.torrador");
        Run("click " + Ribbon + "SaveAsButton");
        // The second list entry is named Item#2; its sprite name identifies the picture.
        string second = Play.Find<Image>(Pictures + "List/Item#2").sprite.name;
        Run("click " + Pictures + "List/Item#2");
        Assert.Equal(second, Play.Find<Image>(Pictures + "Preview").sprite.name);
        Assert.True(Enabled(Pictures + "RemoveButton"));

        Run("click " + Pictures + "RemoveButton");
        Assert.True(Enabled(Ribbon + "SaveButton"));
        Assert.False(Shown(Pictures + "List/Item#2"));
        // The remaining item is not the picture that was removed.
        Assert.NotEqual(second, Play.Find<Image>(Pictures + "List/Item").sprite.name);
        // Removing the previewed picture empties the preview and disables Remove.
        Assert.Null(Play.Find<Image>(Pictures + "Preview").sprite);
        Assert.False(Enabled(Pictures + "RemoveButton"));
        // Only the remaining picture's file stays in the temp sublimpics folder.
        Assert.Single(Directory.GetFiles(Play.DataPath + "/temp/current_session.temp/sublimpics"));
    }

    [Fact]
    public void ScriptShowsItsLengthOrItsFirstError()
    {
        StartWithNewSession();
        Run("click Canvas/Features/Tabs/Script");
        // With AutoAddSeconds on, a line ending in a newline gets the next start time appended: 0
        // + 5 gives "5 | ".
        Run("click " + Script + "AutoAddSeconds");
        Run("type " + Script + "Input 0 | 5 | Breathe in\\n");
        Assert.Equal("0 | 5 | Breathe in\n5 | ", Input(Script + "Input"));
        Run("type " + Script + "Input 0 | 5 | Breathe in\\n5 | 70 | Let go");
        // The last line ends at 5 + 70 = 75 s; the script tab writes this with "and", while the
        // summary uses a comma.
        Assert.Equal("Length of Script: 1 minute and 15 seconds", Play.Find<TextMeshProUGUI>(Script + "Length").text);
        Assert.Equal("1 minute, 15 seconds", Text("Canvas/Summary/Length"));

        foreach (string[] bad in new[] {
            new[] { "0 | 5", "Error in Line 1, invalid format" },
            new[] { "x | 5 | a", "Error in Line 1, could not parse StartTime" },
            new[] { "0 | -5 | a", "Error in Line 1, could not parse StayTime" },
            new[] { "0 | 5 | a\\n\\n3 | 1 | b", "Error in Line 3, Line begins before last line finishes at 5" },
            new[] { "0 | 5 | ", "Error in Line 1, TextToDisplay is empty" } })
        {
            Run("type " + Script + "Input " + bad[0]);
            Assert.Equal(bad[1], Play.Find<TextMeshProUGUI>(Script + "Error").text);
            Assert.Equal("Text cannot be parsed.", Play.Find<TextMeshProUGUI>(Script + "Length").text);
        }
        // Text that fails to parse leaves the model with the last valid script.
        Assert.Equal("0 | 5 | Breathe in\n5 | 70 | Let go", CurrentSessionModel.TextScript);
        Run("type " + Script + "Input");
        Assert.Equal("Text is empty, feature is unused.", Play.Find<TextMeshProUGUI>(Script + "Length").text);
        // Typing nothing empties the model's script.
        Assert.Empty(CurrentSessionModel.TextScript);
    }

    [Fact]
    public void MindSyncAndEffectGoToTheSession()
    {
        StartWithNewSession();
        Pick(files + "/s.torrador");
        Run("click " + Ribbon + "SaveAsButton");
        Run("click Canvas/Features/Tabs/MindSync");
        // Switching tabs alone leaves a saved session unchanged.
        Assert.False(Enabled(Ribbon + "SaveButton"));
        Run("click Canvas/Features/MindSync/UseBinauralBeats");
        Run("type Canvas/Features/MindSync/CustomLength 90");
        Run("submit Canvas/Features/MindSync/CustomLength");
        Assert.True(CurrentSessionModel.MindSyncSettings.UseBinauralBeats);
        // A custom length of 90 s is shown as "1 minute, 30 seconds".
        Assert.Equal("1 minute, 30 seconds", Text("Canvas/Summary/Length"));
        Assert.True(Enabled(Ribbon + "SaveButton"));

        Run("click Canvas/Features/Tabs/Effect");
        Run("click Canvas/Features/Effect/Choose/Fraktal");
        Assert.Equal("Fraktal", CurrentSessionModel.HypnoticEffect);
        // Only the chosen effect's preview is shown.
        Assert.True(Shown("Canvas/Features/Effect/Preview/Fraktal"));
        Assert.False(Shown("Canvas/Features/Effect/Preview/Spiral"));
    }

    [Fact]
    public void AppFolderAsksFirst()
    {
        StartWithNewSession();
        Run("click " + Ribbon + "AppFolderButton");
        // The dialog's message ends with the app's persistent data path on its own line.
        Assert.EndsWith("\n" + Application.persistentDataPath, Text(Dialog + "Message"));
        Run("click " + Dialog + "PositiveButton");
        Assert.False(Shown(Dialog));
    }

    /// <summary>
    /// Has one handler for strings and one for ints, so which method the bus calls shows the type
    /// it dispatched on; onText runs extra steps while a string is being handled.
    /// </summary>
    class Listener
    {
        public List<string> got = new List<string>();
        public Action onText;

        public void OnEvent(string e)
        {
            got.Add(e);
            onText?.Invoke();
        }

        public void OnEvent(int e) { got.Add("int " + e); }
    }

    [Fact]
    public void EventBusCallsTheHandlerOfTheEventsTypeWhileHandlersChangeIt()
    {
        var bus = new EventBus();
        Listener a = new Listener(), b = new Listener(), c = new Listener();
        bus.Register(a);
        // b is registered twice, yet it must receive nothing once it is unregistered.
        bus.Register(b);
        bus.Register(b);
        // Runs during the dispatch of "x": removes b before its turn, adds c, and posts an int
        // from inside the handler.
        a.onText = () =>
        {
            a.onText = null;
            bus.Unregister(b);
            bus.Register(c);
            bus.PostEvent(7);
        };
        bus.PostEvent("x");
        // No listener handles a double, so this post reaches no one.
        bus.PostEvent(2.5);
        Assert.Equal(new[] { "x", "int 7" }, a.got);
        Assert.Empty(b.got);
        // c, registered during the dispatch of "x", gets only the nested int event.
        Assert.Equal(new[] { "int 7" }, c.got);
    }
}
