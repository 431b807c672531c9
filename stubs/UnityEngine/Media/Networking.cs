// Engine stand-in: WWW and UnityWebRequest (local files are read from disk; http(s) goes through System.Net.Http on a background task).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One fetch: a local file is read at once, a web address on a background task.
    internal sealed class WebFetch
    {
        public volatile bool done;
        public byte[] bytes = new byte[0];
        public string error;
        public long responseCode;
        public float progress;

        static readonly HttpClient s_client = new HttpClient();

        // The same setting as the HTTP replacement's: GAME_SERVER_OVERRIDE (scheme://host:port[/prefix])
        // sends every web address to the local server stand-in, keeping path and query.
        internal const string HostOverrideVariable = "GAME_SERVER_OVERRIDE";

        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string p = url.Substring(5);
                while (p.StartsWith("//")) p = p.Substring(1);
                return Uri.UnescapeDataString(p);
            }
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return null;
            return url;
        }

        internal static string Redirect(string url)
        {
            string over = Environment.GetEnvironmentVariable(HostOverrideVariable);
            Uri u, o;
            if (string.IsNullOrEmpty(over) || !Uri.TryCreate(url, UriKind.Absolute, out u) || !Uri.TryCreate(over.Trim(), UriKind.Absolute, out o)) return url;
            UriBuilder b = new UriBuilder(u) { Scheme = o.Scheme, Host = o.Host, Port = o.Port };
            string prefix = o.AbsolutePath.TrimEnd('/');
            if (prefix.Length > 0) b.Path = prefix + u.AbsolutePath;
            return b.Uri.ToString();
        }

        public WebFetch(string url, Action<WebFetch> onDone)
        {
            string path = LocalPath(url);
            if (path != null)
            {
                try { bytes = File.ReadAllBytes(path); responseCode = 200; }
                catch (Exception e) { error = e.Message; }
                Finish(onDone);
                return;
            }
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage res = await s_client.GetAsync(Redirect(url)).ConfigureAwait(false))
                    {
                        responseCode = (long)res.StatusCode;
                        bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
                catch (Exception e) { error = e.Message; }
                // For a web address this runs on the background task, so done, the callback and
                // the request's operation all finish off the main thread, whereas Unity completes
                // its requests on the main thread.
                Finish(onDone);
            });
        }

        void Finish(Action<WebFetch> onDone)
        {
            progress = 1f;
            done = true;
            if (onDone != null) onDone(this);
        }
    }

    public enum AudioType { AIFF = 2, MPEG = 13, WAV = 20 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebFetch m_fetch;

        public WWW(string url)
        {
            m_fetch = new WebFetch(url, null);
        }

        public bool isDone { get { return m_fetch.done; } }
        public float progress { get { return m_fetch.progress; } }
        public override bool keepWaiting { get { return !m_fetch.done; } }
        public string error { get { return m_fetch.done ? m_fetch.error : null; } }
        public byte[] bytes { get { return m_fetch.done ? m_fetch.bytes : new byte[0]; } }
        public string text { get { return m_fetch.done ? System.Text.Encoding.UTF8.GetString(StripBom(m_fetch.bytes)) : ""; } }

        internal static byte[] StripBom(byte[] b)
        {
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) { byte[] r = new byte[b.Length - 3]; Array.Copy(b, 3, r, 0, r.Length); return r; }
            return b;
        }

        // A blank clip stands for the decoded sound.
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            return m_fetch.done && m_fetch.error == null ? new AudioClip() : null;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data;
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        // The texture has the image's size; its pixels are not decoded.
        public static Texture2D GetContent(UnityWebRequest www)
        {
            DownloadHandlerTexture h = www != null ? www.m_downloadHandler as DownloadHandlerTexture : null;
            if (h == null || h.m_data == null) return null;
            Texture2D t = new Texture2D(2, 2);
            return t.LoadImage(h.m_data) ? t : null;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        sealed class SendOperation : AsyncOperation
        {
            internal void Finish() { Complete(); }
        }

        readonly string m_url;
        internal DownloadHandler m_downloadHandler;
        volatile WebFetch m_fetch;

        UnityWebRequest(string url) { m_url = url; }

        // A system or network failure (an HTTP error answer is not one).
        public bool isError { get { WebFetch f = m_fetch; return f != null && f.done && f.error != null && f.responseCode == 0; } }

        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { m_downloadHandler = new DownloadHandlerTexture() }; }

        public AsyncOperation Send()
        {
            SendOperation op = new SendOperation();
            m_fetch = new WebFetch(m_url, f =>
            {
                if (m_downloadHandler != null) m_downloadHandler.m_data = f.bytes;
                op.Finish();
            });
            return op;
        }

        /// <summary>
        /// Does nothing here, and a running fetch goes on; Unity's UnityWebRequest.Dispose aborts
        /// the request and frees its native resources.
        /// </summary>
        public void Dispose() { }
    }
}
