using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SceneTests : GameTest
{
    /// <summary>
    /// Signs in, then supplies the Lobby's bottom panel where the flow manager looks for it
    /// (Canvas, then "Canvas/LobbyBottomPanel"), kept across loads as the scene would hold it.
    /// </summary>
    Transform SignInWithLobbyPanel()
    {
        AccountManager.Instance.GuestLogin();
        StepUntil(() => AccountManager.Instance.hasSession);
        GameObject canvas = new GameObject("Canvas");
        Object.DontDestroyOnLoad(canvas);
        GameObject inner = new GameObject("Canvas");
        inner.transform.SetParent(canvas.transform);
        GameObject panel = Engine.CreateSceneRoot(typeof(LobbyBottomPanel));
        panel.name = "LobbyBottomPanel";
        Get<LobbyScene>(panel.GetComponent<LobbyBottomPanel>(), "LinkLobbyScene").gameObject.SetActive(false);
        panel.transform.SetParent(inner.transform);
        Transform tournaments = Get<Transform>(panel.GetComponent<LobbyBottomPanel>(), "tournamentsContent");
        tournaments.gameObject.SetActive(false);
        return tournaments;
    }

    [Fact]
    public void OpenLiveContestGoesThroughLoadingToTheLobbyAndOpensTournaments()
    {
        Transform tournaments = SignInWithLobbyPanel();
        var loaded = new List<string>();
        Engine.SceneLoaded += loaded.Add;
        try
        {
            ApplicationFlowManager.Instance.OpenLiveContest();
            StepUntil(() => ActiveScene == "Lobby");
            Steps(2);
        }
        finally { Engine.SceneLoaded -= loaded.Add; }

        Assert.Equal(new[] { "Loading", "Lobby" }, loaded);
        Assert.Equal(100, SceneLoader.Instance.progress);
        Assert.True(tournaments.gameObject.activeSelf);
        Assert.True(ApplicationFlowManager.Instance.ExistsRemovableObject());
    }

    [Fact]
    public void BackClosesTheTournamentPanelThenAsksToQuit()
    {
        Transform tournaments = SignInWithLobbyPanel();
        Prefab("Common/Pop_Quit", typeof(PopUp_Quit));
        ApplicationFlowManager.Instance.OpenLiveContest();
        StepUntil(() => ActiveScene == "Lobby" && tournaments.gameObject.activeSelf);

        Engine.PressKey(KeyCode.Escape);
        Steps(2);
        Assert.False(tournaments.gameObject.activeSelf);
        Assert.False(PopupManager.Instance.IsExist("Pop_Quit"));

        Engine.PressKey(KeyCode.Escape);
        Steps(2);
        Assert.True(PopupManager.Instance.IsExist("Pop_Quit"));
    }

    [Fact]
    public void BackInAMachineAsksToLeaveAndOkReturnsToTheLobby()
    {
        EnterMachine("ClassicGameScene");

        Engine.PressKey(KeyCode.Escape);
        Steps(2);
        Assert.Equal("Are you sure to leave?", DialogText("firstText"));
        Press("okButton");
        StepUntil(() => ActiveScene == "Lobby");
    }
}
