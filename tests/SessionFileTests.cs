/*
 * Writes session files into the hub's library the way the session writers do, and checks what the
 * library list and the archive import make of them. Write serializes a Session and an optional
 * SessionAddendumV1 back to back in one stream, then backdates the file. The library test expects
 * the written sessions after the two already present, newest first, with lengths and features
 * derived from the core and the addendum. The import test unpacks archives into the library and
 * checks the name each one returns.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using Xunit;

public class SessionFileTests
{
    // a session file as the writers write it: the core, then the addendum when there is one
    static void Write(string name, Session core, SessionAddendumV1 addendum, int hoursOld)
    {
        // The core is stored as <name>.mmmcore directly in the library folder.
        string path = HubTests.Library + "/" + name + ".mmmcore";
        Directory.CreateDirectory(HubTests.Library);
        using (FileStream file = File.Create(path))
        {
            var bf = new BinaryFormatter();
            bf.Serialize(file, core);
            if (addendum != null) bf.Serialize(file, addendum);
        }
        // Backdating by 1, 2 and 3 hours gives the three sessions a fixed newest-first order.
        File.SetLastWriteTime(path, System.DateTime.Now.AddHours(-hoursOld));
    }

    [Fact]
    public void LibraryReadsVersionsLengthsAndFeatures()
    {
        HubTests.StartAtMainMenu();
        // No formatVersion and no addendum, so its length is shown as "unknown".
        Write("zero", new Session { Name = "Zero" }, null, 1);
        // The expected length, 2 minutes 5 seconds, is the addendum's 125 s of audio, not the 30 s
        // custom length or the 60 s script length.
        var tones = new Session { Name = "Tones", formatVersion = 1, audiofile = new Session.AudioFile(), mindSyncSettings = new Session.MindSyncSettings { UseIsochronicTones = true, CustomLength = 30 } };
        Write("tones", tones, new SessionAddendumV1 { Audiolength = 125, textscriptLength = 60 }, 2);
        // An empty sublimpics folder beside the core; the expected feature list names no pictures.
        Directory.CreateDirectory(HubTests.Library + "/tones/sublimpics");
        // A custom length of 3600 s with an empty addendum is shown as "1 hour".
        Write("custom", new Session { Name = "Custom", formatVersion = 1, mindSyncSettings = new Session.MindSyncSettings { CustomLength = 3600 } }, new SessionAddendumV1(), 3);

        SessionContainer[] items = HubTests.OpenLibrary();
        Assert.Equal(new[] { "Mind Massage", "Spiral Journey", "Zero", "Tones", "Custom" }, items.Select(i => i.session.Title));
        Assert.Equal(new[] { "10 minutes", "11 seconds", "unknown", "2 minutes, 5 seconds", "1 hour" }, items.Select(i => i.session.getLengthFormatted()));
        TextMeshProUGUI features = Object.FindObjectOfType<SessionListHandler>().transform.parent.Find("SessionInfoMenuRoot/Features").GetComponent<TextMeshProUGUI>();
        // Item names count from one, so Item3 is Zero, which has no features, and Item4 is Tones.
        HubTests.Click(HubTests.Item + "3");
        Assert.Equal("None", features.text);
        HubTests.Click("Canvas/SessionInfoMenuRoot/BackButton");
        // Going back reloads the list, which must finish before the next item is clicked.
        HubTests.WaitFor(HubTests.LibraryLoaded);
        HubTests.Click(HubTests.Item + "4");
        Assert.Equal("isochronic tones, recorded audiofile", features.text);
    }

    [Fact]
    public void ImportUnpacksPlainAndFinalizedArchives()
    {
        Play.Start("hub");
        Assert.Equal("calm.mmmcore", TorradorFileHandler.UnzipTemporaryFile("tests/data/calm.torrador", HubTests.Library));
        // A finalized archive returns an empty string, yet its core is still unpacked, as the
        // listing below shows.
        Assert.Equal("", TorradorFileHandler.UnzipTemporaryFile("tests/data/sealed.torrador", HubTests.Library));
        Assert.Equal(new[] { "calm.mmmcore", "sealed.mmmcore" }, Directory.GetFiles(HubTests.Library).Select(Path.GetFileName).OrderBy(n => n));
        using (FileStream file = File.OpenRead(HubTests.Library + "/sealed.mmmcore"))
        {
            Assert.Equal("Sealed Dream", ((Session)new BinaryFormatter().Deserialize(file)).Name);
        }
        // A bare core file that is not an archive returns null.
        Assert.Null(TorradorFileHandler.UnzipTemporaryFile("tests/data/old.mmmcore", HubTests.Library));
    }
}
