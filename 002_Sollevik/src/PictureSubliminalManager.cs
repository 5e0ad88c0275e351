using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes a session's subliminal pictures; files that are no image are left out.
/// </summary>
public class PictureSubliminalManager : SubliminalFlasher
{
    [SerializeField]
    private Image SubliminalImage;

    private List<Sprite> pictures = new List<Sprite>();

    public void LoadSubliminalPictures(string[] filePaths)
    {
        pictures.Clear();
        foreach (string path in filePaths)
        {
            Texture2D tex = new Texture2D(2, 2);
            tex.name = Path.GetFileName(path);
            if (tex.LoadImage(File.ReadAllBytes(path)))
                pictures.Add(Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
        }
    }

    protected override Graphic Target => SubliminalImage;

    protected override int Count => pictures.Count;

    protected override void ShowItem(int index)
    {
        SubliminalImage.sprite = index < 0 ? null : pictures[index];
    }
}
