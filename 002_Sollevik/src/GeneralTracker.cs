/*
 * Persistent object that reports the app start to analytics at most once per run.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.Analytics;

using UnityEngine.Networking;


public class GeneralTracker : MonoBehaviour
{
    /// <summary>
    /// Being static, the flag is shared across every instance and scene load.
    /// </summary>
    public static bool trackedStart = false;

    void Start()
    {
        DontDestroyOnLoad(this);
    }

    public void TrackStart() {
        if(trackedStart) {
            return;
        }
        Analytics.enabled = true;
        trackedStart = true;
        TrackingManager.TrackStart();
    }

    // meta function: returns headset or not available if no VR is activated
    string getVRPlatformName() {
        // Returns the connected headset's model, or "no VR" when none is present.
        if(XRDevice.isPresent) {
            return XRDevice.model;
        } else {
            return "no VR";
        }
    }
}
