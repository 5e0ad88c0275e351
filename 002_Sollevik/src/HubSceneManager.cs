using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Leaves the hub for the chosen session: a scene of its own, or the player scene, which receives
/// the session file or Mind Massage through CustomSession.
/// </summary>
public class HubSceneManager : MonoBehaviour
{
    public string PlayerSceneName = "player";

    public void LoadSession(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void LoadPlayer(string sessionFilePath)
    {
        CustomSession customSession = FindObjectOfType<CustomSession>();
        customSession.sessionfile = sessionFilePath;
        customSession.mindMassagePrefab = null;
        SceneManager.LoadScene(PlayerSceneName);
    }

    public void LoadPlayer(GameObject mindMassagePrefab)
    {
        CustomSession customSession = FindObjectOfType<CustomSession>();
        customSession.sessionfile = null;
        customSession.mindMassagePrefab = mindMassagePrefab;
        SceneManager.LoadScene(PlayerSceneName);
    }
}
