// Stand-in for Best HTTP's Socket.IO client (BestHTTP.SocketIO): SocketManager, SocketOptions,
// Socket, Packet, SocketIOEventTypes and the SocketIOCallback delegate. No network: the manager
// connects to the in-process NoticeHub (NoticeHub.cs), which stands in for the notice server.
// Open asks the hub to connect; the hub raises "connect" on the next frame; Emit reaches the hub
// (NoticeHub.Received); the hub's pushes reach the handlers given to On; Close raises "disconnect".
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes
    {
        Connect = 0,
        Disconnect = 1,
        Event = 2,
        Error = 4
    }

    public sealed class SocketOptions
    {
        /// <summary>When true (the default) the manager opens as soon as it is made.</summary>
        public bool AutoConnect { get; set; } = true;
    }

    /// <summary>What a handler is called with beside the event's arguments.</summary>
    public sealed class Packet
    {
        internal Packet(SocketIOEventTypes socketIOEvent, string eventName)
        {
            SocketIOEvent = socketIOEvent;
            EventName = eventName;
        }

        public SocketIOEventTypes SocketIOEvent { get; private set; }
        public string EventName { get; private set; }
    }

    public sealed class SocketManager
    {
        public enum States { Initial, Closed, Opening, Open, Paused, Reconnecting }

        public SocketManager(Uri uri, SocketOptions options)
        {
            Uri = uri;
            Options = options ?? new SocketOptions();
            State = States.Initial;
            Socket = new Socket(this, "/");
            if (Options.AutoConnect)
                Open();
        }

        public Uri Uri { get; private set; }
        public SocketOptions Options { get; private set; }
        public States State { get; private set; }

        /// <summary>The root namespace's socket.</summary>
        public Socket Socket { get; private set; }

        /// <summary>Connects to the notice hub; "connect" is raised on the next frame.</summary>
        public void Open()
        {
            if (State == States.Opening || State == States.Open)
                return;
            State = States.Opening;
            NoticeHub.Connect(this);
        }

        public void Close()
        {
            if (State == States.Closed)
                return;
            bool wasOpen = State == States.Open;
            State = States.Closed;
            NoticeHub.Disconnect(Socket);
            if (wasOpen)
                Socket.Raise(SocketIOEventTypes.Disconnect, "disconnect");
        }

        /// <summary>Called by the hub on the frame the connection completes.</summary>
        internal bool CompleteOpen()
        {
            if (State != States.Opening)
                return false;
            State = States.Open;
            return true;
        }
    }

    public sealed class Socket
    {
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();

        internal Socket(SocketManager manager, string nsp)
        {
            Manager = manager;
            Namespace = nsp;
        }

        public SocketManager Manager { get; private set; }
        public string Namespace { get; private set; }
        public bool IsOpen { get { return Manager.State == SocketManager.States.Open; } }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!handlers.TryGetValue(eventName, out list))
                handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(NameOf(type), callback);
        }

        /// <summary>Sends the event to the hub while connected; dropped otherwise.</summary>
        public Socket Emit(string eventName, params object[] args)
        {
            if (IsOpen)
                NoticeHub.Receive(this, eventName, args ?? new object[0]);
            return this;
        }

        internal void Raise(SocketIOEventTypes type, string eventName, params object[] args)
        {
            List<SocketIOCallback> list;
            if (!handlers.TryGetValue(eventName, out list))
                return;
            var packet = new Packet(type, eventName);
            foreach (SocketIOCallback callback in list.ToArray())
            {
                // As Best HTTP does, a handler's exception is logged and the others still run.
                try
                {
                    callback(this, packet, args);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Socket.IO handler of '" + eventName + "' threw: " + e);
                }
            }
        }

        static string NameOf(SocketIOEventTypes type)
        {
            return type.ToString().ToLowerInvariant();
        }
    }
}
