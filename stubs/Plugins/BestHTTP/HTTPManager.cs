// Plug-in replacement for BestHTTP: the request manager (one HttpClient, GAME_SERVER_OVERRIDE, main-thread delivery of results).
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

    /// <summary>
    /// Only four methods are defined here, while BestHTTP's enum also names others such as Head,
    /// Patch and Options.
    /// </summary>
    public enum HTTPMethods
    {
        Get, Post, Put, Delete
    }

    public enum HTTPRequestStates
    {
        Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut
    }

    public static class HTTPManager
    {
        static readonly object s_lock = new object();
        static HttpClient s_client;
        static CancellationTokenSource s_closeAll = new CancellationTokenSource();

        /// <summary>Aborts every request in flight and drops the pooled connections.</summary>
        public static void CloseAllConnections()
        {
            HttpClient old;
            lock (s_lock)
            {
                s_closeAll.Cancel();
                s_closeAll = new CancellationTokenSource();
                old = s_client;
                s_client = null;
            }
            if (old != null) old.Dispose();
        }

        internal static void SendRequest(HTTPRequest request)
        {
            HTTPUpdateDelegator.CheckInstance();
            HttpClient client;
            CancellationToken closeAll;
            lock (s_lock)
            {
                if (s_client == null)
                {
                    SocketsHttpHandler handler = new SocketsHttpHandler();
                    handler.AutomaticDecompression = DecompressionMethods.All;
                    handler.UseProxy = false;
                    s_client = new HttpClient(handler);
                    s_client.Timeout = Timeout.InfiniteTimeSpan;
                }
                client = s_client;
                closeAll = s_closeAll.Token;
            }
            request.State = HTTPRequestStates.Queued;
            System.Threading.Tasks.Task.Run(() => request.Run(client, closeAll));
        }
    }

    /// <summary>
    /// GAME_SERVER_OVERRIDE (e.g. "http://127.0.0.1:3000"), when set, sends every http(s)/ws(s)
    /// address to that scheme, host and port, keeping the path and query.
    /// </summary>
    internal static class ServerOverride
    {
        public const string Variable = "GAME_SERVER_OVERRIDE";

        public static Uri Apply(Uri uri)
        {
            string value = Environment.GetEnvironmentVariable(Variable);
            if (string.IsNullOrEmpty(value) || uri == null || !uri.IsAbsoluteUri) return uri;
            string scheme = uri.Scheme.ToLowerInvariant();
            if (scheme != "http" && scheme != "https" && scheme != "ws" && scheme != "wss") return uri;
            Uri target;
            if (!Uri.TryCreate(value.Trim(), UriKind.Absolute, out target)) return uri;
            UriBuilder b = new UriBuilder(uri);
            b.Scheme = target.Scheme;
            b.Host = target.Host;
            b.Port = target.Port;
            string prefix = target.AbsolutePath.TrimEnd('/');
            if (prefix.Length > 0) b.Path = prefix + uri.AbsolutePath;
            return b.Uri;
        }
    }

    /// <summary>
    /// Hidden object whose Update hands results of background work (requests, socket events) to
    /// the game on the main thread, in the order they arrived.
    /// </summary>
    internal sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        static readonly ConcurrentQueue<Action> s_queue = new ConcurrentQueue<Action>();
        static HTTPUpdateDelegator s_instance;

        /// <summary>Creates the object if it is missing; call on the main thread.</summary>
        public static void CheckInstance()
        {
            if (s_instance != null) return;
            GameObject go = new GameObject("~HTTPUpdateDelegator");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<HTTPUpdateDelegator>();
        }

        public static void Post(Action action)
        {
            s_queue.Enqueue(action);
        }

        void Update()
        {
            Action action;
            int count = s_queue.Count;
            while (count-- > 0 && s_queue.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
