using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when an error occurs, with the record and the error message.</summary>
   [Serializable]
   public class ErrorEvent : UnityEvent<Model.Record, string>
   {
   }
}
