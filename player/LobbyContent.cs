// The start's scene content and prefabs for the Lobby (J7-J13), and the lobby canvas that back
// navigation reaches (J6).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>
    /// The Lobby's bottom panel stands where ApplicationFlowManager looks for it: "Canvas", then
    /// "Canvas/LobbyBottomPanel", its tournaments panel closed; its top panel carries the name the
    /// missions find it by. The page toggles share a group, and the time bonus canvas holds its TimeBonus.
    /// </summary>
    static partial void LobbyContent(GameObject[] roots)
    {
        LobbyScene lobby = Root<LobbyScene>(roots);
        GameObject canvas = Engine.SceneObject("Canvas");
        lobby.lobbyBottom.name = "LobbyBottomPanel";
        lobby.lobbyBottom.transform.SetParent(Child(canvas, "Canvas").transform, false);
        // The tournaments panel opens on demand (OnTournamentShow).
        Get<Transform>(lobby.lobbyBottom, "tournamentsContent").gameObject.SetActive(false);
        Get<TopUI>(lobby.lobbyBottom, "lobbyTopPanel").name = "LobbyTopPanel";
        lobby.TogglePanel.AddComponent<ToggleGroup>();
        TimeBonusPanel(Child(lobby.timeBonusCanvas, "TimeBonus", typeof(TimeBonus)).GetComponent<TimeBonus>());
    }

    /// <summary>
    /// The time bonus: its four order markers found by path, and the coin path its reward flies
    /// along, with the effects it takes from the coin and the hit.
    /// </summary>
    static void TimeBonusPanel(TimeBonus timeBonus)
    {
        Fill(timeBonus);
        foreach (string order in new[] { "1st", "2nd", "3rd", "4th" })
            Child(timeBonus.gameObject, "TimeBonusOrderPanel/TimeBonus" + order + "Panel");
        WinCoinPath path = Get<WinCoinPath>(timeBonus, "CoinMovePath");
        Get<GameObject>(path, "CoinImage").AddComponent<ParticleSystem>();
        Get<GameObject>(path, "CoinMoveEndHit").AddComponent<ParticleSystem>();
        Set(path, "PathList", new[] { Child(path.gameObject, "From").transform, Child(path.gameObject, "To").transform });
    }

    /// <summary>
    /// The lobby's grid page, page toggle, banner body and banner, room button (each machine's) with its
    /// jackpot counter and badges; the daily bonus popup and the special offers queued behind it.
    /// </summary>
    static partial void LobbyPrefabs()
    {
        Prefab("Lobby/GameButtonPage", typeof(GridLayoutGroup));
        Prefab("Lobby/Toggle", typeof(Toggle));
        GameObject body = Prefab("Lobby/Banner_Body", typeof(LobbyBanner));
        Set(body.GetComponent<LobbyBanner>(), "BannerIndexBts",
            Enumerable.Range(0, 3).Select(i => Child(body, "Index" + i, typeof(Image)).GetComponent<Image>()).ToArray());
        Prefab("Lobby/Banner_content", typeof(LobbyBannerContent));
        GameObject room = Prefab("Lobby/RoomButton", typeof(RoomButton));
        // Each machine's own button differs only in art: the contests' thumbnails load it by the machine's id.
        foreach (string machine in Machines) Engine.RegisterPrefab("Lobby/" + machine, room);
        Prefab("Lobby/RoomButtonJackpot", typeof(NumberSynchronizing)).AddComponent<Text>();
        foreach (string badge in new[] { "OpenToAll", "NewSlot", "HotSlot", "CommingSoon" })
            Prefab("Lobby/" + badge, typeof(RectTransform));
        DailyBonusPopup();
        Prefab("Common/Pop_CashShopSpecial", typeof(PopUp_CashShopSpecial));
        Prefab("Common/Pop_BeginnerPack", typeof(PopUp_BeginnerPack));
        PopUp_CashShopTimeLimit timeLimit = Prefab("Common/Pop_CashShopTimeLimit", typeof(PopUp_CashShopTimeLimit)).GetComponent<PopUp_CashShopTimeLimit>();
        foreach (string digit in new[] { "timeLeftLedDigit10", "timeLeftLedDigit1" })
        {
            GameObject led = Get<GameObject>(timeLimit, digit);
            led.AddComponent<LedDigit>();
            foreach (string segment in new[] { "LeftTopImage", "TopImage", "RightTopImage", "CenterImage", "LeftBottomImage", "BottomImage", "RightBottomImage" })
                Child(led, segment);
        }
    }

    /// <summary>
    /// The daily bonus: its animator, the wheel with an item (a value text) per reward of the daily
    /// bonus table, and the result panel with a crown per VIP grade.
    /// </summary>
    static void DailyBonusPopup()
    {
        GameObject daily = Prefab("Common/Pop_DailyBonus", typeof(DailyBonus));
        daily.AddComponent<Animator>();
        DailyBonusResult result = Child(daily, "Result", typeof(DailyBonusResult)).GetComponent<DailyBonusResult>();
        Fill(result);
        foreach (string list in new[] { "loginGauges", "loginSmallGauges", "loginGaugeText", "unitKeyFames" })
            Set(result, list, Array.CreateInstance(Field(result, list).FieldType.GetElementType(), 0));
        foreach (string counter in new[] { "likeCountText", "friendCountText", "missingCountText", "totalCoinText" })
            Get<NumberSynchronizing>(result, counter).gameObject.AddComponent<Text>();
        Set(result, "vipCrownSprites", Enumerable.Range(0, 14).Select(i => new Sprite()).ToArray());
        DailyBonusRoulette wheel = Child(daily, "Roulette", typeof(DailyBonusRoulette)).GetComponent<DailyBonusRoulette>();
        Fill(wheel);
        Set(wheel, "animationCurve", new AnimationCurve());
        for (int i = 0; i < 8; i++)
            Child(Child(wheel.gameObject, "item" + i, typeof(RouletteItem)), "value", typeof(Text));
    }
}
