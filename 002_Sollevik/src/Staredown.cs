using UnityEngine;

/// <summary>
/// The gaze pointer: its reticle shows while the pointer is active and the "gaze buttons" setting
/// is on.
/// </summary>
public class Staredown : MonoBehaviour, iSettingsDependency
{
    [SerializeField]
    private GameObject Reticle;

    private bool isActive = true;
    private bool gazeButtons;

    void Start()
    {
        ReloadPlayerSettings();
    }

    public void SetActive(bool active)
    {
        isActive = active;
        UpdateReticle();
    }

    public void ReloadPlayerSettings()
    {
        gazeButtons = PlayerPrefs.GetInt(SettingsUiManager.gazeButtonsPrefString, 0) > 0;
        UpdateReticle();
    }

    private void UpdateReticle()
    {
        Reticle.SetActive(isActive && gazeButtons);
    }
}
