/*
 * Persists across scene loads and hands a chosen session file or mind-massage prefab to the
 * SessionManager of each newly loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomSession : MonoBehaviour
{
    public string sessionfile;
    public GameObject mindMassagePrefab;

    void OnEnable()
    {
        DontDestroyOnLoad(this);
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        SessionManager smo = FindObjectOfType<SessionManager>();
        // A scene without a SessionManager clears both choices, so they are not reapplied on a
        // later load.
        if (smo == null)
        { //init start
            sessionfile = null;
            mindMassagePrefab = null;
            return;
        }
        
        // A session file wins when both are set.
        if (sessionfile != null)
        {
            smo.initFromSessionFile(sessionfile);
        }
        else if (mindMassagePrefab != null)
        {
            smo.initFromMindMassagePrefab(mindMassagePrefab);
        }
    }
}
