namespace Crosstales.DJ.Model
{
   /// <summary>Entry of a PLS playlist.</summary>
   public class PLSEntry
   {
      /// <summary>Path or URL of the entry.</summary>
      public string FilePath;

      /// <summary>Title of the entry.</summary>
      public string Title;

      /// <summary>Length of the entry in seconds.</summary>
      public int Length;

      public override string ToString()
      {
         return $"{GetType().Name} {{FilePath='{FilePath}', Title='{Title}', Length='{Length}'}}";
      }
   }
}
