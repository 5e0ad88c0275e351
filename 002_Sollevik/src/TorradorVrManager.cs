using UnityEngine;

/// <summary>
/// The VR platform the app runs on, its controllers and their buttons. Without a headset the
/// platform is NONE, and the keyboard's space bar stands in for the controller's button.
/// </summary>
public class TorradorVrManager : MonoBehaviour
{
    public enum VrPlatform
    {
        NONE,
        DAYDREAM
    }

    public enum ControllerType
    {
        NONE,
        OCULUS_GO_REMOTE,
        GEARVR_REMOTE,
        DAYDREAM_REMOTE
    }

    public enum UnifiedInput
    {
        ANY
    }

    public VrPlatform CurrentVrPlatform { get; private set; } = VrPlatform.NONE;

    /// <summary>
    /// True in the frame a controller button is released.
    /// </summary>
    public bool GetInput(UnifiedInput input)
    {
        return Input.GetKeyUp(KeyCode.Space);
    }

    public ControllerType GetControllerType()
    {
        return ControllerType.NONE;
    }

    public void ShowControllers(bool show)
    {
        foreach (VrHandRepresentation hand in FindObjectsOfType<VrHandRepresentation>())
        {
            hand.SetVisibility(show);
        }
    }

    /// <summary>
    /// Headsets lower the render quality during heavy work; without one there is nothing to reset.
    /// </summary>
    public void resetQuality()
    {
    }
}
