// Stand-in for UnityEngine.AudioType: the formats a clip can be loaded from.
namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21
    }
}
