// The Wi-Fi transfer from the session maker to the hub on this machine, discovery pointed at 127.0.0.1.
// The maker runs as the player example in a process of its own (a process has one engine loop and one
// EventBus, whose listeners would hear both sides' events), the hub runs here; where a rule needs the
// other side to say what the maker never says, a plain Telepathy peer plays it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WifiTransferTests : IDisposable
{
    /// <summary>
    /// Path prefix of the hub's Wi-Fi import panel, joined with the names of its children.
    /// </summary>
    const string Wifi = "Canvas/WifiImportMenuRoot/";
    /// <summary>
    /// Four directories above the test binaries; used as the maker's working directory and to find
    /// tests/data.
    /// </summary>
    static readonly string Root = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/../../../..");
    /// <summary>
    /// Each test instance gets its own new temporary directory, so the tests share no files.
    /// </summary>
    readonly string files = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "wifi-" + Guid.NewGuid().ToString("N"))).FullName;
    Process maker;

    public WifiTransferTests() { Environment.SetEnvironmentVariable("SESSION_DISCOVERY_ADDRESS", "127.0.0.1"); }

    public void Dispose()
    {
        EngineLoop.Reset();
        StopMaker();
    }

    // the maker, in a process of its own, serving the session it loaded from that file; its Wi-Fi panel is
    // shown, hidden (which stops the server) and shown again, and this returns once it serves again
    void StartMaker(string session)
    {
        // Player.exe runs under mono with the sessionmaker argument, and its input and output are
        // redirected so that it can be scripted and watched.
        var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe") + " sessionmaker")
        {
            WorkingDirectory = Root,
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // The maker keeps its persistent data in its own subdirectory, apart from the hub in this
        // process.
        start.EnvironmentVariables["PERSISTENT_DATA_PATH"] = files + "/maker";
        var serving = new ManualResetEventSlim();
        maker = Process.Start(start);
        // The output line WifiTransfer marks that the server is up; the handler is attached before
        // line reading begins, so that line cannot be missed.
        maker.OutputDataReceived += (sender, line) => { if (line.Data == "WifiTransfer") serving.Set(); };
        maker.BeginOutputReadLine();
        // Standard error is read as well, so that a full pipe cannot stall the child process.
        maker.BeginErrorReadLine();
        // The script loads the session through the Load button and pick, presses Transfer three
        // times, shows the transfer panel and then waits 120 s so the maker keeps serving.
        maker.StandardInput.Write("wait 0.1\nclick Canvas/Ribbon/LoadButton\npick " + session + "\nwait 0.1\nclick Canvas/Ribbon/TransferButton\nwait 0.1\nclick Canvas/Ribbon/TransferButton\nclick Canvas/Ribbon/TransferButton\nwait 0.1\nshow Canvas/WifiTransfer\nwait 120\n");
        maker.StandardInput.Flush();
        // a peer that connected to the first, short-lived server would lose that connection
        serving.Wait(TimeSpan.FromSeconds(20));
    }

    void StopMaker()
    {
        // The null check lets Dispose run after a test that already stopped the maker or never
        // started one.
        if (maker == null) return;
        maker.Kill();
        maker.WaitForExit();
        maker = null;
    }

    // calm.torrador with 40000 bytes more (calm/noise.bin), so that it goes in three chunks
    string BigSession()
    {
        // The archive unpacks to a calm folder inside files/calm, which is why the noise goes to
        // calm/calm.
        lzip.decompress_File(Root + "/tests/data/calm.torrador", files + "/calm", null, null, null, null);
        var noise = new byte[40000];
        // Seed 1 makes the noise the same on every run, and its random bytes keep compression from
        // shrinking the archive below three chunks.
        new System.Random(1).NextBytes(noise);
        File.WriteAllBytes(files + "/calm/calm/noise.bin", noise);
        lzip.compressDir(files + "/calm", 9, files + "/calm.torrador");
        return files + "/calm.torrador";
    }

    // the hub at its Wi-Fi import menu
    static void OpenWifiImport()
    {
        HubTests.StartAtMainMenu();
        HubTests.Click("Canvas/MainMenuRoot/ImportButton");
        HubTests.Click("Canvas/ImportOptionsMenuRoot/SecondaryOption/Button");
        Play.Wait(0.1f);
    }

    // runs frames at the wall clock's pace, as the player does, until the condition holds (20 s at most)
    static void WaitFor(Func<bool> done)
    {
        // Each round runs 0.1 s of frames and then sleeps 100 ms of real time, so frames keep pace
        // with the maker process; the final assertion makes a timeout fail the test.
        for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 20; Thread.Sleep(100)) Play.Wait(0.1f);
        Assert.True(done());
    }

    static string Text(string path) { return Play.Find<TextMeshProUGUI>(path).text; }

    static bool Shown(string path) { return Commands.Find(path) != null; }

    /// <summary>
    /// Every text message in this transfer is encoded as UTF-32.
    /// </summary>
    static string Utf32(byte[] data) { return Encoding.UTF32.GetString(data); }

    [Fact]
    public void PlayerFindsTheServingMakerAndDropsItWhenItFallsSilent()
    {
        StartMaker(Root + "/tests/data/calm.torrador");
        OpenWifiImport();
        HubTests.Click(Wifi + "StartButton");
        WaitFor(() => Shown(Wifi + "ServerButton0"));
        // The maker runs on this machine, so its button shows the loopback address and then this
        // device's name.
        Assert.Equal("127.0.0.1\n" + SystemInfo.deviceName, Text(Wifi + "ServerButton0"));
        Assert.Equal("LOOKING_FOR_SERVER ", Text(Wifi + "Status"));
        // While it is looking, the hub lists only the one server and hides its start button.
        Assert.False(Shown(Wifi + "ServerButton1") || Shown(Wifi + "StartButton"));

        StopMaker();
        Play.Wait(10); // a server silent for 5 s goes at the next round
        Assert.False(Shown(Wifi + "ServerButton0"));
    }

    [Fact]
    public void ServerButtonImportsTheOfferedSessionWhichThenPlays()
    {
        StartMaker(BigSession());
        OpenWifiImport();
        HubTests.Click(Wifi + "StartButton");
        WaitFor(() => Shown(Wifi + "ServerButton0"));
        HubTests.Click(Wifi + "ServerButton0");
        // The status reads OFF once the download and import are finished.
        WaitFor(() => Text(Wifi + "Status") == "OFF Download complete, session added successfully");
        Assert.True(Shown(Wifi + "StartButton"));
        // The extra noise file arrives unchanged in the library under calm, proving that all three
        // chunks arrived.
        Assert.Equal(File.ReadAllBytes(files + "/calm/calm/noise.bin"), File.ReadAllBytes(HubTests.Library + "/calm/noise.bin"));
        // The received archive is removed once it has been imported.
        Assert.False(File.Exists(Play.DataPath + "/TransmittableSession.torrador"));

        HubTests.Click(Wifi + "BackButton");
        HubTests.Click("Canvas/ImportOptionsMenuRoot/BackButton");
        // The imported session is listed third, after the two already in the library.
        Assert.Equal(new[] { "Mind Massage", "Spiral Journey", "Calm Evening" }, HubTests.OpenLibrary().Select(i => i.session.Title));
        HubTests.Click(HubTests.Item + "3");
        HubTests.Click("Canvas/SessionInfoMenuRoot/PlayButton");
        Play.Wait(0.1f);
        // The session now playing is the imported one's .mmmcore file.
        Assert.Equal(HubTests.Library + "/calm.mmmcore", Object.FindObjectOfType<CustomSession>().sessionfile);
    }

    [Fact]
    public void PlayerWithoutServerKeepsProbingTheSetAddress()
    {
        // Binding UDP port 8888 catches the hub's discovery probes, which go to the set address on
        // this machine.
        using (var listener = new UdpClient(8888))
        {
            OpenWifiImport();
            HubTests.Click(Wifi + "StartButton");
            Play.Wait(10);
            Assert.Equal("LOOKING_FOR_SERVER ", Text(Wifi + "Status"));
            Assert.False(Shown(Wifi + "ServerButton0") || Shown(Wifi + "StartButton"));
            var from = new IPEndPoint(IPAddress.Any, 0);
            int probes = 0;
            while (listener.Available > 0 && Utf32(listener.Receive(ref from)) == "TORRADOR_SessionMaker") probes++;
            // At least three probes in 10 s shows that the hub keeps probing instead of giving up.
            Assert.True(probes >= 3, probes + " probes in 10 s");
        }
    }

    // the next data message, waited for 20 s at most
    static byte[] Next(Telepathy.Common peer)
    {
        // Polls every 10 ms, skipping connect and disconnect messages, until a data message
        // arrives or 20 s pass.
        for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 20; Thread.Sleep(10))
        {
            while (peer.GetNextMessage(out Telepathy.Message message))
            {
                if (message.eventType == Telepathy.EventType.Data) return message.data;
            }
        }
        throw new TimeoutException();
    }

    [Fact]
    public void MakerSendsOnlyTheOfferedFileInChunksBetweenItsInfoAndTheEndMarker()
    {
        File.Copy(Root + "/tests/data/sealed.torrador", files + "/sealed.torrador");
        StartMaker(BigSession());
        var player = new Telepathy.Client();
        // The maker may not be listening yet, so the connection is tried every 200 ms for up to 20
        // s.
        for (var clock = Stopwatch.StartNew(); !player.Connected && clock.Elapsed.TotalSeconds < 20; Thread.Sleep(200))
        {
            player.Connect("127.0.0.1", 47112);
        }
        // The file list comes as a start marker, one message of names each ending in a newline,
        // and a complete marker.
        Assert.Equal("TORRADOR_FILE_LIST_START_GO!", Utf32(Next(player)));
        Assert.Equal("calm.torrador\n", Utf32(Next(player)));
        Assert.Equal("TORRADOR_FILE_LIST_COMPLETE!", Utf32(Next(player)));

        // sealed.torrador lies beside the session but was not offered
        foreach (string name in new[] { "sealed.torrador", "calm.torrador" }) player.Send(Encoding.UTF32.GetBytes("TORRADOR_FILE_REQUEST: \n" + name));
        Assert.Equal("TORRADOR_FILE_START_GO!", Utf32(Next(player)));
        byte[] session = File.ReadAllBytes(files + "/calm.torrador");
        // The info message holds the name without its extension as a length-prefixed string, then
        // the size as a 64-bit integer.
        using (var info = new BinaryReader(new MemoryStream(Next(player))))
        {
            Assert.Equal("calm", info.ReadString());
            Assert.Equal(session.Length, info.ReadInt64());
        }
        var chunks = new List<byte[]>();
        for (byte[] chunk; Utf32(chunk = Next(player)) != "TORRADOR_FILE_TRANSFERR_COMPLETE!";) chunks.Add(chunk);
        // The file comes in 16384-byte chunks: two full chunks total 32768 bytes, and the third
        // holds the rest.
        Assert.Equal(new[] { 16384, 16384, session.Length - 32768 }, chunks.Select(c => c.Length));
        Assert.Equal(session, chunks.SelectMany(c => c).ToArray());
        player.Disconnect();
    }

    [Fact]
    public void PlayerRequestsEachListedFileInTurnAndGoesOnAfterOneFailsToImport()
    {
        // Here this test plays the maker's side, so it can send what the maker never sends.
        var server = new Telepathy.Server();
        server.Start(47112);
        try
        {
            var offered = new Dictionary<string, byte[]>
            {
                ["broken.torrador"] = Encoding.ASCII.GetBytes("not an archive"),
                ["calm.torrador"] = File.ReadAllBytes(Root + "/tests/data/calm.torrador"),
            };
            var requested = new List<string>();
            OpenWifiImport();
            // a connection that drops in the middle of a file leaves nothing behind for the next one
            Object.FindObjectOfType<SessionTransmitter>().ConnectToServer("127.0.0.1");
            int first = 0;
            WaitFor(() =>
            {
                while (first == 0 && server.GetNextMessage(out Telepathy.Message message)) if (message.eventType == Telepathy.EventType.Connected) first = message.connectionId;
                return first != 0;
            });
            var part = new MemoryStream();
            var partInfo = new BinaryWriter(part);
            partInfo.Write("calm");
            partInfo.Write(100L);
            // The info promises 100 bytes, but only 10 follow before the connection is cut.
            foreach (byte[] data in new[] { Encoding.UTF32.GetBytes("TORRADOR_FILE_START_GO!"), part.ToArray(), new byte[10] }) server.Send(first, data);
            WaitFor(() => File.Exists(Play.DataPath + "/TransmittableSession.torrador"));
            // Stopping and restarting the server on the same port drops the hub's connection; the
            // pause gives the new server time to listen.
            server.Stop();
            server.Start(47112);
            Thread.Sleep(500);
            Object.FindObjectOfType<SessionTransmitter>().ConnectToServer("127.0.0.1");
            WaitFor(() =>
            {
                while (server.GetNextMessage(out Telepathy.Message message))
                {
                    if (message.eventType == Telepathy.EventType.Connected)
                    {
                        // On each connection the server offers two files, the broken one first.
                        foreach (string text in new[] { "TORRADOR_FILE_LIST_START_GO!", "broken.torrador\ncalm.torrador\n", "TORRADOR_FILE_LIST_COMPLETE!" }) server.Send(message.connectionId, Encoding.UTF32.GetBytes(text));
                    }
                    if (message.eventType != Telepathy.EventType.Data) continue;
                    // The second line of a request is the requested file name.
                    string name = Utf32(message.data).Split('\n')[1];
                    requested.Add(name);
                    var info = new MemoryStream();
                    var writer = new BinaryWriter(info);
                    writer.Write(Path.GetFileNameWithoutExtension(name));
                    writer.Write((long)offered[name].Length);
                    // Each requested file is answered in full: start marker, info, all its bytes
                    // in one message, end marker.
                    foreach (byte[] data in new[] { Encoding.UTF32.GetBytes("TORRADOR_FILE_START_GO!"), info.ToArray(), offered[name], Encoding.UTF32.GetBytes("TORRADOR_FILE_TRANSFERR_COMPLETE!") }) server.Send(message.connectionId, data);
                }
                return Text(Wifi + "Status") == "OFF Download complete, session added successfully";
            });
            // Both files are requested in list order, so the hub moves on to the second file after
            // the broken one fails to import.
            Assert.Equal(new[] { "broken.torrador", "calm.torrador" }, requested);
            Assert.True(File.Exists(HubTests.Library + "/calm.mmmcore"));
        }
        finally
        {
            server.Stop();
        }
    }
}
