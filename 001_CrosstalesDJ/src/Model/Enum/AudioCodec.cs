namespace Crosstales.DJ.Model.Enum
{
   /// <summary>Codecs that decode the records.</summary>
   public enum AudioCodec
   {
      FMOD,
      MP3_NLayer,
      OGG_NVorbis
   }
}
