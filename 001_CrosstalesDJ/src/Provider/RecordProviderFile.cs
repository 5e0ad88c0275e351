/*
 * Turns a serialized list of file paths into records. Load skips null or empty entries and adds
 * one Model.Record per remaining path, passing the LoadTag and ReadFileSize settings along. It
 * then raises the records-changed notification. Assigning Files calls Load at once when the
 * auto-update flag for the current mode is set.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Crosstales.Common.Util;
using Crosstales.DJ.Util;
using UnityEngine;
using UnityEngine.Serialization;

namespace Crosstales.DJ.Provider
{
    /// <summary>File record provider.</summary>
    [HelpURL("https://docs.example/api/record_provider_file.html")]
    public class RecordProviderFile : BaseRecordProvider
    {
        #region Variables

        /// <summary>Files (records) with full path.</summary>
        [Header("Specific Settings")]
        [Tooltip("Files (records) with full path.")]
        [FormerlySerializedAs("Files")]
        [SerializeField]
        private List<string> files = new List<string>();

        #endregion


        #region Events

        /// <summary>An event triggered whenever the records has changed.</summary>
        [Header("Events")]
        public RecordsChangeEvent OnRecordsChanged;
        /// <summary>An event triggered whenever a file read operation fails.</summary>
        public ErrorProviderEvent OnErrorProviderInfo;

        #endregion


        #region Properties

        /// <summary>Files (records) with full path.</summary>
        public List<string> Files
        {
            get
            {
                return files;
            }

            set
            {
                files = value;

                // Editor mode is governed by AutoUpdateInEditor and play mode by AutoUpdate, so
                // the new list is loaded without a separate Load call only in the mode whose flag
                // is on.
                if ((AutoUpdate && !BaseHelper.isEditorMode) || (AutoUpdateInEditor && BaseHelper.isEditorMode))
                    Load();
            }
        }

        protected override RecordsChangeEvent onRecordsChanged => OnRecordsChanged;

        protected override ErrorProviderEvent onErrorProviderInfo => OnErrorProviderInfo;

        #endregion


        #region Private methods

        /// <summary>Load the provider.</summary>
        protected override void load()
        {
            foreach (string url in Files.Where(url => !string.IsNullOrEmpty(url)))
            {
                // Records are appended here and load itself never clears the list, so a path that
                // occurs twice in Files yields two records.
                Records.Add(new Model.Record(url, LoadTag, ReadFileSize));
            }

            // Raised once after the loop, even when every entry was empty and nothing was added,
            // so listeners get exactly one notification per load.
            onRecordsChange();
        }
        #endregion
    }
}
