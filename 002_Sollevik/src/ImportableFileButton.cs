/*
 * Shows one importable session file as a list button and imports it when clicked. Assigning
 * ImportableFile redraws the name, a status line and one of three status icons. OnClicked switches
 * to an importing state and runs ImportFile as a coroutine that hops between a background thread
 * and Unity's main thread. The unzip through TorradorFileHandler runs off the main thread, while
 * paths and UI are touched only after jumping back to Unity. The isImporting flag, shared by
 * OnClicked and ImportFile, stops a second click from starting a parallel import.
 */
using System;
using System.Collections;
using CielaSpike;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ImportableFileButton : MonoBehaviour
{
    /// <summary>
    /// The setter calls Reload, so assigning a file, or null, refreshes the visuals at once.
    /// </summary>
    public SessionFileBrowseManager.ImportableFile ImportableFile { get{return _importableFile;} set{ _importableFile = value; Reload();}}
    private SessionFileBrowseManager.ImportableFile _importableFile;

    [SerializeField] private TextMeshProUGUI Name;
    [SerializeField] private TextMeshProUGUI Status;
    [SerializeField] private Image ImportSuccess;
    [SerializeField] private Image ImportOngoing;
    [SerializeField] private Image AlreadyPresent;
    [SerializeField] private Image UpdatePossible;
    [SerializeField] private Image NewFile;
    [SerializeField] private Image ImportFailed;

    /// <summary>
    /// True from the click until ImportFile finishes on the main thread.
    /// </summary>
    private bool isImporting = false;

    /// <summary>
    /// Clears all icons and text first, so exactly one status icon ends up active for a file and
    /// none for null.
    /// </summary>
    private void Reload()
    {
        ClearVisuals();
        Name.text = "";
        Status.text = "";

        if (_importableFile == null)
        {
            return;
        }

        Name.text = _importableFile.name;


        // existsInLibrary and isNewer give three states: absent shows NewFile, present and newer
        // shows UpdatePossible, and present otherwise shows AlreadyPresent.
        if (_importableFile.existsInLibrary)
        {
            if (_importableFile.isNewer)
            {
                UpdatePossible.gameObject.SetActive(true);
                Status.text = "Session is newer than same session in Library";
            }
            else
            {
                AlreadyPresent.gameObject.SetActive(true);
                Status.text = "Session already in Library";
            }
        }
        else
        {
            NewFile.gameObject.SetActive(true);
            Status.text = "Session is not yet in Library";
        }
    }

    private void ClearVisuals()
    {
        ImportSuccess.gameObject.SetActive(false);
        ImportOngoing.gameObject.SetActive(false);
        ImportFailed.gameObject.SetActive(false);
        AlreadyPresent.gameObject.SetActive(false);
        UpdatePossible.gameObject.SetActive(false);
        NewFile.gameObject.SetActive(false);
    }

    public void OnClicked()
    {
        if (isImporting)
        {
            return;
        }
        isImporting = true;
        ClearVisuals();
        ImportOngoing.gameObject.SetActive(true);
        Status.text = "Importing...";

        Task task = null;
        // Runs ImportFile through the CielaSpike extension, which lets the coroutine switch
        // threads with its Ninja yields.
        this.StartCoroutineAsync(ImportFile(), out task);
    }

    private IEnumerator ImportFile()
    {
        // persistentDataPath is a Unity API, so it is read on the main thread. Example: a data
        // path of /data/app gives /data/app/.v1Sessions.
        yield return Ninja.JumpToUnity;
        String targetFolder = Application.persistentDataPath + "/" + TorradorGlobals.version1PathSuffix;
        yield return Ninja.JumpBack;
        // Runs on the background thread. The result is null on failure, an empty string when no
        // core entry was found, or otherwise the core entry's name.
        string CoreFilename = TorradorFileHandler.UnzipTemporaryFile(_importableFile.path, targetFolder);
        bool success = CoreFilename != null;
        // Back on the main thread before any UI component is touched.
        yield return Ninja.JumpToUnity;


        if (success)
        {
            ClearVisuals();
            ImportSuccess.gameObject.SetActive(true);
            Status.text = "Imported successfully";
            Debug.Log(CoreFilename);
            // An empty name means the archive had no entry ending in mmmcore, so there is no file
            // to stamp.
            if (CoreFilename.Length > 0)
            {
                try
                {
                    // Stamps the core file with the current time. Any exception is swallowed and
                    // leaves the success state on screen.
                    System.IO.File.SetLastWriteTime(targetFolder + "/" + CoreFilename, System.DateTime.Now);
                }
                catch (Exception ) { }
            }
        }
        else
        {
            ClearVisuals();
            ImportFailed.gameObject.SetActive(true);
            Status.text = "Import maybe failed?!";
        }
        // Cleared only after the UI update, on the main thread that also runs OnClicked.
        isImporting = false;

        yield return 0;
    }
}
