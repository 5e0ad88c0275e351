// The `sessionmaker` scene: the desktop session maker, the app's second program. Its main window
// (MainViewFlat on the canvas) holds the ribbon, the summary, the feature tabs (one content root per
// FeaturesTabManager.FeatureTab beside the tab buttons), the Wi-Fi panel (which serves the session while
// shown) and the dialog; the views are
// joined to their view models with the bindings named and the events wired as the view models expect.
using System;
using System.Collections.Generic;
using OldSessionmaker;
using TMPro;
using TorradorSessionMaker;
using UIWidgets;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static DatabindingViewBehavior;

public static partial class Scenes
{
    // the names of the hypnotic effects (the player's spirals), as SpiralPreview's children
    static readonly string[] effects = { "Spiral", "Fraktal", "Ornament", "DreamStar" };

    static void SessionMaker()
    {
        Application.productName = "Torrador Session Maker";
        GameObject canvas = Node("Canvas");
        MainViewFlat main = Add<MainViewFlat>(canvas);
        Set(main, "titleText", Caption("Title", canvas));
        GameObject ribbon = Node("Ribbon", canvas);
        GameObject summary = Node("Summary", canvas, false);
        GameObject features = Node("Features", canvas, false);
        GameObject wifi = Node("WifiTransfer", canvas, false);
        Set(main, "SummaryRoot", summary);
        Set(main, "featuresRoot", features);
        Set(main, "wifiRoot", wifi);

        RibbonMenuViewFlat ribbonView = Add<RibbonMenuViewFlat>(ribbon);
        Set(ribbonView, "ButtonNew", PushButton("NewButton", ribbon, "New", main.OnButtonNewSession));
        Set(ribbonView, "ButtonLoad", PushButton("LoadButton", ribbon, "Load", main.OnButtonLoadSession));
        Set(ribbonView, "ButtonSave", PushButton("SaveButton", ribbon, "Save", main.OnButtonSaveSession));
        Set(ribbonView, "ButtonSaveAs", PushButton("SaveAsButton", ribbon, "Save as", main.OnButtonSaveAs));
        Set(ribbonView, "ButtonTransfer", PushButton("TransferButton", ribbon, "Wireless transfer", main.OnButtonWirelessTransferSession));
        Set(ribbonView, "ButtonFinalize", PushButton("FinalizeButton", ribbon, "Finalize"));
        PushButton("AppFolderButton", ribbon, "App folder", main.OnButtonLocalAppFolder);

        SummaryViewFlat summaryView = Add<SummaryViewFlat>(summary);
        Set(summaryView, "textName", Caption("Name", summary));
        Set(summaryView, "textDescription", Caption("Description", summary));
        Set(summaryView, "textLength", Caption("Length", summary));
        Set(summaryView, "textIsLooping", Caption("Looping", summary));

        GameObject tabBar = Node("Tabs", features);
        FeaturesTabManager tabs = Add<FeaturesTabManager>(tabBar);
        var tabRoots = new List<GameObject>();
        foreach (FeaturesTabManager.FeatureTab tab in Enum.GetValues(typeof(FeaturesTabManager.FeatureTab)))
        {
            string name = tab == FeaturesTabManager.FeatureTab.MINDSYNC ? "MindSync" : tab.ToString().Substring(0, 1) + tab.ToString().Substring(1).ToLowerInvariant();
            PushButton(name, tabBar, name, () => tabs.SetTab(tab));
            tabRoots.Add(Node(name, features, false));
        }
        Set(tabs, "tabRoots", tabRoots.ToArray());
        Set(main, "featuresTabManager", tabs);

        GameObject info = Node("CommonInfo", tabRoots[0]);
        CommonInfoViewFlat infoView = Add<CommonInfoViewFlat>(info);
        Set(infoView, "InputName", Add<InputField>(Node("Name", info)));
        Set(infoView, "InputDescription", Add<InputField>(Node("Description", info)));
        GameObject loopRow = Node("LoopRow", info);
        Set(infoView, "ToggleLooping", CheckBox("Looping", loopRow));
        Set(infoView, "LoopLayoutRoot", loopRow);

        GameObject icon = Node("Icon", tabRoots[0]);
        SessionIconViewModel iconModel = Add<SessionIconViewModel>(icon);
        SessionIconViewFlat iconView = Add<SessionIconViewFlat>(icon);
        iconView.viewModel = iconModel;
        Set(iconView, "imageIcon", new DataBindingSpriteToImage { name = SessionIconViewModel.KEY_SESSIONICON, image = Add<Image>(Node("Image", icon)) });
        Set(iconView, "buttonCaptionActive", new DataBindingBoolToGameObjectActive { name = SessionIconViewModel.KEY_HAS_ICON, gameObject = Caption("NoIcon", icon, "No icon").gameObject, inverted = true });
        Set(iconView, "iconChangeable", new DataBindingBoolToButtonInteractable { name = SessionIconViewModel.KEY_ICON_CHANGEABLE, button = PushButton("SelectButton", icon, "Choose icon", iconView.OnClickSelectIcon) });
        Set(iconView, "buttonInteractable", new DataBindingBoolToButtonInteractable { name = SessionIconViewModel.KEY_CLEARBUTTON_INTERACTABLE, button = PushButton("ClearButton", icon, "Clear icon", iconModel.OnClearIconClicked) });

        AudioTabViewFlat audioView = Add<AudioTabViewFlat>(tabRoots[1]);
        Set(audioView, "textFilename", Caption("File", tabRoots[1]));
        Set(audioView, "textAudioLength", Caption("Length", tabRoots[1]));
        PushButton("SelectButton", tabRoots[1], "Choose audio", audioView.OnClickSelectAudio);
        Set(audioView, "buttonClear", PushButton("ClearButton", tabRoots[1], "Clear audio", audioView.OnClickClearAudio));

        GameObject texts = Node("TextSubliminals", tabRoots[2]);
        TextSubliminalsViewModel textsModel = Add<TextSubliminalsViewModel>(texts);
        TextSubliminalsViewBehaviorFlat textsView = Add<TextSubliminalsViewBehaviorFlat>(texts);
        textsView.viewModel = textsModel;
        var textsEdited = new TMP_InputField.SubmitEvent();
        textsEdited.AddListener(textsModel.OnEndEditTextSubliminals);
        Set(textsView, "textSubliminals", new DataBindingStringToTMPInput { name = TextSubliminalsViewModel.KEY_TEXTSUBLIMINALS, input = TmpField("Input", texts), onValueChanged = new TMP_InputField.OnChangeEvent(), onEndEdit = textsEdited });
        SubliminalSettings(tabRoots[2], false);

        GameObject pictures = Node("PictureSubliminals", tabRoots[3]);
        PictureSubliminalsViewModel picturesModel = Add<PictureSubliminalsViewModel>(pictures);
        PictureSubliminalsViewFlat picturesView = Add<PictureSubliminalsViewFlat>(pictures);
        picturesView.viewModel = picturesModel;
        ListViewIcons list = Add<ListViewIcons>(Node("List", pictures));
        list.OnSelect.AddListener(picturesView.OnListItemSelected);
        list.OnDeselect.AddListener(index => picturesView.OnListItemDeselected());
        Set(picturesView, "listViewIcons", list);
        Set(picturesView, "subliminalPictures", new DataBindingSpriteListToListViewIconsSource { name = PictureSubliminalsViewModel.KEY_PICTURE_SUBLIMINALS, listViewIcons = list });
        Image preview = Add<Image>(Node("Preview", pictures));
        preview.color = Color.clear;
        Set(picturesView, "previewImage", preview);
        PushButton("AddButton", pictures, "Add pictures", picturesView.OnClickAddPicture);
        Button remove = PushButton("RemoveButton", pictures, "Remove picture", picturesView.OnClickRemovePicture);
        remove.interactable = false;
        Set(picturesView, "removeButton", remove);
        SubliminalSettings(tabRoots[3], true);

        TextScriptViewModel scriptModel = Add<TextScriptViewModel>(tabRoots[4]);
        TextScriptViewFlat scriptView = Add<TextScriptViewFlat>(tabRoots[4]);
        scriptView.viewModel = scriptModel;
        Set(scriptView, "scriptingInput", TmpField("Input", tabRoots[4]));
        Set(scriptView, "autoAddSecondsToggle", CheckBox("AutoAddSeconds", tabRoots[4]));
        Set(scriptView, "lengthInfo", Label("Length", tabRoots[4]));
        Set(scriptView, "errorMessage", Label("Error", tabRoots[4]));

        MindSyncOptionsHandler mindSync = Add<MindSyncOptionsHandler>(tabRoots[5]);
        Set(mindSync, "viewModel", Add<MindSyncOptionsViewModel>(tabRoots[5]));
        foreach (string name in new[] { "UseBinauralBeats", "UseIsochronicTones", "UseSlowStrobe", "ShouldOscillateInTrance" }) Set(mindSync, name, CheckBox(name, tabRoots[5]));
        foreach (string name in new[] { "WakeFrequency", "TranceFrequency", "BringDownTime", "OscillationFrequencyRange", "OscillationTime", "WakeUpTime", "BinauralBaseFrequency", "CustomLength" }) Set(mindSync, name, TmpField(name, tabRoots[5]));

        HypnoticEffectChooser chooser = Add<HypnoticEffectChooser>(tabRoots[6]);
        GameObject choices = Node("Choose", tabRoots[6]);
        GameObject spiralPreview = Node("Preview", tabRoots[6]);
        Add<SpiralPreview>(spiralPreview);
        foreach (string effect in effects)
        {
            PushButton(effect, choices, effect, () => chooser.SetEffect(effect));
            Caption(effect, spiralPreview, effect);
        }

        Caption("Info", wifi, "Wireless transfer");
        SessionTransmissionController transmission = Add<SessionTransmissionController>(wifi);
        Add<SessionTransmitter>(wifi);
        Set(transmission, "statusText", Label("Status", wifi));
        Set(Add<WifiTransferViewFlat>(wifi), "transmissionController", transmission);

        GameObject dialogObject = Node("Dialog", canvas);
        DialogView dialog = Add<DialogView>(dialogObject);
        GameObject panel = Node("Panel", dialogObject, false);
        Set(dialog, "dialogRoot", panel);
        Set(dialog, "textTitle", Caption("Title", panel));
        Set(dialog, "textMessage", Caption("Message", panel));
        Set(dialog, "buttonPositive", PushButton("PositiveButton", panel, "", dialog.OnClickPositive));
        Set(dialog, "buttonNegative", PushButton("NegativeButton", panel, "", dialog.OnClickNegative));
    }

    // a SubliminalSettingsViewFlat with its view model, for the image or the text subliminals: per
    // setting an input bound to the value's key, coloured by the invalid key, wired to the handlers
    static void SubliminalSettings(GameObject parent, bool forImages)
    {
        GameObject root = Node("Settings", parent);
        SubliminalSettingsViewModel model = Add<SubliminalSettingsViewModel>(root);
        Set(model, "isForImageSubliminals", forImages);
        SubliminalSettingsViewFlat view = Add<SubliminalSettingsViewFlat>(root);
        view.viewModel = model;
        Setting(view, "StayTimeMin", SubliminalSettingsViewModel.KEY_STAYTIME_MIN, SubliminalSettingsViewModel.KEY_STAYTIME_MIN_INVALID, model.OnChangeStayTimeMin, model.OnEndEditStayTimeMin);
        Setting(view, "StayTimeMax", SubliminalSettingsViewModel.KEY_STAYTIME_MAX, SubliminalSettingsViewModel.KEY_STAYTIME_MAX_INVALID, model.OnChangeStayTimeMax, model.OnEndEditStayTimeMax);
        Setting(view, "ScaleMin", SubliminalSettingsViewModel.KEY_SCALING_MIN, SubliminalSettingsViewModel.KEY_SCALING_MIN_INVALID, model.OnChangeScalingMin, model.OnEndEditcalingMin);
        Setting(view, "ScaleMax", SubliminalSettingsViewModel.KEY_SCALING_MAX, SubliminalSettingsViewModel.KEY_SCALING_MAX_INVALID, model.OnChangeScalingMax, model.OnEndEditcalingMax);
        Setting(view, "FadeTimeIn", SubliminalSettingsViewModel.KEY_FADETIME_IN, SubliminalSettingsViewModel.KEY_FADEIN_TIME_INVALID, model.OnChangeFadeInTime, model.OnEndEditFadeInTime);
        Setting(view, "FadeTimeOut", SubliminalSettingsViewModel.KEY_FADETIME_OUT, SubliminalSettingsViewModel.KEY_FADEOUT_TIME_INVALID, model.OnChangeFadeOutTime, model.OnEndEditFadeOutTime);
        Setting(view, "Opacity", SubliminalSettingsViewModel.KEY_OPACITY, SubliminalSettingsViewModel.KEY_OPACITY_INVALID, model.OnChangeOpacity, model.OnEndEditOpacity);
        Setting(view, "Interval", SubliminalSettingsViewModel.KEY_INTERVALL, SubliminalSettingsViewModel.KEY_INTERVAL_INVALID, model.OnChangeInterval, model.OnEndEditInterval);
    }

    static void Setting(SubliminalSettingsViewFlat view, string field, string key, string invalidKey, UnityAction<string> onChange, UnityAction<string> onEndEdit)
    {
        TMP_InputField input = TmpField(field, view.gameObject);
        var changed = new TMP_InputField.OnChangeEvent();
        changed.AddListener(onChange);
        var ended = new TMP_InputField.SubmitEvent();
        ended.AddListener(onEndEdit);
        Set(view, field, new DataBindingFloatToTMPInput { name = key, input = input, onValueChanged = changed, onEndEdit = ended });
        Set(view, "Invalid" + field, new DataBindingBoolToTMPInputBackgroundColor { name = invalidKey, input = input });
    }

    static Text Caption(string name, GameObject parent, string text = "")
    {
        Text caption = Add<Text>(Node(name, parent));
        caption.text = text;
        return caption;
    }

    // a desktop button with its label; a click runs the actions in turn
    static Button PushButton(string name, GameObject parent, string label, params UnityAction[] onClick)
    {
        GameObject go = Node(name, parent);
        Button button = Add<Button>(go);
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        Add<Text>(go).text = label;
        return button;
    }

    static Toggle CheckBox(string name, GameObject parent) { return Add<Toggle>(Node(name, parent)); }

    // a text input with its background, which shows invalid values in colour
    static TMP_InputField TmpField(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        Add<Image>(go);
        return Add<TMP_InputField>(go);
    }
}
