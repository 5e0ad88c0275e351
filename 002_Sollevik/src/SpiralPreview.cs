/*
 * Shows only the child object whose name equals the session's hypnotic effect. It checks again on
 * enable and on session loaded or updated events while enabled.
 */
using UnityEngine;
using TorradorSessionMaker;

public class SpiralPreview : MonoBehaviour {


	private void OnEnable() {
		ReloadFromSession();
		EventBus.Instance.Register(this);
	}

	private void OnDisable() {
		EventBus.Instance.Unregister(this);
	}

	//Load Content from Session into View
	//Load Model Event
	public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
		ReloadFromSession();
	}

	//React to our on updates
	public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
		ReloadFromSession();
	}

	private void ReloadFromSession() {
		string selectedEffect = CurrentSessionModel.HypnoticEffect;
		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject childObject = transform.GetChild(i).gameObject;
			// The match is exact and case-sensitive. If no child's name matches, every child is
			// deactivated.
			childObject.SetActive(childObject.name.Equals(selectedEffect));
		}
	}
}
