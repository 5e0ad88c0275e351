/*
 * Strobes a left and a right overlay image by switching each one's alpha between an on and an off
 * level. It uses the stereo pair when an XR device is present and the 2D pair otherwise. When
 * Frequency exceeds the target frame rate, Update samples a sine of an accumulating phase;
 * otherwise it toggles on a countdown timer. The two images alternate unless syncLeftRight is set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;

public class BlinkManager: MonoBehaviour {

    private float twoDeeIntensityAmplifier = 2.5f;
    public bool TurnedOn = false;

    double timer;
    double newStrobeMethodTimer;
    double toggleTime;
    double _frequency;
    [SerializeField] private bool newStrobeMethod = true;

    public float Intensity;
    public float startFrequency;
    public float alphaOn;
    public float alphaOff;

    public double Frequency {
        get { return _frequency; }
        set {
            // Clamped to at least 0.001 so 1/_frequency stays finite; e.g. 10 gives a toggleTime
            // of 0.1 seconds between toggles.
            _frequency = 0.001 > value ? 0.001 : value;
            toggleTime = 1.0 / _frequency;
        }
    }

    public Image LeftImage2D;
    public Image RightImage2D;
    public Image LeftImageStereo;
    public Image RightImageStereo;

    private Image LeftImage;
    private Image RightImage;

    private bool leftOn = false;

    public bool syncLeftRight = false;

	void Start () {
        SetupImages();
        Frequency = startFrequency;
        if (XRSettings.enabled)
        {
            twoDeeIntensityAmplifier = 1.0f;
        }
	}

	void SetupImages() {
        if(XRDevice.isPresent) {
            LeftImageStereo.gameObject.SetActive(true);
            RightImageStereo.gameObject.SetActive(true);
            LeftImage = LeftImageStereo;
            RightImage = RightImageStereo;
            LeftImage2D.gameObject.SetActive(false);
            RightImage2D.gameObject.SetActive(false);
        } else {
            LeftImage2D.gameObject.SetActive(true);
            RightImage2D.gameObject.SetActive(true);
            LeftImage = LeftImage2D;
            RightImage = RightImage2D;
            LeftImageStereo.gameObject.SetActive(false);
            RightImageStereo.gameObject.SetActive(false);
        }

        ShowImage(LeftImage, false);
        ShowImage(RightImage, false);
	}

    public void SetTurnedOn(bool value) {
        TurnedOn = value;
        // Turning off sets both images to the off alpha at once, because Update returns early and
        // would otherwise leave the last state showing.
        if(!TurnedOn) {
            ShowImage(LeftImage, false);
            ShowImage(RightImage, false);
        }
    }
	
	void Update () {
        if(!TurnedOn) return;

        // Frequency higher than frame rate => sine of accumulated timer
        if (Frequency > Application.targetFrameRate) {
            // The timer grows by Frequency per second, and the sine's sign flips each whole unit,
            // so the images flip Frequency times a second; it wraps by the sine's period of 2.
            newStrobeMethodTimer += Frequency * Time.deltaTime;            
            while(newStrobeMethodTimer > 2.0) {
                newStrobeMethodTimer -= 2.0;
            }
            
            float strobe = Mathf.Sin((float)(Mathf.PI * newStrobeMethodTimer));
            ShowImage(LeftImage, strobe > 0f);
            // With syncLeftRight false the right image uses the opposite test, so exactly one of
            // the two shows at a time.
            ShowImage(RightImage, syncLeftRight ? strobe>0f : strobe <= 0f);
        }
        // Frequency not higher than frame rate => toggle on a timer
        else {
            timer -= Time.deltaTime;
            // A loop rather than a single check catches up when one frame spans several intervals;
            // e.g. timer 0.02 minus a 0.25 s frame gives three toggles at toggleTime 0.1.
            while(timer < 0.0) {
                timer += toggleTime;
                ToggleBlink();
            }
        }
    }

    private void ToggleBlink() {
        // Shows left by the current flag, then flips it, so calls alternate; the first call shows
        // left off and right on.
        ShowImage(LeftImage, leftOn);
        ShowImage(RightImage, syncLeftRight ? leftOn : !leftOn);
        leftOn = !leftOn;
    }

    private void ShowImage(Image image, bool shouldShow) {
        Color c = image.color;
        // The on alpha is capped at 1; e.g. Intensity 0.5, alphaOn 0.6 and amplifier 2.5 give
        // 0.75, while off uses alphaOff uncapped.
        c.a = shouldShow ? Mathf.Min(1.0f, Intensity*alphaOn*twoDeeIntensityAmplifier) : alphaOff;
        image.color = c;
    }

    private void SetImageAlpha(Image image, float alpha) {
        Color c = image.color;
        c.a = Mathf.Min(1.0f,alpha*Intensity*alphaOn*twoDeeIntensityAmplifier);
        image.color = c;
    }
}
