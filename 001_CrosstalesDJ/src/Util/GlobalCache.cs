using System.Collections.Generic;
using UnityEngine;

namespace Crosstales.DJ.Util
{
   /// <summary>Global cache of the encoded audio data and the clips of the records, by file path.</summary>
   public class GlobalCache
   {
      /// <summary>Cached audio data.</summary>
      public static Dictionary<string, byte[]> AudioDatas { get; } = new Dictionary<string, byte[]>();

      /// <summary>Cached clips.</summary>
      public static Dictionary<string, AudioClip> Clips { get; } = new Dictionary<string, AudioClip>();

      /// <summary>Singleton-instance of the cache.</summary>
      public static GlobalCache Instance { get; } = new GlobalCache();

      private GlobalCache()
      {
      }

      /// <summary>Returns the cached data of a file or null.</summary>
      public byte[] GetData(string path)
      {
         return path != null && AudioDatas.TryGetValue(path, out byte[] data) ? data : null;
      }

      /// <summary>Adds the data of a file to the cache.</summary>
      public void AddData(string path, byte[] data)
      {
         AudioDatas[path] = data;
      }

      /// <summary>Returns the cached clip of a file or null.</summary>
      public AudioClip GetClip(string path)
      {
         return path != null && Clips.TryGetValue(path, out AudioClip clip) ? clip : null;
      }

      /// <summary>Adds the clip of a file to the cache.</summary>
      public void AddClip(string path, AudioClip clip)
      {
         Clips[path] = clip;
      }
   }
}
