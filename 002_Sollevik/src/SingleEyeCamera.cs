/*
 * On Start, sets the attached camera's stereo target so that it renders only to the chosen eye.
 */
using UnityEngine;

public class SingleEyeCamera : MonoBehaviour {
    public enum Eye { Left, Right }
    public Eye RenderOnlyToEye;

	// Use this for initialization
	void Start () {
        GetComponent<Camera>().stereoTargetEye =
            RenderOnlyToEye == Eye.Left ? StereoTargetEyeMask.Left : StereoTargetEyeMask.Right;

    }

}
