// The start's prefabs and lobby parts for the meta game: VIP, benefits and achievements (J28, J29),
// profile and emblems (J30), daily missions and their notices (J31), the lottery (J32), contests in
// the lobby (J33), the leaderboard and tooltips (J34), settings (J35) and contact us (J36).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Player
{
    /// <summary>Blank sprites, one per VIP grade of the server's table (the art is not in the source).</summary>
    static List<Sprite> Grades() => Enumerable.Range(0, 5).Select(i => new Sprite { name = "Grade" + i }).ToList();

    static T Popup<T>(string name) where T : Component => Prefab("Common/" + name, typeof(T)).GetComponent<T>();

    /// <summary>An icon list's grid, four to a row.</summary>
    static void Grid(RectTransform content) => content.gameObject.AddComponent<GridLayoutGroup>().constraintCount = 4;

    static partial void MetaPrefabs()
    {
        // VIP: a sprite per grade, the achievement row with its claim button, and the sort menu's button.
        PopUp_VIP vip = Popup<PopUp_VIP>("Pop_VIP");
        Set(vip, "GradeImages", Grades());
        Set(vip, "GradeTextImages", Grades());
        GameObject achievement = Prefab("AchieveItem", typeof(UiAchieveItem));
        Child(achievement, "rightRect/ActionButton", typeof(Button));
        Set(vip, "Achievement_Emblem_Prefab", achievement);
        Set(vip, "Achievement_Sort_Text_Button_Prefab", Prefab("SortButton", typeof(UiButtonWithText)));
        PopUp_Benefit benefit = Popup<PopUp_Benefit>("Pop_Benefit");
        Set(benefit, "GradeImages", Grades());
        Set(benefit, "GradeTextImages", Grades());
        PopUp_VipUpgrade upgrade = Popup<PopUp_VipUpgrade>("Pop_VipUpgrade");
        Set(upgrade, "gradeImages", Grades().ToArray());
        Set(upgrade, "gradeTextImages", Grades().ToArray());

        // Profile and emblems: one icon prefab for portraits and emblems, and their grids.
        GameObject icon = Prefab("EmblemIcon", typeof(UiAchieveEmblemIcon));
        PopUp_Profile profile = Popup<PopUp_Profile>("Pop_Profile");
        Set(profile, "portraitPrefab", icon);
        Set(profile, "emblemPrefab", icon);
        Grid(Get<RectTransform>(profile, "contentTransform"));
        PopUp_Emblem emblems = Popup<PopUp_Emblem>("Pop_Emblem");
        Set(emblems, "emblemPrefab", icon);
        Grid(Get<RectTransform>(emblems, "contentTransform"));

        // Settings: the six switches in the order OnEnable reads them.
        PopUp_Setting setting = Popup<PopUp_Setting>("Pop_Setting");
        string[] switches = { "Music", "Effects", "Notifications", "AutoSpinLock", "JackpotAnnounce", "AutoClose" };
        Set(setting, "SideBts", switches.Select(s => Child(setting.gameObject, s, typeof(UiSideButton)).GetComponent<UiSideButton>()).ToArray());
        foreach (UiSideButton side in Get<UiSideButton[]>(setting, "SideBts")) Fill(side);

        // Contact us: nine categories with their captions, the first with subjects.
        PopUp_ContactUs contact = Popup<PopUp_ContactUs>("Pop_ContactUs");
        foreach (string field in new[] { "categoryDropdown", "subjectDropdown" })
        {
            Dropdown dropdown = Get<Dropdown>(contact, field);
            dropdown.captionText = Child(dropdown.gameObject, "Label", typeof(Text)).GetComponent<Text>();
        }
        string[] categories = { "Payment", "Coins", "Slots", "Bonus", "Account", "Facebook", "Bug", "Suggestion", "Other" };
        Get<Dropdown>(contact, "categoryDropdown").AddOptions(categories.ToList());
        Set(contact, "categoryElements", categories.Select(c => new SubjectStrings
            { subjects = c == "Payment" ? new List<string> { "Not received", "Charged twice" } : new List<string>() }).ToArray());

        MissionPrefabs();
        ContestPrefabs();
        LeaderBoardPrefabs();
    }

    /// <summary>
    /// The daily mission popup with its tabs (mission, lottery, info) switching their panels, the
    /// mission row, the reward notices and the lottery's rows and tickets.
    /// </summary>
    static void MissionPrefabs()
    {
        PopUp_DailyMission popup = Popup<PopUp_DailyMission>("Pop_DailyMission");
        GameObject body = Child(popup.gameObject, "Body", typeof(TabButtonGroup));
        var tabs = new[] { ("MissionTabButton", "MissionPanel", "ToggleMissionPanel"), ("LotteryTabButton", "LotteryPanel", "ToggleLotteryPanel"), ("FaqTabButton", "InfoPanel", "ToggleInfoPanel") };
        ToggleButtonAction[] elements = tabs.Select(t =>
        {
            Child(body, "Frame/" + t.Item2);
            var action = new ToggleButtonAction { button = Child(body, t.Item1, typeof(ToggleButton)).GetComponent<ToggleButton>(), onToggle = new ToggleEvent(), key = t.Item1 };
            action.onToggle.AddPersistentListener(popup, t.Item3);
            return action;
        }).ToArray();
        body.GetComponent<TabButtonGroup>().elements = elements;

        DailyMissionPanel missions = Child(body, "Frame/MissionPanel", typeof(DailyMissionPanel)).GetComponent<DailyMissionPanel>();
        Fill(missions);
        Get<NumberSynchronizing>(missions, "lotteryPrizePool").gameObject.AddComponent<Text>();
        Set(missions, "streakMissionObjects", Enumerable.Range(1, 7).Select(day =>
        {
            GameObject cell = Child(missions.gameObject, "Day" + day);
            Child(cell, "Complete");
            Child(cell, "Going", typeof(Image));
            Child(cell, "Going/GoingMask", typeof(Image));
            Child(cell, "CompleteText", typeof(Text));
            return cell;
        }).ToArray());
        Child(Get<GameObject>(popup, "newLotteryCount"), "CountText", typeof(Text));
        DailyLotteryPanel lottery = Child(body, "Frame/LotteryPanel", typeof(DailyLotteryPanel)).GetComponent<DailyLotteryPanel>();
        Fill(lottery);
        foreach (string field in new[] { "prevDateButton", "nextDateButton" }) Get<GameObject>(lottery, field).AddComponent<Button>();
        Get<NumberSynchronizing>(lottery, "todayPrizePoolText").gameObject.AddComponent<Text>();

        DailyMissionSlot slot = Prefab("Bonus/DailyMissionSlot", typeof(DailyMissionSlot)).GetComponent<DailyMissionSlot>();
        Child(Get<GameObject>(slot, "coinPanel"), "CoinsText", typeof(Text));
        Child(Get<GameObject>(slot, "lotteryPanel"), "LotteryCountText", typeof(Text));
        Prefab("Bonus/MissionCompletePanel", typeof(MissionNotificationPanel));
        Prefab("Common/RewardSlotSmall", typeof(RewardSlotSmall));
        Prefab("Common/Pop_StreakMissionComplete", typeof(PopUp_StreakMissionComplete));
        Prefab("Bonus/LotteryDateItem", typeof(LotteryDateItem));
        Prefab("Bonus/LotteryPlayer", typeof(LotteryPlayer));
        Prefab("Bonus/LotteryTicket", typeof(LotteryTicket));
        Prefab("Common/Pop_LotteryPurchase", typeof(PopUpCommon));
    }

    /// <summary>Places in a ranking: a place's texts and its coin panel, as the contest and leaderboard rows read them.</summary>
    static void Place(GameObject place, params string[] texts)
    {
        if (place.GetComponent<UserPanel>() == null) Fill(place.AddComponent<UserPanel>());
        foreach (string text in texts) Child(place, text, typeof(Text));
        Child(place, "CoinPanel/CoinImage");
        Child(place, "CoinPanel/CoinsText", typeof(Text));
    }

    /// <summary>The contest lobby's element and history cell, and the top places of a contest.</summary>
    static void ContestPrefabs()
    {
        ContestElement element = Prefab("Contest/ContestElement", typeof(ContestElement)).GetComponent<ContestElement>();
        element.gameObject.AddComponent<Button>();
        Child(Get<GameObject>(element, "rankingPanel"), "RankingText", typeof(Text));
        Prefab("Contest/ContestHistoryCell", typeof(ContestHistoryCell));
        GameObject top = Prefab("Contest/ContestTopPlacesPanel", typeof(Image));
        foreach (string place in new[] { "1stPlacePanel", "2ndPlacePanel", "3rdPlacePanel" }) Place(Child(top, place), "ScoreText");
        Place(Prefab("Contest/ContestPlacePanel", typeof(UserPanel)), "PlaceText", "ScoreText");
    }

    /// <summary>
    /// The leaderboard popup: its period toggles, pager buttons and my place, its rows, and the
    /// level tooltip.
    /// </summary>
    static void LeaderBoardPrefabs()
    {
        LeaderBoardPopup board = Popup<LeaderBoardPopup>("LeaderBoardPopup");
        GameObject daily = Child(board.gameObject, "PeriodPanel/DailyToggle", typeof(Toggle), typeof(ToggleButton));
        daily.GetComponent<Toggle>().group = Child(board.gameObject, "PeriodPanel", typeof(ToggleGroup)).GetComponent<ToggleGroup>();
        foreach (string button in new[] { "nowButton", "lastButton" })
        {
            Child(Get<Button>(board, button).gameObject, "OnText");
            Get<Button>(board, button).gameObject.AddComponent<ToggleButton>();
        }
        foreach ((string field, string caption) in new[] { ("winningsButtonText", "WINNINGS"), ("topWinButtonText", "TOP WIN"), ("expButtonText", "LEVEL"), ("balanceButtonText", "BALANCE") })
            Get<Text>(board, field).text = caption;
        Place(Get<GameObject>(board, "myPlacePanel"), "PlaceText", "PercentageText");
        GameObject top = Prefab("LeaderBoard/TopPlacesPanel", typeof(Image));
        foreach (string place in new[] { "1stPlacePanel", "2ndPlacePanel", "3rdPlacePanel" }) Place(Child(top, place));
        Place(Prefab("LeaderBoard/placePanel", typeof(UserPanel)), "PlaceText");
        Child(Prefab("Common/Tooltip", typeof(Image)), "TooltipPanel");
        Prefab("Common/LevelTooltip", typeof(LevelTooltip));
    }

    /// <summary>
    /// The Lobby's meta parts: the holder of mission reward notices on the shared canvas, the daily
    /// mission button with its new lottery count, and the contest lobby (tournaments, history, info) in the bottom panel's tournaments place, hidden
    /// until the bottom panel shows it.
    /// </summary>
    static partial void MetaLobbyContent(GameObject[] roots)
    {
        Child(Get<RectTransform>(Root<CommonUiCanvas>(roots), "commonUICanvas").gameObject, "NotificationPanel");
        LobbyBottomPanel bottom = Root<LobbyScene>(roots).lobbyBottom;
        Child(bottom.gameObject, "DailyMissionButton/NewCount/CountText", typeof(Text));
        Child(bottom.gameObject, "DailyMissionButton", typeof(DailyMissionButton));
        GameObject tournaments = Get<Transform>(bottom, "tournamentsContent").gameObject;
        tournaments.SetActive(false);
        GameObject contests = Child(tournaments, "ContestLobby", typeof(ContestLobby));
        foreach ((string name, Type panel) in new[] { ("TournamentPanel", typeof(ContestLobbyTournament)), ("HistoryPanel", typeof(ContestLobbyHistory)) })
        {
            Child(contests, name + "/Scroll View/Viewport/Content", typeof(RectTransform));
            Child(contests, name + "/StatusText", typeof(Text));
            Child(contests, name, panel);
        }
        Child(contests, "InfoPanel");
    }
}
