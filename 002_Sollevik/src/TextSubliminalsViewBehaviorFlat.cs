/*
 * Connects one string-to-input binding to the text subliminals view model. Start builds the
 * binding list and registers with the model, and each enable asks the model to republish its
 * value.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextSubliminalsViewBehaviorFlat : DatabindingViewBehavior {
	public TextSubliminalsViewModel viewModel;

	[SerializeField] private DataBindingStringToTMPInput textSubliminals;


	private void Start() {
		PrepareDataBindings();
		viewModel.register(this);
	}

	private void OnEnable() {
		viewModel.UpdateAllValues();
	}

	protected override void PrepareDataBindings() {
		databindings = new List<DataBindingBase>();
		databindings.Add(textSubliminals);
		
		InitDataBindings();
	}
}
