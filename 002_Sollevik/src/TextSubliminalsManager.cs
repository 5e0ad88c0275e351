using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes the phrases of a session's text subliminals, one phrase a line of the text block.
/// </summary>
public class TextSubliminalsManager : SubliminalFlasher
{
    [SerializeField]
    private TextMeshProUGUI SubliminalText;

    private string[] sublims = new string[0];

    public void SetupWithNewSublims(string textSubliminals)
    {
        sublims = Regex.Split(textSubliminals, "\r\n|\r|\n").Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
    }

    protected override Graphic Target => SubliminalText;

    protected override int Count => sublims.Length;

    protected override void ShowItem(int index)
    {
        SubliminalText.text = index < 0 ? "" : sublims[index];
    }
}
