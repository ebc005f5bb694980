/*
 * Shows a level-up result and grants its rewards when the popup closes. SetInfo reads two popup
 * parameters in a fixed order, fills the labels and may open an unlock popup for a newly available
 * machine. ClosePopupCall adds every reward except VIP points to the account and, if sharing is
 * on, posts the level-up using the coin amount SetInfo stored.
 */
using System.Collections.Generic;
using Table;
using Level = Table.Level;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopup : PopUpCommon {

    [SerializeField] private Text levelText;
    [SerializeField] private Text betText;
    [SerializeField] private Text coinText;
    [SerializeField] private Text vipText;
    
    [SerializeField] private GameObject benefitMark;

    private SpinResult_Level levelUpInfo;
    private Level.LevelInfo tableLevelInfo;
    private long rewardCoin;
	public override void RecallPopUp()
	{
		base.RecallPopUp();
	    SetInfo();
	}
	public override void StartPopUp() 
	{
		base.StartPopUp();
		// Starts a five-second auto close before the labels are filled.
		StartAutoClose(5.0f,true);
		SetInfo();
	}

    private void SetInfo()
    {
        // The parameter order is fixed: index 0 is the table entry and index 1 the spin result.
        // Either cast yields null for a wrong type.
        tableLevelInfo = PopParametas[0] as Level.LevelInfo;
        levelUpInfo = PopParametas[1] as SpinResult_Level;
        // The previous level's entry, used only to tell whether the max bet changed.
        Level.LevelInfo before =
            SingletonPattern.Singleton<TableManager>.Instance.levelTable.GetLevelInfo(levelUpInfo.level-1);
        
        levelText.text = tableLevelInfo.level.ToString();

        if (tableLevelInfo.maxBettingCost != before.maxBettingCost)  // Max Bet 라인이 바뀐 경우만 표시 
        {
            betText.text = string.Format("MAX TOTAL BET : <color=#F2DA9A>"+DisplayTextUtil.InsertComma(tableLevelInfo.maxBettingCost.ToString())+"</color>");    
        }
        else
        {
            betText.text = string.Empty;
        }

        List<SpinResult_Reward_LevelUp> rewards = levelUpInfo.rewards;
        foreach (var reward in rewards)
        {
            foreach (var child in reward.reward)
            {
                    if (child.type == "coin")
                    {
                        // Only the last coin entry is kept, and Share reports this amount.
                        rewardCoin = child.value;
                        coinText.text = DisplayTextUtil.InsertComma(child.value.ToString());
                    }
                    else if (child.type == "vipPoint")
                    {
                        vipText.text = DisplayTextUtil.InsertComma(child.value.ToString());
                    }
            }
            
        }
        
        // Asks the account for fresh vip data so later reads see the new VIP state.
        SingletonPattern.Singleton<AccountManager>.Instance.GetUserData(new List<string>{"vip"});	// vipComp 를 갱신하기 위해서

        MachineShortInfo minLevel = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfoWithMinLevel(tableLevelInfo.level);
        if (minLevel != null)
        {
            PopupManager.Instance.PopupShow("Pop_UnlockSlot", false, new List<object> {minLevel});         
        }

        if (benefitMark != null)
        {
            benefitMark.SetActive(levelUpInfo.benefit != null);
        }
    }

    protected override void ClosePopupCall()
    {
        List<SpinResult_Reward_LevelUp> rewards = levelUpInfo.rewards;
        foreach (var reward in rewards)
        {
            foreach (var child in reward.reward)
            {
                // VIP points are shown in the popup but skipped here; every other reward type goes
                // to AddReward.
                if (child.type.Equals("vipPoint"))
                {
                    continue;
                }
                SingletonPattern.Singleton<AccountManager>.Instance.AddReward(child.type, child.value);
            }
        }

        if (IsShare)
        {
            Share();
        }
    }

    private void Share()
    {
        SingletonPattern.Singleton<FacebookManager>.Instance.ShareWithFriends(
            string.Format(DisplayTextUtil.FindDisplayText("share_level_up_title"),levelUpInfo.level.ToString()),
            string.Format(DisplayTextUtil.FindDisplayText("share_level_up_msg"), levelUpInfo.level.ToString(),DisplayTextUtil.InsertComma(rewardCoin.ToString())),
            "http://share-assets.example/share/04levelup.jpg");
    }
}
