// Stand-in for Firebase.Messaging (Firebase Cloud Messaging for Unity), a push service, plain:
// nothing raises TokenReceived or MessageReceived by itself; only a test's own call
// (RaiseTokenReceivedForTest) does, on the caller's thread.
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
        public FirebaseMessage Message { get; private set; }
    }

    public sealed class FirebaseMessage
    {
        public IDictionary<string, string> Data { get; private set; }
    }
}
