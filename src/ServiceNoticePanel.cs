/*
 * Shows service notice texts one at a time in a panel built from a prefab. The queue is static, so
 * Add can queue text when no panel exists; Start then shows the first queued text, and with a live
 * instance Add shows it at once. Each notice closes by button or after 7 seconds, plays its Hide
 * animation, then the next notice is shown.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ServiceNoticePanel : MonoBehaviour
{
	static ServiceNoticePanel instance;

	static Queue<string> noticeQueue = new Queue<string>();
	public static void Add(string data)
	{
		noticeQueue.Enqueue(data);

		if (instance != null) {
			instance.PopupNotice ();
		}
	}

	GameObject noticePanel;
	Text noticeText;
	Tween waiting;
	Animator animator;
	bool closing = false;

	void Awake()
	{
		instance = this;
		transform.localScale = Vector3.one;

		var prefab = UserResourceLoad.PrefabLoad(string.Empty, "ServiceNotice");

		if (prefab != null) {
			noticePanel = GameObject.Instantiate (prefab) as GameObject;
			noticePanel.transform.SetParent (transform, false);
			noticePanel.transform.localScale = Vector3.zero;
			noticePanel.SetActive (false);

			noticeText = noticePanel.GetComponentInChildren<Text> ();
			var closeBt = noticePanel.GetComponentInChildren<Button> ();
			if (closeBt != null) {
				closeBt.onClick.AddListener(OnClosing);
			}
			animator = noticePanel.GetComponent<Animator>();
		}
	}

	void OnDestroy()
	{
		instance = null;
		if (waiting != null && waiting.IsPlaying()) {
			waiting.Kill ();
		}
	}

	void Start()
	{
		PopupNotice ();
	}

	void PopupNotice()
	{
		// An active panel means a notice is on screen, so the queue waits until OnClose.
		if (noticePanel != null && noticePanel.activeSelf == false) {
			if (noticeQueue.Count > 0) {
				var data = noticeQueue.Dequeue ();

				noticeText.text = data;

				noticePanel.SetActive (true);

				waiting = DOVirtual.DelayedCall (7f, OnClosing);
			}
		}
	}

	public void OnClosing()
	{
		// The closing flag stops the button and the timer from both starting Hide.
		if (closing)
			return;
		closing = true;

		if (waiting != null && waiting.IsPlaying())
			waiting.Kill ();

		animator.Play ("Hide", 0, 0f);
		DOVirtual.DelayedCall (animator.GetCurrentAnimatorStateInfo (0).length, OnClose);
	}
	
	public void OnClose()
	{
		noticePanel.SetActive (false);
		closing = false;

		PopupNotice ();
	}
}
