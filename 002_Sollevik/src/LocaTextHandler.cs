/*
 * Looks up fixed English UI strings by key in a static dictionary.
 */
using System.Collections.Generic;

public class LocaTextHandler {
	private static Dictionary<string, string> english = new Dictionary<string, string> {
		{"dialog_unsaved_changes_title", "Unsaved Changes"},
		{"dialog_unsaved_changes_message", "You have unsaved changes that will be lost by this action!"},
		{"dialog_unsaved_changes_button_yes", "Lose changes"},
		{"dialog_unsaved_changes_message_cancel", "Cancel"},
		{"dialog_appdata_title", "Local App Folder"},
		{"dialog_appdata_message", "This opens the local app folder, where you will find a log file that can help in case of crashes. Also it might be necessary to delete the temp-folder there."},
		{"dialog_appdata_button_yes", "Open directory"},
		{"dialog_appdata_button_cancel", "Cancel"}
	};

	/// <summary>
	/// Uses the dictionary indexer, so an unknown key throws KeyNotFoundException and a null key
	/// throws ArgumentNullException; there is no fallback text.
	/// </summary>
	public static string GetText(string key) {
		return english[key];
	}
}
