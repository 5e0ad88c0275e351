using System.Collections.Generic;

namespace Crosstales.DJ.Util
{
   /// <summary>Context for the asset: statistics of all Turntables.</summary>
   public static class Context
   {
      /// <summary>Total play time of all Turntables in seconds.</summary>
      public static float TotalPlayTime { get; set; }

      /// <summary>All records played so far.</summary>
      public static List<Model.Record> AllPlayedRecords { get; } = new List<Model.Record>();

      /// <summary>Number of played records.</summary>
      public static int TotalRecordsPlayed { get; set; }

      /// <summary>Number of plays from cached data.</summary>
      public static int NumberOfCachedData { get; set; }

      /// <summary>Number of plays from data that was not cached.</summary>
      public static int NumberOfNonCachedData { get; set; }

      /// <summary>Number of plays from cached clips.</summary>
      public static int NumberOfCachedClips { get; set; }

      /// <summary>Number of plays from clips that were not cached.</summary>
      public static int NumberOfNonCachedClips { get; set; }
   }
}
