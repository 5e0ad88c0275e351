// Stand-in for UnityEngine.WWW: the older download class, a yield instruction that waits until the
// bytes of the URL (local path, file:// or http(s)://) are in or the download failed.
using System;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            Task.Run(() =>
            {
                try
                {
                    data = UnityWebRequest.Read(url, 0, out failure);
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public bool isDone => done;

        public byte[] bytes => done ? data : new byte[0];

        public string error => done ? failure : null;

        public override bool keepWaiting => !done;

        public void Dispose() { }
    }
}
