// Stand-in for UnityEngine.XR.XRDevice and XRSettings: no headset is present here.
namespace UnityEngine.XR
{
    public static class XRDevice
    {
        public static bool isPresent => false;

        public static string model => "";
    }

    public static class XRSettings
    {
        public static bool enabled { get; set; }
    }
}
