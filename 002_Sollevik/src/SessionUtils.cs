/*
 * Helpers for session lengths: one turns a count of seconds into readable text, the other checks a
 * timed text script and measures its total length in seconds, returning -1 for any malformed
 * script. Both are static and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using static OldSessionmaker.TextScriptHandler;

public class SessionUtils
{
    /// <summary>
    /// Builds a comma-separated list of the nonzero day, hour, minute and second parts, singular
    /// when a part is 1; for example 3725 seconds gives "1 hour, 2 minutes, 5 seconds". Fractions
    /// of a second are dropped, so zero, sub-second or negative input yields an empty string.
    /// </summary>
    public static string getLengthFormatted(float Length) {
        string formattedText = "";

        TimeSpan span = TimeSpan.FromSeconds(Length);

        //trying 24-hour support
        if (span.Days > 0)
        {
            formattedText += span.Days;
            formattedText += ((span.Days == 1) ? " day" : " days");
        }
        if (span.Hours > 0)
        {
            if (formattedText.Length > 0)
                formattedText += ", ";
            formattedText += span.Hours;
            formattedText += ((span.Hours == 1) ? " hour" : " hours");
        }
        if (span.Minutes > 0)
        {
            if (formattedText.Length > 0)
                formattedText += ", ";
            formattedText += span.Minutes;
            formattedText += ((span.Minutes == 1) ? " minute" : " minutes");
        }
        if (span.Seconds > 0)
        {
            if (formattedText.Length > 0)
                formattedText += ", ";
            formattedText += span.Seconds;
            formattedText += ((span.Seconds == 1) ? " second" : " seconds");
        }

        return formattedText;
    }

    /// <summary>
    /// Each non-empty line must read start|length|text, and the lines are checked in order; the
    /// result is the last line's start plus its length, so "0|5|Hi" followed by "6|4|Go" returns
    /// 10.
    /// </summary>
    public static float MeasureTextScript(string ScriptingInput)
    {
        //compressed V1: measure script datastructure into a list of scriptLines
        //quick sanity check
        if (String.IsNullOrEmpty(ScriptingInput))
        {
            return -1;
        }

        //NOTE: Environment.NewLine fails here if script was generated on a different platform.
        string[] HypnoScriptParsed = Regex.Split(ScriptingInput, "\r\n|\r|\n");
        // These hold the previous line's start and length, so before a line is parsed their sum is
        // the earliest time that line may begin.
        double SecondsTimePreceding = 0;
        double SecondsTimeUsed = 0;
        for (int i = 0; i < HypnoScriptParsed.Length; i++)
        {
            string line = HypnoScriptParsed[i];
            if (!String.IsNullOrEmpty(line))
            {
                string[] brokenLine = line.Split('|');
                // Text that contains another '|' splits into more than three parts and also fails.
                if (brokenLine.Length != 3)
                {
                    return -1;
                }
                //assign to ScriptLine data structure for parsing
                double ScriptTime = SecondsTimePreceding + SecondsTimeUsed;
                // AllowDecimalPoint permits no sign, so a negative start or length fails to parse.
                bool resultTrigger = double.TryParse(brokenLine[0].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out SecondsTimePreceding);
                bool resultLength = double.TryParse(brokenLine[1].Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo, out SecondsTimeUsed);
                string scriptText = brokenLine[2].TrimStart();

                if (resultTrigger == false)
                {
                    return -1;
                }
                if (resultLength == false)
                {
                    return -1;
                }
                
                // Lines must not overlap: in the example above, a second line starting at 4 would
                // begin before the end time 5 and fail.
                if (ScriptTime > SecondsTimePreceding)
                {
                    return -1;
                }
                if (String.IsNullOrEmpty(scriptText))
                {
                    return -1;
                }
            }
        }

        // Input holding only blank lines returns 0.
        return (float)(SecondsTimePreceding + SecondsTimeUsed);
    }

}
