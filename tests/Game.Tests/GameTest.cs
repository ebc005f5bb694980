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

    readonly List<Action<string>> sceneHooks = new List<Action<string>>();

    /// <summary>Runs after each scene load (after Awake, before Start), for this test only.</summary>
    protected void WhenSceneLoads(Action<string> hook)
    {
        sceneHooks.Add(hook);
        Engine.SceneLoaded += hook;
    }

    void OnLog(string line) { lock (Log) Log.Add(line); }

    public void Dispose()
    {
        Engine.LogWritten -= OnLog;
        foreach (Action<string> hook in sceneHooks) Engine.SceneLoaded -= hook;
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

    protected static GameObject Prefab(string path, Type component) => Player.Prefab(path, component);
    protected static GameObject Child(GameObject parent, string path, params Type[] components) => Player.Child(parent, path, components);
    protected static void Fill(Component c) => Player.Fill(c);

    /// <summary>
    /// Guest login, then enters the machine as the lobby does; the scene gets the content GameScene
    /// looks up by name (reel tiles, reel container, shade and win prefabs, symbol prefab, pay line,
    /// control panel). The lobby's own faults are cleared from the log.
    /// </summary>
    protected GameScene EnterMachine(string machine, Action<GameScene> content = null)
    {
        Prefab("GlobalShade", typeof(SpriteRenderer));
        Child(Prefab("NormalWin", typeof(Animator)), "coinText", typeof(TextMesh));
        GameObject general = Prefab("GeneralSymbol", typeof(GeneralSymbol));
        Child(general, "Symbol", typeof(SpriteRenderer));
        var effect = Child(general, "Effect", typeof(SymbolEffectController)).GetComponent<SymbolEffectController>();
        effect.stopLayers = effect.idleLayers = effect.hitLayers = effect.activeLayers = new GameObject[0];
        GameObject symbol = Prefab("Symbol", typeof(NewSymbol));
        symbol.GetComponent<NewSymbol>().symbolPrefabs = Enumerable.Repeat(general, 47).ToArray();
        GameObject payLine = Prefab("HighlightLine", typeof(HighlightLineTag));
        payLine.AddComponent<LineRenderer>();
        Prefab("Common/Pop_LevelUp", typeof(LevelUpPopup));
        Prefab("Common/Pop_UnlockSlot", typeof(PopUp_UnlockSlot));

        // Scene objects GameScene finds by name as it wakes.
        GameObject back = new GameObject("SlotBack");
        for (int i = 0; i < 15; i++) Child(back, "Tile" + i.ToString("D2"));
        foreach (GameObject go in new[] { back, new GameObject("ReelObjects"), new GameObject("EffectPanel") })
            UnityEngine.Object.DontDestroyOnLoad(go);

        WhenSceneLoads(name =>
        {
            if (name != machine) return;
            GameScene scene = GameScene.CurrentGameScene;
            scene.symbolPrefab = symbol;
            scene.highlightLinePrefab = payLine;
            scene.colorTable.highlightLineColors = Enumerable.Repeat(Color.yellow, 25).ToArray();

            GameObject holder = new GameObject("SlotUI");
            holder.SetActive(false);
            GameObject panel = Child(holder, "SlotControlPanel");
            Child(panel, "TotalBetCoinsPanel/TotalBetCoinsText", typeof(Text));
            Child(panel, "WinCoinsPanel/WinCoinsText", typeof(Text));
            Child(panel, "AutoSpinButton", typeof(Button));
            Child(panel, "AutoSpinButton/AutoSpinIcon");
            Child(panel, "AutoSpinButton/SpinCountText", typeof(Text));
            Child(panel, "AutoSpineButton2", typeof(Button));
            Child(panel, "SpinCountPanel");
            Child(panel, "SpinButton", typeof(Button));
            Child(panel, "StopAutoButton", typeof(Button));
            Child(panel, "PayTableButton", typeof(Button));
            Fill(panel.AddComponent<SlotControlPanel>());
            holder.SetActive(true);
            content?.Invoke(scene);
        });
        GuestLoginToLobby();
        lock (Log) Log.Clear();
        SceneLoader.Instance.SelectSlotMachineWithID(machine);
        StepUntil(() => ActiveScene == machine);
        Steps(30);
        return GameScene.CurrentGameScene;
    }

    protected static NoticePopup Dialog => PopupManager.Instance.CurShowPopUp.GetComponent<NoticePopup>();
    protected static string DialogText(string field) => Get<Text>(Dialog, field).text;
    protected static void Press(string button) => Get<GameObject>(Dialog, button).GetComponent<Button>().onClick.Invoke();

    /// <summary>The free games' prefabs: the spin count text, the cover and the result popup.</summary>
    protected static PopUp_Result FreeGamePrefabs()
    {
        Child(Prefab("FreeSpinText", typeof(Transform)), "Count", typeof(TextMesh));
        Prefab("Freegame_cover", typeof(Animator));
        PopUp_Result result = Prefab("Common/Pop_Result", typeof(PopUp_Result)).GetComponent<PopUp_Result>();
        Fill(result);
        Child(result.gameObject, "CoinText", typeof(Text));
        Set(result, "freeGameParts", new PopUp_Result_Display { coinDuration = 1f, closeDelay = 2f });
        return result;
    }

    protected static void Set(object target, string field, object value) => Player.Set(target, field, value);
    protected static T Get<T>(object target, string field) => Player.Get<T>(target, field);

    protected string[] Errors()
    {
        lock (Log) return Log.Where(l => l.StartsWith("Exception") || l.StartsWith("Error")).ToArray();
    }
}
