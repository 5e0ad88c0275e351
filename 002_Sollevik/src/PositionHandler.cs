using UnityEngine;

/// <summary>
/// Tilts the player's view by the "PositionAngle" setting (degrees about the x axis), for sitting
/// upright, laid back or lying in bed.
/// </summary>
public class PositionHandler : MonoBehaviour, iSettingsDependency
{
    void Start()
    {
        ReloadPlayerSettings();
    }

    public void ReloadPlayerSettings()
    {
        int angle = PlayerPrefs.GetInt(SettingsUiManager.PositionAnglePrefString, 0);
        transform.localEulerAngles = new Vector3(angle, 0, 0);
    }
}
