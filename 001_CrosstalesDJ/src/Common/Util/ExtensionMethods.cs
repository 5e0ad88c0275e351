using System;

namespace Crosstales.Common.Util
{
   /// <summary>Various extension methods.</summary>
   public static class ExtensionMethods
   {
      /// <summary>Extension method for strings: equals, ignoring the case.</summary>
      public static bool CTEquals(this string str, string toCheck)
      {
         return str != null && str.Equals(toCheck, StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>Extension method for strings: contains, ignoring the case.</summary>
      public static bool CTContains(this string str, string toCheck)
      {
         return str != null && toCheck != null && str.IndexOf(toCheck, StringComparison.OrdinalIgnoreCase) >= 0;
      }

      /// <summary>Extension method for float-arrays: the floats as bytes (4 bytes each, in machine order).</summary>
      public static byte[] CTToByteArray(this float[] array)
      {
         if (array == null)
            return null;

         byte[] result = new byte[array.Length * sizeof(float)];
         Buffer.BlockCopy(array, 0, result, 0, result.Length);
         return result;
      }
   }
}
