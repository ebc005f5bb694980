using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class BonusGameTests : GameTest
{
    /// <summary>The least machine content GameScene looks up (the scenes and prefabs are not in the source).</summary>
    void EnterMachine(string type)
    {
        Prefab("GlobalShade", typeof(SpriteRenderer));
        Prefab("NormalWin", typeof(Animator));
        UnityEngine.Object.DontDestroyOnLoad(new GameObject("EffectPanel"));
        Action<string> fill = null;
        fill = scene =>
        {
            if (scene != type) return;
            Engine.SceneLoaded -= fill;
            foreach (string name in new[] { "SlotBack", "ReelObjects" }) new GameObject(name);
            GameObject popParent = Get<RectTransform>(PopupManager.Instance, "PopParent").gameObject;
            if (popParent.GetComponent<Canvas>() == null) popParent.AddComponent<Canvas>();
            GameObject general = Engine.CreateSceneRoot(typeof(GeneralSymbol));
            GameObject symbol = new GameObject("Symbol");
            symbol.SetActive(false);
            symbol.AddComponent<NewSymbol>().symbolPrefabs = Enumerable.Repeat(general, 20).ToArray();
            symbol.SetActive(true);
            GameObject panel = new GameObject("SlotControlPanel");
            panel.SetActive(false);
            foreach (string path in new[] { "TotalBetCoinsPanel/TotalBetCoinsText", "WinCoinsPanel/WinCoinsText", "AutoSpinButton/SpinCountText",
                "AutoSpinButton/AutoSpinIcon", "AutoSpineButton2", "SpinCountPanel", "SpinButton", "StopAutoButton", "PayTableButton" })
            {
                Transform parent = panel.transform;
                foreach (string part in path.Split('/'))
                {
                    Transform child = parent.Find(part) ?? new GameObject(part).transform;
                    child.SetParent(parent);
                    parent = child;
                }
                parent.gameObject.AddComponent(path.EndsWith("Text") ? typeof(Text) : typeof(Button));
            }
            panel.transform.Find("AutoSpinButton").gameObject.AddComponent<Button>();
            SlotControlPanel control = panel.AddComponent<SlotControlPanel>();
            Set(control, "spinButtonImage", panel.transform.Find("SpinButton").gameObject.AddComponent<Image>());
            Set(control, "BottomUiTr", panel.transform);
            Set(control, "BabySpin", Engine.CreateSceneRoot<UiBabySpinIcon>());
            Set(control, "CoinMovePath", Engine.CreateSceneRoot<WinCoinPath>());
            foreach (string name in new[] { "FreeGameEffect", "FreeGamePanel", "JackpotGamePanel" }) Set(control, name, new GameObject(name));
            foreach (string name in new[] { "FreeGameCountText", "JackpotGameCountText" }) Set(control, name, new GameObject(name).AddComponent<Text>());
            panel.SetActive(true);
            GameScene game = UnityEngine.Object.FindObjectOfType<GameScene>();
            Set(game, "symbolPrefab", symbol);
            if (type != "LuckyWheelWannaBell" && type != "MonsterPicnic") Set(game, "SlotSpinBGSound", new[] { new AudioClip() });
        };
        Engine.SceneLoaded += fill;
        SceneLoader.Instance.SelectSlotMachineWithType(type);
        StepUntil(() => ActiveScene == type);
        Steps(5);
    }

    [Fact]
    public void MermaidChestPicksRevealTheServersKeysAndCreditTheWin()
    {
        GuestLoginToLobby();
        GameObject result = Prefab("Common/Pop_Result", typeof(PopUp_Result));
        Get<PopUp_Result_Display>(result.GetComponent<PopUp_Result>(), "bonusGameParts").effect.AddComponent<PopUpEffect>();
        EnterMachine("UnderTheSea");
        UnderTheSea scene = UnityEngine.Object.FindObjectOfType<UnderTheSea>();
        BG_Mermaid bonus = Get<BG_Mermaid>(scene, "bonusController");
        var boxes = Enumerable.Range(0, 4).Select(i => Engine.CreateSceneRoot<SecretBox>()).ToList();
        boxes.ForEach(b => b.gameObject.AddComponent<Collider>());
        Set(bonus, "boxList", boxes);
        // The scene's art: one sprite, sound and lit icon per reward symbol.
        foreach (string name in new[] { "prizeSprites", "deactiveSprites" }) Set(bonus, name, Enumerable.Range(0, 6).Select(i => Sprite.Create(null, default, default)).ToArray());
        Set(bonus, "symbolSound", Enumerable.Range(0, 6).Select(i => new AudioClip()).ToArray());
        foreach (string name in new[] { "exitTrigger", "prizeTrigger1", "prizeTrigger2", "prizeTrigger3" })
            Set(bonus, name, Enumerable.Range(0, 3).Select(i => Engine.CreateSceneRoot<ToggleSymbol>()).ToArray());

        Server.QueueSpinReply("{\"gameData\":{\"reward\":{\"bonusGame\":{\"value\":1,\"stage\":1}}}}");
        Server.QueueBonusReply("{\"miniGame\":[\"Nimo\",\"Witch\",\"Pearl\"],\"winCoins\":3000}");
        scene.OnSpinButton();
        StepUntil(() => boxes[0].ClickDelegate != null);
        boxes[2].Click();
        StepUntil(() => Get<int>(bonus, "rewardIndex") < 0);
        boxes[0].Click();
        StepUntil(() => !Get<GameObject>(bonus, "selectingObject").activeSelf);

        Assert.Equal(3, Get<long>(bonus, "_prize"));
        Assert.True(boxes.All(b => b.isOpen == (b != boxes[3])));
        var user = Server.UserByToken(AccountManager.Instance.token);
        Assert.Equal(user.coins, AccountManager.Instance.credit);
        Assert.Empty(Errors().Where(e => e.Contains("BG_Mermaid") || e.Contains("UnderTheSea")));
    }
}
