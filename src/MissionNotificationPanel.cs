/*
 * Shows a short-lived notice for a mission with its title and one small reward slot per reward,
 * then destroys itself five seconds after its first frame. It can also open the daily mission
 * popup, or start a coin fly-to-top effect through the WinCoinPath.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionNotificationPanel : MonoBehaviour
{
    [SerializeField] Text titleText;
    [SerializeField] GameObject rewardContentPanel;
    [SerializeField] WinCoinPath CoinMovePath;

    public void Setup(string title, Reward[] rewards)
    {
        titleText.text = title;
        

        var rewardPrefab = UserResourceLoad.PrefabLoad("Common/", "RewardSlotSmall");
        RewardSlotSmall rewardSlot;

        float addPosX;
        addPosX = rewardPrefab.GetComponent<RectTransform>().sizeDelta.x;

        foreach (Reward reward in rewards)
        {
            var _rewardPanel = Instantiate(rewardPrefab);
            // Passing false keeps the prefab's local layout under the reward container rather than
            // its world position.
            _rewardPanel.transform.SetParent(rewardContentPanel.transform, false);

            rewardSlot = _rewardPanel.GetComponent<RewardSlotSmall>();
            rewardSlot.Setup(reward.type, reward.value);
        }
    }

    void Start()
    {
        // The timer starts at Start, not at Setup, and runs regardless of user input.
        StartCoroutine(SelfDestroy());
    }

    void CoinMovePathEffectStart(long _coin , float _duration)
    {
        CoinMovePath.StartWinCoinMoveToTop(_coin, _duration);
    }

    IEnumerator SelfDestroy()
    {
        yield return new WaitForSeconds(5f);
        Destroy(this.gameObject);
    }

    public void ShowMissionPopup()
    {
        // Opens the daily mission popup; this panel is not closed here and still expires on its
        // timer.
        PopupManager.Instance.PopupShow("Pop_DailyMission", false, new List<object>() { 0 }, 0.6f);
    }
}
