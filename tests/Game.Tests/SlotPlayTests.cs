using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SlotPlayTests : GameTest
{
    const string Machine = "ClassicGameScene";

    // ---- the machine scene's content, which the source lacks ----

    /// <summary>Finds or makes the child at a "A/B" path, with the given components.</summary>
    static GameObject Child(GameObject parent, string path, params Type[] components)
    {
        Transform t = parent.transform;
        foreach (string name in path.Split('/'))
        {
            Transform c = t.FindChild(name);
            if (c == null) { c = new GameObject(name).transform; c.SetParent(t, false); }
            t = c;
        }
        foreach (Type type in components) if (t.gameObject.GetComponent(type) == null) t.gameObject.AddComponent(type);
        return t.gameObject;
    }

    /// <summary>Gives each unset serialized object field a blank child, as a scene's placeholder would be.</summary>
    static void Fill(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
                else if (typeof(Transform).IsAssignableFrom(f.FieldType)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(MonoBehaviour))
                {
                    Component made = Child(c.gameObject, f.Name, f.FieldType).GetComponent(f.FieldType);
                    if (made is MonoBehaviour) Fill(made);
                    f.SetValue(c, made);
                }
            }
    }

    /// <summary>
    /// A prefab as Unity keeps one: active itself, outside every scene (under an inactive shelf), so
    /// that its copies wake. Built and filled by the base class's Prefab.
    /// </summary>
    GameObject shelf;

    GameObject Asset(string path, Type component)
    {
        if (shelf == null)
        {
            shelf = new GameObject("PrefabShelf");
            UnityEngine.Object.DontDestroyOnLoad(shelf);
            shelf.SetActive(false);
        }
        GameObject go = Prefab(path, component);
        go.transform.SetParent(shelf.transform, false);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Guest login, then enters the machine as the lobby does; the scene gets the content GameScene
    /// looks up by name (reel tiles, reel container, shade and win prefabs, symbol prefab, control panel).
    /// </summary>
    GameScene EnterMachine()
    {
        Asset("GlobalShade", typeof(SpriteRenderer));
        Child(Asset("NormalWin", typeof(Animator)), "coinText", typeof(TextMesh));
        GameObject general = Asset("GeneralSymbol", typeof(GeneralSymbol));
        Child(general, "Symbol", typeof(SpriteRenderer));
        var effect = Child(general, "Effect", typeof(SymbolEffectController)).GetComponent<SymbolEffectController>();
        effect.stopLayers = effect.idleLayers = effect.hitLayers = effect.activeLayers = new GameObject[0];
        GameObject symbol = Asset("Symbol", typeof(NewSymbol));
        symbol.GetComponent<NewSymbol>().symbolPrefabs = Enumerable.Repeat(general, 47).ToArray();
        GameObject payLine = Asset("HighlightLine", typeof(HighlightLineTag));
        payLine.AddComponent<LineRenderer>();

        Prefab("Common/Pop_LevelUp", typeof(LevelUpPopup));
        Prefab("Common/Pop_UnlockSlot", typeof(PopUp_UnlockSlot));

        // The sound front the game's first scene carries, with a clip for each effect.
        Engine.CreateSceneRoot<SoundHelper>().soundEffectClip =
            Enumerable.Range(0, (int)SoundHelper.FX_ID.SOUND_EFFECT_SIZE).Select(_ => new AudioClip()).ToArray();

        // Scene objects GameScene finds by name as it wakes.
        GameObject back = new GameObject("SlotBack");
        for (int i = 0; i < 15; i++) Child(back, "Tile" + i.ToString("D2"));
        foreach (GameObject go in new[] { back, new GameObject("ReelObjects"), new GameObject("EffectPanel") })
            UnityEngine.Object.DontDestroyOnLoad(go);

        Action<string> fill = name =>
        {
            if (name != Machine) return;
            GameScene scene = GameScene.CurrentGameScene;
            scene.symbolPrefab = symbol;
            scene.highlightLinePrefab = payLine;
            scene.colorTable.highlightLineColors = Enumerable.Repeat(Color.yellow, 25).ToArray();
            Get<GameObject>(PopupManager.Instance, "PopBackCover").AddComponent<Image>();
            PopupManager.Instance.gameObject.AddComponent<Canvas>();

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
        };
        Engine.SceneLoaded += fill;
        try
        {
            GuestLoginToLobby();
            lock (Log) Log.Clear();   // the lobby's own faults are its jobs' tests' concern
            SceneLoader.Instance.SelectSlotMachineWithID(Machine);
            StepUntil(() => ActiveScene == Machine);
        }
        finally
        {
            Engine.SceneLoaded -= fill;
        }
        Steps(30);
        return GameScene.CurrentGameScene;
    }

    static SlotControlPanel Panel => UnityEngine.Object.FindObjectOfType<SlotControlPanel>();
    static string PanelText(string path) => Panel.transform.FindChild(path).GetComponent<Text>().text;
    static ReelState.STATE State(GameScene scene) => Get<ReelState>(scene, "reelState").State;
    static SlotMachine Slot(GameScene scene) => Get<SlotMachine>(scene, "slotMachine");

    static readonly int[][] Losing = { new[] { 11, 12, 13 }, new[] { 14, 15, 6 }, new[] { 7, 8, 9 }, new[] { 10, 11, 12 }, new[] { 13, 14, 15 } };

    void QueueWindow(int[][] window) => Server.QueueSpinReply("{\"detail\":{\"window\":" + LitJson.JsonMapper.ToJson(window) + "}}");

    void AssertNoErrors() => Assert.True(Errors().Length == 0, string.Join("\n", Errors()));

    // ---- J14 ----

    [Fact]
    public void SpinStopsOnTheServersWindowCountsTheWinUpAndCreditsIt()
    {
        GameScene scene = EnterMachine();
        Assert.Equal(ReelState.STATE.WAIT, State(scene));
        var user = Server.UserByToken(AccountManager.Instance.token);
        long before = user.coins;

        // Three P1 (id 6) from the left on pay line 0, the middle row: a plain (ungraded) win.
        int[][] window = { new[] { 11, 6, 12 }, new[] { 13, 6, 14 }, new[] { 15, 6, 11 }, new[] { 12, 7, 13 }, new[] { 14, 8, 15 } };
        QueueWindow(window);
        Panel.OnSpinButtonClicked();
        Assert.Equal(ReelState.STATE.SYNC, State(scene));
        StepUntil(() => State(scene) == ReelState.STATE.IDLE && AccountManager.Instance.credit == user.coins, 600);

        SlotMachine slot = Slot(scene);
        ClassicLine[] reels = Get<ClassicLine[]>(scene, "reelLines");
        for (int reel = 0; reel < 5; reel++)
            for (int row = 0; row < 3; row++)
                Assert.Equal(window[reel][row], reels[reel].GetVisibleTile(row).GetComponent<NewSymbol>().type);
        Assert.True(slot.hasHitInfo);
        Assert.Equal(50 * slot.bet, slot.totalWin);
        Assert.Equal(before - slot.totalBet + slot.totalWin, user.coins);
        Assert.Equal(user.coins, Get<long>(scene, "creditCoin"));
        Assert.Equal(DisplayTextUtil.InsertComma(slot.totalWin.ToString(), 0), PanelText("WinCoinsPanel/WinCoinsText"));
        AssertNoErrors();
    }

    // ---- J15 ----

    [Fact]
    public void BetLinesAutoSpinAndTheContinueOfferWhenCoinsRunShort()
    {
        GameScene scene = EnterMachine();
        SlotMachine slot = Slot(scene);
        var user = Server.UserByToken(AccountManager.Instance.token);

        // Auto spin: three spins reach the server, then the panel is back to manual.
        for (int i = 0; i < 3; i++) QueueWindow(Losing);
        Panel.OnSpinCountButtonClicked(3);
        StepUntil(() => Server.RequestLog.Count(p => p == "/game/spin") == 3 && State(scene) == ReelState.STATE.WAIT, 900);
        Assert.Equal(0, Get<int>(scene, "autoSpinCount"));
        // A level-up on the way credits its reward when its popup closes itself.
        StepUntil(() => PopupManager.Instance.CurShowPopUp == null, 300);
        Assert.Equal(user.coins, AccountManager.Instance.credit);

        long[] table = slot.betTable;
        int index = Array.IndexOf(table, slot.bet);
        Panel.OnPlusBetCoinsButtonClicked();
        Assert.Equal(table[index + 1], slot.bet);
        Assert.Equal(DisplayTextUtil.InsertComma(slot.totalBet.ToString(), 0), PanelText("TotalBetCoinsPanel/TotalBetCoinsText"));
        Panel.OnMinusBetCoinsButtonClicked();
        Assert.Equal(table[index], slot.bet);
        Panel.OnMaxBetCoinsButtonClicked();
        Assert.Equal(table.Last(b => b * slot.betMultiplier <= AccountManager.Instance.credit), slot.bet);
        while (slot.bet != table[index]) scene.MinusBet();
        scene.MinusLine();
        Assert.Equal(slot.payLineCount - 1, slot.lines);
        scene.PlusLine();
        scene.PlusLine();
        Assert.Equal(1, slot.lines);
        scene.MaxLine();
        Assert.Equal(slot.payLineCount, slot.lines);

        // A losing spin that leaves less than the bet opens the continue offer.
        Prefab("Common/Pop_CashShopContinue", typeof(PopUp_CashShopContinue));
        long drain = AccountManager.Instance.credit - slot.totalBet - 1;
        AccountManager.Instance.SubCredit(drain);
        user.coins -= drain;
        Set(scene, "creditCoin", AccountManager.Instance.credit);
        QueueWindow(Losing);
        scene.OnSpinButton();
        StepUntil(() => PopupManager.Instance.CurShowPopUp != null, 600);
        Assert.Equal("Pop_CashShopContinue", PopupManager.Instance.CurShowPopUp.name);
        Assert.Equal(1, user.coins);
        AssertNoErrors();
    }
}
