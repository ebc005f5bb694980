/*
 * Stacks incoming jackpot notices down the right edge of the screen. Add queues data and starts
 * PopupNotice if it is not running. That coroutine pushes existing cards down by elementsGap,
 * slides a new card in from the right at elementsTop, and keeps at most displayCount cards. Pause
 * diverts one slot's notices into holdingNotice until Resume, after which they are served first.
 * Cards leave through CloseElement, either on their own timer or when the stack overflows.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;

public class JackpotNoticePanel : MonoBehaviour
{
	float elementsTop;
	int displayCount = 5;
	float topUIWebScale = 0.63f;
	float contentWidth = 226f;
	float elementsGap = 120f;
	float movingDuration = 0.3f;

	GameObject elementPrefab;

	Queue<JackpotNotice.NoticeData> noticeQueue = new Queue<JackpotNotice.NoticeData>();
	Queue<JackpotNotice.NoticeData> holdingNotice = new Queue<JackpotNotice.NoticeData>();
	List<RectTransform> elements;

	string holdingSlot = null;

	Coroutine coroutine;
	
	void Awake()
	{
		// Stretches the panel down the right side of its parent, stopping 64 units below the top,
		// with a width of contentWidth extending left from the pivot.
		RectTransform rt = GetComponent<RectTransform>();
		rt.anchorMin = Vector2.right;
		rt.anchorMax = Vector2.one;
		rt.offsetMin = Vector2.zero;
		rt.offsetMax = new Vector2(0f, -64f);
		rt.pivot = new Vector2(1f, 0.5f);
		rt.localScale = Vector3.one;
		rt.sizeDelta = new Vector2(contentWidth, rt.sizeDelta.y);

	}
	void Start()
	{
		var TopButtons = GameObject.Find("SlotBottomPanel");
		if (TopButtons != null) {
			transform.SetSiblingIndex(TopButtons.transform.GetSiblingIndex());
		}
		elementPrefab = UserResourceLoad.PrefabLoad(string.Empty, "JackpotNotice");
		elements = new List<RectTransform>(displayCount);
	}

	public void Add(JackpotNotice.NoticeData data)
	{
		noticeQueue.Enqueue(data);
		// Only one display coroutine runs at a time; each run shows every notice it can take.
		if (coroutine == null) {
			coroutine = StartCoroutine(PopupNotice());
		} 
	}

	public void Pause(string slotId)
	{
		holdingSlot = slotId;
	}

	public void Resume()
	{
		holdingSlot = null;
		if (coroutine == null) {
			coroutine = StartCoroutine(PopupNotice());
		}
	}

	IEnumerator PopupNotice()
	{
		var data = GetNextNotice();
		while (data != null) {
			if (elements.Count > 0) {
				// Card i-1 moves down to slot i. With elementsTop 0 and a gap of 120, the top card
				// goes to -120 and the second to -240, which frees slot 0.
				for (int i = 1, to = elements.Count; i <= to; ++i) {
					elements [i - 1].DOAnchorPos (new Vector2 (0f, elementsTop - elementsGap * i), movingDuration);
				}
				yield return new WaitForSeconds (0.4f);
			}
			
			GameObject newPanel = Instantiate(elementPrefab);
			var rt = newPanel.GetComponent<RectTransform>();
			rt.SetParent(transform, false);
			// Starts off to the right at contentWidth, then slides in to x 0.
			rt.anchoredPosition = new Vector2(contentWidth, elementsTop);
			
			JackpotNotice notice = newPanel.GetComponent<JackpotNotice>();
			notice.Show(data, CloseElement);
			
			elements.Insert(0, rt);

			rt.DOAnchorPos(new Vector2(0f, elementsTop), movingDuration);

			// 정리하지 못한 경우 강제 정리
			while (elements.Count > displayCount)
				CloseElement (elements [elements.Count - 1]);

			yield return new WaitForSeconds(0.5f);
			data = GetNextNotice();
		}
		// Yields once so coroutine is cleared after StartCoroutine has stored it, also when
		// nothing was shown.
		yield return null;
		coroutine = null;
	}

	JackpotNotice.NoticeData GetNextNotice()
	{
		// Once no slot is paused, held notices go out before new ones.
		if (holdingSlot == null && holdingNotice.Count > 0) {
			return holdingNotice.Dequeue();
		}

		while (noticeQueue.Count > 0) {
			JackpotNotice.NoticeData data = noticeQueue.Dequeue ();
			// Pausing slot A diverts only A's notices; notices for other slots still show in
			// order.
			if (string.IsNullOrEmpty (holdingSlot) == false && data.slotId.Equals (holdingSlot)) {
				// 옆으로 빼기
				holdingNotice.Enqueue(data);
			} else {
				return data;
			}
		}
		return null;
	}

	void CloseElement(RectTransform element)
	{
		elements.Remove (element);
		element.DOAnchorPosX (contentWidth, movingDuration).OnComplete(() =>
		    {
				Destroy(element.gameObject);

				// While PopupNotice runs it places the cards itself, so gaps are closed up here
				// only when it is idle.
				if(coroutine == null)
				{
					ReorderElements();
				}
		});
	}

	void ReorderElements()
	{
		for (int i = 0, to = elements.Count; i < to; ++i) {
			elements [i].DOAnchorPos (new Vector2 (0f, elementsTop - elementsGap * i), movingDuration);
		}
	}
}
