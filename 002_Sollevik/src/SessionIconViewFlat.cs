/*
 * Shows the session icon and lets the user pick an image file to replace it. The view model sets
 * four bindings by name: the icon image, two button interactable states and a caption's
 * visibility. Choosing a file passes its path to the view model's LoadIconfile.
 */
using TorradorSessionMaker;
using _Project;
using UnityEngine;
using System.IO;
using TorradorSessionmaker;

public class SessionIconViewFlat : DatabindingViewBehavior
{
    /// <summary>
    /// PlayerPrefs key holding the folder of the last picked icon; when it is unset, the dialog
    /// opens on the desktop.
    /// </summary>
    public const string prefImagesPath = "lastImagesPath";
    public SessionIconViewModel viewModel;

    [SerializeField]
    private DataBindingSpriteToImage imageIcon;
    [SerializeField]
    private DataBindingBoolToButtonInteractable buttonInteractable;
    [SerializeField]
    private DataBindingBoolToButtonInteractable iconChangeable;
    [SerializeField]
    private DataBindingBoolToGameObjectActive buttonCaptionActive;

    // Start is called before the first frame update
    void Start()
    {
        PrepareDataBindings();
        viewModel.register(this);
    }

    private void OnEnable()
    {
        // On first activation OnEnable runs before Start, so the view model has no registered view
        // yet and drops these values. The bindings are filled once register runs in Start.
        viewModel.UpdateAllValues();
    }

    protected override void PrepareDataBindings()
    {
        databindings = new System.Collections.Generic.List<DataBindingBase> { imageIcon, buttonInteractable, buttonCaptionActive, iconChangeable };
        InitDataBindings();
    }

    public void OnClickSelectIcon()
    {
        Debug.Log("OnClickSelectIcon");
        string dir = PlayerPrefs.GetString(prefImagesPath, System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

        NativeFileDialog.OpenFilePanel("Add Icon", dir, new string[] { "png", "jpg", }, "Image Files (png, jpg)", (bool canceled, string filePath) =>
        {
            if (canceled)
            {
                Debug.Log("[Open File] Canceled");
            }
            else
            {
                // Stores the chosen file's folder so the next dialog opens there.
                PlayerPrefs.SetString(prefImagesPath, Path.GetDirectoryName(filePath));
                viewModel.LoadIconfile(filePath);
            }
        });
    }
}
