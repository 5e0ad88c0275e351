using UnityEngine;

public class FxPositionManager : MonoBehaviour {

	public bool ApplyPositionFixer = true;
	public GameObject FxRootObject;

	public Vector3 OffsetToPlayer;

	// Use this for initialization
	public void Start () {
		if(FxRootObject == null) {
			Debug.LogError("FxRootObject must not be null");
			return;
		}

		// recursively check if the position fixers are available for our fxs
		if(ApplyPositionFixer) {
			// GetComponentsInChildren includes the root itself, so the root gets a fixer too.
			foreach(Transform child in FxRootObject.transform.GetComponentsInChildren<Transform>()) {
				if(child.GetComponent<LocalPositionFixer>() == null){
					child.gameObject.AddComponent<LocalPositionFixer>();
				}
			}
		}

		// find the corresponding rotation root object and store the offset between us and it

		UnityEngine.GameObject rotationRootObject = null;
		TorradorSceneManager manager = TorradorSceneManager.GetInstance();
		if(manager) {
			rotationRootObject = manager.GetPlayer();
		} else {
			rotationRootObject = Camera.main.gameObject;
		}
		// The offset is taken once, here. It is reused as the local position whenever the effects
		// are parented to the camera.
		OffsetToPlayer = this.transform.position - rotationRootObject.transform.position;
		
		// check if we want to locked it or not
		int lockSpiralToHead = PlayerPrefs.GetInt(SettingsUiManager.lockSpiralToHeadPrefString);

		TorradorVrManager vrManager = FindObjectOfType<TorradorVrManager>();
		// daydream has no touchpad, so there is really no use in ignoring the vive controller.
		if(vrManager && vrManager.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM) {
			// Daydream always stays unlocked.
			lockSpiralToHead = 0;
		}

		// if we want it lockd, do so
		if(lockSpiralToHead > 0) {
			LockSpiralToHead();
		}
	}

	public void LockSpiralToHead() {
		if(FxRootObject == null) {
			Debug.LogError("FxRootObject must not be null");
			return;
		}
		Camera cam = Camera.main;

		// Once parented, the effects follow head position and rotation. Resetting the local
		// rotation aligns them with the camera's forward direction.
		FxRootObject.transform.parent = cam.transform;
		FxRootObject.transform.localRotation = Quaternion.identity;
		FxRootObject.transform.localPosition = OffsetToPlayer;

        foreach(LocalPositionFixer childFixer in FxRootObject.transform.GetComponentsInChildren<LocalPositionFixer>()) {
            childFixer.ResetLocalPos();
        }
	}

	/// <summary>
	/// This places the effects in front of the current head pose once, then detaches them, so they
	/// do not follow afterwards.
	/// </summary>
	public void RealignSpiralToHead() {
		if(FxRootObject == null) {
			Debug.LogError("FxRootObject must not be null");
			return;
		}
		Camera cam = Camera.main;

		FxRootObject.transform.parent = cam.transform;
		FxRootObject.transform.localRotation = Quaternion.identity;
		FxRootObject.transform.localPosition = OffsetToPlayer;

		FxRootObject.transform.parent = null;
		
        foreach(LocalPositionFixer childFixer in FxRootObject.transform.GetComponentsInChildren<LocalPositionFixer>()) {
            childFixer.ResetLocalPos();
        }
	}
}
