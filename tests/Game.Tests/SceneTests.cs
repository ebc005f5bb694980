/*
 * Drives the scene flow through the GameTest harness: going from a machine to the live contest,
 * and what the Escape key does in the lobby and in a machine. Each test enters a machine scene,
 * starts a flow, and steps until a scene or UI state appears before it asserts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class SceneTests : GameTest
{
    /// <summary>
    /// Looked up again on each read through the private tournamentsContent field of whichever
    /// LobbyBottomPanel exists, so it follows the lobby that the flow loads.
    /// </summary>
    static Transform Tournaments => Get<Transform>(Object.FindObjectOfType<LobbyBottomPanel>(), "tournamentsContent");

    [Fact]
    public void OpenLiveContestGoesThroughLoadingToTheLobbyAndOpensTournaments()
    {
        EnterMachine("ClassicGameScene");   // ContestRoom opens the live contest from a machine
        var loaded = new List<string>();
        // Records each loaded scene name in order. The finally block unsubscribes even when
        // stepping throws, so the recorder does not outlive this test.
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
        Assert.True(Tournaments.gameObject.activeSelf);
        Assert.True(ApplicationFlowManager.Instance.ExistsRemovableObject());
    }

    [Fact]
    public void BackClosesTheTournamentPanelThenAsksToQuit()
    {
        EnterMachine("ClassicGameScene");
        ApplicationFlowManager.Instance.OpenLiveContest();
        StepUntil(() => ActiveScene == "Lobby" && Tournaments.gameObject.activeSelf);
        // Kept as a reference so the check after Escape tests this same panel object and not a new
        // lookup.
        Transform tournaments = Tournaments;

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
