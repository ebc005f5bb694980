/*
 * Exercises sign-in and session handling against the test server: guest and Facebook login, the
 * Title scene's version check and bundle downloads, logout, and the error codes that server
 * replies can carry. Tests script the server by queuing replies or failures for a path. They then
 * call the game's own entry points, step until a scene or popup appears, and compare client state
 * with the server's user record and its request log.
 */
using System.Linq;
using Facebook.Unity;
using StandIn.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SessionTests : GameTest
{
    [Fact]
    public void GuestLoginRunsTheDataChainToTheLobby()
    {
        GuestLoginToLobby();

        AccountManager account = AccountManager.Instance;
        // The server record is found by the client's token, so a non-null user also shows that the
        // token is live on the server.
        var user = Server.UserByToken(account.token);
        Assert.NotNull(user);
        Assert.Equal(user.coins, account.credit);
        Assert.Equal(user.level, account.level);
        Assert.True(SlotMachineManager.Instance.numberOfMachines > 0);
    }

    /// <summary>
    /// Stops once a session exists on the Login scene without going to the lobby, so the tests that
    /// use it can call GetUserData themselves against a queued reply.
    /// </summary>
    void SignInAsGuest()
    {
        LoadScene("Login");
        AccountManager.Instance.GuestLogin();
        StepUntil(() => AccountManager.Instance.hasSession);
    }

    [Fact]
    public void AFailedDataRequestAfterLoginBringsTheLoginButtonsBackToTryAgain()
    {
        LoadScene("Login");
        LoginScene login = Object.FindObjectOfType<LoginScene>();
        GameObject buttons = Get<GameObject>(login, "ConnectGroup");
        // Each path in turn gets one queued failure reply with code 1. The buttons hide as login
        // starts and come back once that request fails, and the scene stays Login. Both queued
        // replies are used up by then, so the following login reaches Lobby.
        foreach (string path in new[] { "/user/data", "/dailyBonus/table" })
        {
            Server.QueueReply(path, "{\"code\":1,\"code_msg\":\"Try again later\",\"data\":null}");
            login.GuestLogin();
            Assert.False(buttons.activeSelf);
            StepUntil(() => buttons.activeSelf);
            Assert.Equal("Login", ActiveScene);
        }
        login.GuestLogin();
        StepUntil(() => ActiveScene == "Lobby");
    }

    [Fact]
    public void TitleChecksTheVersionThenLoadsLogin()
    {
        SceneManager.LoadScene("Title");
        StepUntil(() => ActiveScene == "Login");

        Assert.Equal("1.6", AccountManager.Instance.ver);
        Assert.Equal(new[] { 1 }, AccountManager.Instance.assetVer.AllVersions("emblems"));
    }

    [Fact]
    public void OneSceneBuildDownloadsEachBundleWithProgressTo100()
    {
        // Reset comes first so that the one-scene build registration applies to a fresh engine.
        Engine.Reset();
        Player.RegisterOneSceneBuild();
        SceneManager.LoadScene("Title");
        StepUntil(() => Object.FindObjectOfType<Title>() != null);
        Title title = Object.FindObjectOfType<Title>();
        LoadingProgress progress = Get<LoadingProgress>(title, "progressBar");

        StepUntil(() => Get<Text>(title, "ButtonText").text == "TOUCH THE SCREEN");

        Assert.Equal(1f, Get<Image>(progress, "bar").fillAmount);
        Assert.Equal("2", Get<Text>(title, "CurAssetCount").text);
        // One request per bundle: two matching paths in all, which agrees with the count text of
        // 2.
        Assert.Equal(2, Server.RequestLog.Count(p => p.Contains("common") || p.Contains("emblems")));
    }

    [Fact]
    public void NewVersionShowsTheUpdateDialogAndStops()
    {
        Server.QueueReply("/version", "{\"code\":4,\"code_msg\":\"new version\",\"data\":null}");
        SceneManager.LoadScene("Title");

        StepUntil(() => PopupManager.Instance?.CurShowPopUp != null);
        // The extra steps give the flow room to send any further request, yet the log must still
        // hold only /version.
        Steps(30);

        Assert.Equal("There is a newer version available for update.", DialogText("firstText"));
        Assert.Equal(new[] { "/version" }, Server.RequestLog.ToArray());
    }

    [Fact]
    public void FacebookLoginOffersTheAccountChoiceThenEntersTheLobby()
    {
        // Code 204 carries both accounts. The dialog lists the Facebook one (level 12) first and
        // the guest one (level 3) second.
        Server.QueueReply("/user/login/facebook", "{\"code\":204,\"code_msg\":\"\",\"data\":{" +
            "\"guestUserData\":{\"level\":3,\"coin\":1500,\"vipLevel\":0},\"facebookUserData\":{\"level\":12,\"coin\":2000000,\"vipLevel\":1}}}");
        LoadScene("Login");
        LoginScene login = Object.FindObjectOfType<LoginScene>();

        login.FBLogin();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null);
        Assert.StartsWith("Level 12\n", DialogText("firstText"));
        Assert.StartsWith("Level 3\n", DialogText("secondText"));

        Press("okButton");
        StepUntil(() => ActiveScene == "Lobby");
        // Pressing ok links the signed-in server user to StandInUser.Id.
        Assert.Equal(StandInUser.Id, Server.UserByToken(AccountManager.Instance.token).facebookId);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LogoutEndsTheSessionAndLoadsLogin(bool fromTopUI)
    {
        GuestLoginToLobby();
        // Captured before logout so the server can afterwards be checked for the session's
        // removal.
        string token = AccountManager.Instance.token;

        if (fromTopUI)
            Object.FindObjectOfType<TopUI>().OnLogoutButton();
        else
        {
            PopupManager.Instance.PopupShow("Pop_LogOut", true, null);
            PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_LogOut>().LogOut();
        }
        StepUntil(() => ActiveScene == "Login");
        Steps(10);

        Assert.Null(Server.UserByToken(token));
        Assert.False(AccountManager.Instance.hasSession);
    }

    [Fact]
    public void TransportFailureRetriesThenOffersRetry()
    {
        LoadScene("Login");
        // Three failures in a row: the client retries by itself until all three are used up, and
        // only then asks the player.
        Server.FailNext("/user/login/guest", 3);

        AccountManager.Instance.GuestLogin();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null);
        Assert.Equal("Network error! Would you like to try again?", DialogText("firstText"));
        Assert.Equal(3, Server.RequestLog.Count(p => p == "/user/login/guest"));

        Press("okButton");
        StepUntil(() => AccountManager.Instance.hasSession);
        // The retry from the dialog is the fourth request, and it succeeds.
        Assert.Equal(4, Server.RequestLog.Count(p => p == "/user/login/guest"));
    }

    [Theory]
    [InlineData(10)]
    [InlineData(11)]
    public void LostSessionClearsTheAccountAndLeadsToLogin(int code)
    {
        SignInAsGuest();
        Server.QueueReply("/user/data", "{\"code\":" + code + ",\"code_msg\":\"\",\"data\":null}");

        AccountManager.Instance.GetUserData();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null);
        // Both codes clear the token while the popup is still open, before the player acknowledges
        // it.
        Assert.Null(AccountManager.Instance.token);

        Press("okButton");
        StepUntil(() => ActiveScene == "Login");
    }

    [Fact]
    public void ServerLockShowsItsMessageAndQuits()
    {
        SignInAsGuest();
        Server.QueueReply("/user/data", "{\"code\":5,\"code_msg\":\"Server maintenance\",\"data\":null}");

        AccountManager.Instance.GetUserData();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null);
        Assert.Equal("Server maintenance", DialogText("firstText"));

        Press("okButton");
        // Checked without stepping, so the quit request happens during the press itself.
        Assert.True(Engine.QuitRequested);
    }
}
