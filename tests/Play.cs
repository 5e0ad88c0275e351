// Starts a scene as the player does, in a fresh engine state with its own PERSISTENT_DATA_PATH, and
// runs frames without waiting for the wall clock.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static string DataPath;

    // a new start of the player on an empty persistent folder (or the given one), from the repository root
    public static void Start(string scene, string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) dir = Path.GetDirectoryName(dir);
        Environment.CurrentDirectory = dir;
        EngineLoop.Reset();
        Scenes.Register();
        SceneManager.LoadScene(scene);
    }

    public static void Wait(float seconds) { EngineLoop.Run(seconds); }

    public static T Find<T>(string path) where T : Component { return Commands.Find(path).GetComponent<T>(); }
}
