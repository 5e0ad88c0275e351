/*
 * Model side of the binding pair: it holds at most one observing view and forwards each keyed
 * value to that view's UpdateValue overload of the same type. register stores the view and
 * immediately calls UpdateAllValues, so subclasses must push every bound key from there.
 * UpdateValue calls made before registration are dropped silently.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class DatabindingViewModelBehavior: MonoBehaviour
{
    protected DatabindingViewBehavior _observingViewBehavior;

    public abstract void UpdateAllValues();

    protected void UpdateValue(string key, string value) {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, int value)
    {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, float value)
    {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }

    protected void UpdateValue(string key, bool value)
    {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }
    protected void UpdateValue(string key, Sprite value)
    {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }
    protected void UpdateValue(string key, List<object> value)
    {
        if (_observingViewBehavior == null)
        {
            return;
        }
        _observingViewBehavior.UpdateValue(key, value);
    }
    /// <summary>
    /// A later call replaces the stored view, so only the most recently registered view receives
    /// updates.
    /// </summary>
    public void register(DatabindingViewBehavior observingViewBehavior)
    {
        _observingViewBehavior = observingViewBehavior;
        UpdateAllValues();
    }
}
