using Crosstales.DJ.Model.Enum;

namespace Crosstales.DJ.Util
{
   /// <summary>Collected constants of very general utility for the asset.</summary>
   public static class Constants
   {
      /// <summary>Delay in seconds before a restarted Turntable plays again.</summary>
      public const float INVOKE_DELAY = 0.1f;

      /// <summary>Codec for MP3 on Windows.</summary>
      public const AudioCodec DEFAULT_CODEC_MP3_WINDOWS = AudioCodec.MP3_NLayer;
   }
}
