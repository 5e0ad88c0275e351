using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI button that the VR pointer can press; a disabled one ignores clicks.
/// </summary>
[RequireComponent(typeof(Button))]
public class VrUGuiButton : MonoBehaviour
{
    public bool IsDisabled
    {
        get { return !GetComponent<Button>().interactable; }
        set { GetComponent<Button>().interactable = !value; }
    }
}
