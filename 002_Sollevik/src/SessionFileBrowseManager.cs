using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
#if UNITY_ANDROID
using UnityEngine.Android;
#endif

public class SessionFileBrowseManager : MonoBehaviour
{
    private static string SLASH = "/";

    public FileChooser myFilechooser;
    public TextMeshProUGUI OpenResultStatus;
    public TextMeshProUGUI NoPermissionText;
    public Transform ScrollviewContentRoot;
    public Object FileItemButtonPrefab;

    private List<ImportableFile> _importableFiles;
    private string dir;
    private Coroutine listFilesCoroutine;

    void OnEnable()
    {
        EnableFileBrowser();
    }

    private void HandleGoogleVRPermissions()
    {
#if UNITY_ANDROID
            if (UnityEngine.Android.Permission.HasUserAuthorizedPermission(UnityEngine.Android.Permission.ExternalStorageRead)){
                EnableFileBrowser();
            } else {
                ShowNoPermissionText();
            }
#endif
    }
    private void ShowNoPermissionText()
    {
        OpenResultStatus.gameObject.SetActive(false);
        NoPermissionText.gameObject.SetActive(true);
    }

    private void EnableFileBrowser()
    {
        OpenResultStatus.gameObject.SetActive(false);
        NoPermissionText.gameObject.SetActive(false);

        SetStartingDirectory();
        ScanFiles();
        listFilesCoroutine = StartCoroutine(ListFiles());
    }

    public void ReloadFromImports()
    {
        SetStartingDirectory();
        ScanFiles();
        listFilesCoroutine = StartCoroutine(ListFiles());
    }

    public void ReloadFromDownloads()
    {
        SetDownloadsDirectory();
        ScanFiles();
        listFilesCoroutine = StartCoroutine(ListFiles());
    }

    private IEnumerator ListFiles()
    {
        ClearList();

        if (_importableFiles != null && _importableFiles.Count > 0){
            for (var i = 0; i < _importableFiles.Count; i++)
            {
                //after an instantiate, usually it takes a frame for the GameObject to be initialized. 
                //This means if you access it in the next statement, you may not find it there
                //wait a frame
                yield return null;

                var file = _importableFiles[i];
                GameObject item = Instantiate(FileItemButtonPrefab, ScrollviewContentRoot) as GameObject;
                item.SetActive(true);

                //connect the name and path info
                ImportableFileButton ifb = item.GetComponent<ImportableFileButton>();
                ifb.ImportableFile = file;
            }
        }
        yield return null;
    }

    //destroy all of the prefabs
    private void ClearList()
    {
        for (int i = ScrollviewContentRoot.childCount - 1; i >= 0; --i)
        {
            Destroy(ScrollviewContentRoot.GetChild(i).gameObject);
        }
    }

    private void ScanFiles()
    {
        if (listFilesCoroutine != null)
        {
            StopCoroutine(listFilesCoroutine);
        }

        var torradorFiles = GetFilesRecursively(dir, "*.torrador");

        var sessionLibraryPath = Application.persistentDataPath + "/.v1Sessions";

        string[] sessionLibraryFiles = null;
        if (Directory.Exists(sessionLibraryPath))
            sessionLibraryFiles = Directory.GetFiles(sessionLibraryPath, "*.mmmcore");

        _importableFiles = new List<ImportableFile>();
        foreach (var file in torradorFiles)
        {
            string filePath = file as string;
            var filename = Path.GetFileNameWithoutExtension(filePath);
            var exists = false;
            if (sessionLibraryFiles != null)
            {
                foreach (var sessionFile in sessionLibraryFiles)
                {
                    var sessionFileName = Path.GetFileNameWithoutExtension(sessionFile);
                    if (filename.Equals(sessionFileName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        exists = true;
                    }
                }
            }

            ImportableFile imf = new ImportableFile();
            imf.path = filePath;
            imf.name = filename;
            imf.existsInLibrary = exists;
            _importableFiles.Add(imf);
        }
    }

    // filetype parameter in form like '*.jpg'
    // Traverses through the folder 
    // recursively.This method is 
    // Sub - Directory sensitive
    ArrayList GetFilesRecursively(string startDir, string searchPattern)
    {
        ArrayList outputs = new ArrayList();
        outputs.AddRange(Directory.GetFiles(startDir, searchPattern));

        string[] dirs = Directory.GetDirectories(startDir);
        for (int i = 0; i < dirs.Length; i++)
        {
            outputs.AddRange(GetFilesRecursively(dirs[i], searchPattern));
        }
        return outputs;
    }

    private void CallbackYes(string s)
    {
        Debug.Log("Open clicked: " + s);
    }

    private void UpdateStatus(string status)
    {
        OpenResultStatus.text = "Status: " + status;
    }

    private void SetDownloadsDirectory()
    {
        dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile) + SLASH + "Downloads";
        if (Application.platform == RuntimePlatform.IPhonePlayer){
            // no IOS system folder to search - only app folder is accessbile, which is listed instead
            if (!Directory.Exists(dir)){
                SetStartingDirectory();
            }
        } else { //android
            if (!Directory.Exists(dir)){
                SetStartingDirectory();
            } else {
                NoPermissionText.gameObject.SetActive(false);
            }
        }
    }

    private void SetStartingDirectory()
    {
        dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
        if (Application.platform == RuntimePlatform.IPhonePlayer){
            // no IOS system folder to search - only app folder is accessbile
            //iOS devices will show an error, try to avoid this if possible

        } else {
            var customdir = dir + SLASH + "torrador_imports";
            if(!Directory.Exists(customdir)){
                DirectoryInfo newdir = null;
                try {
                    newdir = Directory.CreateDirectory(customdir);
                } catch (System.Exception) { }
                if(newdir != null && newdir.Exists){
                    Debug.Log(newdir.Name + "successfully created");
                    dir = customdir;
                    NoPermissionText.gameObject.SetActive(false);
                } else {
                    Debug.LogError("failed to create torrador_imports subfolder");
                    ShowNoPermissionText();
                }
            } else {
                dir = customdir;
                NoPermissionText.gameObject.SetActive(false);
            }
        }
    }

    string GetAndroidStartingFolder(){
        Debug.Log("LORBEVO: GetAndroidStartingFolder");
        var path = "";

        /* Note: the only way to 'guess' the location of internal storage as an absolute path is to match 
        * the pattern of known storage locations such as “/sdcard,” “/storage/emulated/legacy” and “/mnt/sdcard”. 
        * However, re-mapping and updated drivers break this approach and allow non-privilegied code (even inside of a sandbox) to corrupt the device and brick OS installations. 
        * Arbitrary filesystem access is very dangerous and it has taken years for OS builders to shutdown access after plugging expliots. */
        Debug.Log("LORBEVO: path is " + path);
        return path;
    }

    string GetAndroidDownloadsFolder(){
        Debug.Log("LORBEVO: GetAndroidDownloadsFolder");
        var path = "";
        Debug.Log("LORBEVO: path is " + path);
        return path;
    }

    string GetIosStartingFolder(){
        Debug.Log("LORBEVO: GetIosStartingFolder");
        var path = Application.persistentDataPath + SLASH;
        Debug.Log("LORBEVO: path is " + path);
        return path;
    }

    public class ImportableFile{
        public string name, path;
        public bool existsInLibrary;
        public bool isNewer;
    }
}
