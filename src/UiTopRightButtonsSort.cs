/*
 * Moves the vault and menu buttons between two fixed layouts: with the lobby button shown, the
 * vault sits at x -64.5 and the menu at x 1.3; without it, they sit at x -32 and x 34.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiTopRightButtonsSort : MonoBehaviour {

    [SerializeField] private GameObject         LobbyBt;
    [SerializeField] private RectTransform      VaultRt;
    [SerializeField] private RectTransform      MenuRt;
	
    //Lobby 버튼 여부에 따라서 좌표 달라지기 때문에 조정할 목적으로 만든 script
    public void OffLobbyBt() {
        LobbyBt.SetActive(false);
        VaultRt.anchoredPosition = new Vector2(-32f, 0f);
        MenuRt.anchoredPosition = new Vector2(34f, 0f);
    }

    public void OnLobbyBt() {
        LobbyBt.SetActive(true);
        VaultRt.anchoredPosition = new Vector2(-64.5f, 0f);
        MenuRt.anchoredPosition = new Vector2(1.3f, 0f);
    }
}
