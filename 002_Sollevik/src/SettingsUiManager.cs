/*
 * Keeps five on/off settings in PlayerPrefs as 1 or 0 under the public static key strings. It
 * loads them into the settings toggles on Start and reads them back after each toggle handler
 * saves a change. Another group of methods stores a head position angle, either as a preset or as
 * fine-tune steps clamped to a range. Changes to the gaze setting and to the position notify every
 * scene object of the matching type through iSettingsDependency.ReloadPlayerSettings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

//This script stores individual prefs for each settings toggle and keeps the settings UI in sync with them.
public class SettingsUiManager : MonoBehaviour
{
    /// <summary>
    /// These keys are public and static, so other classes can read the same prefs; renaming one
    /// means a value saved under the old key is no longer found.
    /// </summary>
    public static string gazeButtonsPrefString = "GazeButtons";
    public static string brainSyncVfxPrefString = "BrainSyncVfx";
    public static string brainSyncSfxPrefString = "BrainSyncSfx";
    public static string startWithWarningPrefString = "StartWithWarning";
    public static string lockSpiralToHeadPrefString = "LockSpiralToHead";

    /// <summary>
    /// A default is used only when its key has never been saved.
    /// </summary>
    [SerializeField]
    private bool GazeButtonsDefault = false;
    [SerializeField]
    private bool BrainSyncVfxDefault = true;
    [SerializeField]
    private bool BrainSyncSfxDefault = true;
    [SerializeField]
    private bool StartWithWarningDefault = true;
    [SerializeField]
    private bool LockSpiralToHeadDefault = false;


    [SerializeField]
    private VrUGuiToggle GazeButtonsToggle;
    [SerializeField]
    private VrUGuiToggle BrainSyncVfxToggle;
    [SerializeField]
    private VrUGuiToggle BrainSyncSfxToggle;
    [SerializeField]
    private VrUGuiToggle StartWithWarningToggle;
    [SerializeField]
    private VrUGuiToggle LockSpiralToHeadToggle;


    public void Start()
    {
        ReloadToggleStates();
    }

    //called on Start() to ensure the prefs and ui are synced with one another when the settings screen opens
    private void ReloadToggleStates()
    {
        LoadValueForToggle(GazeButtonsToggle, gazeButtonsPrefString, GazeButtonsDefault);
        LoadValueForToggle(BrainSyncVfxToggle, brainSyncVfxPrefString, BrainSyncVfxDefault);
        LoadValueForToggle(BrainSyncSfxToggle, brainSyncSfxPrefString, BrainSyncSfxDefault);
        LoadValueForToggle(StartWithWarningToggle, startWithWarningPrefString, StartWithWarningDefault);
        LoadValueForToggle(LockSpiralToHeadToggle, lockSpiralToHeadPrefString, LockSpiralToHeadDefault);

        // FindObjectOfType may find no manager, in which case the lock-spiral setting stays
        // visible.
        TorradorVrManager vrm = FindObjectOfType<TorradorVrManager>();

        //Day Dream doesn't support layers, so it doesn't support a toggle to change this setting. Hide the setting rather than
        //disable since the setting as hard coded true anyway.
        if(vrm && vrm.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM) { 
            LockSpiralToHeadToggle.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Writes all five toggles at once without notifying any object or reloading.
    /// </summary>
    public void SaveAllPrefs()
    {
        PlayerPrefs.SetInt(gazeButtonsPrefString, GazeButtonsToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(brainSyncVfxPrefString, BrainSyncVfxToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(brainSyncSfxPrefString, BrainSyncSfxToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(startWithWarningPrefString, StartWithWarningToggle.IsOn ? 1 : 0);
        PlayerPrefs.SetInt(lockSpiralToHeadPrefString, LockSpiralToHeadToggle.IsOn ? 1 : 0);

    }

    /// <summary>
    /// Only the gaze change is pushed to live objects (Staredown); the other toggle handlers just
    /// save and reload.
    /// </summary>
    public void UpdateGazeToggle()
    {
        PlayerPrefs.SetInt(gazeButtonsPrefString, GazeButtonsToggle.IsOn ? 1 : 0);
        SendSettingsEventToClass<Staredown>();
        // Reloading reads back the value just written, so the toggle shows what is actually
        // stored.
        ReloadToggleStates();
    }
    public void UpdateBrainSyncVfxToggle()
    {
        PlayerPrefs.SetInt(brainSyncVfxPrefString, BrainSyncVfxToggle.IsOn ? 1 : 0);
        ReloadToggleStates();
    }
    public void UpdateBrainSyncSfxToggle()
    {
        PlayerPrefs.SetInt(brainSyncSfxPrefString, BrainSyncSfxToggle.IsOn ? 1 : 0);
        ReloadToggleStates();
    }

    public void UpdateStartWithWarningToggle()
    {
        PlayerPrefs.SetInt(startWithWarningPrefString, StartWithWarningToggle.IsOn ? 1 : 0);
        ReloadToggleStates();
    }

    public void UpdateLockSpiralToggle()
    {
        PlayerPrefs.SetInt(lockSpiralToHeadPrefString, LockSpiralToHeadToggle.IsOn ? 1 : 0);
        ReloadToggleStates();
    }

    public static string PositionAnglePrefString = "PositionAngle";
    [SerializeField]
    private int PositionAngleLaidback = -25;
    [SerializeField]
    private int PositionAngleBed = -75;
    [SerializeField]
    private int PositionAngleFinetune = 5;
    [SerializeField]
    private int PositionAngleMin = -85;
    [SerializeField]
    private int PositionAngleMax = 10;

    [SerializeField]
    private int PositionAngleUpright = 0;

    public void SetPositionUpright()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleUpright);
        SendSettingsEventToClass<PositionHandler>();
    }

    public void SetPositionLaidback()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleLaidback);
        SendSettingsEventToClass<PositionHandler>();
    }
    public void SetPositionBed()
    {
        PlayerPrefs.SetInt(PositionAnglePrefString, PositionAngleBed);
        SendSettingsEventToClass<PositionHandler>();
    }

    /// <summary>
    /// Moving up subtracts the fine-tune step and moving down adds it, starting from 0 when no
    /// angle is saved. For example, -25 becomes -30 going up, while -85 going up would give -90,
    /// which is clamped back to the minimum of -85.
    /// </summary>
    public void AdjustPositionUp()
    {
        int savedPosition = PlayerPrefs.GetInt(PositionAnglePrefString, 0);
        savedPosition -= PositionAngleFinetune;
        // Clamps to the range from PositionAngleMin to PositionAngleMax, which is -85 to 10 by
        // default.
        savedPosition = Mathf.Max(PositionAngleMin, Mathf.Min(PositionAngleMax, savedPosition));
        PlayerPrefs.SetInt(PositionAnglePrefString, savedPosition);
        SendSettingsEventToClass<PositionHandler>();
    }
    public void AdjustPositionDown()
    {
        int savedPosition = PlayerPrefs.GetInt(PositionAnglePrefString, 0);
        savedPosition += PositionAngleFinetune;
        savedPosition = Mathf.Max(PositionAngleMin, Mathf.Min(PositionAngleMax, savedPosition));
        PlayerPrefs.SetInt(PositionAnglePrefString, savedPosition);
        SendSettingsEventToClass<PositionHandler>();
    }

    /// <summary>
    /// T must be a type whose found objects implement iSettingsDependency, because each one is cast
    /// to it; if no objects are found, nothing is notified.
    /// </summary>
    private void SendSettingsEventToClass<T>() where T : UnityEngine.Object
    {
        foreach (T result in FindObjectsOfType<T>())
        {
            ((iSettingsDependency)result).ReloadPlayerSettings();
        }
    }

    //Edge case: the value isn't saved in Pref but we are initializing the toggle. Ok, use the default bool then (can't seem to pass generic a default value...)
    private void LoadValueForToggle(VrUGuiToggle toggle, string prefString, bool defaultBool)
    {
        // PlayerPrefs has no bool type, so the default becomes 1 or 0, and any stored value above
        // 0 counts as on.
        int defaultPref = defaultBool ? 1 : 0;
        int result = PlayerPrefs.GetInt(prefString, defaultPref);
        toggle.IsOn = result > 0;
    }
}
