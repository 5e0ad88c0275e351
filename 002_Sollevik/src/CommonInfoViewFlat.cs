/*
 * Binds a name field, a description field and a looping toggle to a CommonInfoViewModel in both
 * directions. Start creates the view model and hands it this view, then subscribes to the three
 * controls, so user edits flow out through the On...Change handlers. The view model pushes values
 * back through the Set methods. Those write without notifying, so a value set from the model does
 * not come back to it as an edit.
 */
using TorradorSessionMaker;
using UnityEngine;
using UnityEngine.UI;

public class CommonInfoViewFlat : MonoBehaviour, ICommonInfoView
{
    [SerializeField]
    InputField InputName;
    [SerializeField]
    InputField InputDescription;
    [SerializeField]
    Toggle ToggleLooping;
    [SerializeField]
    GameObject LoopLayoutRoot;

    CommonInfoViewModel commonInfoViewModel;
    private void Start()
    {
        commonInfoViewModel = new CommonInfoViewModel();
        commonInfoViewModel.Init(this);
        InputName.onValueChanged.AddListener(delegate {
            OnNameInputChange();
        });
        InputDescription.onValueChanged.AddListener(delegate {
            OnDescriptionInputChange();
        });
        ToggleLooping.onValueChanged.AddListener(delegate {
            OnLoopToggleChange();
        });
    }
    public void SetDescription(string value)
    {
        InputDescription.SetTextWithoutNotify(value);
    }

    public void SetName(string value)
    {
        InputName.SetTextWithoutNotify(value);
    }

    public void SetIsLooping(bool value)
    {
        ToggleLooping.SetIsOnWithoutNotify(value);
    }

    /// <summary>
    /// Finalizing hides the loop options and makes both text fields read-only; passing false
    /// restores all three.
    /// </summary>
    public void SetIsFinalized(bool value)
    {
        LoopLayoutRoot.SetActive(!value);
        InputDescription.readOnly = value;
        InputName.readOnly = value;
    }

    void OnLoopToggleChange() {
        commonInfoViewModel.SetIsLooping(ToggleLooping.isOn);
    }
    void OnDescriptionInputChange()
    {
        commonInfoViewModel.SetDescription(InputDescription.text);
    }
    void OnNameInputChange()
    {
        commonInfoViewModel.SetName(InputName.text);
    }
}
