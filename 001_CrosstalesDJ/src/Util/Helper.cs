namespace Crosstales.DJ.Util
{
   /// <summary>Various helper functions.</summary>
   public abstract class Helper : Crosstales.Common.Util.BaseHelper
   {
      /// <summary>Checks if the current platform is a mobile one (Android or iOS).</summary>
      public static bool isMobilePlatform => isAndroidPlatform || isIOSPlatform;

      /// <summary>Checks if the current platform is supported by the asset.</summary>
      public static bool isSupportedPlatform => isWindowsPlatform || isMacOSPlatform || isLinuxPlatform || isMobilePlatform || isWebPlatform || isWSABasedPlatform;
   }
}
