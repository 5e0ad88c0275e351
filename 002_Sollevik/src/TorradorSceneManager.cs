using UnityEngine;

/// <summary>
/// The session scene's manager: it holds the player's rig and, at the start, has the scene's camera
/// configuration (if any) place the rig.
/// </summary>
public class TorradorSceneManager : MonoBehaviour
{
    [SerializeField]
    private GameObject Player;

    private static TorradorSceneManager instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        TorradorCameraConfig cameraConfig = FindObjectOfType<TorradorCameraConfig>();
        if (cameraConfig != null)
        {
            cameraConfig.SetupCamera();
        }
    }

    public static TorradorSceneManager GetInstance()
    {
        return instance;
    }

    public GameObject GetPlayer()
    {
        return Player;
    }
}
