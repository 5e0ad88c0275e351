/*
 * Edits one subliminal settings object from the session: image settings when isForImageSubliminals
 * is set, text settings otherwise. Session loaded and updated events, and each enable, reselect
 * that object and republish its eight values with their invalid flags. While the user types,
 * OnChange handlers only raise or clear an invalid flag. OnEndEdit handlers assign a value only
 * when it parses and passes its check. Each assignment writes into the settings object, refreshes
 * every flag and copies the object back to the session model only if all eight values pass.
 */
using TorradorSessionMaker;
using UnityEngine;

//SubliminalView to modify timings and values for Subliminal Display in sessions
public class SubliminalSettingsViewModel : DatabindingViewModelBehavior {
	//fields we want to access/modify
	[SerializeField] private bool isForImageSubliminals;


	//keys for databinding
	public const string KEY_STAYTIME_MAX = "KEY_STAYTIME_MAX";
	public const string KEY_STAYTIME_MIN = "KEY_STAYTIME_MIN";
	public const string KEY_SCALING_MAX = "KEY_SCALING_MAX";
	public const string KEY_SCALING_MIN = "KEY_SCALING_MIN";
	public const string KEY_FADETIME_IN = "KEY_FADETIME_IN";
	public const string KEY_FADETIME_OUT = "KEY_FADETIME_OUT";
	public const string KEY_OPACITY = "KEY_OPACITY";
	public const string KEY_INTERVALL = "KEY_INTERVALL";

	public const string KEY_STAYTIME_MIN_INVALID = "KEY_STAYTIME_MIN_INVALID";
	public const string KEY_STAYTIME_MAX_INVALID = "KEY_STAYTIME_MAX_INVALID";
	public const string KEY_SCALING_MIN_INVALID = "KEY_SCALING_MIN_INVALID";
	public const string KEY_SCALING_MAX_INVALID = "KEY_SCALING_MAX_INVALID";
	public const string KEY_FADEIN_TIME_INVALID = "KEY_FADEIN_TIME_INVALID";
	public const string KEY_FADEOUT_TIME_INVALID = "KEY_FADEOUT_TIME_INVALID";
	public const string KEY_OPACITY_INVALID = "KEY_OPACITY_INVALID";
	public const string KEY_INTERVAL_INVALID = "KEY_INTERVAL_INVALID";


	/// <summary>
	/// Null until the panel is enabled or a session event arrives; then, without settings, the panel
	/// is collapsed to zero scale rather than deactivated.
	/// </summary>
	private Session.SubliminalSettings currentSubliminalSettings;


	/// <summary>
	/// Every getter and setter dereferences currentSubliminalSettings, so they require it to be
	/// non-null. UpdateAllValues checks for null before reading them.
	/// </summary>
	public float StayTimeMin {
		get => currentSubliminalSettings.StayMin;

		set {
			currentSubliminalSettings.StayMin = value;
			UpdateValue(KEY_STAYTIME_MIN, value);

			// The save check runs after every single change, so editing one bound can also change
			// the other bound's invalid flag.
			CheckAndSaveSubliminalSettings();
		}
	}

	public float StayTimeMax {
		get => currentSubliminalSettings.StayMax;
		set {
			currentSubliminalSettings.StayMax = value;
			UpdateValue(KEY_STAYTIME_MAX, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	public float ScalingMax {
		get => currentSubliminalSettings.ScaleMax;
		set {
			currentSubliminalSettings.ScaleMax = value;
			UpdateValue(KEY_SCALING_MAX, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	public float ScalingMin {
		get => currentSubliminalSettings.ScaleMin;
		set {
			currentSubliminalSettings.ScaleMin = value;
			UpdateValue(KEY_SCALING_MIN, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	public float FadeInTime {
		get => currentSubliminalSettings.FadeInTime;
		set {
			currentSubliminalSettings.FadeInTime = value;
			UpdateValue(KEY_FADETIME_IN, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	public float FadeOutTime {
		get => currentSubliminalSettings.FadeOutTime;
		set {
			currentSubliminalSettings.FadeOutTime = value;
			UpdateValue(KEY_FADETIME_OUT, value);

			CheckAndSaveSubliminalSettings();
		}
	}


	public float Opacity {
		get => currentSubliminalSettings.MaxOpacity;
		set {
			currentSubliminalSettings.MaxOpacity = value;
			UpdateValue(KEY_OPACITY, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	public float Interval {
		get => currentSubliminalSettings.Interval;
		set {
			currentSubliminalSettings.Interval = value;
			UpdateValue(KEY_INTERVALL, value);

			CheckAndSaveSubliminalSettings();
		}
	}

	private void Start() {
		EventBus.Instance.Register(this);
	}

	private void OnEnable() {
		// Reuses the loaded handler with a new event, so enabling pulls the settings the same way
		// a session load does.
		OnEvent(new CurrentSessionModel.SessionLoadedEvent());
	}

	private void OnDestroy() {
		EventBus.Instance.Unregister(this);
	}

	public override void UpdateAllValues() {
		if (currentSubliminalSettings == null) {
			gameObject.transform.localScale = Vector3.zero;
			// Returning here skips publishing, so the bound fields keep whatever they showed
			// before.
			return;
		}

		gameObject.transform.localScale = Vector3.one;

		UpdateValue(KEY_STAYTIME_MIN, StayTimeMin);
		UpdateValue(KEY_STAYTIME_MAX, StayTimeMax);
		UpdateValue(KEY_SCALING_MAX, ScalingMax);
		UpdateValue(KEY_SCALING_MIN, ScalingMin);
		UpdateValue(KEY_FADETIME_IN, FadeInTime);
		UpdateValue(KEY_FADETIME_OUT, FadeOutTime);
		UpdateValue(KEY_OPACITY, Opacity);
		UpdateValue(KEY_INTERVALL, Interval);
		// Flags are recomputed from the stored values, which clears any flag left over from text
		// typed but not accepted.
		MarkAllValues();
	}

	//Load Content from Session into View
	//Load Model Event
	public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
		if (isForImageSubliminals) {
			currentSubliminalSettings = CurrentSessionModel.ImageSubliminalsSettings;
		}
		else {
			currentSubliminalSettings = CurrentSessionModel.TextSubliminalSettings;
		}

		UpdateAllValues();
	}

	//React to our on updates
	public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
		// Same selection as the loaded handler, because an update may have replaced the session's
		// settings object.
		if (isForImageSubliminals) {
			currentSubliminalSettings = CurrentSessionModel.ImageSubliminalsSettings;
		}
		else {
			currentSubliminalSettings = CurrentSessionModel.TextSubliminalSettings;
		}

		UpdateAllValues();
	}



	//databinding functions
	//called when inputfield changes
	public void OnChangeStayTimeMin(string newValue) {
		// This only sets the flag and stores nothing. float.TryParse uses the current culture
		// here. The range check compares against the other stored bound: typing 5 while
		// StayTimeMax is 3 marks the field invalid.
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidStayTimeMin(parsedValue);
		UpdateValue(KEY_STAYTIME_MIN_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditStayTimeMin(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		// Rejected input leaves the previous stored value in place, and the flag stays as the last
		// OnChange call set it.
		if (!canParse || IsInvalidStayTimeMin(parsedValue)) {
			return;
		}

		// The setter publishes the value and then runs CheckAndSaveSubliminalSettings.
		StayTimeMin = parsedValue;
	}

	//when input changes
	public void OnChangeStayTimeMax(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidStayTimeMax(parsedValue);
		UpdateValue(KEY_STAYTIME_MAX_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditStayTimeMax(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidStayTimeMax(parsedValue)) {
			return;
		}

		StayTimeMax = parsedValue;
	}

	//when input changes
	public void OnChangeScalingMin(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidScalingMin(parsedValue);
		UpdateValue(KEY_SCALING_MIN_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditcalingMin(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidScalingMin(parsedValue)) {
			return;
		}

		ScalingMin = parsedValue;
	}


	//when input changes
	public void OnChangeScalingMax(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidScalingMax(parsedValue);
		UpdateValue(KEY_SCALING_MAX_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditcalingMax(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidScalingMax(parsedValue)) {
			return;
		}

		ScalingMax = parsedValue;
	}

	//when input changes
	public void OnChangeFadeInTime(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidFadeInTime(parsedValue);
		UpdateValue(KEY_FADEIN_TIME_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditFadeInTime(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidFadeInTime(parsedValue)) {
			return;
		}

		FadeInTime = parsedValue;
	}

	//when input changes
	public void OnChangeFadeOutTime(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidFadeOutTime(parsedValue);
		UpdateValue(KEY_FADEOUT_TIME_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditFadeOutTime(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidFadeOutTime(parsedValue)) {
			return;
		}

		FadeOutTime = parsedValue;
	}

	//when input changes
	public void OnChangeOpacity(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidOpacity(parsedValue);
		UpdateValue(KEY_OPACITY_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditOpacity(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidOpacity(parsedValue)) {
			return;
		}

		Opacity = parsedValue;
	}

	//when input changes
	public void OnChangeInterval(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);

		bool isInvalidValue = !canParse || IsInvalidInterval(parsedValue);
		UpdateValue(KEY_INTERVAL_INVALID, isInvalidValue);
	}

	//called when editing of the inputfield ends
	public void OnEndEditInterval(string newValue) {
		bool canParse = float.TryParse(newValue, out float parsedValue);
		if (!canParse || IsInvalidInterval(parsedValue)) {
			return;
		}

		Interval = parsedValue;
	}

	//misc functions

	private void CheckAndSaveSubliminalSettings() {
		// Flags are refreshed before any early return, so the view shows every invalid field even
		// when nothing is saved.
		MarkAllValues();
		//before saving, check
		if (IsInvalidStayTimeMin(StayTimeMin)) {
			// The first failing check ends the method. The new value stays in
			// currentSubliminalSettings but is not assigned back to the session model.
			return;
		}

		if (IsInvalidStayTimeMax(StayTimeMax)) {
			return;
		}

		if (IsInvalidScalingMin(ScalingMin)) {
			return;
		}

		if (IsInvalidScalingMax(ScalingMax)) {
			return;
		}

		if (IsInvalidFadeInTime(FadeInTime)) {
			return;
		}

		if (IsInvalidFadeOutTime(FadeOutTime)) {
			return;
		}

		if (IsInvalidOpacity(Opacity)) {
			return;
		}

		if (IsInvalidInterval(Interval)) {
			return;
		}

		// Assigning the object back to the session model property is the only place this class
		// writes settings to the session.
		if (isForImageSubliminals) {
			CurrentSessionModel.ImageSubliminalsSettings = currentSubliminalSettings;
		}
		else {
			CurrentSessionModel.TextSubliminalSettings = currentSubliminalSettings;
		}
	}

	//mark them as invalid without setting..
	private void MarkAllValues() {
		// These checks use stored values, not the input text, so text still being typed does not
		// affect them.
		UpdateValue(KEY_STAYTIME_MIN_INVALID, IsInvalidStayTimeMin(StayTimeMin));
		UpdateValue(KEY_STAYTIME_MAX_INVALID, IsInvalidStayTimeMax(StayTimeMax));
		UpdateValue(KEY_SCALING_MIN_INVALID, IsInvalidScalingMin(ScalingMin));
		UpdateValue(KEY_SCALING_MAX_INVALID, IsInvalidScalingMax(ScalingMax));
		UpdateValue(KEY_FADEIN_TIME_INVALID, IsInvalidFadeInTime(FadeInTime));
		UpdateValue(KEY_FADEOUT_TIME_INVALID, IsInvalidFadeOutTime(FadeOutTime));
		UpdateValue(KEY_OPACITY_INVALID, IsInvalidOpacity(Opacity));
		UpdateValue(KEY_INTERVAL_INVALID, IsInvalidInterval(Interval));
	}

	//invalid value checking
	//some settings migh not be dependend on other fields...
	private bool IsInvalidStayTimeMin(float parsedValue) {
		// Min and max bounds may be equal. With StayTimeMax 2, a min of 2 passes, a min of 3
		// fails, and 0 always fails.
		return parsedValue <= 0 || parsedValue > StayTimeMax;
	}

	private bool IsInvalidStayTimeMax(float parsedValue) {
		return parsedValue <= 0 || parsedValue < StayTimeMin;
	}

	private bool IsInvalidScalingMin(float parsedValue) {
		return parsedValue <= 0 || parsedValue > ScalingMax;
	}

	private bool IsInvalidScalingMax(float parsedValue) {
		// Mirror of the min check. Lowering ScalingMin below a stored max that was previously
		// invalid makes the max valid again at the next MarkAllValues.
		return parsedValue <= 0 || parsedValue < ScalingMin;
	}

	private bool IsInvalidFadeInTime(float parsedValue) {
		// Fade times accept zero but reject negatives. They depend on no other field.
		return parsedValue < 0;
	}

	private bool IsInvalidFadeOutTime(float parsedValue) {
		return parsedValue < 0;
	}

	private bool IsInvalidOpacity(float parsedValue) {
		// Both ends are inclusive: 0 and 1 pass, 1.01 and -0.01 fail.
		return parsedValue < 0 || parsedValue > 1;
	}

	private bool IsInvalidInterval(float parsedValue) {
		// Zero is accepted, with no upper limit.
		return parsedValue < 0;
	}
}
