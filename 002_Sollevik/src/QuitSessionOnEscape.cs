using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Leaves the session for the hub. Without the in-session menu (checkInput set) it listens for the
/// Escape key itself.
/// </summary>
public class QuitSessionOnEscape : MonoBehaviour
{
    public bool checkInput;

    void Update()
    {
        if (checkInput && Input.GetKeyUp(KeyCode.Escape))
        {
            ExitSession();
        }
    }

    public void ExitSession()
    {
        SceneManager.LoadScene(FindObjectOfType<GeneralManager>().HubSceneName);
    }
}
