// Plug-in replacement for BestHTTP: socket.io packet, error, options and the callback delegates.
using System;

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes
    {
        Connect = 0, Disconnect = 1, Error = 4
    }

    public enum SocketIOErrors
    {
        Internal, User
    }

    /// <summary>An error raised on a socket: Internal for connection failures, User for errors the server sends.</summary>
    public sealed class Error
    {
        public Error(SocketIOErrors code, string msg)
        {
            Code = code;
            Message = msg;
        }

        public SocketIOErrors Code { get; private set; }
        public string Message { get; private set; }

        public override string ToString()
        {
            return string.Format("Code: {0} Message: \"{1}\"", Code, Message);
        }
    }

    /// <summary>One received event or ack: its name and its raw JSON array text.</summary>
    public sealed class Packet
    {
        internal Packet(string eventName, string payload)
        {
            EventName = eventName;
            Payload = payload;
        }

        public string EventName { get; private set; }
        public string Payload { get; private set; }
    }

    public sealed class SocketOptions
    {
        public int ReconnectionAttempts { get; set; } = int.MaxValue;
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(20);
        public Transports.TransportTypes ConnectWith { get; set; } = Transports.TransportTypes.Polling;
    }
}

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes
    {
        Polling, WebSocket
    }
}
