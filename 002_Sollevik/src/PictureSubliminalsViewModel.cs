/*
 * Mirrors the current session's subliminal pictures in spriteList and publishes them to the view
 * under KEY_PICTURE_SUBLIMINALS. Each change goes through ReloadFromSession: enabling, session
 * loaded and updated events, adds and removes. ReloadFromSession rebuilds spriteList from
 * CurrentSessionModel, then pushes a fresh copy to the view.
 */
using TorradorSessionMaker;
using Newtonsoft.Json.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class PictureSubliminalsViewModel : DatabindingViewModelBehavior
{
    public ObservableCollection<Sprite> spriteList = new ObservableCollection<Sprite>();

    public const string KEY_PICTURE_SUBLIMINALS = "KEY_PICTURE_SUBLIMINALS";

    private void SpriteListOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateValue(KEY_PICTURE_SUBLIMINALS, new List<object>(spriteList));
    }
    private void Start()
    {
        EventBus.Instance.Register(this);
    }

    private void OnEnable()
    {
        ReloadFromSession();
    }

    private void OnDestroy()
    {
        EventBus.Instance.Unregister(this);
    }

    public void OnEvent(CurrentSessionModel.SessionLoadedEvent e)
    {
        ReloadFromSession();
    }

    public void OnEvent(CurrentSessionModel.SessionUpdatedEvent e)
    {
        ReloadFromSession();
    }

    private void ReloadFromSession()
    {
        var sprites = CurrentSessionModel.GetSublimPictures();
        spriteList.Clear();
        // A null result from the session leaves spriteList empty instead of throwing.
        sprites?.ForEach(spriteList.Add);

        UpdateAllValues();
    }

    public override void UpdateAllValues()
    {
        // Copies the sprites into a new List<object>, the type the icon-list binding takes, so the
        // view never holds spriteList itself.
        UpdateValue(KEY_PICTURE_SUBLIMINALS, new List<object>(spriteList));
    }

    public void LoadPicture(string[] filePaths)
    {
        CurrentSessionModel.AddSublimPictures(filePaths);

        // Default image subliminal settings are created the first time the session has pictures;
        // settings that already exist are left untouched.
        if (CurrentSessionModel.GetSublimPictures().Count > 0 && CurrentSessionModel.ImageSubliminalsSettings == null)
        {
            CurrentSessionModel.ImageSubliminalsSettings = new Session.SubliminalSettings();
        }

        ReloadFromSession();
    }

    public void RemoveSubliminalPicture(string selectedItemName)
    {
        CurrentSessionModel.RemoveSubliminalPicture(selectedItemName);

        ReloadFromSession();
    }
}
