using TMPro;
using UnityEngine;

/// <summary>
/// One import option on the import screen: its description, its button's label and what the button
/// does.
/// </summary>
public class ImportOptionBinder : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI descriptionText;
    [SerializeField]
    private TextMeshProUGUI buttonText;

    private ImportOptionsManager.ImportOption option;

    public void SetOption(ImportOptionsManager.ImportOption option)
    {
        this.option = option;
        descriptionText.text = option.Description;
        buttonText.text = option.ButtonText;
    }

    public void OnButtonClicked()
    {
        option.ButtonEvent.Invoke();
    }
}
