// Stand-in for UnityEngine.Analytics.Analytics: the switch of the engine's analytics; nothing is sent.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; }
    }
}
