/*
 * Drives the animator components through a scene built by Effects.Load, advances play time with
 * Play.Wait, and reads back transforms, texture offsets and mesh colours. Each test keeps the
 * references it captures inside the build callback and checks them after fixed waits, so each
 * expected value can be worked out per second of play.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AnimatorTests
{
    /// <summary>
    /// Writes an instance field, public or private, by reflection; GetField gives null for a name
    /// that does not exist, so the call then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    [Fact]
    public void RotatorsAndTextureAnimatorsMoveWithTimeAndWrapTheirOffsets()
    {
        SimpleRotator rotator = null;
        Renderer sky = null;
        Image image = null;
        Effects.Load(() =>
        {
            rotator = Effects.Node("Rotator").AddComponent<SimpleRotator>();
            rotator.rotation = new Vector3(0, 90, 0);
            sky = Effects.Node("Sky").AddComponent<MeshRenderer>();
            sky.material.mainTextureScale = new Vector2(2, 2);
            sky.gameObject.AddComponent<SimpleTextureRotator>().rotation = new Vector2(.1f, -.4f);
            image = Effects.Node("Ui").AddComponent<Image>();
            image.material = new Material();
            image.gameObject.AddComponent<SimpleUiTextureAnimator>().rotation = new Vector2(.75f, 0);
        });

        // After 1 s, a rotation of 90 on y turns the rotator to 90 degrees, and the sky's offset
        // is its rotation times the texture scale of 2, so (.1, -.4) becomes (.2, -.8).
        Play.Wait(1f);
        Assert.Equal(90f, rotator.transform.localEulerAngles.y, 2);
        Assert.Equal(.2f, sky.material.mainTextureOffset.x, 3);
        Assert.Equal(-.8f, sky.material.mainTextureOffset.y, 3);
        Assert.Equal(.75f, image.material.mainTextureOffset.x, 3);

        // After 2 s the offsets wrap by whole units: the sky's y, -1.6 if unwrapped, reads -.6,
        // and the image's x, 1.5 if unwrapped, reads .5.
        Play.Wait(1f);
        Assert.Equal(-.6f, sky.material.mainTextureOffset.y, 3);
        Assert.Equal(.5f, image.material.mainTextureOffset.x, 3);
    }

    [Fact]
    public void WaterSwingsAroundItsStartHeightWithSineEasing()
    {
        SimpleWaterHeightAnimator water = null;
        Effects.Load(() =>
        {
            water = Effects.Node("Water", null, new Vector3(3, 0, 0)).AddComponent<SimpleWaterHeightAnimator>();
            Set(water, "HeightVariance", 2f);
        });

        // down to -1 in half a wave, then up to +1 in a whole one, slow at the turns (a quarter of the
        // way up in time is about an eighth of it in height)
        Play.Wait(.5f);
        Assert.Equal(-1, water.transform.localPosition.y, .01);
        Play.Wait(.25f);
        // Three quarters of a second in, the water is a quarter of the way up. Eased as (1 -
        // cos(π/4)) / 2 of the 2-unit swing, that is about -.71, while a straight line would give
        // -.5, which the range excludes.
        Assert.InRange(water.transform.localPosition.y, -.8f, -.65f);
        Play.Wait(.75f);
        Assert.Equal(1, water.transform.localPosition.y, .01);
        // Only y moves; the start x of 3 is kept.
        Assert.Equal(3f, water.transform.localPosition.x);
    }

    [Fact]
    public void CloudFakerPicksWindWithinItsRangesAgainOnRequest()
    {
        CloudFaker clouds = null;
        Effects.Load(() =>
        {
            GameObject go = Effects.Node("Clouds");
            go.AddComponent<MeshRenderer>();
            clouds = go.AddComponent<CloudFaker>();
        });

        // The second pass checks a fresh pick: the flag set at the end of the first pass must be
        // cleared again by the component within .05 s.
        for (int i = 0; i < 2; i++)
        {
            Play.Wait(.05f);
            Assert.False(clouds.DebugReCalc);
            // Abs because the picked speeds may have either sign.
            Assert.InRange(Mathf.Abs(clouds.GetComponent<SimpleTextureRotator>().speedMultiplier), .0005f, .0015f);
            Assert.InRange(Mathf.Abs(clouds.GetComponent<SimpleRotator>().speed), .025f, .075f);
            Assert.InRange(clouds.GetComponent<Renderer>().material.mainTextureOffset.x, 0f, 1f);
            clouds.DebugReCalc = true;
        }
    }

    [Fact]
    public void ColorSliderCyclesTheSpiralsHues()
    {
        SpiralGenerator spiral = null;
        Effects.Load(() =>
        {
            GameObject go = Effects.Node("Spiral");
            spiral = go.AddComponent<SpiralGenerator>();
            var slider = go.AddComponent<ColorSliderTest>();
            slider.color1Start = new Color(1, 0, 0, .5f);
            slider.color2Start = new Color(0, 0, 1, 1);
            slider.speed1 = .5f;
            slider.speed2 = 0;
        });

        // A speed1 of .5 over 1 s turns the first colour half way round the hue circle, red to
        // cyan, with its .5 alpha kept; a speed2 of 0 leaves blue as it is. The mesh has 201
        // vertex pairs, the first coloured with colorStart and the last with the second colour.
        Play.Wait(1f);
        Color[] colors = spiral.GetComponent<MeshFilter>().sharedMesh.colors;
        Assert.Equal(2 * 201, colors.Length);
        Assert.Equal(new Color(0, 1, 1, .5f), Rounded(spiral.colorStart));
        Assert.Equal(Rounded(spiral.colorStart), Rounded(colors[0]));
        Assert.Equal(new Color(0, 0, 1, 1), Rounded(colors[colors.Length - 1]));
    }

    /// <summary>
    /// Rounds each channel to 3 decimals so colours from float maths compare equal in Assert.Equal.
    /// </summary>
    static Color Rounded(Color c)
    {
        return new Color((float)System.Math.Round(c.r, 3), (float)System.Math.Round(c.g, 3), (float)System.Math.Round(c.b, 3), (float)System.Math.Round(c.a, 3));
    }
}
