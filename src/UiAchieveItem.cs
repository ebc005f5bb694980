/*
 * Fills one achievement row from a table entry and reports reward clicks. SetAchieveInfo writes
 * the title, goal text, reward widgets, state text, progress gauge and reward button. It then
 * caches the ID, requirement type, completion flag and received flag on the component.
 * Achieve_GetReward_Click reads those cached values, so SetAchieveInfo must run before a click can
 * report the right ID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Table.Achievement;

public class UiAchieveItem : MonoBehaviour {
    [SerializeField] private Image Achieve_Emblem_Image;
    [SerializeField] private Text Achieve_Title_Text;
    [SerializeField] private Text Achieve_Goal_Text;
    [SerializeField] private Image Achieve_Reward_Image;
    [SerializeField] private Text Achieve_Reward_Text;
    [SerializeField] private Text Achieve_State_Text;
    [SerializeField] private Text Achieve_Completed_Level_Text;
    [SerializeField] private Image Achieve_Gauge_Bar;
    private string Achieve_Type;
    public long Achieve_Remain_Count = 0;
    public int Achieve_Progress = 0;
    [SerializeField] private Sprite Achieve_Coin_Sprite;
    [SerializeField] private Sprite Achieve_VipPoint_Sprite;
    public Action<int> Achieve_Reward_Click_Delegate = null;
    public int Achieve_ID = 0;
    public bool Achieve_Completed = false;
    public bool Achieve_Recved = false;
    
    public void SetAchieveInfo(Table.Achievement.Table _data) {
        Achieve_Title_Text.text = _data.title;
        Achieve_Goal_Text.text = _data.desc;
        // Every reward writes into the same emblem and reward widgets, so when there are several
        // rewards the later entries overwrite what earlier ones set.
        for (int i = 0; i < _data.rewards.Count; i++) {
            Reward reward = _data.rewards[i];
            if (reward.type == "emblem") {
                // The reward value is cast to int and used as the EmblemDic key, so an emblem
                // reward expects an integral ID that is present in that dictionary.
                Table.Emblem.Data tData = TableManager.Instance.EmblemDic[(int)reward.value];
                DownLoadTexture.Instance.GetEmblemSpriteFuncFromAssetBundle(tData.imagePath, Achieve_Emblem_Image);
                Achieve_Reward_Image.gameObject.SetActive(false);
                Achieve_Reward_Text.text = string.Empty;
            } else if (reward.type == "coin" || reward.type == "vipPoint") {
                // The reward image is reactivated here, so a row reused after an emblem or
                // unknown reward shows it again.
                Achieve_Reward_Image.gameObject.SetActive(true);
                Achieve_Reward_Image.sprite = GetRewardImage(reward.type);
                Achieve_Reward_Text.text = reward.value.ToString();
            } else {
                Achieve_Reward_Image.gameObject.SetActive(false);
                Achieve_Reward_Text.text = string.Empty;
            }
        }

        Achieve_ID = _data.id;
        // The reward button is found by path under this row; it is shown only when the achievement
        // is complete and its reward has not been received.
        var btObj = transform.FindChild("rightRect/ActionButton").gameObject;
        
        if(_data.complete) {
            Achieve_State_Text.text = "Completed";
            Achieve_Completed_Level_Text.text = " ";
            SetGaugeRate(1f);

            if(!_data.recvReward) {
                //button enable
                if(btObj)
                    btObj.SetActive(true);
            }
            else {
                //button disable
                if (btObj)
                    btObj.SetActive(false);
            }
        }
        else {
            if(btObj)
                btObj.SetActive(false);

            Achieve_State_Text.text = "Progress";
            // Both numbers go through InsertComma and are then joined as the progress in yellow, a
            // slash, and the requirement.
            string progressGage = DisplayTextUtil.InsertComma(_data.requirement.value.ToString(), 6);
            string progressCount = DisplayTextUtil.InsertComma(_data.progress.ToString(), 6);
            Achieve_Completed_Level_Text.text = "<color=#FFFF00>" + progressCount + "</Color>/" + progressGage;
            // Zero progress takes the 0 fill directly; otherwise a percentage is computed, e.g.
            // progress 250 against a requirement of 1000 gives 25 and a fill of 0.25.
            if (_data.progress == 0) {
                SetGaugeRate(0f);
            } else {
                Achieve_Progress = (int)((_data.progress * 100) / _data.requirement.value);
                SetGaugeRate(Achieve_Progress / 100f);
            }
        }
        
        // This runs in both branches, so a completed row whose progress exceeds the requirement
        // gets a negative remaining count.
        Achieve_Remain_Count = _data.requirement.value - _data.progress;
        
        Achieve_Type = _data.requirement.type;
        Achieve_Completed = _data.complete;
        Achieve_Recved = _data.recvReward;
    }

    public string GetAchieveType() {
        return Achieve_Type;
    }

    private Sprite GetSymbolImage(int _id) {
        Sprite returnSprite = null;

        switch (_id) {
            case 0:
                break;
        }
        
        return returnSprite;
    }

    private Sprite GetRewardImage(string _type) {
        Sprite returnSprite = null;

        switch (_type) {
            case "coin":
                returnSprite = Achieve_Coin_Sprite;
                break;
            case "vipPoint":
                returnSprite = Achieve_VipPoint_Sprite;
                break;
        }

        return returnSprite;
    }

    private void SetGaugeRate(float _rate) {
        Achieve_Gauge_Bar.fillAmount = _rate;
    }

    public void Achieve_GetReward_Click() {
        // Only rows cached as complete report a click; the delegate receives the achievement ID,
        // and nothing happens when no delegate is set.
        if(!Achieve_Completed) {
            return;
        }

        if(Achieve_Reward_Click_Delegate != null) {
            Achieve_Reward_Click_Delegate(Achieve_ID);
        }
    }
}
