// The player example: registers this project's scenes, loads the scene named on the command line,
// runs frames at the wall clock's pace and takes the user's input from standard input, one command a
// line (see the README).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    // the arguments after the scene's name
    public static string[] SceneArgs = new string[0];

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: Player.exe SCENE [ARGS]   (scenes: " + string.Join(", ", Scenes.Names) + ")");
            return 2;
        }
        Scenes.Register();
        TorradorSessionmaker.NativeFileDialog.Answer = Commands.AnswerFileDialog;
        SceneArgs = args.Skip(1).ToArray();
        EngineLoop.RealTime = true;
        SceneManager.LoadScene(args[0]);
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Commands.Run(line.Trim());
        }
        // the player's end destroys every object, as the engine's does when it quits
        EngineLoop.Reset();
        return 0;
    }
}
