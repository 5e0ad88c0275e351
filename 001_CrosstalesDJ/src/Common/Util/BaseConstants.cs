namespace Crosstales.Common.Util
{
   /// <summary>Base for collected constants of very general utility for the asset.</summary>
   public static class BaseConstants
   {
      /// <summary>Additional debug output for development (default: false).</summary>
      public static bool DEV_DEBUG = false;

      // Text fragments of the ToString-methods.
      public const string TEXT_TOSTRING_START = " {";
      public const string TEXT_TOSTRING_END = "}";
      public const string TEXT_TOSTRING_DELIMITER = "', ";
      public const string TEXT_TOSTRING_DELIMITER_END = "'";
   }
}
