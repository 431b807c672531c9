// Plug-in replacement for BestHTTP: one HTTP request, sent over System.Net.Http; its callback runs on the main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public class HTTPRequest
    {
        readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
            // Here Timeout runs from the start of the exchange, connecting included, and
            // ConnectTimeout is never read. BestHTTP instead gives up on a connection not made
            // within ConnectTimeout and counts Timeout only once the connection is made.
            Timeout = TimeSpan.FromSeconds(60);
            ConnectTimeout = TimeSpan.FromSeconds(20);
        }

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value)
        {
            m_headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public HTTPRequest Send()
        {
            HTTPManager.SendRequest(this);
            return this;
        }

        internal async Task Run(HttpClient client, CancellationToken closeAll)
        {
            State = HTTPRequestStates.Processing;
            HTTPRequestStates final;
            HTTPResponse response = null;
            Exception error = null;
            using (CancellationTokenSource timeout = new CancellationTokenSource(Timeout))
            using (CancellationTokenSource both = CancellationTokenSource.CreateLinkedTokenSource(closeAll, timeout.Token))
            {
                try
                {
                    response = await Exchange(client, both.Token).ConfigureAwait(false);
                    final = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException) when (closeAll.IsCancellationRequested)
                {
                    final = HTTPRequestStates.Aborted;
                }
                catch (OperationCanceledException) when (timeout.IsCancellationRequested)
                {
                    final = HTTPRequestStates.TimedOut;
                }
                catch (Exception e)
                {
                    error = e;
                    final = HTTPRequestStates.Error;
                }
            }
            HTTPUpdateDelegator.Post(() =>
            {
                State = final;
                Response = response;
                Exception = error;
                if (Callback != null) Callback(this, response);
            });
        }

        async Task<HTTPResponse> Exchange(HttpClient client, CancellationToken token)
        {
            HttpMethod method = MethodType == HTTPMethods.Post ? HttpMethod.Post
                : MethodType == HTTPMethods.Put ? HttpMethod.Put
                : MethodType == HTTPMethods.Delete ? HttpMethod.Delete
                : HttpMethod.Get;
            // The request goes to the address ServerOverride.Apply makes of Uri, not to Uri as
            // BestHTTP would send it.
            using (HttpRequestMessage message = new HttpRequestMessage(method, ServerOverride.Apply(Uri)))
            {
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (KeyValuePair<string, string> h in m_headers)
                {
                    if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                using (HttpResponseMessage res = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    long? length = res.Content.Headers.ContentLength;
                    MemoryStream data = new MemoryStream();
                    using (Stream body = await res.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    {
                        byte[] buffer = new byte[81920];
                        int read;
                        while ((read = await body.ReadAsync(buffer, 0, buffer.Length, token).ConfigureAwait(false)) > 0)
                        {
                            data.Write(buffer, 0, read);
                            OnDownloadProgressDelegate progress = OnProgress;
                            if (progress != null)
                            {
                                int downloaded = (int)data.Length;
                                int total = (int)(length ?? -1);
                                HTTPUpdateDelegator.Post(() => progress(this, downloaded, total));
                            }
                        }
                    }
                    Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in res.Headers) headers[h.Key] = new List<string>(h.Value);
                    foreach (var h in res.Content.Headers) headers[h.Key] = new List<string>(h.Value);
                    return new HTTPResponse((int)res.StatusCode, data.ToArray(), headers);
                }
            }
        }
    }
}
