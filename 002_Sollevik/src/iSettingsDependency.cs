/// <summary>
/// A component that reads player settings from PlayerPrefs and is told when they change.
/// </summary>
public interface iSettingsDependency
{
    void ReloadPlayerSettings();
}
