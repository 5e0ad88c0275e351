using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when the audio of a record starts.</summary>
   [Serializable]
   public class AudioStartEvent : UnityEvent<Model.Record>
   {
   }
}
