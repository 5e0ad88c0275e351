/*
 * Picks which hub menu to show on load. Every child whose name contains "MenuRoot" is hidden
 * first, then the health warning or the main menu is shown. It also enables the VR controllers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using UIWidgets;

public class HubMenuManager : MonoBehaviour
{
    [SerializeField]
    private GameObject MainMenuRoot;
    [SerializeField]
    private GameObject HealthInfoMenuRoot;

    // Start is called before the first frame update
    void Start()
    {
        DisableAllChildMenuRoots();
        // The warning appears only if it has not been shown this run and the startup-warning
        // preference is on. A missing preference counts as on.
        if (!FindObjectOfType<GeneralManager>().HasShownWarningThisSession && PlayerPrefs.GetInt(SettingsUiManager.startWithWarningPrefString, 1) > 0)
        {
            this.ShowHealthWarning();
        }
        else
        {
            this.ShowMainMenu();
        }
        // An TorradorVrManager must exist in the scene.
        FindObjectOfType<TorradorVrManager>().ShowControllers(true);
        Staredown sd = FindObjectOfType<Staredown>();
        if (sd != null){
            sd.gameObject.SetActive(true);
        }
    }

    void ShowMainMenu()
    {
        this.MainMenuRoot.SetActive(true);
    }

    void ShowHealthWarning()
    {
        this.HealthInfoMenuRoot.SetActive(true);
    }

    /// <summary>
    /// Matching by name means any child menu root must keep "MenuRoot" in its name to be hidden
    /// here.
    /// </summary>
    void DisableAllChildMenuRoots()
    {
        Transform t = this.transform;

        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);

            if (child.name.Contains("MenuRoot"))
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
