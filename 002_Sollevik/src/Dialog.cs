/*
 * Plain data for one dialog: title, message, three button labels and their click callbacks.
 */
using System;
public class Dialog {
    public string title;
    public string message;
    public string positiveButtonText;
    public string negativeButtonText;
    public string neutralButtonText;

    public Action onPositiveClicked;
    public Action onNegativeClicked;
    public Action onNeutralClicked;
}
