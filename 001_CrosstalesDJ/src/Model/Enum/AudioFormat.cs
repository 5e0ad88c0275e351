namespace Crosstales.DJ.Model.Enum
{
   /// <summary>Audio formats of the records.</summary>
   public enum AudioFormat
   {
      MP3,
      OGG,
      WAV,
      AIFF,
      XM,
      IT,
      MOD,
      S3M,
      UNKNOWN
   }
}
