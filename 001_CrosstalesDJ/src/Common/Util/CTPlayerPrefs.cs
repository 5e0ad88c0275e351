using UnityEngine;

namespace Crosstales.Common.Util
{
   /// <summary>Wrapper for the PlayerPrefs.</summary>
   public static class CTPlayerPrefs
   {
      /// <summary>Exists the key?</summary>
      public static bool HasKey(string key)
      {
         return PlayerPrefs.HasKey(key);
      }

      /// <summary>Returns the value for the key.</summary>
      public static string GetString(string key)
      {
         return PlayerPrefs.GetString(key);
      }

      /// <summary>Sets the value for the key.</summary>
      public static void SetString(string key, string value)
      {
         PlayerPrefs.SetString(key, value);
      }

      /// <summary>Saves all modified preferences.</summary>
      public static void Save()
      {
         PlayerPrefs.Save();
      }
   }
}
