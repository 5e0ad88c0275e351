using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when a provider could not load its records, with the error message.</summary>
   [Serializable]
   public class ErrorProviderEvent : UnityEvent<string>
   {
   }
}
