using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flashes subliminals one after the other, in turn: after Interval seconds the next one fades in to
/// MaxOpacity over FadeInTime, stays for a time between StayMin and StayMax, and fades out over
/// FadeOutTime, at a scale between ScaleMin and ScaleMax. The base of the text and picture managers.
/// </summary>
public abstract class SubliminalFlasher : MonoBehaviour
{
    [SerializeField]
    private Session.SubliminalSettings settings = new Session.SubliminalSettings
    {
        StayMin = 0.1f, StayMax = 0.3f, ScaleMin = 1f, ScaleMax = 1.5f,
        FadeInTime = 0.1f, FadeOutTime = 0.1f, MaxOpacity = 0.5f, Interval = 4f
    };

    private float timer = 0;
    private bool flashing = false;
    private float stayTime;
    private int next = 0;

    protected abstract Graphic Target { get; }
    protected abstract int Count { get; }
    //shows the subliminal at that index, or none for -1
    protected abstract void ShowItem(int index);

    public void SetSubliminalSettings(Session.SubliminalSettings subliminalSettings)
    {
        settings = subliminalSettings;
    }

    void Update()
    {
        if (Count == 0)
            return;

        timer += Time.deltaTime;
        float flashTime = timer - settings.Interval;
        if (flashTime < 0)
            return;

        if (!flashing)
        {
            flashing = true;
            stayTime = Random.Range(settings.StayMin, settings.StayMax);
            Target.transform.localScale = Vector3.one * Random.Range(settings.ScaleMin, settings.ScaleMax);
            next %= Count;
            ShowItem(next++);
        }

        float opacity = 1;
        if (flashTime < settings.FadeInTime)
        {
            opacity = flashTime / settings.FadeInTime;
        }
        else if (flashTime >= settings.FadeInTime + stayTime + settings.FadeOutTime)
        {
            //done: the interval to the next one starts now
            flashing = false;
            timer = flashTime - (settings.FadeInTime + stayTime + settings.FadeOutTime);
            opacity = 0;
            ShowItem(-1);
        }
        else if (flashTime > settings.FadeInTime + stayTime)
        {
            opacity = 1 - (flashTime - settings.FadeInTime - stayTime) / settings.FadeOutTime;
        }

        Color c = Target.color;
        c.a = opacity * settings.MaxOpacity;
        Target.color = c;
    }
}
