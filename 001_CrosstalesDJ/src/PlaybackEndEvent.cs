using System;
using UnityEngine.Events;

namespace Crosstales.DJ
{
   /// <summary>Event raised when the playback of a record ends.</summary>
   [Serializable]
   public class PlaybackEndEvent : UnityEvent<Model.Record>
   {
   }
}
