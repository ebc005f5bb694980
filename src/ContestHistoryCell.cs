/*
 * Shows one finished contest from the player's history: Refresh places a half-scale machine
 * thumbnail and writes the player's prize, ranking and the closing date. Share posts to friends
 * through the Facebook manager, using the prize text already written by Refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ContestHistoryCell : MonoBehaviour
{
	[SerializeField] private Transform thumbnailTransform;
	[SerializeField] private Text prizeText;
	[SerializeField] private Text rankingText;
    [SerializeField] private Text dateText;

	public void Refresh(ContestRoomDetails _historyItem)
	{
        // The thumbnail is skipped when no lobby prefab exists for the first slot's machine id.
        // When one is placed, its RoomButton is disabled so the thumbnail stays inert.
        string machineId = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineId(_historyItem.slotIds[0]);
        GameObject prefab = UserResourceLoad.PrefabLoad("Lobby/", machineId);
        if(prefab != null)
        {
            GameObject newMachine = (GameObject)Instantiate(prefab);
            newMachine.transform.SetParent(thumbnailTransform, false);
            newMachine.transform.localScale = Vector2.one * 0.5f;
            RectTransform RTransform = newMachine.GetComponent<RectTransform>();
            RTransform.anchorMin = Vector2.one * 0.5f;
            RTransform.anchorMax = Vector2.one * 0.5f;
            RTransform.pivot = Vector2.one * 0.5f;
            newMachine.GetComponent<RoomButton>().enabled = false;
        }

		prizeText.text = DisplayTextUtil.InsertComma(_historyItem.myPrize.ToString(), 0);
		rankingText.text = _historyItem.myRanking.ToString();
        // closed is Unix seconds; ToShortDateString follows the current culture's short date
        // pattern.
        DateTime closedTime = DateTimeUtil.UnixTimeSecondsToDateTime(_historyItem.closed);
        dateText.text = closedTime.ToShortDateString();
	}

    public void Share()
    {
        SingletonPattern.Singleton<FacebookManager>.Instance.ShareWithFriends(DisplayTextUtil.FindDisplayText("share_contest_title"),
            string.Format(DisplayTextUtil.FindDisplayText("share_contest_msg"), prizeText.text), "http://share.example/share/07livecontest.jpg");
    }
}
