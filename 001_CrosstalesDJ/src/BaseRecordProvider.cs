using System.Collections.Generic;
using System.Threading;
using Crosstales.Common.Util;
using UnityEngine;

namespace Crosstales.DJ
{
   /// <summary>Base class for the record providers.</summary>
   public abstract class BaseRecordProvider : MonoBehaviour
   {
      #region Variables

      [Header("Load Behaviour")]
      [Tooltip("Load the records on start and whenever the settings change (default: true).")]
      [SerializeField]
      private bool autoUpdate = true;

      [Tooltip("Load the records whenever the settings change in the editor (default: true).")]
      [SerializeField]
      private bool autoUpdateInEditor = true;

      [Header("Record Settings")]
      [Tooltip("Read duration, channels and sample rate of each record while loading (default: false).")]
      [SerializeField]
      private bool loadTag;

      [Tooltip("Read the file size of each record while loading (default: false).")]
      [SerializeField]
      private bool readFileSize;

      /// <summary>Message of the last error.</summary>
      protected string errorMessage;

      private readonly List<Model.Record> records = new List<Model.Record>();

      private Thread mainThread;
      private bool loadRequested;

      #endregion


      #region Properties

      /// <summary>Records of the provider.</summary>
      public List<Model.Record> Records => records;

      /// <summary>Load the records on start and whenever the settings change (default: true).</summary>
      public bool AutoUpdate
      {
         get => autoUpdate;
         set => autoUpdate = value;
      }

      /// <summary>Load the records whenever the settings change in the editor (default: true).</summary>
      public bool AutoUpdateInEditor
      {
         get => autoUpdateInEditor;
         set => autoUpdateInEditor = value;
      }

      /// <summary>Read duration, channels and sample rate of each record while loading (default: false).</summary>
      public bool LoadTag
      {
         get => loadTag;
         set => loadTag = value;
      }

      /// <summary>Read the file size of each record while loading (default: false).</summary>
      public bool ReadFileSize
      {
         get => readFileSize;
         set => readFileSize = value;
      }

      protected abstract RecordsChangeEvent onRecordsChanged { get; }

      protected abstract ErrorProviderEvent onErrorProviderInfo { get; }

      #endregion


      #region MonoBehaviour methods

      protected virtual void Awake()
      {
         mainThread = Thread.CurrentThread;
      }

      protected virtual void Start()
      {
         if (AutoUpdate && !BaseHelper.isEditorMode)
            Load();
      }

      protected virtual void Update()
      {
         if (loadRequested)
         {
            loadRequested = false;
            Load(true);
         }
      }

      protected virtual void OnDestroy()
      {
         //nothing to do
      }

      #endregion


      #region Public methods

      /// <summary>Loads the records of the provider (again).</summary>
      /// <param name="forceReload">Reload even if the settings did not change</param>
      public virtual void Load(bool forceReload = false)
      {
         // A call from another thread (e.g. a file watcher) is done on the main thread, in the next Update.
         if (mainThread != null && Thread.CurrentThread != mainThread)
         {
            loadRequested = true;
            return;
         }

         Records.Clear();
         load();
      }

      #endregion


      #region Private methods

      /// <summary>Loads the records into 'Records'.</summary>
      protected abstract void load();

      protected void onRecordsChange()
      {
         if (Util.Config.DEBUG)
            Debug.Log("onRecordsChange: " + Records.Count, this);

         onRecordsChanged?.Invoke();
      }

      protected void onErrorProvider(string info)
      {
         if (Util.Config.DEBUG)
            Debug.Log("onErrorProvider: " + info, this);

         onErrorProviderInfo?.Invoke(info);
      }

      #endregion
   }
}
