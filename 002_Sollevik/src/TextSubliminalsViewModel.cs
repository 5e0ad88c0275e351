using TorradorSessionMaker;
using UnityEngine;

//SubliminalView to modify timings and values for Subliminal Display in sessions
public class TextSubliminalsViewModel : DatabindingViewModelBehavior {
	//Key to register to databinding Events


	//fields we want to access/modify
	public const string KEY_TEXTSUBLIMINALS = "TextSubliminals";

	//Subliminal Text
	private string _textSubliminals;
	public string TextSubliminals {
		get => _textSubliminals;
		set {
			_textSubliminals = value;
			UpdateValue(KEY_TEXTSUBLIMINALS, value);
		}
	}

	private void Start() {
		EventBus.Instance.Register(this);
	}

	private void OnEnable() {
		ReloadFromSession();
	}

	private void OnDestroy() {
		EventBus.Instance.Unregister(this);
	}

	//Load Content from Session into View
	//Load Model Event
	public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
		ReloadFromSession();
	}

	//React to our on updates
	private void ReloadFromSession() {
		//load from session
		if (CurrentSessionModel.TextSubliminals != null) {
			TextSubliminals = CurrentSessionModel.TextSubliminals.Subliminals;
		}
		else {
			// An absent text block shows as an empty string rather than null.
			TextSubliminals = "";
		}


		//load everything from session into this object
		UpdateAllValues();
	}


	//databindings
	public void OnEndEditTextSubliminals(string newValue) {
		TextSubliminals = newValue;

		// Created on first edit; text settings are reset alongside so both exist together.
		if (CurrentSessionModel.TextSubliminals == null) {
			CurrentSessionModel.TextSubliminals = new Session.TextSubliminals();
			CurrentSessionModel.TextSubliminalSettings = new Session.SubliminalSettings();
		}

		// Writes on every end edit, including an empty string, without any validation.
		CurrentSessionModel.TextSubliminals.Subliminals = TextSubliminals;
		// Assigned back so the session model sees the change.
		CurrentSessionModel.TextSubliminals = CurrentSessionModel.TextSubliminals;
	}

	public override void UpdateAllValues() {
		UpdateValue(KEY_TEXTSUBLIMINALS, TextSubliminals);
	}
}
