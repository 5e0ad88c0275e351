using UnityEngine;

/// <summary>
/// Shows one hypnotic effect: the child of this object with the chosen name; the others are
/// inactive. The user's choice (next, previous) is kept in the preferences under
/// GeneralManager.currentScenePrefKey, which the next session starts with.
/// </summary>
public class SpiralChanger : MonoBehaviour
{
    public void SetSpiral(string spiralName)
    {
        if (transform.Find(spiralName) == null)
        {
            Debug.LogWarning("There is no spiral named " + spiralName);
            return;
        }
        foreach (Transform effect in transform)
        {
            effect.gameObject.SetActive(effect.name == spiralName);
        }
    }

    public void NextSpiral()
    {
        ChangeSpiral(1);
    }

    public void PreviousSpiral()
    {
        ChangeSpiral(-1);
    }

    private void ChangeSpiral(int step)
    {
        int count = transform.childCount;
        int current = 0;
        for (int i = 0; i < count; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
                current = i;
        }
        string spiralName = transform.GetChild((current + step + count) % count).name;
        SetSpiral(spiralName);
        PlayerPrefs.SetString(FindObjectOfType<GeneralManager>().currentScenePrefKey, spiralName);
    }
}
