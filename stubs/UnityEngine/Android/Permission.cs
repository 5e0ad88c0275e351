// Stand-in for UnityEngine.Android.Permission: Android's runtime permissions (not on this platform;
// the code asks only in its Android build).
namespace UnityEngine.Android
{
    public struct Permission
    {
        public const string ExternalStorageRead = "android.permission.READ_EXTERNAL_STORAGE";

        public static bool HasUserAuthorizedPermission(string permission) { return false; }
    }
}
