/*
 * Subscribes in Start to Firebase Messaging token and message events and forwards each new push
 * registration token to the Facebook app-events logger.
 */
using UnityEngine;
using Facebook.Unity;
using Firebase.Messaging;
using System.Collections.Generic;

public class FirebaseManager : SingletonPattern.Singleton<FirebaseManager>
{
    // Use this for initialization
    void Start()
    {
        FirebaseMessaging.TokenReceived += OnTokenReceived;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Uses the Android Java bridge, so this handler works only on Android; the static call
        // passes the token to the logger class.
        using (AndroidJavaClass Purchase = new AndroidJavaClass("com.facebook.appevents.AppEventsLogger"))
        {
            Purchase.CallStatic("setPushNotificationsRegistrationId", token.Token);
        }
    }

    public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        foreach (KeyValuePair<string, string> entry in e.Message.Data)
        {
        }
    }
}
