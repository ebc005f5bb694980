using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using Facebook.Unity;
using StandIn.GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test gets a fresh engine world, the player's build list and address map, and its own game
/// server stand-in.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Server Server;
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        Engine.Reset();
        NoticeHub.Reset();
        StandInUser.Reset();
        Server = Server.Start(seed: 7);
        Player.MapAddresses(Server.Url);
        Player.RegisterBuildList();
        Engine.LogWritten += OnLog;
    }

    void OnLog(string line) { lock (Log) Log.Add(line); }

    public void Dispose()
    {
        Engine.LogWritten -= OnLog;
        Server.Stop();
    }

    /// <summary>Steps frames until done holds; fails the test after maxFrames.</summary>
    protected static void StepUntil(Func<bool> done, int maxFrames = 900)
    {
        Assert.True(Engine.StepUntil(done, 1f / 30f, maxFrames), "timed out waiting");
    }

    protected static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    protected static string ActiveScene => SceneManager.GetActiveScene().name;

    /// <summary>Loads a scene as the game would and steps until it is up.</summary>
    protected static void LoadScene(string name)
    {
        SceneManager.LoadScene(name);
        StepUntil(() => ActiveScene == name);
        Steps(2);
    }

    /// <summary>Guest login through the game's own code, from the Title scene to the Lobby.</summary>
    protected void GuestLoginToLobby()
    {
        LoadScene("Title");
        StepUntil(() => ActiveScene == "Login");
        Steps(2);
        UnityEngine.Object.FindObjectOfType<LoginScene>().GuestLogin();
        StepUntil(() => ActiveScene == "Lobby");
        Steps(5);
        // A new account's Lobby opens on the daily bonus wheel, the special offers queued behind it:
        // the wheel credits its coins, then the user closes them.
        StepUntil(() => Server.RequestLog.Contains("/shop/getSpecialOffer") && (!PopupManager.Instance.IsExist("Pop_DailyBonus") || !BonusManager.Instance.IsDailyBonusCollectable() && AccountManager.Instance.credit == Server.UserByToken(AccountManager.Instance.token).coins));
        Steps(2);
        ClosePopupsBefore(null);
    }

    /// <summary>The user closes the popups shown in front of the named one (all of them for null).</summary>
    protected static void ClosePopupsBefore(string name)
    {
        while (PopupManager.Instance.CurShowPopUp != null && PopupManager.Instance.CurShowPopUp.name != name)
            PopupManager.Instance.CurShowPopUp.GetComponent<PopUpCommon>().ClosePopup();
    }

    /// <summary>
    /// Guest login, then enters the machine as the lobby does, on the scene content of the build list.
    /// </summary>
    protected GameScene EnterMachine(string machine)
    {
        GuestLoginToLobby();
        SceneLoader.Instance.SelectSlotMachineWithID(machine);
        StepUntil(() => ActiveScene == machine);
        Steps(30);
        return GameScene.CurrentGameScene;
    }

    protected static NoticePopup Dialog => PopupManager.Instance.CurShowPopUp.GetComponent<NoticePopup>();
    protected static string DialogText(string field) => Get<Text>(Dialog, field).text;
    protected static void Press(string button) => Get<GameObject>(Dialog, button).GetComponent<Button>().onClick.Invoke();

    protected static void Set(object target, string field, object value) => Player.Set(target, field, value);
    protected static T Get<T>(object target, string field) => Player.Get<T>(target, field);

    protected string[] Errors()
    {
        lock (Log) return Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
    }
}
