// Stand-in for the analytics service's client: events are logged instead of sent.
using UnityEngine;
using UnityEngine.Analytics;

public static class TrackingManager
{
    public static void TrackStart()
    {
        if (Analytics.enabled) Debug.Log("analytics: app start");
    }
}
