// Plug-in replacement for BestHTTP: the socket.io connection, handing on to the SocketIOClient package; its events reach the game on the main thread.
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient.Common;
using Sio = SocketIOClient;

namespace BestHTTP.SocketIO
{
    public sealed class SocketManager
    {
        readonly Sio.SocketIO m_client;
        readonly int m_maxReconnects;
        volatile bool m_closed;
        bool m_wasConnected;
        int m_connectPosted;
        int m_connecting;

        /// <summary>
        /// Connects at once to uri (server address plus the socket.io path; through
        /// GAME_SERVER_OVERRIDE when set). A failed or dropped connection is tried again up to
        /// options.ReconnectionAttempts times ("reconnecting"), then "reconnect_failed" is raised.
        /// </summary>
        public SocketManager(Uri uri, SocketOptions options)
        {
            if (options == null) options = new SocketOptions();
            m_maxReconnects = options.ReconnectionAttempts;
            Uri target = ServerOverride.Apply(uri);
            string path = target.AbsolutePath.TrimEnd('/');
            Sio.SocketIOOptions sio = new Sio.SocketIOOptions();
            sio.Path = path.Length > 0 ? path : "/socket.io";
            sio.Reconnection = false;   // one try per connect: the retries are counted here
            sio.ConnectionTimeout = options.Timeout;
            sio.Transport = options.ConnectWith == Transports.TransportTypes.WebSocket ? TransportProtocol.WebSocket : TransportProtocol.Polling;
            if (target.Query.Length > 1)
            {
                NameValueCollection query = new NameValueCollection();
                foreach (string pair in target.Query.Substring(1).Split('&'))
                {
                    if (pair.Length == 0) continue;
                    int eq = pair.IndexOf('=');
                    query[Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
                sio.Query = query;
            }
            string scheme = target.Scheme == "wss" ? "https" : target.Scheme == "ws" ? "http" : target.Scheme;
            m_client = new Sio.SocketIO(new Uri(scheme + "://" + target.Authority), sio);
            Socket = new Socket(this);

            m_client.OnConnected += (s, e) => PostConnect();
            m_client.OnDisconnected += (s, reason) =>
            {
                Post(() => Socket.Fire("disconnect", reason));
                Interlocked.Exchange(ref m_connectPosted, 0);
                // As socket.io clients do, a connection the server or this side closed stays closed.
                if (reason != Sio.DisconnectReason.IOServerDisconnect && reason != Sio.DisconnectReason.IOClientDisconnect)
                    Task.Run(() => Connect(1));
            };
            m_client.OnError += (s, message) => Post(() => Socket.Fire("error", new Error(SocketIOErrors.User, message)));
            m_client.OnAny((name, ctx) =>
            {
                string raw = ctx.RawText;
                PostConnect();
                Post(() => Socket.FireEvent(name, raw));
                return Task.CompletedTask;
            });

            HTTPUpdateDelegator.CheckInstance();
            // This always starts connecting. BestHTTP does so in its constructor only while
            // SocketOptions.AutoConnect is true, which is its default, and otherwise waits for
            // Open.
            Task.Run(() => Connect(0));
        }

        public Socket Socket { get; private set; }

        /// <summary>Reconnect attempts made since the connection was last open.</summary>
        public int ReconnectAttempts { get; private set; }

        internal bool IsOpen
        {
            get { return !m_closed && m_client.Connected; }
        }

        public void Close()
        {
            if (m_closed) return;
            m_closed = true;
            Task.Run(async () =>
            {
                try
                {
                    await m_client.DisconnectAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                }
                m_client.Dispose();
            });
        }

        internal void Emit(string eventName, object[] data, Events.SocketIOAckCallback ack)
        {
            if (m_closed) return;
            Task.Run(async () =>
            {
                try
                {
                    if (ack == null)
                    {
                        await m_client.EmitAsync(eventName, data).ConfigureAwait(false);
                    }
                    else
                    {
                        await m_client.EmitAsync(eventName, data, msg =>
                        {
                            string raw = msg.RawText;
                            Post(() => ack(Socket, new Packet(eventName, raw), Socket.DecodeArgs(raw, 0)));
                            return Task.CompletedTask;
                        }).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    Post(() => Socket.Fire("error", new Error(SocketIOErrors.Internal, e.Message)));
                }
            });
        }

        async Task Connect(int attempt)
        {
            if (Interlocked.CompareExchange(ref m_connecting, 1, 0) != 0) return;
            try
            {
                while (!m_closed)
                {
                    if (attempt > 0)
                    {
                        if (attempt > m_maxReconnects)
                        {
                            Post(() => Socket.Fire("reconnect_failed"));
                            return;
                        }
                        // BestHTTP waits a delay that grows from SocketOptions.ReconnectionDelay
                        // towards ReconnectionDelayMax, with random jitter. Here the wait is
                        // min(attempt, 5) seconds, so 1, 2, 3 and 4 s, then 5 s for every later
                        // try.
                        await Task.Delay(TimeSpan.FromSeconds(Math.Min(attempt, 5))).ConfigureAwait(false);
                        if (m_closed) return;
                        int n = attempt;
                        Post(() =>
                        {
                            ReconnectAttempts = n;
                            Socket.Fire("reconnecting", n);
                        });
                    }
                    try
                    {
                        await m_client.ConnectAsync().ConfigureAwait(false);
                        return;
                    }
                    catch (Exception e)
                    {
                        Post(() => Socket.Fire("error", new Error(SocketIOErrors.Internal, e.Message)));
                    }
                    attempt++;
                }
            }
            finally
            {
                Interlocked.Exchange(ref m_connecting, 0);
            }
        }

        // The package may hand over the first events before it reports the connection; the game
        // hears "connect" first all the same, once per connection.
        void PostConnect()
        {
            if (Interlocked.CompareExchange(ref m_connectPosted, 1, 0) != 0) return;
            Post(() =>
            {
                ReconnectAttempts = 0;
                Socket.Fire("connect");
                if (m_wasConnected) Socket.Fire("reconnect");
                m_wasConnected = true;
            });
        }

        void Post(Action action)
        {
            HTTPUpdateDelegator.Post(() =>
            {
                if (!m_closed) action();
            });
        }
    }
}
