/*
 * Lets a RibbonMenuViewModel turn the six ribbon buttons on and off. Start creates the view model
 * and passes this view to Init. From then on the view model sets each button's state through the
 * Set...Enabled methods.
 */
using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.UI;

public class RibbonMenuViewFlat : MonoBehaviour, IRibbonMenuView
{
    [SerializeField]
    Button ButtonNew;
    [SerializeField]
    Button ButtonLoad;
    [SerializeField]
    Button ButtonSave;
    [SerializeField]
    Button ButtonSaveAs;
    [SerializeField]
    Button ButtonTransfer;
    [SerializeField]
    Button ButtonFinalize;

    RibbonMenuViewModel ribbonMenuViewModel;
    private void Start()
    {
        ribbonMenuViewModel = new RibbonMenuViewModel();
        ribbonMenuViewModel.Init(this);
    }
    /// <summary>
    /// Each setter changes only interactable, so the button stays visible when disabled.
    /// </summary>
    public void SetNewSessionEnabled(bool value)
    {
        ButtonNew.interactable = value;
    }

    public void SetLoadSessionEnabled(bool value)
    {
        ButtonLoad.interactable = value;
    }

    public void SetSaveSessionEnabled(bool value)
    {
        ButtonSave.interactable = value;
    }

    public void SetSaveAsEnabled(bool value)
    {
        ButtonSaveAs.interactable = value;
    }

    public void SetTransferWirelessEnabled(bool value)
    {
        ButtonTransfer.interactable = value;
    }
    public void SetFinalizeSessionEnabled(bool value)
    {
        ButtonFinalize.interactable = value;
    }
}
