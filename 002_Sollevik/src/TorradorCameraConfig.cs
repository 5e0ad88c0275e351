/*
 * Configures the main camera and the player rig from a placed camera object, then switches that
 * object off. On enable it disables every other enabled MonoBehaviour on its GameObject, so only
 * this component stays active there. SetupCamera moves the player to this object's pose and copies
 * the clear flags. In non-VR mode it also derives the field of view from the screen aspect.
 */
using UnityEngine;

public class TorradorCameraConfig : MonoBehaviour {
    [SerializeField] private float vrDependentFov = -1;
    /// <summary>
    /// A value of 0 or below turns off the non-VR field-of-view adjustment.
    /// </summary>
    [SerializeField] private float nonVrDependentFov = -1;
    /// <summary>
    /// Caps the aspect used in the field-of-view formula.
    /// </summary>
    [SerializeField] private float maxAspectRatio = 2;
    [SerializeField] private CameraClearFlags clearFlags;

    private void OnEnable()
    {
        Debug.Log("TRACE: OnEnable:18");
        MonoBehaviour[] monoBehaviours = this.gameObject.GetComponents<MonoBehaviour>();
        
        if (monoBehaviours == null || monoBehaviours.Length == 0)
        {
            return;
        }
        Debug.Log("TRACE: OnEnable:23");
        for (int i=0; i<monoBehaviours.Length; i++)
        {
            if (monoBehaviours[i] == null)
            {
                Debug.Log("TRACE: monoBehaviours[" + i + "] is null...");
                continue;
            }
            // This component is skipped so that it stays enabled and can run SetupCamera.
            if (monoBehaviours[i].enabled && monoBehaviours[i] != this)
            {
                monoBehaviours[i].enabled = false;
            }
        }
        Debug.Log("TRACE: OnEnable:33");

    }
    public void SetupCamera()
    {
        Camera mainCamera = Camera.main;
        GameObject player = TorradorSceneManager.GetInstance().GetPlayer();
	    Camera camera = GetComponent<Camera>();
        Debug.Log("TRACE: SetupCamera:38");
        //Position the player rig at the configured camera
        player.transform.position = gameObject.transform.position;
        player.transform.rotation = gameObject.transform.rotation;

        if (mainCamera != null)
        {
            Debug.Log("TRACE: SetupCamera:48");
            
            if (camera != null)
            {
                // A Camera on this object wins; otherwise the serialized clearFlags are used.
                mainCamera.clearFlags = camera.clearFlags;
            }
            else
            {
                mainCamera.clearFlags = clearFlags;
            }
            Debug.Log("TRACE: SetupCamera:50");
            var vrmanager = GameObject.FindObjectOfType<TorradorVrManager>();
            // Adjusts only when a TorradorVrManager exists and reports no VR platform.
            if (vrmanager != null && nonVrDependentFov > 0 && vrmanager.CurrentVrPlatform == TorradorVrManager.VrPlatform.NONE)
            {
                if (camera != null)
                {
                    mainCamera.fieldOfView = camera.fieldOfView;
                }
                // Example: 1920×1080 gives aspect 1.78, so with nonVrDependentFov 120 the field of
                // view is 67.5. 2560×1080 (2.37) is capped at 2, giving 60.
                float aspect = (float)mainCamera.pixelWidth / (float)mainCamera.pixelHeight;
                if (aspect > maxAspectRatio)
                {
                    aspect = maxAspectRatio;
                }
                float bestFov = nonVrDependentFov / aspect;
                Debug.Log("bestFov = " + bestFov + "; aspect: " + aspect);
                mainCamera.fieldOfView = bestFov;
            }
        }
        Debug.Log("TRACE: SetupCamera:71");
        HandleVRInput();
        
        // Deactivating this object also stops any Camera on it from rendering, leaving the main
        // camera.
        gameObject.SetActive(false);
        Debug.Log("TRACE: SetupCamera:76");
    }

    private void HandleVRInput()
    {
    }
}
