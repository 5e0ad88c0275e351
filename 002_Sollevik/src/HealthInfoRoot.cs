/*
 * Sets up the health-information screen in one of two modes. The first time in a run it is a
 * warning splash whose OK button unlocks after a delay, and later it is a settings page with a
 * back button.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using UnityEngine.EventSystems;
using UIWidgets;
using Newtonsoft.Json.Linq;

public class HealthInfoRoot : MonoBehaviour
{
    public float DelayForOkButton = 5f;
    [SerializeField]
    GameObject BackButton;
    [SerializeField]
    GameObject OkButton;

    void Start()
    {
        GeneralManager gm = FindObjectOfType<GeneralManager>();
        if (!gm.HasShownWarningThisSession)
        {
            this.SetupScreenForWarningSplash();
        }
        else
        {
            this.SetupScreenForSettings();
        }
        // Set after choosing the mode, so only the first visit per run shows the splash.
        gm.HasShownWarningThisSession = true;

    }

    void SetupScreenForSettings()
    {
        BackButton.SetActive(true);
        OkButton.SetActive(false);
    }

    void SetupScreenForWarningSplash()
    {
        BackButton.SetActive(false);
        OkButton.SetActive(true);

        OkButton.GetComponent<VrUGuiButton>().IsDisabled = true;
        // Invoke finds the method by its name string, so renaming EnableOkButton would silently
        // stop the button unlocking.
        Invoke("EnableOkButton", DelayForOkButton);
    }

    void EnableOkButton()
    {
        OkButton.GetComponent<VrUGuiButton>().IsDisabled = false;
    }


}
