using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI toggle that the VR pointer can flip. Setting IsOn to a new value raises the toggle's
/// onValueChanged, as a click does.
/// </summary>
[RequireComponent(typeof(Toggle))]
public class VrUGuiToggle : MonoBehaviour
{
    public bool IsOn
    {
        get { return GetComponent<Toggle>().isOn; }
        set { GetComponent<Toggle>().isOn = value; }
    }
}
