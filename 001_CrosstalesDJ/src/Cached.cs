namespace Crosstales.DJ
{
   /// <summary>Delegate for the event raised when a record is cached.</summary>
   public delegate void Cached(Model.Record record);
}
