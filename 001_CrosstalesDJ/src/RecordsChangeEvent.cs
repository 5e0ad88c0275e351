using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when the records of a provider have changed.</summary>
   [Serializable]
   public class RecordsChangeEvent : UnityEvent
   {
   }
}
