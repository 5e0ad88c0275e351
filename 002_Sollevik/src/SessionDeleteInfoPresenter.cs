using System.IO;
using TMPro;
using UnityEngine;

/// <summary>
/// Asks whether to delete a library session; on confirmation deletes its file and its asset folder.
/// </summary>
public class SessionDeleteInfoPresenter : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    private SessionContainer.SessionDescriptor session;

    public void SetInfo(SessionContainer.SessionDescriptor info)
    {
        session = info;
        titleText.text = info.Title;
    }

    public void OnConfirmDelete()
    {
        //the assets live in a folder named after the session file, beside it
        string assetFolder = Path.Combine(Path.GetDirectoryName(session.filename), Path.GetFileNameWithoutExtension(session.filename));
        File.Delete(session.filename);
        if (Directory.Exists(assetFolder))
        {
            Directory.Delete(assetFolder, true);
        }
    }
}
