/*
 * Shows one of four controller models, picked from the controller type the scene's
 * TorradorVrManager reports, or hides them all. SetVisibility drives this: turning it on forces a
 * refresh, which finds the manager on first use and activates the matching root. OnEnable
 * reapplies the stored flag. The last type shown is kept, so a non-forced refresh only switches
 * models when the type changes.
 */
using UnityEngine;

public class VrHandRepresentation : MonoBehaviour {

    [SerializeField] private GameObject OculusGoRemoteRoot;
    [SerializeField] private GameObject GearVrRemoteRoot;
    [SerializeField] private GameObject DaydreamRemoteRoot;
    [SerializeField] private GameObject FallbackRemoteRoot;

    private bool visible;

    private TorradorVrManager torradorVrManager;
    private TorradorVrManager.ControllerType lastControllerType;

    private void OnEnable()
    {
        SetVisibility(visible);
    }

    private void RefreshRepresentation(bool force) {
        if(torradorVrManager == null) {
            // The manager is looked up once and cached, since FindObjectOfType searches the whole
            // scene.
            torradorVrManager = FindObjectOfType<TorradorVrManager>();
        }

        TorradorVrManager.ControllerType newControllerType = torradorVrManager.GetControllerType();
        if(force || newControllerType!=lastControllerType) {
            SetRepresentation(newControllerType);
            lastControllerType = newControllerType;
        }
    }

    private void SetRepresentation(TorradorVrManager.ControllerType controllerType) {
        // All roots are deactivated first so exactly one stays active after the switch.
        OculusGoRemoteRoot.SetActive(false);
        GearVrRemoteRoot.SetActive(false);
        DaydreamRemoteRoot.SetActive(false);
        FallbackRemoteRoot.SetActive(false);

        switch (controllerType) {
            case TorradorVrManager.ControllerType.OCULUS_GO_REMOTE:
                OculusGoRemoteRoot.SetActive(true);
                break;
            case TorradorVrManager.ControllerType.GEARVR_REMOTE:
                GearVrRemoteRoot.SetActive(true);
                break;
            case TorradorVrManager.ControllerType.DAYDREAM_REMOTE:
                DaydreamRemoteRoot.SetActive(true);
                break;
            // Any other controller type falls back to the generic model.
            default:
                FallbackRemoteRoot.SetActive(true);
                break;
        }
    }
    
    public bool IsVisible() {
        return visible;
    }

    public void SetVisibility(bool newValue) {
        visible = newValue;
        if(visible) {
            RefreshRepresentation(true);
        } else {
            OculusGoRemoteRoot.SetActive(false);
            GearVrRemoteRoot.SetActive(false);
            DaydreamRemoteRoot.SetActive(false);
            FallbackRemoteRoot.SetActive(false);
        }
    }


}
