// The start's scene content and prefabs for slot play (J14-J22): each machine scene's reel tiles,
// reel and effect containers, shade, top and bottom panels with the control panel, pay table and
// contest room, the machine's own parts, and the prefabs the machines load (symbols, wins, free
// games, result and level-up popups, pay line slots, contest places).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>Symbols each machine's symbol prefab holds, one per symbol id of the machine definitions.</summary>
    const int SymbolCount = 47;

    /// <summary>Rows of every machine's window; reels are five but for LuckyWheelWannaBell's three.</summary>
    const int Rows = 3;

    static partial void MachinePrefabs()
    {
        // A symbol: one child per symbol id (named after it), each with its sprite and effect layers.
        GameObject[] symbols = Enumerable.Range(0, SymbolCount).Select(id =>
        {
            GameObject general = Prefab(id == 0 ? "GeneralSymbol" : "Symbols/Symbol" + id, typeof(GeneralSymbol));
            general.name = "Symbol" + id;
            general.AddComponent<SpriteRenderer>();
            Child(general, "Symbol", typeof(Animator));
            var effect = Child(general, "Effect", typeof(SymbolEffectController)).GetComponent<SymbolEffectController>();
            effect.stopLayers = effect.idleLayers = effect.hitLayers = effect.activeLayers = new GameObject[0];
            return general;
        }).ToArray();
        Prefab("Symbol", typeof(NewSymbol)).GetComponent<NewSymbol>().symbolPrefabs = symbols;
        Prefab("HighlightLine", typeof(HighlightLineTag)).AddComponent<LineRenderer>();

        Prefab("GlobalShade", typeof(SpriteRenderer));
        Child(Prefab("NormalWin", typeof(Animator)), "coinText", typeof(TextMesh));
        Prefab("5OfaKind", typeof(Transform));
        Child(Prefab("FreeSpinText", typeof(Transform)), "Count", typeof(TextMesh));
        Prefab("Freegame_cover", typeof(Animator));
        Prefab("JackpotText", typeof(Animator));

        // The result popups: each game's parts count up for a second and close after two.
        PopUp_Result result = Prefab("Common/Pop_Result", typeof(PopUp_Result)).GetComponent<PopUp_Result>();
        Get<NumberSynchronizing>(result, "CoinText").gameObject.AddComponent<Text>();
        foreach (string parts in new[] { "freeGameParts", "bonusGameParts", "jackpotGameParts" })
        {
            PopUp_Result_Display display = Get<PopUp_Result_Display>(result, parts);
            display.effect.AddComponent<PopUpEffect>();
            display.coinDuration = 1f;
            display.closeDelay = 2f;
        }
        PopUp_ResultRenew renew = Prefab("Common/Pop_ResultRenew", typeof(PopUp_ResultRenew)).GetComponent<PopUp_ResultRenew>();
        renew.gameObject.AddComponent<Animator>();
        Get<GameObject>(renew, "textJackPotTag").AddComponent<Image>();
        foreach (var (name, count) in new[] { ("text_tag", 9), ("JackpotTextImage", 3), ("JackpotPanelImage", 3) })
            Set(renew, name, Enumerable.Range(0, count).Select(i => new Sprite()).ToArray());

        Prefab("Common/Pop_LevelUp", typeof(LevelUpPopup));
        Prefab("Common/Pop_UnlockSlot", typeof(PopUp_UnlockSlot));

        GameObject paylineSlot = Prefab("PayTable/PaylineSlot", typeof(PaylineSlot));
        Child(paylineSlot, "BackgroundImage/IdText", typeof(Text));
        Child(paylineSlot, "BackgroundImage", typeof(Image));

        foreach (string place in new[] { "Contest/ContestPlaceSelf", "Contest/ContestPlaceOther" })
        {
            GameObject panel = Prefab(place, typeof(ContestPlace));
            foreach (string path in new[] { "PointsText", "RankingText", "DetailPanel/ScoreText", "DetailPanel/PointsText" }) Child(panel, path, typeof(Text));
        }
        Prefab("Common/Pop_ContestMore", typeof(PopUp_ContestMore));   // its top list's places: MetaContent's contest prefabs
    }

    /// <summary>
    /// GoldRush's jackpot scene: the matching game with its twelve chests (each shown as the game
    /// starts), a sprite per prize tier and the places the winning chests fly to.
    /// </summary>
    static void MatchingGameContent(GameObject[] roots)
    {
        MatchingGame.MatchingGame game = Root<MatchingGame.MatchingGame>(roots);
        var chests = Enumerable.Range(0, 12).Select(i =>
        {
            GameObject chest = Child(game.gameObject, "Chest" + i);
            Child(chest, "PrizeImage", typeof(SpriteRenderer), typeof(Animator));
            Child(chest, "ChestButton", typeof(Button));
            Child(chest, "Selected", typeof(SpriteRenderer)).SetActive(false);
            Fill(chest.AddComponent<MatchingGame.JackpotChest>());
            chest.GetComponent<MatchingGame.JackpotChest>().controller = game;
            chest.SetActive(false);
            return chest;
        }).ToList();
        Set(game, "JackpotController", game.gameObject);   // StartGame shows the root GoldRush hid
        Set(game, "chestArray", chests);
        Set(game, "prizeSprites", Enumerable.Range(0, 4).Select(i => new Sprite()).ToArray());
        Set(game, "WinMovePos", Enumerable.Range(0, 3).Select(i => Child(game.gameObject, "Win" + i).transform).ToArray());
    }

    static partial void MachineContent(string scene, GameObject[] roots)
    {
        GameScene game = Root<GameScene>(roots);
        if (game == null) return;
        game.gameObject.name = "Controller";   // PayTablePopup finds the machine there
        SlotScene(game, scene == "LuckyWheelWannaBell" ? 3 : 5);
        GameObject root = game.gameObject;
        switch (scene)
        {
            case "BellClassic":   // the jackpot's big bell, whose shake clip ends in its callback, and the five bell parts it drops
                BellClassic_JackPot jackpot = Get<BellClassic_JackPot>(game, "BellJackPotController");
                BellClassic_BigBell bell = Get<BellClassic_BigBell>(jackpot, "BigBell");
                Animator shake = bell.gameObject.AddComponent<Animator>();
                shake.runtimeAnimatorController = new RuntimeAnimatorController("shake").AddEvent("shake", 1f, nameof(BellClassic_BigBell.ShakeEndAnimation_CallBack));
                Set(bell, "BigBellAni", shake);
                Set(jackpot, "BellParts", Enumerable.Range(0, 5).Select(i => Child(jackpot.gameObject, "BellPart" + i)).ToList());
                foreach (GameObject part in Get<System.Collections.Generic.List<GameObject>>(jackpot, "BellParts")) part.SetActive(false);
                break;
            case "ChicagoGangsters":
                Get<TextMesh>(game, "MultiText").gameObject.AddComponent<Animator>();
                break;
            case "DancingParty":   // a dancer over each reel
                Set(game, "Special_Symbols", Parts<DancingParty_DanceEffect>(root, "Dancer", 5));
                break;
            case "DazzlingCoin":
                Set(game, "SlotSpinBGSound", Clips(1));
                Set(game, "WildSound", Clips(5));   // one per reel
                break;
            case "GoldRushGameScene":
            case "TreasureHunterScene":
                Part<JackpotEffect>(root, "JackpotEffect");   // found by name
                break;
            case "LuckyWheelWannaBell":
                // A lamp per reward id, a flip per reel, and the wheel's rewards (times the bet).
                Set(game, "HitLists", Parts<HitInfoShowObj>(root, "HitList", 4).ToList());
                // Each flip's clip shows its switch object mid-flip (0 as the bonus starts, 1 as it ends) and calls back at its end.
                var flips = Parts<LuckyWheelSwitchObject.SwitchObjectPosition>(root, "SwitchObject", 3);
                foreach (var flip in flips)
                {
                    Animator clip = flip.gameObject.AddComponent<Animator>();
                    clip.runtimeAnimatorController = new RuntimeAnimatorController("Stop", "Hit")
                        .AddEvent("Hit", 0.5f, nameof(flip.AnihalfCall)).AddEvent("Hit", 1f, nameof(flip.AniEndCall));
                    Set(flip, "SwitchAni", clip);
                    Set(flip, "SwitchObjects", Enumerable.Range(0, 2).Select(i => Child(flip.gameObject, "Switch" + i)).ToList());
                    foreach (GameObject shown in Get<System.Collections.Generic.List<GameObject>>(flip, "SwitchObjects")) shown.SetActive(false);
                }
                Set(game, "SwitchObjects", flips.ToList());
                Set(Get<LuckyWheelBonusControl>(game, "BonusControl"), "BonusValues", new System.Collections.Generic.List<long> { 1, 2, 3, 5, 10, 20, 50 });
                break;
            case "MagicShowScene":   // the effect that turns a cell into a wild
                Fill(((MagicShowScene)game).symbolTransformEffect.AddComponent<SymbolTransformAnimator>());
                break;
            case "MonsterPicnic":
                // The free-game choice's three buttons, 14 small pumpkins and the big one, normal and bonus art.
                Get<GameObject>(game, "FreeGameChoiceSelectObj").AddComponent<Animator>();
                Set(game, "choiceButtonImage", Parts<SpriteRenderer>(root, "Choice", 3));
                GameObject pumpkins = Get<GameObject>(game, "pumpkinGroup");
                for (int i = 0; i < 15; i++) Child(pumpkins, "Pumpkin" + i, typeof(SpriteRenderer));
                Get<GameObject>(game, "jackpotPumpkinImage").AddComponent<Animator>();
                foreach (string art in new[] { "smallPumpkinImage", "bigPumpkinImage", "jackpotImage" })
                    Set(game, art, new[] { new Sprite(), new Sprite() });
                Set(game, "jackpotFontMaterial", new[] { new Material(), new Material() });
                break;
            case "NeonSeven":
                Set(game, "SlotSpinBGSound", Clips(1));
                break;
            case "Slot21th":
                Set(game, "SlotSpinBGSound", Clips(1));
                PickGame(Get<BG_SymbolMatch>(game, "bonusController"), 6);
                break;
            case "UnderTheSea":
                Set(game, "SlotSpinBGSound", Clips(1));
                PickGame(Get<BG_Mermaid>(game, "bonusController"), 4);
                break;
            case "RoseGarden":   // normal and bonus backgrounds
                Set(game, "BackGround", new[] { Child(root, "Normal"), Child(root, "Bonus") });
                break;
            case "TripleGoldScene":   // a backlight per jackpot prize
                Set(game, "jackpotBacklight", new[] { "mega", "major", "minor", "mini" }.Select(n => Child(root, "Backlight_" + n)).ToArray());
                break;
            case "WildWest":   // normal and free-game backgrounds and skins
                Set(game, "backGround", new[] { Child(root, "NormalBack"), Child(root, "FreeBack") });
                Set(game, "Skins", new[] { Child(root, "NormalSkin"), Child(root, "FreeSkin") });
                break;
        }
    }

    /// <summary>A chest-pick bonus game: its chests, a sprite, dimmed sprite and sound per reward, and its lamps.</summary>
    static void PickGame(MonoBehaviour bonus, int chests)
    {
        Set(bonus, "boxList", Parts<SecretBox>(bonus.gameObject, "Box", chests).ToList());
        foreach (SecretBox box in Get<System.Collections.Generic.List<SecretBox>>(bonus, "boxList")) box.gameObject.AddComponent<Collider>();
        foreach (string art in new[] { "prizeSprites", "deactiveSprites" }) Set(bonus, art, Enumerable.Range(0, 6).Select(i => new Sprite()).ToArray());
        Set(bonus, "symbolSound", Clips(6));
        if (bonus is BG_Mermaid)
            foreach (string lamps in new[] { "jackpotTrigger", "jackpotMultiplier", "exitTrigger", "prizeTrigger1", "prizeTrigger2", "prizeTrigger3", "prizeMultiplier", "jackpotImages" })
                Set(bonus, lamps, Parts<ToggleSymbol>(bonus.gameObject, lamps, 3));
    }

    static AudioClip[] Clips(int count) => Enumerable.Range(0, count).Select(i => new AudioClip()).ToArray();

    /// <summary>Numbered parts carrying T under the parent, filled as a scene's would be.</summary>
    static T[] Parts<T>(GameObject parent, string name, int count) where T : Component =>
        Enumerable.Range(0, count).Select(i => Part<T>(parent, name + i)).ToArray();

    /// <summary>A part carrying T, filled as a scene's would be.</summary>
    static T Part<T>(GameObject parent, string name) where T : Component
    {
        T part = Child(parent, name, typeof(T)).GetComponent<T>();
        if (part is MonoBehaviour behaviour) Fill(behaviour);
        return part;
    }

    /// <summary>
    /// What GameScene finds as it wakes and starts: the reel tiles (named row by row), the reel and
    /// effect containers, the shade, the top panel, the bottom panel with the control panel, the
    /// symbol and pay line prefabs and a colour per pay line.
    /// </summary>
    static void SlotScene(GameScene game, int reels)
    {
        GameObject root = game.gameObject;
        GameObject back = Child(root, "SlotBack");
        for (int i = 0; i < reels * Rows; i++) Child(back, "Tile" + i.ToString("D2"));
        Child(root, "ReelObjects");
        Child(root, "EffectPanel");
        Child(root, "SlotShade");
        Get<TopUI>(game, "topUI").name = "SlotTopPanel";
        game.symbolPrefab = Resources.Load<GameObject>("Symbol");
        game.highlightLinePrefab = Resources.Load<GameObject>("HighlightLine");
        game.colorTable.highlightLineColors = Enumerable.Repeat(Color.yellow, 25).ToArray();
        // The jackpot counters, one per prize, named after it.
        JackpotNumberTexts counters = Get<JackpotNumberTexts>(game, "jackpotNumberTextManager");
        Set(counters, "JackPotTextList", new[] { "grand", "major", "minor", "mini" }
            .Select(prize => Child(counters.gameObject, prize, typeof(TextMesh), typeof(MeshRenderer), typeof(NumberSynchronizing)).GetComponent<NumberSynchronizing>()).ToList());

        GameObject panel = Child(Engine.SceneObject("SlotBottomPanel"), "SlotControlPanel");
        foreach (string text in new[] { "TotalBetCoinsPanel/TotalBetCoinsText", "WinCoinsPanel/WinCoinsText", "AutoSpinButton/SpinCountText" })
            Child(panel, text, typeof(Text));
        foreach (string button in new[] { "AutoSpinButton", "AutoSpineButton2", "SpinButton", "StopAutoButton", "PayTableButton" })
            Child(panel, button, typeof(Button));
        Child(panel, "AutoSpinButton/AutoSpinIcon");
        Fill(panel.AddComponent<SlotControlPanel>());
        // The auto spin counts, each button wired to start that many spins.
        foreach (int count in new[] { 10, 50, 100 })
            Child(panel, "SpinCountPanel/SpinCount" + count + "Button", typeof(Button)).GetComponent<Button>().onClick
                .AddPersistentListener(panel.GetComponent<SlotControlPanel>(), nameof(SlotControlPanel.OnSpinCountButtonClicked), count);
        PayTable(game);
        ContestRoom(root);
    }

    /// <summary>
    /// The pay table popup: three tab buttons in a tab group, each showing its panel, and the
    /// panels with the scroll contents they fill. The scene holds it hidden.
    /// </summary>
    static void PayTable(GameScene game)
    {
        GameObject root = game.payTable;
        root.name = "PayTablePopup";
        root.SetActive(false);
        PayTablePopup popup = root.AddComponent<PayTablePopup>();
        Action[] tabs = { popup.payTableTabButtonClicked, popup.paylinesTabButtonClicked, popup.howToPlayTabButtonClicked };
        root.AddComponent<TabButtonGroup>().elements = new[] { "PayTable", "Paylines", "HowtoPlay" }.Select((name, i) =>
        {
            var element = new ToggleButtonAction { button = Child(root, name + "TabButton", typeof(ToggleButton)).GetComponent<ToggleButton>(), onToggle = new ToggleEvent() };
            element.onToggle.AddListener(on => { if (on) tabs[i](); });
            return element;
        }).ToArray();
        GameObject table = Child(root, "PayTablePanel", typeof(PayTablePanel)), lines = Child(root, "PaylinesPanel", typeof(PaylinesPanel)), howto = Child(root, "HowtoPlayPanel", typeof(HowtoPlayPanel));
        Set(table.GetComponent<PayTablePanel>(), "payTable_Item", Child(table, "PayTableView/Viewport/Content/Item", typeof(Image)));
        Set(howto.GetComponent<HowtoPlayPanel>(), "payTable_Item", Child(howto, "HowtoPlayView/Viewport/Content/Item", typeof(Image)));
        Child(lines, "PaylinesView/Viewport/Content");
        Set(popup, "payTablePanelObject", table);
        Set(popup, "paylinesPanelObject", lines);
        Set(popup, "howtoPlayPanelObject", howto);
    }

    /// <summary>The contest room beside the reels: its panels, texts, toggle buttons and time gauge, five places shown.</summary>
    static void ContestRoom(GameObject parent)
    {
        GameObject room = Child(parent, "ContestRoom");
        Child(room, "OnGoingPanel/Content");
        foreach (string path in new[] { "ToggleButton/Open", "ToggleButton/Close" }) Child(room, path, typeof(Button));
        foreach (string path in new[] { "OnGoingPanel/PrizePool/PrizeText", "OnGoingPanel/PrizePool/StatusText", "NonGoingPanel/StatusText" }) Child(room, path, typeof(Text));
        Fill(Child(room, "OnGoingPanel/TimeGauge", typeof(ContestTimeStatus)).GetComponent<ContestTimeStatus>());
        Set(room.AddComponent<ContestRoom>(), "RankingDisplayCount", 5);
    }
}
