using System;
using Crosstales.DJ.Model.Enum;
using UnityEngine;

namespace Crosstales.DJ
{
   /// <summary>Base class for the record providers that keep their settings (by 'uid') and read records from files.</summary>
   public abstract class BaseRecordProviderDB : BaseRecordProvider
   {
      /// <summary>Unique id of the provider; it keys the saved settings.</summary>
      [Tooltip("Unique id of the provider; it keys the saved settings.")]
      [SerializeField]
      protected string uid = Guid.NewGuid().ToString();

      /// <summary>The file extension (without dot) of an audio format; '*' for UNKNOWN.</summary>
      protected string determineAudioFormatExtension(AudioFormat format)
      {
         return format == AudioFormat.UNKNOWN ? "*" : format.ToString().ToLowerInvariant();
      }

      /// <summary>Adds a record for each file.</summary>
      protected void fillRecords(string[] files)
      {
         foreach (string file in files)
         {
            Records.Add(new Model.Record(file, LoadTag, ReadFileSize));
         }
      }
   }
}
