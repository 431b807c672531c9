/*
 * Wraps a BestHTTP Socket.IO connection and keeps track of the requests started through At. Each
 * RequestBuilder is kept in _activeRequests under its RequestId until RequestDone removes it,
 * which lets GetActiveRequestCount and CancelPendingRequests act on it. Connect must run before
 * On, Off and the lifecycle handlers, each of which does nothing while the socket is null.
 * Incoming messages are deserialized, deduplicated by message id, acknowledged through /user/ack
 * when required, and passed to the caller. The client also keeps the three most recent latency
 * samples.
 */
using System;
using System.Collections.Generic;

using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;

using BELNEZA.Client;
using BELNEZA.Events;

namespace BELNEZA.Client { 
    public class Client {

        public ClientMiddleware Middleware { get { return _middleware; } }

        /// <summary>
        /// Used by Connect as the default socket timeout, 40 seconds.
        /// </summary>
        public static int DEFAULT_TIMEOUT_MS = 40000;
        public static int DEFAULT_SOCKET_IO_RESPONSE_CHECK_TIMEOUT = 40000;
        public static int DEFAULT_DELAY_RETRY_SECONDS = 5;
        public static int MAX_ATTEMPTS = 3;
        public static int MAX_RECONNECT_ATTEMPTS = 3;
        public static double TIMEOUT_ATTEMPT_FACTOR = 0.6;
        public static int SLOW_CONNECTION_THRESHOLD = 8;
        public static int EXTREMELY_SLOW_CONNECTION_THRESHOLD = 12;

        private BestHTTP.SocketIO.Socket _socket;
        private BestHTTP.SocketIO.SocketManager _socketManager;
        private ClientMiddleware _middleware = new ClientMiddleware();
        /// <summary>
        /// Keyed by RequestId. Entries leave only through RequestDone.
        /// </summary>
        private Dictionary<string, RequestBuilder> _activeRequests = new Dictionary<string, RequestBuilder>();
        /// <summary>
        /// GetWaitingResponses returns this dictionary itself, so callers see and can change the
        /// live entries.
        /// </summary>
        private Dictionary<string, Action> _waitingResponse = new Dictionary<string, Action>();
        private int _activeRequestCount = 0;
        public bool UseHTTP;

        public string URI;

        /// <summary>
        /// Network-only times, newest first, capped at three entries by AddResponseTime.
        /// </summary>
        private List<float> _responseTimes = new List<float>();

        /// <summary>
        /// Ids of messages already delivered, used by On to drop repeats.
        /// </summary>
        private List<string> _socketMessagesReceived = new List<string>();
        public static int DEBUG_DELAYED_CALLBACK = 0;

        /// <summary>
        /// A null uri becomes an empty string, so URI is never null.
        /// </summary>
        public Client(string uri = null) {
            if(uri == null) {
                uri = string.Empty;
            }
            URI = uri;
        }

        public BestHTTP.SocketIO.Socket Socket {
            get { return _socket; }
        }

        public BestHTTP.SocketIO.SocketManager SocketManager {
            get { return _socketManager; }
        }

        /// <summary>
        /// Counts only foreground requests that have not been canceled, so background calls such as
        /// message acks are excluded.
        /// </summary>
        public int GetActiveRequestCount() {
            int activeCount = 0;
            foreach(KeyValuePair<string, RequestBuilder> item in _activeRequests) {
                RequestBuilder req = item.Value;
                if( !req.IsBackground && !req.IsCanceled()) {
                    activeCount++;
                }
            }
            return activeCount;
        }

        /// <summary>
        /// Cancels every tracked request but removes none of them. Entries stay until RequestDone.
        /// </summary>
        public void CancelPendingRequests() {
            foreach (RequestBuilder req in _activeRequests.Values) {
                req.Cancel();
            }
        }

        /// <summary>
        /// The first callback registered for an id wins. Later ones are ignored.
        /// </summary>
        public void AddWaitingResponse(string requestId, Action callback) {
            if (_waitingResponse.ContainsKey(requestId)) {
                return;
            }
            _waitingResponse.Add(requestId, callback);
        }

        public Dictionary<string, Action> GetWaitingResponses() {
            return _waitingResponse;
        }

        /// <summary>
        /// Stores total time minus server processing time at the front, then drops index 3. For
        /// example, [a,b,c] plus d gives [d,a,b,c], which becomes [d,a,b].
        /// </summary>
        public void AddResponseTime(float totalTime, float serverProcessingTime) {
            _responseTimes.Insert(0, totalTime - serverProcessingTime);
            if (_responseTimes.Count > 3) {
                _responseTimes.RemoveRange(3, 1);
            }
        }

        /// <summary>
        /// Mean of the stored samples. For example, 120, 90 and 90 give 300 / 3 = 100. No samples,
        /// or a total of zero or less, returns 0.
        /// </summary>
        public float GetAverageLatency() {
            if (_responseTimes == null || _responseTimes.Count <= 0) {
                return 0f;
            }

            float total = 0;
            _responseTimes.ForEach(delegate(float time) {
                total += time;
            });
            if (total <= 0)
                return 0f;
            
            return (int)(total / _responseTimes.Count);
        }

        public void RemoveWaitingResponse(string requestId) {
            if (!_waitingResponse.ContainsKey(requestId)) {
                return;
            }
            _waitingResponse.Remove(requestId);
        }

        /// <summary>
        /// Does nothing for a request that is not tracked.
        /// </summary>
        public void RequestDone(RequestBuilder req) {
            if (_activeRequests.ContainsKey(req.RequestId)) {
                _activeRequests.Remove(req.RequestId);
            }
        }

        public Client Connect(SocketOptions options = null) {
            if (options == null) {
                options = new SocketOptions();
                options.ReconnectionAttempts = MAX_RECONNECT_ATTEMPTS + 1; // to catch the failed event
                options.Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT_MS);
                options.ConnectWith = BestHTTP.SocketIO.Transports.TransportTypes.WebSocket;
            }

            string url = this.URI + "/socket.io/";
            _socketManager = new SocketManager(new System.Uri(url), options);
            _socket = _socketManager.Socket;

            return this;
        }

        /// <summary>
        /// Pending requests are canceled first, then the socket is disconnected and the manager
        /// closed.
        /// </summary>
        public void Disconnect() {
            CancelPendingRequests();
            if(_socket != null) {
                _socket.Disconnect();
            }
            Close();
        }

        /// <summary>
        /// If a builder with the same RequestId is already tracked, the new builder is still
        /// returned but is not tracked.
        /// </summary>
        public RequestBuilder At(string path) {
            RequestBuilder requestBuilder = new RequestBuilder(this, path);
            if (!_activeRequests.ContainsKey(requestBuilder.RequestId)) {
                _activeRequests.Add(requestBuilder.RequestId, requestBuilder);
            }
            return requestBuilder;
        }

        /// <summary>
        /// Subscribes to a server event and turns each packet into a MessageReceived&lt;T&gt;
        /// before calling back.
        /// </summary>
        public void On<T>(string message, Action<ResponseError, T> callback) {
            if (_socket == null) {
                return;
            }

            _socket.On(message, (socket, packet, args) => {
                // Pushed messages have no originating request, so no builder is passed.
                ResponseDeserializer.DeserializeSocketResponse<MessageReceived<T>>((RequestBuilder)null, args, (err, msg) => {
                    // Messages without an id are never deduplicated.
                    if(msg != null && msg.MessageId != null){
                        if(_socketMessagesReceived.Contains(msg.MessageId)) {
                            // Already onResponse!
                            return;
                        } 
                        _socketMessagesReceived.Add(msg.MessageId);
                    }

                    // On a deserialization error the callback receives the error and default(T).
                    if (err != null) {
                        callback(err, default(T));
                    } else {
                        if(msg == null) {
                            callback(null, default(T));
                            return;
                        }

                        // The ack goes out as a background request, so it does not count as
                        // active, and its result is ignored.
                        if(msg.MustAck) {
                            Dictionary<string,string> data = new Dictionary<string, string>();
                            data["_msg_id_"] = msg.MessageId;
                            At("/user/ack").Background().Body(data).Post<BaseResponseWrapper>((ackErr, ackRes) => {
                            });
                        }
                        callback(null, msg.payload);
                    }
                });
            });
        }

        public void Off(string eventName) {
            if (_socket == null) {
                return;
            }
            _socket.Off(eventName);
        }

        public void OnConnect(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Connect, callback);
        }

        public void OnDisconnect(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Disconnect, callback);
        }

        public void OnError(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On(BestHTTP.SocketIO.SocketIOEventTypes.Error, callback);
        }

        /// <summary>
        /// This handler and the two below register by event-name string rather than through
        /// SocketIOEventTypes.
        /// </summary>
        public void OnReconnecting(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On("reconnecting", callback);
        }

        public void OnReconnect(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On("reconnect", callback);
        }

        public void OnReconnectFailed(SocketIOCallback callback) {
            if (_socket == null) {
                return;
            }
            _socket.On("reconnect_failed", callback);
        }

        /// <summary>
        /// Does nothing before Connect.
        /// </summary>
        public void Close() {
            if (_socketManager == null) { 
                return; 
            }
            _socketManager.Close();
        }
    }
}
