namespace Crosstales.DJ.Util
{
   /// <summary>Configuration for the asset.</summary>
   public static class Config
   {
      /// <summary>Enable or disable debug logging for the asset (default: false).</summary>
      public static bool DEBUG = false;

      /// <summary>Default size of the streaming-chunk in KB.</summary>
      public const int DEFAULT_CHUNKSIZE = 4096;

      /// <summary>Default size of the cache stream in KB.</summary>
      public const int DEFAULT_CACHESTREAMSIZE = 32768;

      /// <summary>Maximal size of the cache stream in KB.</summary>
      public const int MAX_CACHESTREAMSIZE = 524288;
   }
}
