/*
 * Shows a popup for a newly unlocked slot machine. StartPopUp takes the MachineShortInfo from the
 * first popup parameter, and Setup places a copy of that machine's lobby button, with its
 * RoomButton component disabled, in the icon area. StartGame closes the popup if that machine's
 * scene is already active. Otherwise it exits the current game, posts a lobby-out request and
 * loads the chosen machine from the request's callback. ClosePopupCall destroys the placed icon so
 * that reopening the popup does not stack copies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopUp_UnlockSlot : PopUpCommon
{
    [SerializeField] private RectTransform slotIconParent;

    private MachineShortInfo machineInfo;

    public override void StartPopUp()
    {
        base.StartPopUp();

        // The first parameter must be a MachineShortInfo: any other type gives null here, and
        // Setup then fails on machineInfo.id.
        machineInfo = PopParametas[0] as MachineShortInfo;

        Setup();
    }

    private void Setup()
    {
        // The machine id doubles as the prefab name under "Lobby/"; if no prefab is found, the
        // icon area is simply left empty.
        GameObject obj = UserResourceLoad.PrefabLoad("Lobby/", machineInfo.id);
        if (obj != null)
        {
            GameObject slotButton = Instantiate(obj);
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position, so the scale and anchor settings below apply relative to slotIconParent.
            slotButton.transform.SetParent(slotIconParent, false);
            slotButton.transform.localScale = Vector2.one;
            RectTransform slotButtonRect = slotButton.GetComponent<RectTransform>();
            // Anchors and pivot all at (0.5, 0.5) centre the copied button in slotIconParent.
            slotButtonRect.anchorMin = Vector2.one * 0.5f;
            slotButtonRect.anchorMax = Vector2.one * 0.5f;
            slotButtonRect.pivot = Vector2.one * 0.5f;

            RoomButton btn = slotButton.GetComponent<RoomButton>();
            // Disabling RoomButton turns the lobby button into a plain picture.
            btn.enabled = false;
        }
    }

    public void StartGame()
    {
        Scene scene = SceneManager.GetActiveScene();
        // Machine ids are compared with scene names, so a match means the player is already in
        // this machine's scene and only the popup needs closing.
        if (machineInfo.id != scene.name)
        {
            SingletonPattern.Singleton<AccountManager>.Instance.ExitGame();

            NotifyLeavedGame();
        }
        else
        {
            ClosePopup();
        }
    }

    private void NotifyLeavedGame()
    {
        Dictionary<string, object> requestData = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        // With no session parameters nothing is posted, so OnNotifyLeavedGameResult never runs and
        // the new machine is not loaded.
        if (requestData == null) return;

        requestData.Add("type", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineType);
        requestData.Add("version", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineVersion);

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_LOBBY_OUT,
                                                                    requestData,
                                                                    new WWWManager.DelegateFunction(OnNotifyLeavedGameResult)
                                                                   );
        PopupManager.Instance.ResumeAnnounce();
    }

    private void OnNotifyLeavedGameResult(LitJson.JsonData data)
    {
        // The response content is not inspected: any reply to the lobby-out request leads straight
        // into loading the machine.
        EnterGame();
    }

    private void EnterGame()
    {
        SingletonPattern.Singleton<SceneLoader>.Instance.SelectSlotMachine(machineInfo);
    }

    public void Share()
    {
        string shareTitle = DisplayTextUtil.FindDisplayText("share_unlock_slot_title");
        string shareMsg = DisplayTextUtil.FindDisplayText("share_unlock_slot_msg");
        SingletonPattern.Singleton<FacebookManager>.Instance.ShareWithFriends(shareTitle, shareMsg, null);
    }

    protected override void ClosePopupCall()
    {
        base.ClosePopupCall();

        // Removes every child of slotIconParent, which is where Setup parents its copy.
        foreach (Transform trm in slotIconParent)
        {
            Destroy(trm.gameObject);
        }
    }
}
