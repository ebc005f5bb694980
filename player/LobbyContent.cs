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
    /// "Canvas/LobbyBottomPanel", its tournaments panel closed.
    /// </summary>
    static partial void LobbyContent(GameObject[] roots)
    {
        LobbyScene lobby = Root<LobbyScene>(roots);
        GameObject canvas = Engine.SceneObject("Canvas");
        lobby.lobbyBottom.name = "LobbyBottomPanel";
        lobby.lobbyBottom.transform.SetParent(Child(canvas, "Canvas").transform, false);
        // The tournaments panel opens on demand (OnTournamentShow).
        Get<Transform>(lobby.lobbyBottom, "tournamentsContent").gameObject.SetActive(false);
    }
}
