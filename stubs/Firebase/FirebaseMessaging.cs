// Stand-in for Firebase.Messaging (Firebase Cloud Messaging for Unity), a push service, plain:
// nothing raises TokenReceived or MessageReceived by itself; only a test's own call
// (RaiseTokenReceivedForTest / RaiseMessageReceivedForTest) does, on the caller's thread.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Not Firebase API: a test's call standing in for the service issuing a push token.</summary>
        public static void RaiseTokenReceivedForTest(string token)
        {
            EventHandler<TokenReceivedEventArgs> handler = TokenReceived;
            if (handler != null)
                handler(null, new TokenReceivedEventArgs(token));
        }

        /// <summary>Not Firebase API: drops the handlers of earlier worlds' objects (for tests).</summary>
        public static void Reset()
        {
            TokenReceived = null;
            MessageReceived = null;
        }

        /// <summary>Not Firebase API: a test's call standing in for a push message with this data.</summary>
        public static void RaiseMessageReceivedForTest(IDictionary<string, string> data)
        {
            EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
            if (handler != null)
                handler(null, new MessageReceivedEventArgs(new FirebaseMessage(data)));
        }
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; private set; }
    }

    public sealed class FirebaseMessage
    {
        internal FirebaseMessage(IDictionary<string, string> data)
        {
            Data = data != null ? new Dictionary<string, string>(data) : new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; private set; }
    }
}
