using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when the playback of a record starts.</summary>
   [Serializable]
   public class PlaybackStartEvent : UnityEvent<Model.Record>
   {
   }
}
