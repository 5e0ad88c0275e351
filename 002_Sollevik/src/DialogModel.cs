using TorradorSessionMaker;
using System.Collections.Generic;
using UnityEngine;

public class DialogModel : MonoBehaviour
{
    /// <summary>
    /// List of dialogs that must be handled. The active dialog is the first Dialog in the list.
    /// </summary>
    private static List<Dialog> dialogList = new List<Dialog>();

    public class ShowDialogEvent { }

    public static void ShowDialog(Dialog newDialog)
    {
        dialogList.Add(newDialog);

        // Only the first dialog in an empty queue raises the event; later ones wait until the
        // shown dialog is marked handled.
        if (dialogList.Count == 1)
        {
            EventBus.Instance.PostEvent(new ShowDialogEvent());
        }
    }

    public static Dialog GetTopDialog()
    {
        if (dialogList.Count == 0)
        {
            return null;
        }

        return dialogList[0];
    }

    public static void SetDialogHandled(Dialog dialog)
    {
        // Removing a dialog does not raise a new event, so the handler must check GetTopDialog for
        // the next one.
        dialogList.Remove(dialog);
    }

    public static void Clear()
    {
        dialogList.Clear();
    }
}
