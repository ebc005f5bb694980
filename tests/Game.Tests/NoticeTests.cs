/*
 * Checks the client's notice socket, push token, banner downloads, asset bundle cache and popup
 * and loading stacks, mostly after a guest login. Socket messages are injected through NoticeHub,
 * which also records what the client sent and which connections are open. Frames are stepped until
 * the UI reflects each message, and the server's request log shows which URLs the client fetched
 * and how often.
 */
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class NoticeTests : GameTest
{
    /// <summary>
    /// Wraps a payload in the envelope the socket events use: code 0, with the payload under data.
    /// </summary>
    static Dictionary<string, object> Notice(Dictionary<string, object> data) =>
        new Dictionary<string, object> { { "code", 0 }, { "data", data } };

    [Fact]
    public void NoticeSocketRegistersTheUserAndCarriesWinNotices()
    {
        GuestLoginToLobby();
        // Single also requires that the registration event was sent exactly once after login.
        var hello = NoticeHub.Received.Single(m => m.EventName == "create_c2s");
        // The registration text is JSON passed as the event's first argument, and it must hold
        // both the uid and the userId.
        Assert.Contains("\"uid\":\"" + AccountManager.Instance.uid + "\"", (string)hello.Args[0]);
        Assert.Contains("\"userId\":\"" + AccountManager.Instance.userId + "\"", (string)hello.Args[0]);

        AccountManager.Instance.IsJackPotAnnounceOn = true;
        var panel = Object.FindObjectOfType<JackpotNoticePanel>();
        string slot = SlotMachineManager.Instance.GetMachineInfoAtIndex(0).id;
        // Pausing announcements for this slot holds back the win notice pushed next; 30 frames
        // later the panel still has none.
        PopupManager.Instance.PauseAnnounce(slot);
        NoticeHub.Push("win_notice_s2c", Notice(new Dictionary<string, object> { { "slotId", slot }, { "multiple", 20 }, { "winCoin", 1000000L } }));
        Steps(30);
        Assert.Empty(panel.GetComponentsInChildren<JackpotNotice>(true));
        // Resuming releases the held notice, and two frames are enough for it to appear with its
        // multiple shown as X 20.
        PopupManager.Instance.ResumeAnnounce();
        Steps(2);
        JackpotNotice shown = panel.GetComponentsInChildren<JackpotNotice>(true).Single();
        Assert.Equal("X 20", Get<Text>(shown, "winMultiple").text);

        foreach (int multiple in new[] { 30, 40 })   // two at once: both slide in, one after the other
            NoticeHub.Push("win_notice_s2c", Notice(new Dictionary<string, object> { { "slotId", slot }, { "multiple", multiple }, { "winCoin", 1000000L } }));
        // The count reaches three, the first notice plus both new ones, within 60 frames.
        StepUntil(() => panel.GetComponentsInChildren<JackpotNotice>(true).Length == 3, 60);

        // Closing the notice socket must leave NoticeHub with no open connection.
        WWWManager.Instance.NoticeSocketClose();
        Assert.Empty(NoticeHub.Connected);
    }

    [Fact]
    public void ServiceNoticesShowOneAtATime()
    {
        GuestLoginToLobby();
        // Both notices arrive in the same frame; after one step only the first shows, and the same
        // Text switches to the second within 400 frames, still active.
        foreach (string message in new[] { "Maintenance at 3", "Back at 4" })
            NoticeHub.Push("service_notice_s2c", Notice(new Dictionary<string, object> { { "message", message } }));
        Steps(1);
        Text shown = PopupManager.Instance.GetComponentInChildren<ServiceNoticePanel>().GetComponentInChildren<Text>();
        Assert.Equal("Maintenance at 3", shown.text);
        StepUntil(() => shown.text == "Back at 4", 400);
        Assert.True(shown.gameObject.activeSelf);
    }

    [Fact]
    public void PushTokenReachesTheAppEventsLogger()
    {
        // Firebase messaging is reset before login and the Java call record is cleared after it,
        // so the only call counted is the one the token raises.
        FirebaseMessaging.Reset();
        GuestLoginToLobby();
        AndroidJavaObject.StaticCalls.Clear();
        FirebaseMessaging.RaiseTokenReceivedForTest("push-7");
        var call = Assert.Single(AndroidJavaObject.StaticCalls);
        // The token reaches the Facebook SDK's AppEventsLogger through one static Java call, with
        // the token as its only argument.
        Assert.Equal("com.facebook.appevents.AppEventsLogger.setPushNotificationsRegistrationId", call.Key);
        Assert.Equal(new object[] { "push-7" }, call.Value);
    }

    [Fact]
    public void BannerTexturesDownloadOnceAndReachTheirImages()
    {
        GuestLoginToLobby();
        LobbyBannerContent[] banners = Object.FindObjectOfType<LobbyScene>().GetComponentsInChildren<LobbyBannerContent>(true);
        // Every banner having a sprite means each texture arrived.
        StepUntil(() => banners.All(b => Get<Image>(b, "BannerImage").sprite != null));

        Assert.Equal(2, banners.Length);
        // Assert.Single with a value requires exactly one request for each texture path.
        foreach (string image in new[] { "/texture/banner_shop.png", "/texture/banner_neon.png" })
            Assert.Single(Server.RequestLog, image);
    }

    [Fact]
    public void BundlePanelDownloadsIntoTheCacheWithItsProgressAndClearsIt()
    {
        LoadScene("AssetBundleBt");
        var panel = Object.FindObjectOfType<TELVINIX.AssetBundleBt>();
        string url = "https://game.example/AssetBundle/Common/Ver1/common";

        // Progress is reported through progressText, which reads 100 once the download is done;
        // the bundle is then cached under version 1 of its URL.
        panel.AssetBundleDownload();
        StepUntil(() => Get<Text>(panel, "progressText").text == "100");
        Assert.True(Caching.IsVersionCached(url, 1));
        Assert.Contains("/AssetBundle/Common/Ver1/common", Server.RequestLog);

        // ClearAssets empties that cache entry at once, with no frame stepped.
        panel.ClearAssets();
        Assert.False(Caching.IsVersionCached(url, 1));
    }

    [Fact]
    public void PopupsQueueStackAndReturnAndLoadingHidesById()
    {
        GuestLoginToLobby();
        PopupManager popups = PopupManager.Instance;

        // Two popups are shown in turn and then a message dialog, which comes to the front.
        popups.PopupShow("Pop_ComingSoon");
        popups.PopupShow("Pop_LogOut");
        bool ok = false;
        popups.PopupMessageDialog("Sure?", "Yes", () => ok = true, "No", null);
        Assert.Equal("NoticePopup", popups.CurShowPopUp.name);
        var notice = popups.CurShowPopUp.GetComponent<NoticePopup>();
        Assert.Equal("Sure?", Get<Text>(notice, "firstText").text);
        // The OK button's onClick listeners are invoked and then OkButtonClicked is called
        // directly; ok turning true means the dialog ran its Yes callback.
        Get<GameObject>(notice, "okButton").GetComponent<Button>().onClick.Invoke();
        notice.OkButtonClicked();
        Assert.True(ok);
        // With the dialog gone Pop_ComingSoon is in front again, and Pop_LogOut, shown after it,
        // comes forward only once Pop_ComingSoon is closed.
        Assert.Equal("Pop_ComingSoon", popups.CurShowPopUp.name);
        popups.CurShowPopUp.GetComponent<PopUpCommon>().ClosePopup();
        Assert.Equal("Pop_LogOut", popups.CurShowPopUp.name);

        popups.HideLoadingPopUp(); // the lobby without its prefabs left "slotlist" up
        // Two loading ids are shown, and the overlay stays up until both have been hidden, as the
        // asserts below check.
        popups.ShowLoadingPopUp("one");
        popups.ShowLoadingPopUp("two");
        GameObject overlay = Get<PopUp_Loading>(popups, "LoadingPopUp").gameObject;
        popups.HideLoadingPopUp("one");
        Assert.True(overlay.activeSelf);
        popups.HideLoadingPopUp("two");
        Assert.False(overlay.activeSelf);
    }
}
