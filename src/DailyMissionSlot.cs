/*
 * Drives one row of the daily mission list. Callers push the objective, progress, completion state
 * and rewards through write-only properties and SetRewards, and the start button routes the player
 * from there. OnClickStartButton sorts missions into lobby actions (gift, vault, shop and
 * similar), slot-machine missions and everything else. For a slot-machine mission outside the
 * lobby it exits the current game and posts a leave notice, and it enters a new machine only from
 * that request's callback; in the lobby it enters directly. Every other path ends by closing the
 * enclosing PopUp_DailyMission, when one is found among the parents.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class DailyMissionSlot : MonoBehaviour
{
    [SerializeField] Text objectiveText;
    [SerializeField] RectTransform progressBar;
    [SerializeField] Text progressText;
    [SerializeField] float gaugeWidth;
    [SerializeField] GameObject coinPanel;
    [SerializeField] GameObject lotteryPanel;

    [SerializeField] GameObject ongoingPanel;
    [SerializeField] GameObject completePanel;

    /// <summary>
    /// Machine identifiers this mission can be played on; EnterGame draws from them, so they must
    /// hold entries whenever a slot-machine mission is started.
    /// </summary>
    [HideInInspector] public string[] slotIds;

    public string objective { set { objectiveText.text = value; } }
    public string progress { set { progressText.text = value; } }
    /// <summary>
    /// Slides the bar left by the unfilled share of gaugeWidth and keeps y: with gaugeWidth 400, a
    /// rate of 1 puts x at 0 and a rate of 0.25 puts it at -300.
    /// </summary>
    public float progressRate { set { progressBar.anchoredPosition = new Vector2(gaugeWidth * (value - 1), progressBar.anchoredPosition.y); } }
    public bool isCompleted { set { ongoingPanel.SetActive(!value); completePanel.SetActive(value); } }
    public string requirmentType;

    public void SetRewards(Reward[] rewards)
    {
        // Hidden up front so the lottery panel shows only when a lottery reward is in the list.
        if (lotteryPanel)
        {
            lotteryPanel.SetActive(false);
        }

        foreach (Reward reward in rewards)
        {
            if (reward.type.Equals("coin"))
            {
                if (coinPanel)
                {
                    // If several coin rewards exist, the value of the last one is what stays
                    // displayed.
                    coinPanel.transform.FindChild("CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(reward.value.ToString(), 0);
                }
            }
            else if (reward.type.Equals("lottery"))
            {
                if (lotteryPanel)
                {
                    lotteryPanel.SetActive(true);
                    // A count of one or less leaves the label empty; larger counts get multiplier
                    // text.
                    lotteryPanel.transform.FindChild("LotteryCountText").GetComponent<Text>().text = (reward.value > 1L) ? DisplayTextUtil.MakeMultiplierText(reward.value) : string.Empty;
                }
            }
        }
    }

    // none type slot process
    private bool NoneSlotTypeCheck()
    {
        // These four types have no machine to play; the start button handles them in the lobby, or
        // just closes the popup anywhere else.
        if (requirmentType == "SendGift"
            || requirmentType == "TimeBonus"
            || requirmentType == "VaultUnlock"
            || requirmentType == "FreeShopBonus")
        {
            return true;
        }

        return false;
    }

    public void OnClickStartButton()
    {
        Scene curScene = SceneManager.GetActiveScene();

        if (NoneSlotTypeCheck())
        {
            if (curScene.name == "Lobby")
            {
                NoneSlotType();
            }
            else
            {
                PopUp_DailyMission dailyMission = GetComponentInParent<PopUp_DailyMission>();
                if (dailyMission)
                {
                    dailyMission.ClosePopup();
                }
            }
            
            return;
        }


        // FindSlotIds is true when the current scene is not one of the ids, so this branch moves
        // the player to another machine; a null list, or a scene already in the list, falls
        // through to closing the popup.
        if (slotIds != null && FindSlotIds(curScene.name))
        {
            if (curScene.name != "Lobby")
            {
                // Exit comes first; EnterGame runs later from the leave request's callback, not
                // here.
                SingletonPattern.Singleton<AccountManager>.Instance.ExitGame();

                this.NotifyLeavedGame();
            }
            else
            {
                this.EnterGame();
            }

            return;
        }

        {
            PopUp_DailyMission dailyMission = GetComponentInParent<PopUp_DailyMission>();
            if (dailyMission)
            {
                dailyMission.ClosePopup();
            }
        }
    }

    private void NotifyLeavedGame()
    {
        Dictionary<string, object> param = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        // Without session parameters no request is posted, so EnterGame is never reached after the
        // exit above.
        if (param == null)
        {
            return;
        }

        param.Add("type", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineType);
        param.Add("version", SingletonPattern.Singleton<AccountManager>.Instance.lastMachineVersion);

        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_LOBBY_OUT, param, this.OnNotifyLeavedGameResult, 2);

        // Runs right after the post is queued, without waiting for its result.
        PopupManager.Instance.ResumeAnnounce();
    }

    private void OnNotifyLeavedGameResult(LitJson.JsonData data)
    {
        this.EnterGame();
    }

    private void EnterGame()
    {
        string machineType = slotIds[0];

        Scene curScene = SceneManager.GetActiveScene();
        MachineShortInfo[] infos = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetUsableMachineInfos(curScene.name, slotIds);
        // Picks uniformly among the usable machines; the int overload of Random.Range excludes the
        // upper bound, so indices 0 to Length-1 are all possible.
        machineType = infos[Random.Range(0, infos.Length)].type;

        SingletonPattern.Singleton<SceneLoader>.Instance.SelectSlotMachineWithType(machineType);
    }

    private void NoneSlotType()
    {
        // Looked up once; every branch acts only when the popup is found, so with no popup among
        // the parents nothing happens at all.
        PopUp_DailyMission dailyMission = GetComponentInParent<PopUp_DailyMission>();
        if (requirmentType == "SendGift")
        {
            if (dailyMission)
            {
                dailyMission.ClosePopup();
                // The popup closes first, then the gift view opens from the bottom panel found by
                // object name.
                LobbyBottomPanel bottomPanel = GameObject.Find("LobbyBottomPanel").GetComponent<LobbyBottomPanel>();
                if (bottomPanel)
                {
                    bottomPanel.OnGiftClick();
                }
            }   
        }
        else if (requirmentType == "TimeBonus")
        {
            if (dailyMission)
            {
                dailyMission.ClosePopup();
            }
            
        }
        else if (requirmentType == "VaultUnlock")
        {
            if (dailyMission)
            {
                dailyMission.ClosePopup();
                TopUI topUI = GameObject.Find("LobbyTopPanel").GetComponent<TopUI>();
                if (topUI)
                {
                    topUI.OnVaultShowButton();
                }
            }
        }
        else if (requirmentType == "FreeShopBonus")
        {
            if (dailyMission)
            {
                dailyMission.ClosePopup();
                TopUI topUI = GameObject.Find("LobbyTopPanel").GetComponent<TopUI>();
                if (topUI)
                {
                    topUI.OnCreditChargeButton();
                }
            }
        }
        else
        {
            // close popup when not matching type exist.
            if (dailyMission)
            {
                dailyMission.ClosePopup();
            }
        }


    }


    /// <summary>
    /// Returns false as soon as sceneName equals an entry and true otherwise, including for an
    /// empty array.
    /// </summary>
    private bool FindSlotIds(string sceneName)
    {
        foreach (string name in slotIds)
        {
            if (sceneName == name)
            {
                return false;
            }
        }

        return true;
    }
}
