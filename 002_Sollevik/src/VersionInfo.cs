/*
 * Shows the application version, followed by the build number from the buildnumber text resource,
 * in this object's TextMeshPro label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VersionInfo : MonoBehaviour
{
    void Start()
    {
        TextMeshProUGUI text = GetComponent<TextMeshProUGUI>();
        string version = "version: " + (Application.version) + " (" + LoadBuildNumber() + ")";
        text.text = version;
        
    }

    public static string LoadBuildNumber()
    {       
        TextAsset txtLoaded = Resources.Load<TextAsset>("buildnumber");
        string fileContent = txtLoaded.text;
        // The content is read into fileContent before the asset is unloaded.
        Resources.UnloadAsset(txtLoaded);
        return fileContent;
    }

}
