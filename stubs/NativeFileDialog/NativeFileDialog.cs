// Stand-in for the desktop's native file dialog (open a file, open several, save a file): the dialog
// asks Answer, which the program sets (the player reads the user's `pick PATH...` or `cancel`), with
// what the dialog shows; null or no path is a cancel. The callback gets the chosen paths in full.
using System;
using System.IO;
using System.Linq;

namespace TorradorSessionmaker
{
    public static class NativeFileDialog
    {
        // gets what the dialog shows, gives the chosen paths or null for cancel
        public static Func<string, string[]> Answer;

        public static void OpenFilePanel(string title, string directory, string[] extensions, string filterName, Action<bool, string> onDone)
        {
            string[] paths = Ask("open a file", title, directory, extensions, filterName);
            onDone(paths == null, paths?[0]);
        }

        public static void OpenMultipleFilesPanel(string title, string directory, string[] extensions, string filterName, Action<bool, string[]> onDone)
        {
            string[] paths = Ask("open files", title, directory, extensions, filterName);
            onDone(paths == null, paths);
        }

        public static void SaveFilePanel(string title, string message, string directory, string defaultName, string[] extensions, string filterName, Action<bool, string> onDone)
        {
            string[] paths = Ask("save a file as " + defaultName, title + ": " + message, directory, extensions, filterName);
            onDone(paths == null, paths?[0]);
        }

        static string[] Ask(string kind, string title, string directory, string[] extensions, string filterName)
        {
            string filter = string.Join(", ", extensions.Select(e => "*." + e));
            string[] paths = Answer?.Invoke("file dialog \"" + title + "\" (" + kind + "; " + filterName + ": " + filter + ") in " + directory);
            return paths == null || paths.Length == 0 ? null : paths.Select(Path.GetFullPath).ToArray();
        }
    }
}
