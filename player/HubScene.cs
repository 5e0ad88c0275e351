// The `hub` scene: the VR app's start. Each screen is a "...MenuRoot" under the canvas (the health
// warning, the main menu, the session library, a session's details, the delete confirmation, the
// import options, the file browser, the Wi-Fi import, the settings and the legal text); the buttons
// switch between them.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Held across Hub calls so that the Mind Massage object is built only once, in
    /// MindMassagePrefab.
    /// </summary>
    static GameObject mindMassagePrefab;

    static void Hub()
    {
        GameObject general = Node("GeneralManager");
        // This is the same key the session scenes give their own GeneralManager, so the hub and a
        // session read and write one spiral choice.
        Add<GeneralManager>(general).currentScenePrefKey = SpiralPrefKey;
        // Kept so that the health warning's OK button can call TrackStart.
        GeneralTracker tracker = Add<GeneralTracker>(general);
        Add<CustomSession>(Node("CustomSession"));
        HubSceneManager sceneManager = Add<HubSceneManager>(Node("HubSceneManager"));
        Add<TorradorVrManager>(Node("TorradorVrManager"));
        GameObject gazer = Node("Staredown");
        // Staredown gets its own Reticle child.
        Set(Add<Staredown>(gazer), "Reticle", Node("Reticle", gazer));
        Add<PositionHandler>(Node("PlayerRig"));

        GameObject canvas = Node("Canvas");
        HubMenuManager menus = Add<HubMenuManager>(canvas);
        // Each screen is a child of the canvas and is built hidden. The menu manager is handed
        // only the main menu and the warning; every other screen is reached through Switch actions
        // on buttons.
        GameObject health = Node("HealthInfoMenuRoot", canvas, false);
        GameObject mainMenu = Node("MainMenuRoot", canvas, false);
        GameObject library = Node("LibraryMenuRoot", canvas, false);
        GameObject info = Node("SessionInfoMenuRoot", canvas, false);
        GameObject delete = Node("DeleteMenuRoot", canvas, false);
        GameObject import = Node("ImportOptionsMenuRoot", canvas, false);
        GameObject browser = Node("FileBrowserMenuRoot", canvas, false);
        GameObject wifi = Node("WifiImportMenuRoot", canvas, false);
        GameObject settings = Node("SettingsMenuRoot", canvas, false);
        GameObject legal = Node("LegalMenuRoot", canvas, false);
        Set(menus, "MainMenuRoot", mainMenu);
        Set(menus, "HealthInfoMenuRoot", health);

        HealthInfoRoot healthInfo = Add<HealthInfoRoot>(health);
        Label("Warning", health, "Health and safety: this app shows flashing lights and plays pulsing tones. Do not use it if you are prone to seizures, nor while driving or operating machines.");
        // VrButton adds listeners in argument order, so OK switches to the main menu first and
        // then calls TrackStart.
        Set(healthInfo, "OkButton", VrButton("OkButton", health, "OK", Switch(health, mainMenu), tracker.TrackStart));
        // Back leads to settings, whose HealthInfoButton is the way back to this screen.
        Set(healthInfo, "BackButton", VrButton("BackButton", health, "Back", Switch(health, settings)));

        Set(Add<MainAppTitleBuilder>(mainMenu), "targetLabel", Label("Title", mainMenu));
        Add<VersionInfo>(Label("Version", mainMenu).gameObject);
        VrButton("LibraryButton", mainMenu, "Library", Switch(mainMenu, library));
        VrButton("ImportButton", mainMenu, "Import", Switch(mainMenu, import));
        VrButton("SettingsButton", mainMenu, "Settings", Switch(mainMenu, settings));
        VrButton("LegalButton", mainMenu, "Legal", Switch(mainMenu, legal));

        // Created before the library so that the session item template and the info screen's
        // buttons can refer to them.
        SessionInfoPresenter presenter = Add<SessionInfoPresenter>(info);
        SessionDeleteInfoPresenter deleter = Add<SessionDeleteInfoPresenter>(delete);

        SessionListHandler list = Add<SessionListHandler>(library);
        // The list's entries go under Scroll/Content, e.g.
        // Canvas/LibraryMenuRoot/Scroll/Content/SessionItem(Clone)#2 for the second one.
        list.ScrollviewContentRoot = Node("Content", Node("Scroll", library)).transform;
        Set(list, "Spinner", Label("Spinner", library, "Loading...").gameObject);
        // The template for the list's entries has no label of its own, only the Title child, and
        // is hidden so that only its copies show. Its click switches to the info screen first and
        // then runs SessionContainer.OnClick, which is added below.
        GameObject item = VrButton("SessionItem", library, null, Switch(library, info));
        item.SetActive(false);
        Set(Add<SessionContainer>(item), "infoPresenter", presenter);
        item.GetComponent<Button>().onClick.AddListener(item.GetComponent<SessionContainer>().OnClick);
        Add<Image>(Node("Image", item));
        Label("Title", item);
        list.SessionItemButtonPrefab = item;
        // Mind Massage has a Length of 600, and its stages in MindMassagePrefab run 60 + 180 + 300
        // + 60 = 600 seconds. Spiral Journey is a stand-alone scene whose filename matches the
        // journey scene.
        list.hardcodedSessions = new List<SessionContainer.SessionDescriptor>
        {
            new SessionContainer.SessionDescriptor
            {
                Title = "Mind Massage",
                Description = "Ten minutes of deep relaxation led by tones and light.",
                Icon = Icon("MindMassage"),
                mindMassagePrefab = MindMassagePrefab(),
                customSessionFeatures = "binaural beats, isochronic tones, strobe effect",
                Length = 600,
            },
            new SessionContainer.SessionDescriptor
            {
                Title = "Spiral Journey",
                Description = "A short trip through the spirals, with words, tones and light.",
                Icon = Icon("SpiralJourney"),
                isStandAloneScene = true,
                filename = "journey",
                customSessionFeatures = "text script, binaural beats, strobe effect",
                Length = 11,
            },
        };
        // An empty list rather than null.
        list.purchasedSessions = new List<SessionContainer.SessionDescriptor>();
        VrButton("BackButton", library, "Back", Switch(library, mainMenu));

        presenter.HubScenManager = sceneManager;
        Set(presenter, "titleText", Label("Title", info));
        Set(presenter, "descriptionText", Label("Description", info));
        Set(presenter, "iconImage", Add<Image>(Node("Icon", info)));
        Set(presenter, "lengthText", Label("Length", info));
        Set(presenter, "featuresText", Label("Features", info));
        GameObject custom = Node("CustomSettings", info);
        // VrToggle drops the new value, so each presenter method is only told that its toggle
        // changed.
        VrToggle("Toggle_Override", custom, "Override the session's settings", presenter.UpdateOverrideToggle);
        VrToggle("Toggle_Loop", custom, "Loop", presenter.UpdateLoopToggle);
        VrToggle("Toggle_NoMenu", custom, "No menu", presenter.UpdateNoMenuToggle);
        VrButton("PlayButton", info, "Play", presenter.OnPlayButton);
        // The click first hands the deleter to the presenter, then switches to the confirmation
        // screen; the button is also stored in the presenter.
        Set(presenter, "deleteButton", VrButton("DeleteButton", info, "Delete", () => presenter.OnDeleteButton(deleter), Switch(info, delete)));
        VrButton("BackButton", info, "Back", Switch(info, library));

        Label("Question", delete, "Delete this session from the library?");
        Set(deleter, "titleText", Label("Title", delete));
        // Confirming runs the deletion and then returns to the library rather than to the details
        // of the deleted session.
        VrButton("DeleteButton", delete, "Delete", deleter.OnConfirmDelete, Switch(delete, library));
        VrButton("CancelButton", delete, "Cancel", Switch(delete, info));

        ImportOptionsManager options = Add<ImportOptionsManager>(import);
        Set(options, "PrimaryOption", ImportOption("PrimaryOption", import));
        Set(options, "SecondaryOption", ImportOption("SecondaryOption", import));
        // Each option's event is made here with one Switch listener: the local import opens the
        // file browser, the wireless one the Wi-Fi screen.
        var localImport = new UnityEvent();
        localImport.AddListener(Switch(import, browser));
        Set(options, "LocalImportButtonEvent", localImport);
        var wirelessImport = new UnityEvent();
        wirelessImport.AddListener(Switch(import, wifi));
        Set(options, "WirelessImportButtonEvent", wirelessImport);
        VrButton("BackButton", import, "Back", Switch(import, mainMenu));

        // The controller and its transmitter share the Wi-Fi screen's root; the controller
        // receives the VrUGuiButton components, not their objects.
        SessionTransmissionController transmission = Add<SessionTransmissionController>(wifi);
        Add<SessionTransmitter>(wifi);
        Set(transmission, "startLookAroundButton", VrButton("StartButton", wifi, "Start", transmission.OnStartButton).GetComponent<VrUGuiButton>());
        // An empty label still gives each server button a text component.
        Set(transmission, "serverButton0", VrButton("ServerButton0", wifi, "", transmission.OnServerButton0Click).GetComponent<VrUGuiButton>());
        Set(transmission, "serverButton1", VrButton("ServerButton1", wifi, "", transmission.OnServerButton1Click).GetComponent<VrUGuiButton>());
        Set(transmission, "serverButton2", VrButton("ServerButton2", wifi, "", transmission.OnServerButton2Click).GetComponent<VrUGuiButton>());
        Set(transmission, "statusText", Label("Status", wifi));
        VrButton("BackButton", wifi, "Back", Switch(wifi, import));

        // The file browser gets its status labels, the two folder buttons and a hidden FileItem
        // template for its list.
        SessionFileBrowseManager files = Add<SessionFileBrowseManager>(browser);
        files.OpenResultStatus = Label("Status", browser);
        files.NoPermissionText = Label("NoPermission", browser, "The app may not read your files.");
        VrButton("ImportsButton", browser, "Imports folder", files.ReloadFromImports);
        VrButton("DownloadsButton", browser, "Downloads folder", files.ReloadFromDownloads);
        files.ScrollviewContentRoot = Node("Content", Node("Scroll", browser)).transform;
        GameObject fileItem = VrButton("FileItem", browser, null);
        fileItem.SetActive(false);
        ImportableFileButton fileButton = Add<ImportableFileButton>(fileItem);
        fileItem.GetComponent<Button>().onClick.AddListener(fileButton.OnClicked);
        Set(fileButton, "Name", Label("Name", fileItem));
        Set(fileButton, "Status", Label("Status", fileItem));
        // One image per import state, each stored in the button under the state's own name, with a
        // placeholder icon whose texture carries that name.
        foreach (string state in new[] { "NewFile", "AlreadyPresent", "UpdatePossible", "ImportOngoing", "ImportSuccess", "ImportFailed" })
        {
            Image image = Add<Image>(Node(state, fileItem));
            image.sprite = Icon(state);
            Set(fileButton, state, image);
        }
        files.FileItemButtonPrefab = fileItem;
        VrButton("BackButton", browser, "Back", Switch(browser, import));

        // Each toggle is both stored in the settings manager and wired to its update method.
        SettingsUiManager settingsUi = Add<SettingsUiManager>(settings);
        Set(settingsUi, "GazeButtonsToggle", VrToggle("Toggle_GazeButtons", settings, "Gaze buttons", settingsUi.UpdateGazeToggle));
        Set(settingsUi, "BrainSyncVfxToggle", VrToggle("Toggle_Strobe", settings, "Strobe effect", settingsUi.UpdateBrainSyncVfxToggle));
        Set(settingsUi, "BrainSyncSfxToggle", VrToggle("Toggle_Sound", settings, "Binaural and isochronic sound", settingsUi.UpdateBrainSyncSfxToggle));
        Set(settingsUi, "StartWithWarningToggle", VrToggle("Toggle_StartWithWarning", settings, "Start with the health warning", settingsUi.UpdateStartWithWarningToggle));
        Set(settingsUi, "LockSpiralToHeadToggle", VrToggle("Toggle_LockSpiral", Node("LockSpiralRow", settings), "Lock the spiral to the head", settingsUi.UpdateLockSpiralToggle));
        VrButton("UprightButton", settings, "Upright", settingsUi.SetPositionUpright);
        VrButton("LaidbackButton", settings, "Laid back", settingsUi.SetPositionLaidback);
        VrButton("BedButton", settings, "In bed", settingsUi.SetPositionBed);
        VrButton("PositionUpButton", settings, "Up", settingsUi.AdjustPositionUp);
        VrButton("PositionDownButton", settings, "Down", settingsUi.AdjustPositionDown);
        VrButton("HealthInfoButton", settings, "Health and safety", Switch(settings, health));
        // Back saves all preferences before it leaves, so the screen's changes are saved on the
        // way out.
        VrButton("BackButton", settings, "Back", settingsUi.SaveAllPrefs, Switch(settings, mainMenu));

        // The legal text sits in the scroll view's content and is handed to ImpressManager as its
        // target.
        Set(Add<ImpressManager>(legal), "targetText", Label("LegalText", LegalScrollContent(legal)));
        AutoScroller scroller = Add<AutoScroller>(legal);
        VrButton("ScrollUpButton", legal, "Scroll up", () => scroller.SetScrollUp(true));
        VrButton("ScrollDownButton", legal, "Scroll down", () => scroller.SetScrollDown(true));
        // Back stops the scrolling before hiding the screen, so no scroll keeps running while it
        // is hidden.
        VrButton("BackButton", legal, "Back", scroller.StopScroll, Switch(legal, mainMenu));
    }

    // a button the VR pointer can press, with its label; a click runs the actions in turn
    static GameObject VrButton(string name, GameObject parent, string label, params UnityAction[] onClick)
    {
        GameObject go = Node(name, parent);
        // Adding VrUGuiButton brings a Button with it through RequireComponent, which GetComponent
        // then finds.
        Button button = Add<VrUGuiButton>(go).GetComponent<Button>();
        foreach (UnityAction action in onClick) button.onClick.AddListener(action);
        // A null label adds no text component, as for list templates whose text is in children; an
        // empty label adds one with no text, which a caller can fetch, as ImportOption does.
        if (label != null) Add<TextMeshProUGUI>(go).text = label;
        return go;
    }

    static VrUGuiToggle VrToggle(string name, GameObject parent, string label, UnityAction onChange)
    {
        GameObject go = Node(name, parent);
        VrUGuiToggle toggle = Add<VrUGuiToggle>(go);
        // The listener drops isOn and fires on each change of value, including a change made by
        // setting IsOn in code.
        toggle.GetComponent<Toggle>().onValueChanged.AddListener(isOn => onChange());
        Add<TextMeshProUGUI>(go).text = label;
        return toggle;
    }

    static UnityAction Switch(GameObject from, GameObject to)
    {
        // Hides from before showing to; both objects are captured, so the action works from any
        // button.
        return () =>
        {
            from.SetActive(false);
            to.SetActive(true);
        };
    }

    static Sprite Icon(string name)
    {
        // A blank 2 by 2 sprite that covers the whole texture, with its pivot at the corner; only
        // the texture carries the name.
        return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), Vector2.zero);
    }

    static ImportOptionBinder ImportOption(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        ImportOptionBinder binder = Add<ImportOptionBinder>(go);
        Set(binder, "descriptionText", Label("Description", go));
        // The empty label gives the button a TextMeshProUGUI, which the binder receives as
        // buttonText.
        GameObject button = VrButton("Button", go, "", binder.OnButtonClicked);
        Set(binder, "buttonText", button.GetComponent<TextMeshProUGUI>());
        return binder;
    }

    static GameObject LegalScrollContent(GameObject legal)
    {
        GameObject scroll = Node("Scroll", legal);
        var content = Add<RectTransform>(Node("Content", scroll));
        // Sized 800 by 2400, so the scroll rect has tall content to move through.
        content.sizeDelta = new Vector2(800, 2400);
        Add<ScrollRect>(scroll).content = content;
        return content.gameObject;
    }

    // a prefab is an asset, outside the scenes: it outlives scene loads and stays inactive
    static GameObject MindMassagePrefab()
    {
        // Built on the first call only; DontDestroyOnLoad keeps it alive when a session scene is
        // loaded, so the descriptor's reference stays valid.
        if (mindMassagePrefab == null)
        {
            mindMassagePrefab = Node("MindMassage", null, false);
            Object.DontDestroyOnLoad(mindMassagePrefab);
            // ten minutes: awake, down to alpha, down to theta with a slow swing, back up
            Set(Add<MindMassage>(mindMassagePrefab), "BrainSyncSequence", new List<BrainSyncSequenceStage>
            {
                new BrainSyncSequenceStage { Intensity = 1, TargetFrequency = 14, LengthInSeconds = 60, TimeToReachTarget = 10, oscillationTime = -1, BaseFrequency = 220 },
                new BrainSyncSequenceStage { Intensity = 1, TargetFrequency = 10, LengthInSeconds = 180, TimeToReachTarget = 120, oscillationTime = -1, BaseFrequency = 200 },
                new BrainSyncSequenceStage { Intensity = 1, TargetFrequency = 6, LengthInSeconds = 300, TimeToReachTarget = 120, oscillationTime = 30, oscillationRange = 2, BaseFrequency = 180 },
                new BrainSyncSequenceStage { Intensity = 0, TargetFrequency = 12, LengthInSeconds = 60, TimeToReachTarget = 60, oscillationTime = -1, BaseFrequency = 200 },
            });
        }
        // Every call returns the same object.
        return mindMassagePrefab;
    }
}
