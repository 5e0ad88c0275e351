using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Crosstales.Common.Util
{
   /// <summary>Base for various helper functions.</summary>
   public abstract class BaseHelper
   {
      #region Properties

      /// <summary>Application.isPlaying, cached for the use from other threads.</summary>
      public static bool ApplicationIsPlaying { get; set; } = Application.isPlaying;

      /// <summary>Checks if the current platform is Windows (player or editor).</summary>
      public static bool isWindowsPlatform => Application.platform == RuntimePlatform.WindowsPlayer || isWindowsEditor;

      /// <summary>Checks if the current platform is macOS (player or editor).</summary>
      public static bool isMacOSPlatform => Application.platform == RuntimePlatform.OSXPlayer || isMacOSEditor;

      /// <summary>Checks if the current platform is Linux (player or editor).</summary>
      public static bool isLinuxPlatform => Application.platform == RuntimePlatform.LinuxPlayer || isLinuxEditor;

      /// <summary>Checks if the current platform is Android.</summary>
      public static bool isAndroidPlatform => Application.platform == RuntimePlatform.Android;

      /// <summary>Checks if the current platform is iOS.</summary>
      public static bool isIOSPlatform => Application.platform == RuntimePlatform.IPhonePlayer;

      /// <summary>Checks if the current platform is WebGL.</summary>
      public static bool isWebPlatform => Application.platform == RuntimePlatform.WebGLPlayer;

      /// <summary>Checks if the current platform is WSA (UWP).</summary>
      public static bool isWSABasedPlatform => Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM;

      /// <summary>Checks if the current platform is the Windows editor.</summary>
      public static bool isWindowsEditor => Application.platform == RuntimePlatform.WindowsEditor;

      /// <summary>Checks if the current platform is the macOS editor.</summary>
      public static bool isMacOSEditor => Application.platform == RuntimePlatform.OSXEditor;

      /// <summary>Checks if the current platform is the Linux editor.</summary>
      public static bool isLinuxEditor => Application.platform == RuntimePlatform.LinuxEditor;

      /// <summary>Checks if we are inside the editor and not playing.</summary>
      public static bool isEditorMode => (isWindowsEditor || isMacOSEditor || isLinuxEditor) && !ApplicationIsPlaying;

      /// <summary>Checks if the build runs on IL2CPP.</summary>
      public static bool isIL2CPP
      {
         get
         {
#if ENABLE_IL2CPP
            return true;
#else
            return false;
#endif
         }
      }

      #endregion


      #region Public methods

      /// <summary>Format seconds to "HH:mm:ss".</summary>
      public static string FormatSecondsToHourMinSec(float seconds)
      {
         int total = (int)seconds;
         return $"{total / 3600:00}:{total / 60 % 60:00}:{total % 60:00}";
      }

      /// <summary>Checks if the AudioSource has an active clip: playing, or paused inside the clip.</summary>
      public static bool hasActiveClip(AudioSource source)
      {
         return source != null && source.clip != null &&
                (source.isPlaying || source.timeSamples > 0 && source.timeSamples < source.clip.samples);
      }

      /// <summary>Split the given text to lines; empty lines and, if wanted, lines starting with '#' are skipped.</summary>
      public static List<string> SplitStringToLines(string text, bool ignoreCommentedLines)
      {
         List<string> result = new List<string>();

         if (!string.IsNullOrEmpty(text))
         {
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
               if (!ignoreCommentedLines || !line.StartsWith("#"))
                  result.Add(line);
            }
         }

         return result;
      }

      /// <summary>Validates a given path: full path, ending with a directory separator.</summary>
      public static string ValidatePath(string path)
      {
         if (string.IsNullOrEmpty(path))
            return path;

         string result = Path.GetFullPath(path.Trim());

         return result.EndsWith(Path.DirectorySeparatorChar.ToString()) ? result : result + Path.DirectorySeparatorChar;
      }

      /// <summary>Find files with the given extensions (without dot) inside a path, sorted.</summary>
      public static string[] GetFiles(string path, bool isRecursive, string[] extensions)
      {
         SearchOption option = isRecursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

         return extensions.SelectMany(ext => Directory.GetFiles(path, "*." + ext, option)).Distinct().OrderBy(file => file).ToArray();
      }

      #endregion
   }
}
