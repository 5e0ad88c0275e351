using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using static OldSessionmaker.TextScriptHandler;

/// <summary>
/// Shows the timed hypno script of a session, a line "start | stay | text" each (seconds, by the rules
/// of SessionUtils.MeasureTextScript): each text from its start, counted from the last (re)start, for
/// its stay time. A hard-coded session scene sets its script on the component.
/// </summary>
public class HypnoScriptPresenter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI ScriptText;

    [SerializeField]
    private string HardCodedScript;

    private List<ScriptLineAlt> scriptLines = new List<ScriptLineAlt>();
    private float length = -1;
    private float startTime = -1; //negative until the script is started

    public bool InitWithTextScript(string textScript)
    {
        scriptLines.Clear();
        length = SessionUtils.MeasureTextScript(textScript);
        if (length < 0)
        {
            return false;
        }

        foreach (string line in Regex.Split(textScript, "\r\n|\r|\n"))
        {
            if (string.IsNullOrEmpty(line))
                continue;
            string[] brokenLine = line.Split('|');
            scriptLines.Add(new ScriptLineAlt(ParseSeconds(brokenLine[0]), ParseSeconds(brokenLine[1]), brokenLine[2].TrimStart()));
        }
        return true;
    }

    private static double ParseSeconds(string text)
    {
        return double.Parse(text.Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
    }

    public void LoadHardCodedSession()
    {
        InitWithTextScript(HardCodedScript);
    }

    //the end of the last line, or -1 for an empty or invalid script
    public float getLength()
    {
        return length;
    }

    public void RestartScript()
    {
        startTime = Time.time;
    }

    void Update()
    {
        if (startTime < 0)
            return;

        float scriptTime = Time.time - startTime;
        string shown = "";
        foreach (ScriptLineAlt line in scriptLines)
        {
            if (scriptTime >= line.StartTime && scriptTime < line.StartTime + line.StayTime)
                shown = line.LineText;
        }
        ScriptText.text = shown;
    }
}
