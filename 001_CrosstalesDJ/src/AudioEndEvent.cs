using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when the audio of a record ends.</summary>
   [Serializable]
   public class AudioEndEvent : UnityEvent<Model.Record>
   {
   }
}
