/*
 * Binds sixteen inspector-assigned components to the subliminal settings view model. Eight
 * float-to-input bindings carry the values, and eight bool-to-background-color bindings carry
 * their invalid flags. Start builds the binding list and registers with the view model, and
 * OnEnable asks the view model to republish everything.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubliminalSettingsViewFlat : DatabindingViewBehavior {
	public SubliminalSettingsViewModel viewModel;

	[SerializeField] private DataBindingFloatToTMPInput StayTimeMin;
	[SerializeField] private DataBindingFloatToTMPInput StayTimeMax;
	[SerializeField] private DataBindingFloatToTMPInput ScaleMin;
	[SerializeField] private DataBindingFloatToTMPInput ScaleMax;
	[SerializeField] private DataBindingFloatToTMPInput FadeTimeIn;
	[SerializeField] private DataBindingFloatToTMPInput FadeTimeOut;
	[SerializeField] private DataBindingFloatToTMPInput Opacity;
	[SerializeField] private DataBindingFloatToTMPInput Interval;

	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidStayTimeMin;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidStayTimeMax;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidScaleMin;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidScaleMax;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidFadeTimeIn;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidFadeTimeOut;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidOpacity;
	[SerializeField] private DataBindingBoolToTMPInputBackgroundColor InvalidInterval;

	private void Start() {
		PrepareDataBindings();
		// Registering after PrepareDataBindings means the list already holds every binding when
		// the view model first sees this view.
		viewModel.register(this);
	}

	private void OnEnable() {
		// Unity calls OnEnable before Start on first activation, so that first republish happens
		// before this view has registered. Only later enables reach it.
		viewModel.UpdateAllValues();
	}

	protected override void PrepareDataBindings() {
		// A new list replaces any earlier one, so a second call does not duplicate bindings.
		databindings = new List<DataBindingBase>();
		databindings.Add(StayTimeMin);
		databindings.Add(StayTimeMax);
		databindings.Add(ScaleMin);
		databindings.Add(ScaleMax);
		databindings.Add(FadeTimeIn);
		databindings.Add(FadeTimeOut);
		databindings.Add(Opacity);
		databindings.Add(Interval);

		databindings.Add(InvalidStayTimeMin);
		databindings.Add(InvalidStayTimeMax);
		databindings.Add(InvalidScaleMin);
		databindings.Add(InvalidScaleMax);
		databindings.Add(InvalidFadeTimeIn);
		databindings.Add(InvalidFadeTimeOut);
		databindings.Add(InvalidOpacity);
		databindings.Add(InvalidInterval);

		// InitDataBindings runs only after all sixteen entries have been added.
		InitDataBindings();
	}
}
