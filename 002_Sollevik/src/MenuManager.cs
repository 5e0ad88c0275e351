/*
 * Runs the in-session VR menu. The menu opens when any VR input or Escape is released, fades a
 * CanvasGroup in and out with DOTween, and places itself in front of the camera each time it
 * opens. Opening and closing set isMenuTransitioning, and Update ignores input until the tween's
 * completion callback clears it. A realign mode dims the menu, passes taps to Update and ends on a
 * later input, switching the spiral between locked and realigned through FxPositionManager. Start
 * may instead switch the whole menu off and leave Escape to QuitSessionOnEscape.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public bool ShouldDrawReticle;
    public Staredown GazerObject;

    public float FadeTimeSeconds = 0.5f;

    private bool isMenuOpen = false;
    /// <summary>
    /// Filled lazily by getCanvasGroupForFading.
    /// </summary>
    private CanvasGroup menuFadingCanvasGroup;
    /// <summary>
    /// True while a fade tween runs; Update ignores all input then.
    /// </summary>
    private bool isMenuTransitioning = false;
    private TorradorVrManager vrManager;

    public GameObject MenuGameObject;

    [SerializeField]
    private GameObject GazerPrefab;

    [SerializeField]
    private VrUGuiToggle LockSpiralToHeadToggle;

    [SerializeField]
    private VrUGuiButton RealignButton;

    [SerializeField]
    private GameObject TapToSetText;

    /// <summary>
    /// While true, an input released after realignSafetyTimer drops below zero ends realign mode.
    /// </summary>
    private bool isRealigning = false;
    private float realignSafetyTimer;
    /// <summary>
    /// Example: with 1 second, input released within the first second after StartRealign is
    /// ignored, so realign cannot end right away.
    /// </summary>
    private float realignSafetyTime = 1f;

    [SerializeField]
    ParticleSystem SpecialHookEffect;

	/// <summary>
	/// The menu's world-space offset from the main camera, recorded once in Start and reapplied in
	/// the camera's frame by RepositionInFront.
	/// </summary>
	Vector3 positionOffset;

    // Start is called before the first frame update
    void Start()
    {
		DOTween.Init();
	    Camera cam = Camera.main;
	    var myTransform = transform;
	    var camTransform = cam.transform;
	    positionOffset = myTransform.position - camTransform.position;
		
        GeneralManager generalManager = GameObject.FindObjectOfType<GeneralManager>();      
        QuitSessionOnEscape quitSessionOnEscape = GameObject.FindObjectOfType<QuitSessionOnEscape>();
        // With the no-menu override set, the menu is switched off and QuitSessionOnEscape checks
        // Escape itself. Otherwise its own check is turned off so Escape reaches this menu.
        if (generalManager != null && generalManager.overrideIsSet && generalManager.overrideNoMenu)
        {
            gameObject.SetActive(false);

            quitSessionOnEscape.checkInput = true;
            return;
        } else
        {
            quitSessionOnEscape.checkInput = false;
        }
        
        if (GazerObject == null)
        {
            GazerObject = GameObject.FindObjectOfType<Staredown>();
        }

        if (GazerObject != null)
        {
            GazerObject.SetActive(false);
        }

        // The Cardboard trigger is subscribed only when a CardboardMagnetSensor sits on this
        // object. OnDestroy unsubscribes in every case, which is harmless for a handler that was
        // never added.
        if (GetComponent<CardboardMagnetSensor>() != null)
        {
            CardboardMagnetSensor.OnCardboardTrigger += OnCardBoardTrigger;
        }

        int defaultLock = 0;
        // Any stored value above 0 turns the toggle on; with nothing stored, the default 0 leaves
        // it off.
        int lockSetting = PlayerPrefs.GetInt(SettingsUiManager.lockSpiralToHeadPrefString, defaultLock);
        LockSpiralToHeadToggle.IsOn = lockSetting > 0;
        var vrManager = GameObject.FindObjectOfType<TorradorVrManager>();
        if (vrManager && vrManager.CurrentVrPlatform == TorradorVrManager.VrPlatform.DAYDREAM)
        {
            //Hide this button on Daydream b/c it doesn't really do anything.
            LockSpiralToHeadToggle.transform.parent.gameObject.SetActive(false);
        }

        // Falls back to the object tagged Spiral-Lock-Hook when no effect is assigned in the
        // inspector.
        if (!SpecialHookEffect)
        {
            SpecialHookEffect = GameObject.FindGameObjectWithTag("Spiral-Lock-Hook").GetComponent<ParticleSystem>();
        }

        // Puts the menu into its closed state at start: object inactive, gazer hidden, flags
        // cleared.
        OnMenuClosed();
    }

    private void OnEnable()
    {
        if (GazerObject != null)
        {
            GazerObject.SetActive(false);
        }

        // Cached for GetInputUp and fetched again on every enable.
        vrManager = GameObject.FindObjectOfType<TorradorVrManager>();
    }

    private void OnDestroy()
    {
        CardboardMagnetSensor.OnCardboardTrigger -= OnCardBoardTrigger;
    }

    void OnCardBoardTrigger()
    {
        if (!isMenuOpen)
        {
            OpenMenu();
        }
    }

    void Update()
    {
        // The safety timer counts down only while realigning, and it goes on going negative until
        // it is reset.
        if (isRealigning)
        {
            realignSafetyTimer -= Time.deltaTime;
        }

        if (isMenuTransitioning)
        {
            return;
        }

        // Checks run in this order. A closed menu opens on either input. An open menu in realign
        // mode finishes realign once the safety timer has run out. Otherwise only Escape closes
        // it, so VR input on an open menu does nothing here.
        if (GetInputUp() || Input.GetKeyUp(KeyCode.Escape))
        {
            if (!isMenuOpen)
            {
                OpenMenu();
            }
            else if (isRealigning && realignSafetyTimer < 0)
            {
                FinishRealign();
            }
            else if (Input.GetKeyUp(KeyCode.Escape))
            {
                CloseMenu();
            }
        }
    }

    private bool GetInputUp()
    {
        // Without a TorradorVrManager, only Escape can open the menu.
        if (!vrManager)
        {
            return false;
        }
        return vrManager.GetInput(TorradorVrManager.UnifiedInput.ANY);
    }


    /// <summary>
    /// The menu object is activated right after the tween starts, so the fade to alpha 1 is
    /// visible. Input stays ignored until OnMenuOpened.
    /// </summary>
    private void OpenMenu()
    {
        isMenuTransitioning = true;
        RepositionInFront();

        var fadingGroup = getCanvasGroupForFading();
        DOTween.To(() => { return fadingGroup.alpha; },
            (alpha) => { fadingGroup.alpha = alpha; },
            1, FadeTimeSeconds).OnComplete(OnMenuOpened);

        MenuGameObject.SetActive(true);
    }

    /// <summary>
    /// Parents the menu to the camera to apply positionOffset in the camera's local frame, then
    /// unparents it keeping the world pose and zeroes the roll. Example: an offset of (0, 0, 2)
    /// puts the menu 2 units along the camera's current forward, upright even with a tilted head.
    /// </summary>
    void RepositionInFront()
    {
	    Camera cam = Camera.main;
	    var myTransform = transform;
	    var camTransform = cam.transform;
	    myTransform.parent = camTransform;
	    myTransform.localEulerAngles = Vector3.zero;
	    myTransform.localPosition = positionOffset;
	    myTransform.parent = null;
	    Vector3 newRotation = myTransform.eulerAngles;
	    newRotation.z = 0;
	    myTransform.eulerAngles = newRotation;
    }

    private void OnMenuOpened()
    {
        isMenuTransitioning = false;

        var fadingGroup = getCanvasGroupForFading();
        // Raycasts are enabled only after the fade completes, so the buttons cannot be hit while
        // half-faded.
        fadingGroup.blocksRaycasts = true;
        if (GazerObject != null)
        {
            GazerObject.SetActive(true);
        }
        isMenuOpen = true;
        GameObject.FindObjectOfType<TorradorVrManager>().ShowControllers(true);
    }

    public void CloseMenu()
    {
        isMenuTransitioning = true;

        var fadingGroup = getCanvasGroupForFading();
        // Raycasts are cut at once, so nothing can be clicked during the fade-out.
        fadingGroup.blocksRaycasts = false;
        DOTween.To(() => { return fadingGroup.alpha; },
            (alpha) => { fadingGroup.alpha = alpha; },
            0, FadeTimeSeconds).OnComplete(OnMenuClosed);

        if (GazerObject != null)
        {
            GazerObject.SetActive(false);
        }

        GameObject.FindObjectOfType<TorradorVrManager>().ShowControllers(false);
    }

    /// <summary>
    /// Start also uses this to set the initial state. The alpha is left as it is.
    /// </summary>
    private void OnMenuClosed()
    {
        isMenuTransitioning = false;
        if (GazerObject != null)
        {
            GazerObject.SetActive(false);
        }

        MenuGameObject.SetActive(false);
        isMenuOpen = false;
    }

    private CanvasGroup getCanvasGroupForFading()
    {
        if (menuFadingCanvasGroup == null)
        {
            // includeInactive is true because OpenMenu calls this before
            // MenuGameObject.SetActive(true), while the menu may still be inactive.
            menuFadingCanvasGroup = MenuGameObject.GetComponentInChildren<CanvasGroup>(true);
        }

        return menuFadingCanvasGroup;
    }

    /// <summary>
    /// With the toggle on, the spiral is locked to the head. With it off, the spiral is realigned
    /// once and the Realign button is shown.
    /// </summary>
    public void UpdateLock()
    {
        FxPositionManager positionManager = GameObject.FindObjectOfType<FxPositionManager>();

        if (LockSpiralToHeadToggle.IsOn)
        {
            positionManager.LockSpiralToHead();
        }
        else
        {
            positionManager.RealignSpiralToHead();
        }

        RealignButton.gameObject.SetActive(!LockSpiralToHeadToggle.IsOn);
    }

    /// <summary>
    /// Dims the menu to 25% and blocks raycasts so the next tap reaches Update instead of a button.
    /// The spiral follows the head until FinishRealign.
    /// </summary>
    public void StartRealign()
    {
        var fadingGroup = getCanvasGroupForFading();
        fadingGroup.blocksRaycasts = false;
        fadingGroup.alpha = .25f;

        TapToSetText.SetActive(true);
        isRealigning = true;
        realignSafetyTimer = realignSafetyTime;
        GameObject.FindObjectOfType<FxPositionManager>().LockSpiralToHead();
        SpecialHookEffect.Play();
    }

    private void FinishRealign()
    {
        Debug.Log("FinishRealign...");

        var fadingGroup = getCanvasGroupForFading();
        fadingGroup.blocksRaycasts = true;
        fadingGroup.alpha = 1;

        TapToSetText.SetActive(false);
        isRealigning = false;
        realignSafetyTimer = realignSafetyTime;
        GameObject.FindObjectOfType<FxPositionManager>().RealignSpiralToHead();
        // StopEmitting lets particles already alive play out instead of clearing them.
        SpecialHookEffect.Stop(true, ParticleSystemStopBehavior.StopEmitting);
    }

    /// <summary>
    /// Dims and disables the menu before asking QuitSessionOnEscape to leave the session. Without
    /// one in the scene, nothing else happens.
    /// </summary>
    public void OnClickQuit()
    {
        var fadingGroup = getCanvasGroupForFading();
        fadingGroup.blocksRaycasts = false;
        fadingGroup.alpha = .25f;

        QuitSessionOnEscape quitSessionOnEscape = GameObject.FindObjectOfType<QuitSessionOnEscape>();
        if (quitSessionOnEscape)
        {
            quitSessionOnEscape.ExitSession();
        }
    }

    public void OnClickNextSpiral()
    {
        SpiralChanger sc = GameObject.FindObjectOfType<SpiralChanger>();
        sc.NextSpiral();
    }
    public void OnClickPrevSpiral()
    {
        SpiralChanger sc = GameObject.FindObjectOfType<SpiralChanger>();
        sc.PreviousSpiral();
    }
}
