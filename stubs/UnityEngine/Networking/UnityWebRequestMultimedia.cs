// Stand-in for UnityEngine.Networking.UnityWebRequestMultimedia: a GET whose answer is decoded into
// an AudioClip (DownloadHandlerAudioClip).
namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }
}
