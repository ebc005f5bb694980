// Not Best HTTP API: the in-process notice hub that stands in for the game's Socket.IO notice
// server (the server's address is not used). It keeps the connected sockets, records what they
// emit, and pushes events to them.
//
// Threading: Push (and the connects Open asks for) may come from any thread; they are queued and
// delivered on the game's main thread, in order, by the engine stand-in's frame hook
// (UnityEngine.StandIn.Engine.FrameHooks), i.e. during the next Engine.Step.
//
// Shape of pushed args: delivered exactly as the caller passes them. The game's handlers
// (WWWManager.NoticeSocketInit) read args[0] as a Dictionary<string, object>, the form Best HTTP
// decodes a JSON object into, e.g.
//   NoticeHub.Push("service_notice_s2c", new Dictionary<string, object> {
//       { "code", 0 }, { "data", new Dictionary<string, object> { { "message", "Hello" } } } });
//   NoticeHub.Push("win_notice_s2c", new Dictionary<string, object> {
//       { "code", 0 }, { "data", new Dictionary<string, object> { { "userId", "u1" }, { "slotId", "1" },
//       { "winCoin", 1000000L }, { "jackpotData", new Dictionary<string, object> { { "type", "major" }, { "coin", 1000000L } } } } } });
// What the game emits is recorded as it passes it (WWWManager emits "create_c2s" with one JSON string).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace BestHTTP.SocketIO
{
    public static class NoticeHub
    {
        /// <summary>One event a connected socket emitted to the hub.</summary>
        public sealed class Message
        {
            internal Message(Socket socket, string eventName, object[] args)
            {
                Socket = socket;
                EventName = eventName;
                Args = args;
            }

            public Socket Socket { get; private set; }
            public string EventName { get; private set; }
            public object[] Args { get; private set; }
        }

        static readonly object gate = new object();
        static readonly Queue<Action> pending = new Queue<Action>();
        static readonly List<Socket> connected = new List<Socket>();
        static readonly List<Message> received = new List<Message>();

        /// <summary>Events the sockets emitted, oldest first (a copy).</summary>
        public static List<Message> Received
        {
            get { lock (gate) return new List<Message>(received); }
        }

        /// <summary>Sockets connected now (a copy).</summary>
        public static List<Socket> Connected
        {
            get { lock (gate) return new List<Socket>(connected); }
        }

        /// <summary>
        /// Sends eventName with args to the On handlers of every socket connected when it is
        /// delivered (on the main thread, during the next frame). Callable from any thread.
        /// </summary>
        public static void Push(string eventName, params object[] args)
        {
            object[] payload = args ?? new object[0];
            Enqueue(() =>
            {
                foreach (Socket socket in Connected)
                    socket.Raise(SocketIOEventTypes.Event, eventName, payload);
            });
        }

        /// <summary>Forgets sockets, records and undelivered pushes (for tests).</summary>
        public static void Reset()
        {
            lock (gate)
            {
                pending.Clear();
                connected.Clear();
                received.Clear();
            }
        }

        internal static void Connect(SocketManager manager)
        {
            Enqueue(() =>
            {
                if (!manager.CompleteOpen())
                    return;
                lock (gate)
                    connected.Add(manager.Socket);
                manager.Socket.Raise(SocketIOEventTypes.Connect, "connect");
            });
        }

        internal static void Disconnect(Socket socket)
        {
            lock (gate)
                connected.Remove(socket);
        }

        internal static void Receive(Socket socket, string eventName, object[] args)
        {
            lock (gate)
                received.Add(new Message(socket, eventName, args));
        }

        static void Enqueue(Action action)
        {
            lock (gate)
            {
                pending.Enqueue(action);
                // Re-subscribing keeps exactly one subscription, also after Engine.Reset drops hooks.
                Engine.FrameHooks -= Drain;
                Engine.FrameHooks += Drain;
            }
        }

        /// <summary>Delivers what was queued before this frame; what handlers queue waits a frame.</summary>
        static void Drain(float deltaTime)
        {
            Action[] due;
            lock (gate)
            {
                due = pending.ToArray();
                pending.Clear();
            }
            foreach (Action action in due)
                action();
        }
    }
}
