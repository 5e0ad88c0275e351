/*
 * Lists the session's subliminal pictures and lets the user preview, add and remove them. Its
 * single binding fills listViewIcons from the view model's sprite list. Selection events from the
 * list drive the preview image and the remove button. Add and remove go through the view model,
 * which reloads from the session and pushes the new list back.
 */
using UnityEngine;
using System.Collections.Generic;
using UIWidgets;
using SessionMaker = _Project.SessionMaker;
using TorradorSessionmaker;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json.Linq;

public class PictureSubliminalsViewFlat : DatabindingViewBehavior
{
    public PictureSubliminalsViewModel viewModel;

    /// <summary>
    /// Its name must equal KEY_PICTURE_SUBLIMINALS, or the view model's updates never reach it.
    /// </summary>
    [SerializeField]
    private DataBindingSpriteListToListViewIconsSource subliminalPictures;
    [SerializeField]
    private Image previewImage;
    [SerializeField]
    private Button removeButton;
    [SerializeField]
    private ListViewIcons listViewIcons;

    private int selectedIndex;

    void Start()
    {
        PrepareDataBindings();
        // register calls UpdateAllValues at once, so the bindings must be prepared first.
        viewModel.register(this);
    }

    private void OnEnable()
    {
        viewModel.UpdateAllValues();
    }

    protected override void PrepareDataBindings()
    {
        databindings = new List<DataBindingBase>();
        databindings.Add(subliminalPictures);
        InitDataBindings();
    }

    public void OnListItemSelected(int index)
    {
        selectedIndex = index;
        // The list index is also an index into viewModel.spriteList; the two line up because the
        // binding adds icons in spriteList order.
        previewImage.sprite = viewModel.spriteList[index];
        previewImage.preserveAspect = true;
        previewImage.color = Color.white;
        removeButton.interactable = true;
    }

    public void OnListItemDeselected()
    {
        previewImage.sprite = null;
        // A clear colour hides the empty Image instead of leaving a solid white box.
        previewImage.color = Color.clear;

        removeButton.interactable = false;
        selectedIndex = -1;
    }

    public void OnClickAddPicture()
    {
        string directory = SessionMaker.PreferencesModel.ImagesPath;
        NativeFileDialog.OpenMultipleFilesPanel("Add Picture(s)", directory, new string[] { "jpg", "png" }, "Image Files (jpg, png)", (bool canceled, string[] filePaths) =>
        {
            if (canceled)
            {
                Debug.Log("[Add Picture(s)] Canceled");
            }
            else
            {
                // The folder of the first chosen file becomes the starting folder for the next
                // dialog.
                SessionMaker.PreferencesModel.ImagesPath = System.IO.Path.GetDirectoryName(filePaths[0]);
                viewModel.LoadPicture(filePaths);
            }
        });
    }

    public void OnClickRemovePicture()
    {
        // The session removes the picture by sprite name, so the name taken here identifies the
        // entry.
        var selectedItem = viewModel.spriteList[selectedIndex];
        viewModel.RemoveSubliminalPicture(selectedItem.name);

        listViewIcons.Deselect(selectedIndex);
        OnListItemDeselected();
    }
}
