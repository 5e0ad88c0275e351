/*
 * Passive view. Start creates a SummaryViewModel and passes itself to Init, and the model then
 * fills the four Text fields through the setters. OnDestroy shuts the model down and drops the
 * reference.
 */
using UnityEngine;
using TorradorSessionMaker;
using UnityEngine.UI;

public class SummaryViewFlat : MonoBehaviour, ISummaryView {
	[SerializeField] private Text textName;
	[SerializeField] private Text textDescription;
	[SerializeField] private Text textLength;
	[SerializeField] private Text textIsLooping;


	private SummaryViewModel summaryViewModel;

	private void Start() {
		summaryViewModel = new SummaryViewModel();
		summaryViewModel.Init(this);
	}

	private void OnDestroy() {
		summaryViewModel.Shutdown();
		summaryViewModel = null;
	}


	public void SetTitle(string value) {
		textName.text = value;
	}

	public void SetDescription(string value) {
		textDescription.text = value;
	}

	public void SetLength(string value) {
		textLength.text = value;
	}

	public void SetLooping(bool value) {
		// The bool is shown as the fixed words "Yes" or "No".
		textIsLooping.text = value ? "Yes" : "No";
	}
}
