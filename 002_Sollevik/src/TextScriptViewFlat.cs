using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hypno script: the script input and the auto-add toggle go to TextScriptViewModel; its script,
/// length and error, plain fields without change notification, are shown each frame.
/// </summary>
public class TextScriptViewFlat : MonoBehaviour {
	public TextScriptViewModel viewModel;

	[SerializeField] private TMP_InputField scriptingInput;
	[SerializeField] private Toggle autoAddSecondsToggle;
	[SerializeField] private TextMeshProUGUI lengthInfo;
	[SerializeField] private TextMeshProUGUI errorMessage;

	private void Start() {
		scriptingInput.onValueChanged.AddListener(OnInputValueChanged);
		scriptingInput.onEndEdit.AddListener(delegate { viewModel.OnEndEdit(); });
		autoAddSecondsToggle.onValueChanged.AddListener(isOn => viewModel.AutoAddSecondsToggle = isOn);
	}

	private void Update() {
		scriptingInput.SetTextWithoutNotify(viewModel.ScriptingInput);
		lengthInfo.text = viewModel.LengthInfo;
		errorMessage.text = viewModel.ErrorMessage;
	}

	private void OnInputValueChanged(string text) {
		viewModel.ScriptingInput = text;
		viewModel.OnInputValueChanged();
	}
}
