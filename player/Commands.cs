// The player's input commands: wait, click, type, submit, key, pick, cancel and show.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    /// <summary>
    /// Splits the line into at most three parts, so the third keeps its inner spaces: "type
    /// Canvas/Name hello world" gives the command "type", the path "Canvas/Name" and the text
    /// "hello world".
    /// </summary>
    public static void Run(string line)
    {
        // Echoing each command first puts it in the log ahead of whatever it causes.
        Console.WriteLine("> " + line);
        string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        // With no argument, arg is null, which Show takes as a request for every root.
        string arg = parts.Length > 1 ? parts[1] : null;
        switch (parts[0])
        {
            case "wait":
                // Seconds are parsed with the invariant culture, so "0.5" reads the same under any
                // system locale.
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(arg);
                break;
            case "type":
                Type(arg, parts.Length > 2 ? parts[2] : "");
                break;
            case "submit":
                Submit(arg);
                break;
            case "key":
                // The argument must be a KeyCode member name as spelled, such as Escape;
                // Enum.Parse throws for any other.
                Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), arg));
                break;
            case "pick":
            // Outside AnswerFileDialog these have nothing to answer, so they are only reported.
            case "cancel":
                Console.WriteLine("no file dialog is open");
                break;
            case "show":
                Show(arg);
                break;
            default:
                Console.WriteLine("unknown command: " + parts[0]);
                break;
        }
    }

    // answers the open file dialog with the next input line, which must be `pick PATH...` or `cancel`
    public static string[] AnswerFileDialog(string dialog)
    {
        Console.WriteLine(dialog);
        string line;
        // Reads the input itself, so the next lines answer the dialog instead of reaching Run; at
        // the end of input it returns null below, as a cancel does.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Every word after pick is a path, so a path cannot hold spaces; a bare pick yields an
            // empty array, which differs from the null of cancel.
            if (parts[0] == "pick") return parts.Skip(1).ToArray();
            if (parts[0] == "cancel") return null;
            // Any other line is refused and the loop reads on, so the dialog stays open until
            // pick, cancel or the end of input.
            Console.WriteLine("a file dialog is open: pick PATH... or cancel");
        }
        return null;
    }

    // the active object at a path of names from a root object, e.g. Canvas/MainMenuRoot/LibraryButton;
    // a name ending in #N is the Nth child of that name (e.g. Content/SessionItem(Clone)#2)
    public static GameObject Find(string path)
    {
        string[] names = path.Split(new[] { '/' }, 2);
        // Each root with the first name is tried in turn, so among same-named roots the first
        // whose path leads to an active object is returned.
        foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject))
        {
            if (root.name != names[0]) continue;
            Transform found = names.Length == 1 ? root.transform : Child(root.transform, names[1]);
            if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
        }
        Console.WriteLine("no active object at " + path);
        return null;
    }

    static Transform Child(Transform t, string path)
    {
        foreach (string part in path.Split('/'))
        {
            // n starts at 1 for a plain name, and TryParse writes 0 into n when the suffix is not
            // a number, hence the Math.Max below. "SessionItem(Clone)#2" gives the name
            // SessionItem(Clone) and n 2, so one match is skipped; "A#x" keeps the whole name
            // "A#x", with n 0 read as 1. Because hash must be above 0, a leading # stays part of
            // the name.
            int hash = part.LastIndexOf('#'), n = 1;
            string name = hash > 0 && int.TryParse(part.Substring(hash + 1), out n) ? part.Substring(0, hash) : part;
            // Only direct children are searched, in order, active or not; activity is checked only
            // on the final object, in Find.
            t = t.Cast<Transform>().Where(c => c.name == name).Skip(Math.Max(n, 1) - 1).FirstOrDefault();
            if (t == null) return null;
        }
        return t;
    }

    static void Click(string path)
    {
        GameObject go = Find(path);
        if (go == null) return;
        // Every IPointerClickHandler on the object gets the click, each with fresh event data, so
        // a Button and any other handler there both run.
        foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
        {
            // as the engine's event system does, an exception in a handler is logged and the player goes on
            try { handler.OnPointerClick(new PointerEventData()); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    // `\n` in the text is a line break
    static void Type(string path, string text)
    {
        // The two characters backslash and n become a line break, so "a\nb" is typed as two lines.
        text = text.Replace("\\n", "\n");
        GameObject go = Find(path);
        if (go == null) return;
        TMP_InputField tmp = go.GetComponent<TMP_InputField>();
        // The TMP field is set without a read-only check, while a read-only legacy InputField is
        // reported and left unchanged.
        if (tmp != null) tmp.text = text;
        InputField input = go.GetComponent<InputField>();
        if (input != null && input.readOnly) Console.WriteLine("the input at " + path + " is read-only");
        else if (input != null) input.text = text;
    }

    static void Submit(string path)
    {
        GameObject go = Find(path);
        go?.GetComponent<TMP_InputField>()?.DeactivateInputField();
    }

    static void Show(string path)
    {
        if (path != null)
        {
            GameObject go = Find(path);
            if (go != null) Show(go.transform, 0);
            return;
        }
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, 0);
    }

    static void Show(Transform t, int depth)
    {
        // Returning here also drops the whole subtree of a hidden or zero-scaled object.
        if (!t.gameObject.activeInHierarchy || t.localScale == Vector3.zero) return;
        string indent = new string(' ', depth * 2);
        Console.WriteLine(indent + t.name + Describe(t.gameObject));
        foreach (Component c in t.GetComponents<Component>())
        {
            string text = c is TMP_Text tmp ? tmp.text : c is Text txt ? txt.text : null;
            if (text == null) continue;
            // Trailing line breaks are trimmed first, so text that ends in a newline prints no
            // empty line; a stray \r from CRLF text is removed on each line.
            foreach (string textLine in text.TrimEnd('\r', '\n').Split('\n')) Console.WriteLine(indent + "  | " + textLine.TrimEnd('\r'));
        }
        foreach (Transform child in t) Show(child, depth + 1);
    }

    static string Describe(GameObject go)
    {
        string s = "";
        foreach (Component c in go.GetComponents<Component>())
        {
            // The first matching case wins, so a Button or Toggle, which also handle pointer
            // clicks, is not tagged [clickable] as well.
            switch (c)
            {
                case Button b: s += b.interactable ? " [button]" : " [button, disabled]"; break;
                case Toggle tg: s += tg.isOn ? " [x]" : " [ ]"; break;
                case TMP_InputField f: s += " [input: " + f.text.Replace("\n", "\\n") + "]"; break;
                case InputField f: s += (f.readOnly ? " [read-only input: " : " [input: ") + f.text.Replace("\n", "\\n") + "]"; break;
                // Colour is shown only for a visible image that is not fully white: colour (1, 0,
                // 0, 0.5) with no sprite prints " [image none, alpha 0.5, rgb 1 0 0]".
                case Image img: s += " [image " + (img.sprite != null ? img.sprite.name : "none") + ", alpha " + img.color.a.ToString("0.##", CultureInfo.InvariantCulture) + (img.color.a > 0 && img.color.r + img.color.g + img.color.b < 3 ? ", rgb " + string.Join(" ", new[] { img.color.r, img.color.g, img.color.b }.Select(c => c.ToString("0.##", CultureInfo.InvariantCulture))) : "") + "]"; break;
                case CanvasGroup g: s += " [alpha " + g.alpha.ToString("0.##", CultureInfo.InvariantCulture) + "]"; break;
                case IPointerClickHandler _: s += " [clickable]"; break;
            }
        }
        return s;
    }
}
