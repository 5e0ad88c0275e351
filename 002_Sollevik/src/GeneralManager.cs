/*
 * Keeps one persistent manager across scene loads that holds per-run flags such as whether the
 * health warning has been shown. It can also download a text file to persistent storage and
 * refresh an active ImpressManager afterwards.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.IO;

public class GeneralManager : MonoBehaviour
{
    public string HubSceneName = "hub";

    public bool HasShownWarningThisSession;

	public string currentScenePrefKey;
	public bool overrideIsSet;
	public bool overrideShouldLoop;
	public bool overrideNoMenu;

    void Start()
    {
        // The first instance survives scene loads and any later duplicate destroys itself, so
        // flags stored here last for the whole run.
        GeneralManager[] persObjects = FindObjectsOfType<GeneralManager>();
        if (persObjects.Length < 2)
        {
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    private const string legaltextUrl = "http://downloads.example/torrador/legal.txt";
    public void DownloadLegalText()
    {
        StartCoroutine(TestDownload());
    }

    /// <summary>
    /// Writes the file only when the request reports no error. The ImpressManager is reloaded
    /// either way, so it shows the stored copy if the download failed.
    /// </summary>
    IEnumerator TestDownload()
    {
        using (WWW www = new WWW(legaltextUrl))
        {
            yield return www;
            while (!www.isDone) yield return null;
            if (string.IsNullOrEmpty(www.error))
                File.WriteAllBytes(Application.persistentDataPath + "/legal.txt", www.bytes);
			ImpressManager im = FindObjectOfType<ImpressManager>();
			if (im != null && im.gameObject.activeInHierarchy)
			{
				im.ReloadImpress();
			}
		}
	}

    public bool isInDemoMode()
    {
        // Both checks return false unconditionally.
        return false;
    }

    public static bool isDemoMode()
    {
        return false;
    }
}
