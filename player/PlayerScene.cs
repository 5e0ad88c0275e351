// The session scenes. `player` plays the session that the hub hands on through CustomSession, or the
// session file named as the scene's argument; `journey` is a hard-coded session: its script is set on
// the presenter, it locks the effects to the head and changes spirals by itself. Both hold the session
// manager with its turntable, the hypno script, the text and picture subliminals, the effects under the
// spiral changer, mind sync with its tone and strobe, the in-session menu and the camera rig.
using System.IO;
using Crosstales.DJ;
using Sollevik.DreamStarGen;
using Sollevik.FraktalGen;
using Sollevik.OrnamentGenerator;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // GeneralManager.currentScenePrefKey: where the user's choice of spiral is kept
    const string SpiralPrefKey = "SpiralStyle";

    static void Player()
    {
        SessionScene();
        // started on its own with a session file: the file goes the way the hub's Play button sends it
        if (Program.SceneArgs.Length > 0 && Object.FindObjectOfType<CustomSession>() == null)
        {
            Add<CustomSession>(Node("CustomSession")).sessionfile = Path.GetFullPath(Program.SceneArgs[0]);
        }
    }

    static void Journey()
    {
        SessionManager session = SessionScene();
        Set(session, "OverrideForHardCodedSession", true);
        Set(session.HypnoScript, "HardCodedScript", "0 | 3 | Welcome to the spiral journey\n4 | 3 | Follow the turning light\n8 | 3 | Breathe slowly");
        BrainSyncDown sync = session.MindSyncManager;
        Set(sync, "useBinauralBeats", true);
        Set(sync, "useSlowStrobe", true);
        sync.StartingFrequency = 12;
        sync.TargetFrequency = 8;
        sync.TimeToReachTarget = 5;
        sync.WakeUpTime = 2;
        Set(Add<AttractModeManager>(Node("AttractModeManager")), "spiralChanger", session.SpiralChanger);
        Add<LockEffects>(Node("LockEffects")).positionManager = session.SpiralChanger.GetComponent<FxPositionManager>();
    }

    static SessionManager SessionScene()
    {
        // the hub carries its GeneralManager over; a session scene started on its own has its own
        if (Object.FindObjectOfType<GeneralManager>() == null)
        {
            Add<GeneralManager>(Node("GeneralManager")).currentScenePrefKey = SpiralPrefKey;
        }
        Add<TorradorVrManager>(Node("TorradorVrManager"));

        // the camera rig, placed at the start where the scene's camera configuration is
        GameObject rig = Node("PlayerRig");
        Set(Add<TorradorSceneManager>(Node("TorradorSceneManager")), "Player", rig);
        GameObject head = Node("MainCamera", rig);
        head.tag = "MainCamera";
        Add<Camera>(head);
        foreach (SingleEyeCamera.Eye eye in new[] { SingleEyeCamera.Eye.Left, SingleEyeCamera.Eye.Right })
        {
            GameObject eyeCamera = Node(eye + "Eye", head);
            Add<Camera>(eyeCamera);
            Add<SingleEyeCamera>(eyeCamera).RenderOnlyToEye = eye;
        }
        GameObject controller = Node("Controller", rig);
        VrHandRepresentation hand = Add<VrHandRepresentation>(controller);
        foreach (string remote in new[] { "OculusGoRemoteRoot", "GearVrRemoteRoot", "DaydreamRemoteRoot", "FallbackRemoteRoot" })
        {
            Set(hand, remote, Node(remote, controller, false));
        }
        GameObject cameraConfig = Node("CameraConfig");
        cameraConfig.transform.position = new Vector3(0, 1.2f, 0);
        Add<Camera>(cameraConfig).clearFlags = CameraClearFlags.SolidColor;
        Set(Add<TorradorCameraConfig>(cameraConfig), "nonVrDependentFov", 100f);
        GameObject gazer = Node("Staredown");
        Set(Add<Staredown>(gazer), "Reticle", Node("Reticle", gazer));
        Add<FixPositionToObject>(gazer).TargetTransform = head.transform;

        // the effects, one shown at a time, in front of the player
        GameObject effects = Node("Effects");
        effects.transform.position = new Vector3(0, 1.2f, 4);
        SpiralChanger spirals = Add<SpiralChanger>(effects);
        Add<FxPositionManager>(effects).FxRootObject = effects;
        Effect("Spiral", effects, true).AddComponent<SpiralGenerator>();
        GameObject star = Effect("DreamStar", effects, false);
        star.AddComponent<DreamStarGenerator_Mixer>().Radius = 2;
        star.AddComponent<Sollevik.DreamStarGen.Algorithms.Circle>();
        star.AddComponent<Sollevik.DreamStarGen.Algorithms.Crazy>().Impact = 0.5f;
        Mesh quad = null;
        MeshGenerators.GenerateLine(ref quad, new Vector3(0, -0.5f, 0), new Vector3(0, 0.5f, 0), 0.5f);
        FraktalGenerator fraktal = Effect("Fraktal", effects, false).AddComponent<FraktalGenerator>();
        GameObject pattern = Node("Pattern", fraktal.gameObject);
        pattern.AddComponent<MeshFilter>().sharedMesh = quad;
        foreach (Vector3 branch in new[] { new Vector3(1, 1, 0), new Vector3(-1, 1, 0), new Vector3(0, 1, 1) })
        {
            Transform child = Node("Branch", pattern).transform;
            child.localPosition = branch;
            child.localScale = Vector3.one * 0.5f;
        }
        fraktal.FraktalPattern = pattern.transform;
        FraktalGrowing growing = fraktal.gameObject.AddComponent<FraktalGrowing>();
        growing.generator = fraktal;
        growing.combiner = fraktal.GetComponent<Sollevik.Core.LMS.LargeMeshCombiner>();
        growing.PlayOnAwake = true;
        growing.GrowthCycle = 0.1f;
        OrnamentCrystal ornament = Effect("Ornament", effects, false).AddComponent<OrnamentCrystal>();
        ornament.BasicShape = quad;
        ornament.MeshCount = 24;
        ornament.Algorithms = new[] { ornament.gameObject.AddComponent<Sollevik.OrnamentGenerator.Algorithm.Circle>() };
        ornament.gameObject.AddComponent<OrnamentUpdater>().ornament = ornament;
        GameObject clouds = Effect("Clouds", effects, false);
        Add<MeshRenderer>(clouds);
        Add<CloudFaker>(clouds).GetComponent<SimpleTextureRotator>().rotation = new Vector2(1, 0);

        // mind sync: the tone (its source starts when StartNow turns it on) and the strobe's images
        GameObject syncRoot = Node("BrainSyncDown");
        BrainSyncDown sync = Add<BrainSyncDown>(syncRoot);
        GameObject tone = Node("Tone", syncRoot, false);
        Add<AudioSource>(tone);
        Set(sync, "binauralEmitter", Add<Sinus>(tone));
        GameObject strobe = Node("Strobe", syncRoot);
        BlinkManager blinker = Add<BlinkManager>(strobe);
        Set(sync, "blinker", blinker);
        blinker.alphaOn = 0.3f;
        blinker.startFrequency = 10;
        blinker.LeftImage2D = Add<Image>(Node("LeftImage2D", strobe));
        blinker.RightImage2D = Add<Image>(Node("RightImage2D", strobe));
        blinker.LeftImageStereo = Add<Image>(Node("LeftImageStereo", strobe));
        blinker.RightImageStereo = Add<Image>(Node("RightImageStereo", strobe));

        GameObject canvas = Node("Canvas");
        HypnoScriptPresenter script = Add<HypnoScriptPresenter>(Node("HypnoScript", canvas));
        Set(script, "ScriptText", Label("Text", script.gameObject));
        TextSubliminalsManager texts = Add<TextSubliminalsManager>(Node("TextSubliminals", canvas, false));
        Set(texts, "SubliminalText", Label("Text", texts.gameObject));
        PictureSubliminalManager pictures = Add<PictureSubliminalManager>(Node("PictureSubliminals", canvas, false));
        Image picture = Add<Image>(Node("Image", pictures.gameObject));
        picture.color = new Color(1, 1, 1, 0);
        Set(pictures, "SubliminalImage", picture);

        SessionManager session = Add<SessionManager>(Node("SessionManager"));
        Set(session, "_turntable", Add<Turntable>(Node("Turntable")));
        session.HypnoScript = script;
        session.TextSubliminalsManager = texts;
        session.PictureSubliminalManager = pictures;
        session.SpiralChanger = spirals;
        session.MindSyncManager = sync;

        // the in-session menu, closed (transparent) at the start
        GameObject menuRoot = Node("Menu");
        menuRoot.transform.position = new Vector3(0, 1.2f, 1.5f);
        MenuManager menu = Add<MenuManager>(menuRoot);
        GameObject panel = Node("Panel", menuRoot);
        Add<CanvasGroup>(panel).alpha = 0;
        menu.MenuGameObject = panel;
        Set(menu, "LockSpiralToHeadToggle", VrToggle("Toggle_LockSpiral", Node("LockSpiralRow", panel), "Lock the spiral to the head", menu.UpdateLock));
        Set(menu, "RealignButton", VrButton("RealignButton", panel, "Realign", menu.StartRealign).GetComponent<VrUGuiButton>());
        GameObject tapToSet = Label("TapToSetText", panel, "Look where the spiral belongs and press the button").gameObject;
        tapToSet.SetActive(false);
        Set(menu, "TapToSetText", tapToSet);
        VrButton("NextSpiralButton", panel, "Next spiral", menu.OnClickNextSpiral);
        VrButton("PreviousSpiralButton", panel, "Previous spiral", menu.OnClickPrevSpiral);
        VrButton("QuitButton", panel, "Quit", menu.OnClickQuit);
        VrButton("CloseButton", panel, "Close", menu.CloseMenu);
        GameObject hook = Node("SpiralLockHook", head);
        hook.tag = "Spiral-Lock-Hook";
        Set(menu, "SpecialHookEffect", Add<ParticleSystem>(hook));
        Add<QuitSessionOnEscape>(Node("QuitSessionOnEscape"));
        return session;
    }

    // an effect under the spiral changer, turning slowly
    static GameObject Effect(string name, GameObject parent, bool active)
    {
        GameObject effect = Node(name, parent, active);
        Add<SimpleRotator>(effect).rotation = new Vector3(0, 0, 20);
        return effect;
    }
}
