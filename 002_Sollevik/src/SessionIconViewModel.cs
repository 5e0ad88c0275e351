/*
 * Mirrors the current session's icon into data-bound values: the sprite, whether one is set,
 * whether it may be changed and whether the clear button is usable. Each property setter stores
 * its field and publishes it under its key, and ReloadFromSession reads the session model and sets
 * all of them. The reload runs on enable and on the loaded, updated and finalized-loaded session
 * events. Clearing writes null into the session model and then reloads, while loading a file only
 * passes the path to the session model.
 */
using TorradorSessionMaker;
using UnityEngine;

public class SessionIconViewModel : DatabindingViewModelBehavior {
	public const string KEY_SESSIONICON = "KEY_SESSIONICON";
	public const string KEY_CLEARBUTTON_INTERACTABLE = "KEY_CLEARBUTTON_INTERACTABLE";
	public const string KEY_ICON_CHANGEABLE = "KEY_ICON_CHANGEABLE";
	public const string KEY_HAS_ICON = "KEY_HAS_ICON";

	//fields that need databinding
	private Sprite _sessionIcon;
	private bool _iconChangeable;
	private bool _clearButtonInteractable;

	//share the value with the view so both are updated when the field/view changes
	public Sprite SessionIcon {
		get { return _sessionIcon; }
		set {
			_sessionIcon = value;
			UpdateValue(KEY_SESSIONICON, value);
			// KEY_HAS_ICON has no field or property of its own, so any assignment to SessionIcon
			// also refreshes it.
			UpdateValue(KEY_HAS_ICON, _sessionIcon != null);
		}
	}

	public bool IconChangeable {
		get => _iconChangeable;
		set {
			_iconChangeable = value;
			UpdateValue(KEY_ICON_CHANGEABLE, value);
		}
	}

	public bool ClearButtonInteractable {
		get => _clearButtonInteractable;
		set {
			_clearButtonInteractable = value;
			UpdateValue(KEY_CLEARBUTTON_INTERACTABLE, value);
		}
	}

	private void Start() {
		// Registration is in Start and removal in OnDestroy, so session events keep arriving while
		// the object is disabled.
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
	public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
		ReloadFromSession();
	}

	//eg when show the viewDialog for the finalized session
	public void OnEvent(CurrentSessionModel.FinalizedSessionLoadedEvent e) {
		ReloadFromSession();
	}

	private void ReloadFromSession() {
		SessionIcon = CurrentSessionModel.SessionIcon;
		IconChangeable = !CurrentSessionModel.isFinalizedSession();
		// This reads IconChangeable after it is set on the line above, so the order matters. A
		// finalized session that has an icon gives false.
		ClearButtonInteractable = SessionIcon != null && IconChangeable;
		UpdateAllValues();
	}

	public override void UpdateAllValues() {
		UpdateValue(KEY_SESSIONICON, SessionIcon);
		UpdateValue(KEY_ICON_CHANGEABLE, _iconChangeable);
		UpdateValue(KEY_CLEARBUTTON_INTERACTABLE, _clearButtonInteractable);
		UpdateValue(KEY_HAS_ICON, _sessionIcon != null);
	}

	public void OnClearIconClicked() {
		CurrentSessionModel.SessionIcon = null;
		// Reloading reads the now-null icon back, which turns off the clear button and
		// KEY_HAS_ICON.
		ReloadFromSession();
	}

	public void LoadIconfile(string filePath) {
		CurrentSessionModel.LoadIconFile(filePath);
	}
}
