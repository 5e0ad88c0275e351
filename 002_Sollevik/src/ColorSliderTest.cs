/*
 * Cycles the start and end colours of the sibling SpiralGenerator around the hue wheel.
 * Saturation, value and alpha stay as in the two inspector colours, and hue advances at speed1 and
 * speed2 per second.
 */
using UnityEngine;

public class ColorSliderTest : MonoBehaviour
{
    Color tempColor1;
    Color tempColor2;

    public Color color1Start;
    public Color color2Start;

    Vector3 color1HSV;
    Vector3 color2HSV;

    float hue1;
    float hue2;

    public float speed1 = 1f;
    public float speed2 = 1f;

    SpiralGenerator spiral;

    private void Start()
    {
        spiral = GetComponent<SpiralGenerator>();

        // The HSV breakdown is done once, so later edits to the start colours in the inspector
        // affect only their alpha.
        Color.RGBToHSV(color1Start, out color1HSV.x, out color1HSV.y, out color1HSV.z);
        Color.RGBToHSV(color2Start, out color2HSV.x, out color2HSV.y, out color2HSV.z);

        hue1 = color1HSV.x;
        hue2 = color2HSV.x;
    }

    private void Update()
    {
        // shift the hue of the start color
        hue1 += speed1 * Time.deltaTime;
        hue1 = WrapHue(hue1);
        tempColor1 = Color.HSVToRGB(hue1, color1HSV.y, color1HSV.z);
        tempColor1.a = color1Start.a;
        spiral.colorStart = tempColor1;

        // shift the hue of the end color
        hue2 += speed2 * Time.deltaTime;
        hue2 = WrapHue(hue2);
        tempColor2 = Color.HSVToRGB(hue2, color2HSV.y, color2HSV.z);
        tempColor2.a = color2Start.a;
        spiral.colorEnd = tempColor2;
    }

    // keep the hue within 0..1
    private float WrapHue(float f)
    {
        // Folds any hue back into range, for example 1.3 becomes 0.3 and -0.2 becomes 0.8.
        // Negative speeds therefore run the wheel backwards.
        if (f > 1f)
        {
            while (f > 1f)
                f -= 1f;
        }
        else if (f < 0f)
        {
            while (f < 0f)
                f += 1f;
        }
        return f;
    }
}
