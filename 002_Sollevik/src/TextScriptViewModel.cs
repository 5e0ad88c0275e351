using System;
using System.Text.RegularExpressions;
using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.Assertions.Comparers;

//SubliminalView to modify timings and values for Subliminal Display in sessions
public class TextScriptViewModel : MonoBehaviour {
	/// <summary>
	/// Checks a script of lines "start | stay | text", shows its total length and stores it in the
	/// session only when every line is valid, or when it is empty.
	/// </summary>
	private const string textLengthEmpty = "Text is empty, feature is unused.";
	private const string textLengthError = "Text cannot be parsed.";

	//values we want to access/modify
	public string ErrorMessage;
	public string LengthInfo;

	private string _textScript;
	private string _scriptingInput;

	private double lastLength;
	private bool _autoAddSecondsToggle;

	public string TextScript {
		get => _textScript;
		set => _textScript = value;
	}

	public string ScriptingInput {
		get => _scriptingInput;
		set {
			_scriptingInput = value;
			ParseTextScript();
		}
	}
	

	//fields we want to access/modify
	public bool AutoAddSecondsToggle {
		get => _autoAddSecondsToggle;
		set => _autoAddSecondsToggle = value;
	}


	private void Start() {
		EventBus.Instance.Register(this);
		// Loads the script once at startup; later session updates are ignored so typing is not
		// overwritten.
		UpdateSummary();
	}




	

	private void OnDestroy() {
		EventBus.Instance.Unregister(this);
	}


	//React to our on updates
	public void OnEvent(CurrentSessionModel.SessionLoadedEvent e) {
		UpdateSummary();
	}

	//React to our on updates
	public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e) {
		//Noop
	}

	//------- own functions

	private void UpdateSummary() {
		TextScript = CurrentSessionModel.TextScript;
		// Assigning ScriptingInput parses it at once, refreshing LengthInfo and ErrorMessage.
		ScriptingInput = CurrentSessionModel.TextScript;
	}

	public void OnInputValueChanged() {
		string scriptingInput = ScriptingInput;
		if (string.IsNullOrEmpty(scriptingInput)) {
			return;
		}

		ParseTextScript();

		//auto append
		if (AutoAddSecondsToggle) {
			// After a newline, the end time of the last valid parse is appended as the next start,
			// e.g. "12.5 | ".
			if (scriptingInput.EndsWith("\r\n") || scriptingInput.EndsWith("\n") || scriptingInput.EndsWith("\r")) {
				scriptingInput += lastLength.ToString(System.Globalization.CultureInfo.InvariantCulture) + " | ";
				ScriptingInput = scriptingInput; //update the input
			}
		}
	}

	public void OnEndEdit() {
		ParseTextScript();
	}

	public void OnDeselect() {
		ParseTextScript();
	}

	public void ParseTextScript() {
		ErrorMessage = "";
		LengthInfo = "";
		string textScript = ScriptingInput;
		if (string.IsNullOrEmpty(textScript)) {
			LengthInfo = textLengthEmpty;
			// An emptied script leaves the session too.
			if (!string.IsNullOrEmpty(CurrentSessionModel.TextScript))
				CurrentSessionModel.TextScript = textScript;
			return;
		}

		// Handles Windows, old Mac and Unix line endings; blank lines from trailing newlines are
		// skipped below.
		string[] lines = Regex.Split(textScript, "\r\n|\r|\n");

		//assuming content is valid, check it line by line...
		double startTime = 0;
		double stayTime = 0;
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			if (string.IsNullOrEmpty(line)) {
				continue; //skip empty lines
			}

			string[] splitLine = line.Split('|');
			if (splitLine.Length != 3) {
				SetError("Error in Line " + (i + 1) + ", invalid format");
				return;
			}

			// End of the previous line, captured before startTime and stayTime are overwritten by
			// the parse.
			double nextStartTime = startTime + stayTime;
			// AllowDecimalPoint with invariant culture accepts "1.5" but rejects signs, thousands
			// separators and "1,5".
			bool parsedStartTime = double.TryParse(splitLine[0].Trim(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo, out startTime);
			bool parsedStayTime = double.TryParse(splitLine[1].Trim(), System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo, out stayTime);
			string textToDisplay = splitLine[2].TrimStart();

			if (!parsedStartTime) {
				SetError("Error in Line " + (i + 1) + ", could not parse StartTime");
				return;
			}

			if (!parsedStayTime) {
				SetError("Error in Line " + (i + 1) + ", could not parse StayTime");
				return;
			}

			// Lines may touch or leave gaps but must not overlap, e.g. 0 | 5 then 4 | ... fails at
			// 5.
			if (nextStartTime > startTime) {
				SetError("Error in Line " + (i + 1) + ", Line begins before last line finishes at " + nextStartTime);
				return;
			}

			if (string.IsNullOrEmpty(textToDisplay)) {
				SetError("Error in Line " + (i + 1) + ", TextToDisplay is empty");
				return;
			}
		}

		//calculate length of script
		double length = startTime + stayTime;
		int minutes = (int) (length / 60);
		int seconds = (int) (length % 60);

		// A length under one second yields only the prefix with no number.
		string lengthDescription = "Length of Script: ";
		if (minutes > 0) {
			if (minutes == 1) {
				lengthDescription += "1 minute";
			}
			else {
				lengthDescription += minutes + " minutes";
			}
		}

		if (seconds > 0) {
			//if we already have parsed some minutes add an and..
			if (minutes > 0) {
				lengthDescription += " and ";
			}

			if (seconds == 1) {
				lengthDescription += "1 second";
			}
			else {
				lengthDescription += seconds + " seconds";
			}
		}


		//all lines parsed sucessfully
		LengthInfo = lengthDescription;

		lastLength = length;

		// Reached only when all lines parse, so the session never receives a script that fails
		// these checks.
		if (CurrentSessionModel.TextScript != ScriptingInput)
			CurrentSessionModel.TextScript = ScriptingInput;
	}

	private void SetError(string message) {
		LengthInfo = textLengthError;
		ErrorMessage = message;
	}
}
