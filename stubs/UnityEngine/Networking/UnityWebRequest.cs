// Stand-in for UnityEngine.Networking's UnityWebRequest and download handlers: GET of a local path,
// a file:// URL or an http(s):// URL, done on a worker thread; the request's operation is done when
// the answer (or the error) is in.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; private set; }

        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);

        internal virtual void Receive(byte[] bytes) { data = bytes; }

        /// <summary>
        /// Does nothing in this stub; in Unity, Dispose frees the handler's native memory.
        /// </summary>
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string url) { this.url = url; }

        public string url { get; }

        public DownloadHandler downloadHandler { get; set; }

        public int timeout { get; set; }

        public string error { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>
        /// Can be called again on a request already sent, which starts a second fetch; Unity throws
        /// an InvalidOperationException on a second send.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task.Run(() =>
            {
                try { Fetch(); }
                catch (Exception e) { Fail(e.Message, true); }
                op.Finish();
            });
            return op;
        }

        void Fail(string message, bool network)
        {
            error = message;
            isNetworkError = network;
            isHttpError = !network;
        }

        void Fetch()
        {
            byte[] bytes = Read(url, timeout, out string httpError);
            if (httpError != null) Fail(httpError, false);
            downloadHandler?.Receive(bytes);
        }

        // the bytes at a local path, file:// or http(s):// URL; an HTTP status of 400 or more is an error
        internal static byte[] Read(string url, int timeoutSeconds, out string httpError)
        {
            httpError = null;
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(new Uri(url).LocalPath) : url;
                if (!File.Exists(path)) throw new IOException("Cannot connect to destination host");
                return File.ReadAllBytes(path);
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (timeoutSeconds > 0) request.Timeout = timeoutSeconds * 1000;
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse()) return ReadBody(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                byte[] body = ReadBody(response);
                httpError = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
                return body;
            }
        }

        static byte[] ReadBody(HttpWebResponse response)
        {
            using (var ms = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Dispose frees the request's native resources, and
        /// the request can't be used after it.
        /// </summary>
        public void Dispose() { }
    }
}
