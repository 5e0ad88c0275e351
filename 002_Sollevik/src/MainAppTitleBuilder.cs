/*
 * Writes the product name and version into a label at start, adding a demo marker in demo mode.
 */
using UnityEngine;
using TMPro;

public class MainAppTitleBuilder : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI targetLabel;
	// Use this for initialization
	void Start()
	{
		if (targetLabel == null)
		{
			return;
		}


		// Example: product Foo, version 1.2 gives "Foo (v1.2)", or "Foo (v1.2) DEMO" in demo mode.
		targetLabel.text = Application.productName + " (v" + Application.version + ")";

		if (GeneralManager.isDemoMode())
		{
			targetLabel.text += " DEMO";
		}
	}
}
