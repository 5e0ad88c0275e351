namespace Crosstales.Common.Util
{
   /// <summary>Helper for the singletons of the asset.</summary>
   public static class SingletonHelper
   {
      /// <summary>True while the application quits; singletons are then neither searched nor created.</summary>
      public static bool isQuitting { get; set; }
   }
}
