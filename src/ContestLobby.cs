/*
 * Hosts the contest lobby's three sub-panels. Awake finds the tournament, history and info
 * children by name and hides each one it finds. The toggle methods flip a panel's active state and
 * do nothing for a panel that was not found. Start stretches the lobby to its parent's width.
 */
using UnityEngine;

public class ContestLobby : MonoBehaviour
{
    private GameObject tournamentPanel;
    private GameObject historyPanel;
    private GameObject infoPanel;

    public void ToggleTournamentPanel()
    {
        if (tournamentPanel != null)
        {
            tournamentPanel.SetActive(!tournamentPanel.activeSelf);
        }
    }

    public void ToggleHistoryPanel()
    {
        if (historyPanel != null)
        {
            historyPanel.SetActive(!historyPanel.activeSelf);
        }
    }

    public void ToggleInfoPanel()
    {
        if (infoPanel != null)
        {
            infoPanel.SetActive(!infoPanel.activeSelf);
        }
    }

    void Awake()
    {
        Transform child;
        if ((child = transform.FindChild("TournamentPanel")) != null)
        {
            tournamentPanel = child.gameObject;
            tournamentPanel.SetActive(false);
        }

        if ((child = transform.FindChild("HistoryPanel")) != null)
        {
            historyPanel = child.gameObject;
            historyPanel.SetActive(false);
        }

        if ((child = transform.FindChild("InfoPanel")) != null)
        {
            infoPanel = child.gameObject;
            infoPanel.SetActive(false);
        }
    }

    private void Start()
    {
        RectTransform contestLobbyRect = gameObject.GetComponent<RectTransform>();
        RectTransform canvasRect = contestLobbyRect.parent.GetComponent<RectTransform>();
        // Only the width follows the parent; the height keeps its own sizeDelta value.
        contestLobbyRect.sizeDelta = new Vector2(canvasRect.rect.width, contestLobbyRect.sizeDelta.y);
    }
}
