/*
 * Builds the library of sessions on a background thread each time the view is enabled, then fills
 * a scroll view with one button per session. OnEnable clears the list, shows a spinner and starts
 * LoadSessionList through StartCoroutineAsync. That coroutine collects the embedded sessions,
 * renames an old library folder, and reads each .mmmcore file newest first, converting an older
 * file format in place. It then switches to the Unity thread to start RepopulateLibraryView, which
 * creates the buttons and hides the spinner. sessionList is filled by the first coroutine and read
 * by the second.
 */
using CielaSpike;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Session;

public class SessionListHandler : MonoBehaviour
{
    private List<SessionContainer.SessionDescriptor> sessionList;

    public List<SessionContainer.SessionDescriptor> hardcodedSessions;
    public List<SessionContainer.SessionDescriptor> purchasedSessions;
    public Transform ScrollviewContentRoot;
    public UnityEngine.Object SessionItemButtonPrefab;
    [SerializeField]
    private GameObject Spinner;

    //version1 format files have been placed in .v1Sessions folder
    public const string version1PathSuffixOld = "v1Sessions";
    void OnEnable()
    {
        ClearList();
        Spinner.SetActive(true);

        // The returned Task is not used any further.
        Task result;
        this.StartCoroutineAsync(LoadSessionList(), out result);
    }

    IEnumerator RepopulateLibraryView()
    {
        for (int i = 0; i < sessionList.Count; i++)
        {
            SessionContainer.SessionDescriptor session = sessionList[i];
            GameObject item = Instantiate(SessionItemButtonPrefab, ScrollviewContentRoot) as GameObject;
            item.SetActive(true);

            // The button prefab must carry a SessionContainer, a child named "Image" and a
            // TextMeshProUGUI.
            item.GetComponent<SessionContainer>().session = session;
            item.transform.Find("Image").GetComponent<Image>().sprite = session.Icon;
            item.GetComponentInChildren<TextMeshProUGUI>().text = session.Title;
        }
        Spinner.SetActive(false);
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

    private void LoadSessionListAsync() { }

    IEnumerator LoadSessionList()
    {
        var isDemo = GeneralManager.isDemoMode();
        sessionList = new List<SessionContainer.SessionDescriptor>();
        // Embedded sessions are added first, so they appear before the file-based ones.
        sessionList.AddRange(GetEmbeddedSession());

        // Application.persistentDataPath is read between JumpToUnity and JumpBack, so this Unity
        // call runs on the main thread. The file I/O after it stays on the background thread.
        yield return Ninja.JumpToUnity;
        //right now Android AND ios use persistent data, but in the future maybe they will use external data
        var torradorFilesDirPath = Application.persistentDataPath + "/v1Sessions";
        var sessionLibraryPath = Application.persistentDataPath + "/.v1Sessions"; //notice the dot
        yield return Ninja.JumpBack;

        // The visible folder is renamed to the dot-prefixed one only when the destination does not
        // exist yet.
        if (Directory.Exists(torradorFilesDirPath) && !Directory.Exists(sessionLibraryPath))
        {
            Directory.Move(torradorFilesDirPath, sessionLibraryPath);
        }

        if (Directory.Exists(sessionLibraryPath))
        {
            //get all *.mmmcore in a newest first order
            string[] files = Directory.GetFiles(sessionLibraryPath, "*.mmmcore");

            /* order files in descending */
            files = files.OrderByDescending(f => new FileInfo(f).LastWriteTime).ToArray();
            for (int i = 0; i < files.Count(); i++)
            {
                // In demo mode the loop stops after index 0, so only the newest file is loaded.
                if(isDemo && i >= 1){
                    break;
                }
                var file = files[i];
                var ext = Path.GetExtension(file);
                
                // This is an exact, case-sensitive comparison with ".mmmcore".
                if (".mmmcore".Equals(ext))
                {
                    Session_1_1 session = null;

                    BinaryFormatter bf = new BinaryFormatter();
                    bf.Binder = new SessionManager.SessionFileBinder();
                    FileStream filestream = File.Open(file, FileMode.Open); //file is absolute path

                    bool useOldSessionJson = false;
                    try
                    {
                        // Files are laid out as a Session core object. When formatVersion is 1, a
                        // SessionAddendumV1 object follows in the same stream.
                        Session sessionCore = (Session)bf.Deserialize(filestream);
                        if(sessionCore.formatVersion == 1){
                            SessionAddendumV1 session_addendum_v1 = (SessionAddendumV1)bf.Deserialize(filestream);
                            session = new Session_1_1(sessionCore, session_addendum_v1);
                        } else {
                            session = new Session_1_1(sessionCore, null);
                        }

                    }
                    catch (Exception)
                    {
                        // Any failure here sends the file to the older-format path below.
                        useOldSessionJson = true;
                    }

                    //Try to read as an older format
                    if (useOldSessionJson)
                    {
                        try
                        {
                            // The stream is rewound so the older format is read from the file's
                            // start, using the typeconvertor binder.
                            filestream.Position = 0;

                            var jsonFormatter = new BinaryFormatter();
                            jsonFormatter.Binder = new typeconvertor();
                            Session_1_1_Alpha1 deserializedOldSession = (Session_1_1_Alpha1)jsonFormatter.Deserialize(filestream);
                            Session_1_1 updatedSession = deserializedOldSession.getFixedSession();

                            //now in the .core format - so write to the core-style .session instead of the json-style .json
                            filestream.SetLength(0); //over the old object, from the file's start
                            // The core and the addendum are written in the same order that the
                            // reader above expects.
                            bf.Serialize(filestream, updatedSession.getSessionCore());
                            bf.Serialize(filestream, updatedSession.getAddedndumV1());

                            //reload serialized core
                            filestream.Position = 0;
                            Session sessionCore = (Session)bf.Deserialize(filestream);
                            SessionAddendumV1 session_addendum_v1 = (SessionAddendumV1)bf.Deserialize(filestream);
                            session = new Session_1_1(sessionCore, session_addendum_v1);

                            //end, skip old style
                            session = updatedSession;
                            useOldSessionJson = false;
                        }
                        catch (Exception jsonError) 
                        {
                            // If conversion fails, useOldSessionJson stays true, so the file is
                            // left out of the list.
                            Debug.LogError(jsonError + ": " + jsonError.Message);
                        }
                    }

                    filestream.Close();

                    //if valid, format session to display in UI and not disturb underlying 
                    if (!useOldSessionJson)
                    {
                        var newSession = new SessionContainer.SessionDescriptor();
                        newSession.isStandAloneScene = false;
                        newSession.Title = session.Name;
                        newSession.Description = session.Description;
                        newSession.filename = file;

                        // Creating a Texture2D and a Sprite uses the Unity API, so this step runs
                        // on the main thread.
                        yield return Ninja.JumpToUnity;
                        newSession.Icon = LoadIconFromSession(session.getSessionCore());
                        yield return Ninja.JumpBack;

                        if (session.mindSyncSettings == null)
                        {
                            // Default settings let the length calculation below run without a null
                            // check.
                            session.mindSyncSettings = new MindSyncSettings();
                        }

                        // Length is the largest of the three lengths, e.g. custom 0, audio 300 and
                        // text 120 give 300. When all three are zero or less, -1 is stored
                        // instead.
                        var sessionLength = Mathf.Max(session.mindSyncSettings.CustomLength, Mathf.Max(session.Audiolength, session.textscriptLength));

                        if (session.Audiolength <= 0 && session.mindSyncSettings.CustomLength <= 0 && session.textscriptLength <= 0)
                        {
                            newSession.Length = -1;
                        } else
                        {
                            newSession.Length = sessionLength;
                        }

                        sessionList.Add(newSession);
                    }
                }
            }
        }


        yield return Ninja.JumpToUnity;
        // Started from the main thread, so the button instantiation runs on the Unity thread.
        StartCoroutine(RepopulateLibraryView());
    }

    Sprite LoadIconFromSession(Session data)
    {
        if (data.ContainsIconPng)
        {
            byte[] iconData = data.IconData;

            // The 2x2 size is a placeholder, because LoadImage resizes the texture to the image. A
            // zero pivot puts the sprite's origin at its bottom-left corner.
            var tex = new Texture2D(2, 2);
            tex.LoadImage(iconData);
            return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
        }

        return null;
    }

    private List<SessionContainer.SessionDescriptor> GetEmbeddedSession()
    {
        // Demo mode keeps only sessions flagged isInDemo. Otherwise the serialized list itself is
        // returned.
        if (GeneralManager.isDemoMode())
        {
            var demoSessions = new List<SessionContainer.SessionDescriptor>();
            foreach (SessionContainer.SessionDescriptor session in hardcodedSessions)
            {
                if (session.isInDemo)
                {
                    demoSessions.Add(session);
                }
            }
            return demoSessions;
        }
        else return hardcodedSessions;
    }
}
