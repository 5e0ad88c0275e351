using Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace OldSessionmaker
{
	/// <summary>
	/// Checks a timed text script and shows its total length or the first error. Each non-empty
	/// line must be "start | stay | text", with times in seconds.
	/// </summary>
	public class TextScriptHandler : MonoBehaviour
	{
		[SerializeField]
		private TMP_InputField ScriptingInput;
		[SerializeField]
		private TextMeshProUGUI LengthInfo;
		[SerializeField]
		private TextMeshProUGUI ErrorMessage;
		[SerializeField]
		private Toggle AutoAddSecondsToggle;

		/// <summary>
		/// End time of the last script that parsed without error. It is only updated on success and
		/// is appended to a new line when auto-add is on.
		/// </summary>
		private double lastLength;
		private bool gotoLastCaretPosition;
		private int unchangedCaretPosition;

		public string textLengthEmpty = "Text is empty, feature is unused.";
		public string textLengthError = "Text cannot be parsed.";

		/// <summary>
		/// This gets called when the text in the TMPro text field is changed.
		/// </summary>
		public void OnInputValueChanged()
		{
			string txt = ScriptingInput.text;

			//don't do anything for empty text
			if (string.IsNullOrEmpty(txt))
			{
				// The empty-text message is not shown here; ParseTextScript shows it on end edit
				// or deselect.
				return;
			}

			//important action to do!
			ParseTextScript();

			//quality of live function: autocorrect endings
			if (AutoAddSecondsToggle.isOn && //when the autoadd checkbox is active
				(Input.GetKeyDown(KeyCode.KeypadEnter)
				|| Input.GetKeyDown(KeyCode.Return))) //when the user hits enter (= starts a new line)
			{
				//if the previous line doesnt have the amount written at the end
				if (txt.EndsWith("\r\n") || txt.EndsWith("\n") || txt.EndsWith("\r"))
				{
					//Append the previous length to this line
					txt = txt + lastLength.ToString(System.Globalization.CultureInfo.InvariantCulture) + " | ";
					ScriptingInput.text = txt;
				}
			}
		}

		public void OnEndEdit()
		{
			ParseTextScript();
		}

		public void OnDeselect()
		{
			ParseTextScript();
		}

		/// <summary>
		/// Takes the text from the ScriptingInput field and parses it.
		/// Updates LengthInfo on success and on error displays the error in ErrorMessage
		/// </summary>
		public void ParseTextScript()
		{
			ErrorMessage.text = ""; //clear error message
			LengthInfo.text = ""; //clear text info
			string txt = ScriptingInput.text; //get text

			//don't do anything for empty text
			if (string.IsNullOrEmpty(txt))
			{
				LengthInfo.text = textLengthEmpty; //set info
				return;
			}

			//get the lines of text
			string[] lines = Regex.Split(txt, "\r\n|\r|\n"); //Parse lines of Text

			// parse all lines
			// startTime and stayTime carry over between lines, and empty lines keep them. After
			// the loop they describe the last non-empty line.
			double startTime = 0;
			double stayTime = 0;
			for (int currentLineId = 0; currentLineId < lines.Length; currentLineId++)
			{
				//skip empty lines
				string currentLine = lines[currentLineId];
				if (!string.IsNullOrEmpty(currentLine))
				{
					//split by |
					string[] substrings = currentLine.Split('|');
					//vaild line has to have these 3
					if (substrings.Length != 3)
					{
						SetError("Error in Line " + (currentLineId + 1) + ", invalid format");
						return;
					}
					// This must be computed before TryParse overwrites startTime and stayTime, so
					// that it holds the previous line's end.
					double lastEndTime = startTime + stayTime;

					// AllowDecimalPoint permits no sign or thousands separator, so "-1" or "1,000"
					// fail. The invariant culture makes '.' the decimal separator on every locale.
					bool parsedStartTime = double.TryParse(substrings[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out startTime);
					bool parsedStayTime = double.TryParse(substrings[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out stayTime);
					// Trailing spaces stay part of the displayed text.
					string textToDisplay = substrings[2].TrimStart(); //only cut the start!

					if (!parsedStartTime) //if parsing the StartTime failed
					{
						SetError("Error in Line " + (currentLineId + 1) + ", could not parse StartTime");
						return;
					}
					if (!parsedStayTime) //if parsing the StayTime failed
					{
						SetError("Error in Line " + (currentLineId + 1) + ", could not parse StayTime");
						return;
					}
					// Equal is allowed. After "0 | 5 | a", a line starting at 5 passes and one
					// starting at 4 fails.
					if (lastEndTime > startTime) //if the new time overlaps the previous segment
					{
						SetError("Error in Line " + (currentLineId + 1) + ", Line begins before last line finishes at " + lastEndTime);
						return;
					}
					if (string.IsNullOrEmpty(textToDisplay)) //if this line has no text
					{
						SetError("Error in Line " + (currentLineId + 1) + ", TextToDisplay is empty");
						return;
					}
				}
			}

			//process valid lines
			double totalLengthSeconds = startTime + stayTime;
			// Fractions are truncated. 125.7 seconds shows as "2 minutes and 5 seconds". A total
			// under one second shows only the label.
			int displayMinutes = (int)(totalLengthSeconds / 60);
			int displaySeconds = (int)(totalLengthSeconds % 60);
			string display = "Length of Script: ";
			if (displayMinutes > 0)
			{
				if (displayMinutes == 1)
				{
					display += "1 minute";
				}
				else
				{
					display += displayMinutes + " minutes";
				}
			}
			if (displaySeconds > 0)
			{
				if (displayMinutes > 0)
				{
					display += " and ";
				}
				if (displaySeconds == 1)
				{
					display += "1 second";
				}
				else
				{
					display += displaySeconds + " seconds";
				}
			}
			LengthInfo.text = display;
			lastLength = totalLengthSeconds;
		}

		private void SetError(string message)
		{
			LengthInfo.text = textLengthError;
			ErrorMessage.text = message;
		}

		/// <summary>
		/// Sets the text to be displayed in this text script.
		/// Can be NULL.
		/// </summary>
		public void SetText(string text)
		{
			// A null text becomes empty, so parsing shows textLengthEmpty.
			if (text == null)
			{
				text = "";
			}
			ScriptingInput.text = text;
			ParseTextScript();
		}

		/// <summary>
		/// Gets the text of the text script.
		/// </summary>
		public string GetText()
		{
			return ScriptingInput.text;
		}

		/// <summary>
		/// Times are narrowed from double to float.
		/// </summary>
		public class ScriptLineAlt
		{
			public float StartTime = 1;
			public float StayTime = 1;
			public string LineText = "";

			public ScriptLineAlt(double startTime, double stayTime, string text)
			{
				StartTime = (float)startTime;
				StayTime = (float)stayTime;
				LineText = text;
			}
		}
	}
}
