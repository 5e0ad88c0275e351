using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the first dialog of DialogModel: its title, its message and a button for each button text it
/// has. A button marks the dialog handled, runs the dialog's action for it, then shows the next dialog
/// or hides the panel.
/// </summary>
public class DialogView : MonoBehaviour
{
    [SerializeField]
    GameObject dialogRoot;
    [SerializeField]
    Text textTitle;
    [SerializeField]
    Text textMessage;
    [SerializeField]
    Button buttonPositive;
    [SerializeField]
    Button buttonNegative;

    Dialog shownDialog;

    private void Start()
    {
        EventBus.Instance.Register(this);
        ShowTopDialog();
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    public void OnEvent(DialogModel.ShowDialogEvent e)
    {
        ShowTopDialog();
    }

    public void OnClickPositive()
    {
        Close(shownDialog.onPositiveClicked);
    }

    public void OnClickNegative()
    {
        Close(shownDialog.onNegativeClicked);
    }

    void Close(System.Action action)
    {
        DialogModel.SetDialogHandled(shownDialog);
        action?.Invoke();
        ShowTopDialog();
    }

    void ShowTopDialog()
    {
        shownDialog = DialogModel.GetTopDialog();
        dialogRoot.SetActive(shownDialog != null);
        if (shownDialog == null)
            return;

        textTitle.text = shownDialog.title;
        textMessage.text = shownDialog.message;
        ShowButton(buttonPositive, shownDialog.positiveButtonText);
        ShowButton(buttonNegative, shownDialog.negativeButtonText);
    }

    static void ShowButton(Button button, string text)
    {
        button.gameObject.SetActive(!string.IsNullOrEmpty(text));
        button.GetComponent<Text>().text = text;
    }
}
