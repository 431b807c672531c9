// Plug-in replacement for BestHTTP: the socket.io root namespace socket (event handlers, emit with or without an ack).
using System;
using System.Collections.Generic;
using System.Text.Json;
using BestHTTP.SocketIO.Events;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
        readonly SocketManager m_manager;
        readonly Dictionary<string, List<SocketIOCallback>> m_handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager)
        {
            m_manager = manager;
        }

        public bool IsOpen
        {
            get { return m_manager.IsOpen; }
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!m_handlers.TryGetValue(eventName, out list)) m_handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(NameOf(type), callback);
        }

        public void Off(string eventName)
        {
            m_handlers.Remove(eventName);
        }

        public void Off(SocketIOEventTypes type, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (m_handlers.TryGetValue(NameOf(type), out list)) list.Remove(callback);
        }

        public Socket Emit(string eventName, params object[] args)
        {
            return Emit(eventName, null, args);
        }

        /// <summary>Sends the event; a delegate among args (Socket, Packet, object[]) is taken as the ack.</summary>
        public Socket Emit(string eventName, SocketIOAckCallback callback, params object[] args)
        {
            List<object> data = new List<object>();
            if (args != null)
            {
                foreach (object arg in args)
                {
                    Action<Socket, Packet, object[]> action = arg as Action<Socket, Packet, object[]>;
                    if (action != null && callback == null) callback = (s, p, a) => action(s, p, a);
                    else if (arg is SocketIOAckCallback && callback == null) callback = (SocketIOAckCallback)arg;
                    else if (!(arg is Delegate)) data.Add(ToWire(arg));
                }
            }
            m_manager.Emit(eventName, data.ToArray(), callback);
            return this;
        }

        public Socket Disconnect()
        {
            m_manager.Close();
            Fire("disconnect");
            return this;
        }

        static string NameOf(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect: return "connect";
                case SocketIOEventTypes.Disconnect: return "disconnect";
                // Any type but Connect and Disconnect is filed under "error" here, while BestHTTP
                // keys each event type by its own name.
                default: return "error";
            }
        }

        // Values go out as JSON elements, written by Newtonsoft as the game's own types expect.
        static object ToWire(object arg)
        {
            if (arg == null) return null;
            // Each argument becomes a cloned JsonElement of Newtonsoft's text, where BestHTTP
            // hands the arguments to its socket manager's JSON encoder.
            using (JsonDocument doc = JsonDocument.Parse(JsonConvert.SerializeObject(arg)))
            {
                return doc.RootElement.Clone();
            }
        }

        internal object[] DecodeArgs(string rawArray, int skip)
        {
            List<object> list = JSON.Json.Decode(rawArray) as List<object>;
            if (list == null || list.Count <= skip) return new object[0];
            return list.GetRange(skip, list.Count - skip).ToArray();
        }

        internal void FireEvent(string eventName, string raw)
        {
            Invoke(eventName, new Packet(eventName, raw), DecodeArgs(raw, 1));
        }

        internal void Fire(string eventName, params object[] args)
        {
            Invoke(eventName, new Packet(eventName, JsonConvert.SerializeObject(new object[] { eventName })), args);
        }

        void Invoke(string eventName, Packet packet, object[] args)
        {
            List<SocketIOCallback> list;
            if (!m_handlers.TryGetValue(eventName, out list)) return;
            foreach (SocketIOCallback callback in list.ToArray())
            {
                try
                {
                    callback(this, packet, args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
