namespace Crosstales.DJ.Model.Enum
{
   /// <summary>Formats of the playlists.</summary>
   public enum PlayListFormat
   {
      M3U,
      PLS,
      UNKNOWN
   }
}
