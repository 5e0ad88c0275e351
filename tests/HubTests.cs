/*
 * Drives the hub scene through its UI: Click runs a click command on a scene path, Shown asks
 * whether a path exists, and WaitFor steps play time while background work finishes. The tests
 * cover the health warning, settings that last across a restart, the session library and its
 * order, session details and overrides, playing, deleting and importing. Library sessions come
 * from unpacking tests/data archives into the persistent data folder, and the test data paths are
 * relative to the working directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HubTests
{
    /// <summary>
    /// The path prefix of the library's list items; a number counting from 1 is appended to pick
    /// the nth one, as the import test does by adding 1 to a sibling index.
    /// </summary>
    internal const string Item = "Canvas/LibraryMenuRoot/Scroll/Content/SessionItem(Clone)#";

    /// <summary>
    /// The library folder, whose name starts with a dot; the folder of old versions, without the
    /// dot, sits beside it.
    /// </summary>
    internal static string Library => Application.persistentDataPath + "/.v1Sessions";

    // the hub at its main menu, the health warning switched off
    internal static void StartAtMainMenu()
    {
        Play.Start("hub");
        PlayerPrefs.SetInt(SettingsUiManager.startWithWarningPrefString, 0);
        Play.Wait(0.1f);
    }

    internal static void Click(string path) { Commands.Run("click " + path); }

    static string Text(string path) { return Play.Find<TextMeshProUGUI>(path).text; }

    static bool Shown(string path) { return Commands.Find(path) != null; }

    // runs frames until the condition holds (the library and the imports work on other threads)
    internal static void WaitFor(Func<bool> done)
    {
        // Runs at most 300 rounds, each 0.05 s of play time plus 10 ms of real sleep so the worker
        // threads get wall-clock time; the final assert fails the test if the condition never
        // held.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Play.Wait(0.05f);
            Thread.Sleep(10);
        }
        Assert.True(done());
    }

    internal static bool LibraryLoaded()
    {
        // Counts as loaded once the list's Spinner child is inactive; with no SessionListHandler
        // in the scene, FindObjectOfType gives null and this throws.
        return !Object.FindObjectOfType<SessionListHandler>().transform.Find("Spinner").gameObject.activeSelf;
    }

    internal static SessionContainer[] OpenLibrary()
    {
        Click("Canvas/MainMenuRoot/LibraryButton");
        WaitFor(LibraryLoaded);
        return Object.FindObjectsOfType<SessionContainer>();
    }

    // a type of no session: a file holding it must not make one
    [Serializable]
    internal class Foreign
    {
        /// <summary>
        /// Set by the OnDeserialized callback whenever a BinaryFormatter finishes reading a
        /// Foreign, so it tells whether the library deserialized the file.
        /// </summary>
        internal static bool Made;

        [System.Runtime.Serialization.OnDeserialized]
        void Done(System.Runtime.Serialization.StreamingContext context) { Made = true; }
    }

    internal static void WriteForeign(string path)
    {
        // Reset first so a later check sees only reads made after this write.
        Foreign.Made = false;
        using (FileStream file = File.Create(path)) new BinaryFormatter().Serialize(file, new Foreign());
    }

    static void AddCalmToLibrary()
    {
        // Unpacks the session archive straight into the library through lzip, leaving calm.mmmcore
        // and a calm folder; no progress counter or buffers are passed.
        lzip.decompress_File("tests/data/calm.torrador", Library, null, null, null, null);
    }

    [Fact]
    public void StartShowsTheWarningWithOkDisabledForFiveSeconds()
    {
        Play.Start("hub");
        Play.Wait(1);
        Click("Canvas/HealthInfoMenuRoot/OkButton");
        // At 1 s the OK button is still disabled, so the first click above changed nothing.
        Assert.False(Play.Find<Button>("Canvas/HealthInfoMenuRoot/OkButton").interactable);
        // 5.1 s in all, past the five seconds.
        Play.Wait(4.1f);
        Click("Canvas/HealthInfoMenuRoot/OkButton");
        Assert.True(Shown("Canvas/MainMenuRoot"));

        // Reloading the hub in the same run skips the warning; opened from settings, the health
        // page shows Back and no OK.
        SceneManager.LoadScene("hub"); // back from a session, in the same run
        Play.Wait(0.1f);
        Click("Canvas/MainMenuRoot/SettingsButton");
        Click("Canvas/SettingsMenuRoot/HealthInfoButton");
        Play.Wait(0.1f);
        Assert.True(Shown("Canvas/HealthInfoMenuRoot/BackButton"));
        Assert.False(Shown("Canvas/HealthInfoMenuRoot/OkButton"));
    }

    [Fact]
    public void SettingsPersistAndShowOnTheNextStart()
    {
        string[] toggles = { "Toggle_GazeButtons", "Toggle_Strobe", "Toggle_Sound", "Toggle_StartWithWarning", "LockSpiralRow/Toggle_LockSpiral" };
        Play.Start("hub");
        // Waits out the disabled OK button before dismissing the warning.
        Play.Wait(5.1f);
        Click("Canvas/HealthInfoMenuRoot/OkButton");
        Click("Canvas/MainMenuRoot/SettingsButton");
        Play.Wait(0.1f);
        foreach (string toggle in toggles) Click("Canvas/SettingsMenuRoot/" + toggle);
        Click("Canvas/SettingsMenuRoot/BedButton");
        Click("Canvas/SettingsMenuRoot/PositionUpButton");

        // Starts again on the same data path, so the saved settings are read back.
        Play.Start("hub", Play.DataPath);
        Play.Wait(0.1f);
        Click("Canvas/MainMenuRoot/SettingsButton"); // no warning: it was switched off
        Play.Wait(0.1f);
        // Each toggle was clicked once, so these are the opposite of the values the first start
        // showed.
        Assert.Equal(new[] { true, false, false, false, true }, toggles.Select(t => Play.Find<Toggle>("Canvas/SettingsMenuRoot/" + t).isOn));
        // The bed button and one step up leave the rig tilted to -80 degrees about x.
        Assert.True(Play.Find<Transform>("PlayerRig").localRotation == Quaternion.Euler(new Vector3(-80, 0, 0)));
        Assert.True(Shown("Staredown/Reticle"));
    }

    [Fact]
    public void LibraryListsSessionsNewestFirstAfterTheBuiltIns()
    {
        StartAtMainMenu();
        AddCalmToLibrary();
        // Calm is dated an hour back; the expected order puts Old Beach before it.
        File.SetLastWriteTime(Library + "/calm.mmmcore", DateTime.Now.AddHours(-1));
        File.Copy("tests/data/old.mmmcore", Library + "/old.mmmcore");
        // A plain text file and a Foreign object: neither may produce a list item.
        File.WriteAllText(Library + "/broken.mmmcore", "not a session");
        WriteForeign(Library + "/foreign.mmmcore");
        Directory.CreateDirectory(Application.persistentDataPath + "/v1Sessions"); // the folder of old versions, beside the library

        SessionContainer[] items = OpenLibrary();
        Assert.False(Foreign.Made);
        // The two built-in sessions come first, then the library's sessions newest first; the
        // broken and foreign files are left out.
        Assert.Equal(new[] { "Mind Massage", "Spiral Journey", "Old Beach", "Calm Evening" }, items.Select(i => i.session.Title));
        Assert.Equal(new[] { 600f, 11f, 90f, 15f }, items.Select(i => i.session.Length));
        Assert.Equal("4x4", Play.Find<Image>(Item + "4/Image").sprite.name);
        // Listing converted old.mmmcore in place: it now holds a Session and then a
        // SessionAddendumV1, read back to back from one stream, with the addendum's
        // textscriptLength matching the listed 90.
        using (FileStream converted = File.OpenRead(Library + "/old.mmmcore"))
        {
            var bf = new BinaryFormatter();
            Assert.Equal("Old Beach", ((Session)bf.Deserialize(converted)).Name);
            Assert.Equal(90f, ((SessionAddendumV1)bf.Deserialize(converted)).textscriptLength);
        }
    }

    [Fact]
    public void DetailsShowTheSessionAndPassTheOverridesOn()
    {
        StartAtMainMenu();
        AddCalmToLibrary();
        OpenLibrary();
        // Item 1 is a built-in session; its features are checked, then Back waits for the list to
        // reload.
        Click(Item + "1");
        Assert.Equal("binaural beats, isochronic tones, strobe effect", Text("Canvas/SessionInfoMenuRoot/Features"));
        Click("Canvas/SessionInfoMenuRoot/BackButton");
        WaitFor(LibraryLoaded);

        // Item 3 is the first library session after the two built-ins, Calm Evening.
        Click(Item + "3");
        Assert.Equal("Calm Evening", Text("Canvas/SessionInfoMenuRoot/Title"));
        Assert.Equal("Slow breathing with a short script.", Text("Canvas/SessionInfoMenuRoot/Description"));
        Assert.Equal("4x4", Play.Find<Image>("Canvas/SessionInfoMenuRoot/Icon").sprite.name);
        Assert.Equal("15 seconds", Text("Canvas/SessionInfoMenuRoot/Length"));
        Assert.Equal("text script, strobe effect, binaural beats, text subliminals, picture subliminals", Text("Canvas/SessionInfoMenuRoot/Features"));
        // One click each sets the override, loop and no-menu flags on GeneralManager; a second
        // click on Override clears overrideIsSet.
        foreach (string toggle in new[] { "Toggle_Override", "Toggle_Loop", "Toggle_NoMenu" }) Click("Canvas/SessionInfoMenuRoot/CustomSettings/" + toggle);
        GeneralManager general = Object.FindObjectOfType<GeneralManager>();
        Assert.True(general.overrideIsSet && general.overrideShouldLoop && general.overrideNoMenu);
        Click("Canvas/SessionInfoMenuRoot/CustomSettings/Toggle_Override");
        Assert.False(general.overrideIsSet);
    }

    [Fact]
    public void PlayHandsTheSessionFileToThePlayerScene()
    {
        StartAtMainMenu();
        AddCalmToLibrary();
        OpenLibrary();
        Click(Item + "3");
        Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Play.Wait(0.1f);
        Assert.Equal("player", SceneManager.GetActiveScene().name);
        Assert.NotNull(Object.FindObjectOfType<SessionManager>());
        // The player scene's CustomSession gets the full library path of the chosen file.
        Assert.Equal(Library + "/calm.mmmcore", Object.FindObjectOfType<CustomSession>().sessionfile);
    }

    [Fact]
    public void DeleteRemovesTheSessionAndItsAssets()
    {
        StartAtMainMenu();
        AddCalmToLibrary();
        OpenLibrary();
        Click(Item + "3");
        Click("Canvas/SessionInfoMenuRoot/DeleteButton");
        Assert.Equal("Calm Evening", Text("Canvas/DeleteMenuRoot/Title"));
        Click("Canvas/DeleteMenuRoot/DeleteButton");
        WaitFor(LibraryLoaded);
        // Only the built-ins remain, and both the session file and its asset folder are gone.
        Assert.Equal(new[] { "Mind Massage", "Spiral Journey" }, Object.FindObjectsOfType<SessionContainer>().Select(i => i.session.Title));
        Assert.False(File.Exists(Library + "/calm.mmmcore"));
        Assert.False(Directory.Exists(Library + "/calm"));
    }

    [Fact]
    public void ImportBrowsesTheImportsFolderAndImportsAFile()
    {
        // A fresh folder under Documents/torrador_imports, removed in finally even when an assert
        // fails.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "torrador_imports", "test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        try
        {
            StartAtMainMenu();
            File.Copy("tests/data/calm.torrador", folder + "/calm.torrador");
            File.Copy("tests/data/sealed.torrador", folder + "/sealed.torrador");
            Click("Canvas/MainMenuRoot/ImportButton");
            Assert.Equal("Local Import", Text("Canvas/ImportOptionsMenuRoot/PrimaryOption/Button"));
            Click("Canvas/ImportOptionsMenuRoot/PrimaryOption/Button");
            foreach (string name in new[] { "calm", "sealed" })
            {
                WaitFor(() => FileItem(folder, name) != null);
                // Items are clicked by position: sibling index plus 1, since the # suffix counts
                // from 1.
                Click("Canvas/FileBrowserMenuRoot/Scroll/Content/FileItem(Clone)#" + (FileItem(folder, name).transform.GetSiblingIndex() + 1));
                WaitFor(() => FileStatus(folder, name) == "Imported successfully");
            }
            // GetFiles lists only the files at the library's top level, so any folders there are
            // not counted.
            Assert.Equal(new[] { "calm.mmmcore", "sealed.mmmcore" }, Directory.GetFiles(Library).Select(Path.GetFileName).OrderBy(n => n));
            Click("Canvas/FileBrowserMenuRoot/ImportsButton");
            // Browsing the imports again marks the calm file as already in the library.
            WaitFor(() => FileStatus(folder, "calm") == "Session already in Library");
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }

    static ImportableFileButton FileItem(string folder, string name)
    {
        // Null until the browser lists a button for that exact path, built from the folder, the
        // name and .torrador.
        return Object.FindObjectsOfType<ImportableFileButton>().FirstOrDefault(b => b.ImportableFile != null && b.ImportableFile.path == folder + "/" + name + ".torrador");
    }

    static string FileStatus(string folder, string name)
    {
        // Null while the item is not yet shown, which WaitFor treats as not done.
        return FileItem(folder, name)?.transform.Find("Status").GetComponent<TextMeshProUGUI>().text;
    }

    [Fact]
    public void HubShowsTitleVersionAndLegalText()
    {
        StartAtMainMenu();
        Assert.Equal("Torrador (v1.0)", Text("Canvas/MainMenuRoot/Title"));
        Assert.Equal("version: 1.0 (1)", Text("Canvas/MainMenuRoot/Version"));
        Click("Canvas/MainMenuRoot/LegalButton");
        Play.Wait(0.1f);
        Assert.Contains("Legal notice", Text("Canvas/LegalMenuRoot/Scroll/Content/LegalText"));
    }
}
