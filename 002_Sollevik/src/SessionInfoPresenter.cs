/*
 * Shows the details of one chosen session in a panel, and passes play and delete actions on to
 * other managers. OnEnable looks up the three override toggles under the "CustomSettings" child.
 * SetInfo writes to those toggles, so it must run after OnEnable. SetInfo fills in the texts,
 * builds a summary of the session's features, resets the toggles and pushes their state into the
 * scene's GeneralManager. Each toggle handler pushes that state again. The play action chooses
 * between a standalone scene name, an embedded prefab and a library file path.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SessionInfoPresenter : MonoBehaviour
{
    public HubSceneManager HubScenManager;
    [SerializeField]
    private GameObject deleteButton;
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI descriptionText;
    [SerializeField]
    private Image iconImage;
    [SerializeField]
    private TextMeshProUGUI featuresText;
    [SerializeField]
    private TextMeshProUGUI lengthText;

    private GameObject toggleOverrideGameObject, toggleLoopGameObject, toggleNoMenuGameObject;
    private VrUGuiToggle toggleOverride, toggleLoop, toggleNoMenu;
    private string filename;
    private bool isStandAloneScene;
    private SessionContainer.SessionDescriptor session;
    private GameObject mindMassagePrefab;

    public void OnEnable()
    {
        // Transform.Find returns null when no child has that exact name, so a renamed child makes
        // the `.gameObject` access throw.
        GameObject customSettings = transform.Find("CustomSettings").gameObject;
        toggleOverrideGameObject = customSettings.transform.Find("Toggle_Override").gameObject;
        toggleLoopGameObject = customSettings.transform.Find("Toggle_Loop").gameObject;
        toggleNoMenuGameObject = customSettings.transform.Find("Toggle_NoMenu").gameObject;

        // Passing true also searches inactive children. This is needed because SetInfo hides the
        // Loop and NoMenu rows.
        toggleOverride = toggleOverrideGameObject.GetComponentInChildren<VrUGuiToggle>(true);
        toggleLoop = toggleLoopGameObject.GetComponentInChildren<VrUGuiToggle>(true);
        toggleNoMenu = toggleNoMenuGameObject.GetComponentInChildren<VrUGuiToggle>(true);
    }

    public void SetInfo(SessionContainer.SessionDescriptor info)
    {
        session = info;
        titleText.text = info.Title;
        descriptionText.text = info.Description;
        iconImage.sprite = info.Icon;
        filename = info.filename;
        isStandAloneScene = info.isStandAloneScene;
        lengthText.text = info.getLengthFormatted();
        featuresText.text = CreateFeaturesText();

        // Deleting is offered only for library sessions, never for standalone scenes.
        deleteButton.SetActive(!isStandAloneScene);

        // Every new selection starts with all overrides off. Pushing that state at the end keeps
        // the previous session's override from carrying over in GeneralManager.
        toggleOverride.IsOn = false;
        toggleLoop.IsOn = false;
        toggleNoMenu.IsOn = false;

        toggleOverrideGameObject.SetActive(!isStandAloneScene);
        // Loop and NoMenu stay hidden until the override toggle is turned on through
        // UpdateOverrideToggle.
        toggleLoopGameObject.SetActive(false);
        toggleNoMenuGameObject.SetActive(false);
        UpdateOverrideSettingsInGeneralManager();
        // This field is set after CreateFeaturesText runs. That causes no problem, because
        // CreateFeaturesText reads `session.mindMassagePrefab` directly.
        mindMassagePrefab = info.mindMassagePrefab;
    }

    private string CreateFeaturesText()
    {
        //(not an TORRADOR file) or Mind Massage - builtin demo
        if (session.isStandAloneScene || session.mindMassagePrefab != null)
        {
            // These sessions have no library file to inspect, so their stored feature text is
            // returned as it is.
            return session.customSessionFeatures;
        }

        var sessionPath = session.filename;
        var sessionLibraryPath = Application.persistentDataPath + "/.v1Sessions";

        // The per-session folder is named after the file without its extension, e.g.
        // "Calm.mmmcore" gives ".v1Sessions/Calm/". It is used only for the sublimpics check
        // below.
        var sessionFolder = sessionLibraryPath + "/" + Path.GetFileNameWithoutExtension(sessionPath) + "/";
        var bf = new BinaryFormatter();
        bf.Binder = new SessionManager.SessionFileBinder();
        // Only the first serialized object, the Session core, is read here. Any addendum stored
        // after it is not needed for this summary.
        FileStream file = File.Open(sessionPath, FileMode.Open); //sessionPath is absolute path

        Session s = (Session)bf.Deserialize(file);
        file.Close();

        var descriptionList = new List<string>();

        if (!string.IsNullOrEmpty(s.textScript))
        {
            descriptionList.Add("text script");
        }

        if (s.mindSyncSettings != null)
        {
            if (s.mindSyncSettings.UseSlowStrobe)
            {
                descriptionList.Add("strobe effect");
            }
            if (s.mindSyncSettings.UseBinauralBeats)
            {
                descriptionList.Add("binaural beats");
            }
            if (s.mindSyncSettings.UseIsochronicTones)
            {
                descriptionList.Add("isochronic tones");
            }
        }

        if (s.audiofile != null)
        {
            descriptionList.Add("recorded audiofile");
        }

        if (s.textSubliminals != null && !string.IsNullOrEmpty(s.textSubliminals.Subliminals))
        {
            descriptionList.Add("text subliminals");
        }

        // Picture subliminals count only if the folder exists and holds at least one file.
        if (Directory.Exists(sessionFolder + "sublimpics/"))
        {
            var pictureSublims = new List<string>();
            pictureSublims.AddRange(Directory.GetFiles(sessionFolder + "sublimpics/"));
            if (pictureSublims.Count > 0)
            {
                descriptionList.Add("picture subliminals");
            }
        }

        if (descriptionList.Count == 0)
        {
            return "None";
        }
        // Joins the items with commas, e.g. ["text script", "binaural beats"] becomes "text
        // script, binaural beats".
        var descriptionText = new StringBuilder();
        descriptionText.Append(descriptionList[0]);
        if (descriptionList.Count > 1)
        {
            for (int i = 1; i < descriptionList.Count; i++)
            {
                descriptionText.Append(", " + descriptionList[i]);
            }
        }
        return descriptionText.ToString();
    }

    public void OnPlayButton()
    {
        // Standalone scenes load by name, the built-in demo loads through its prefab, and
        // everything else loads through its absolute file path.
        if (isStandAloneScene)
        {
            HubScenManager.LoadSession(filename);
        }
        else
        {
            if (mindMassagePrefab != null)
            {
                HubScenManager.LoadPlayer(mindMassagePrefab);
            }
            else
            {
                HubScenManager.LoadPlayer(filename);
            }
        }

    }

    public void OnDeleteButton(SessionDeleteInfoPresenter sdip)
    {
        sdip.SetInfo(session);
    }

    public void UpdateOverrideToggle()
    {
        // The Loop and NoMenu rows are shown only while the override is on. Their values are still
        // pushed when the rows are hidden.
        var isOn = toggleOverride.IsOn;
        toggleLoopGameObject.SetActive(isOn);
        toggleNoMenuGameObject.SetActive(isOn);
        UpdateOverrideSettingsInGeneralManager();
    }

    private void UpdateOverrideSettingsInGeneralManager()
    {
        // The manager is looked up on every call, so a GeneralManager must be present in the
        // scene.
        GeneralManager mgr = FindObjectOfType<GeneralManager>();
        mgr.overrideIsSet = toggleOverride.IsOn;
        mgr.overrideNoMenu = toggleNoMenu.IsOn;
        mgr.overrideShouldLoop = toggleLoop.IsOn;
    }

    public void UpdateNoMenuToggle()
    {
        UpdateOverrideSettingsInGeneralManager();
    }

    public void UpdateLoopToggle()
    {
        UpdateOverrideSettingsInGeneralManager();
    }
}
