namespace Crosstales.DJ.Model
{
   /// <summary>Entry of a M3U playlist.</summary>
   public class M3UEntry
   {
      /// <summary>Path or URL of the entry.</summary>
      public string FilePath;

      /// <summary>Title of the entry (extended M3U only).</summary>
      public string Title;

      /// <summary>Length of the entry in seconds (extended M3U only).</summary>
      public int Length;
   }
}
