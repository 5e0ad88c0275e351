using UnityEngine;

/// <summary>
/// A file chooser widget; SessionFileBrowseManager keeps a field of it and lists the files itself.
/// </summary>
public class FileChooser : MonoBehaviour
{
}
