/*
 * Displays one jackpot or big-win notice card. NoticeData.Parse builds the card's data from a
 * string-keyed dictionary, sending the user fields into a shared UserInfo through write-only
 * properties. Show stores that data and a close callback, fills the card in Refresh, and starts a
 * timer that calls Close after 4.8 seconds. Close clears the slot icon and passes the card's
 * RectTransform to the callback once, so a manual close and the timer cannot both report it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class JackpotNotice : MonoBehaviour
{
	internal class JackpotData
	{
		public string type;
		public long coin;
	}

	public class NoticeData
	{
		public string slotId;
		public int multiple;
		public long winCoin;
		internal JackpotData jackpotData;
        internal UserInfo userInfo = new UserInfo();

        /// <summary>
        /// Each write-only setter copies its value straight into userInfo, and userInfo is what the
        /// user panel receives.
        /// </summary>
        public string userId { set { this.userInfo.userId = value; }}
        public string userType { set { this.userInfo.userType = value; }}
        public string userName { set { this.userInfo.name = value; }}
        public int myEmblem { set { this.userInfo.emblem = value; } }
        public int myPortrait{ set { this.userInfo.portrait = value; } }

		/// <summary>
		/// Missing keys leave the defaults: null strings, zero numbers and no jackpotData. Numbers
		/// are parsed from ToString, so a boxed 1500 in winCoin becomes 1500L. The portrait value
		/// is read from the "portrait" key, while the emblem comes from "myEmblem".
		/// </summary>
		public static NoticeData Parse(Dictionary<string, object> dict)
		{
			NoticeData newData = new NoticeData();

			if (dict.ContainsKey("userId"))
				newData.userId = (string)dict["userId"];
			if (dict.ContainsKey("userType"))
				newData.userType = (string)dict["userType"];
			if (dict.ContainsKey("userName"))
				newData.userName = (string)dict["userName"];
			if (dict.ContainsKey("myEmblem"))
				newData.myEmblem = int.Parse(dict["myEmblem"].ToString());
			if (dict.ContainsKey("portrait"))
				newData.myPortrait = int.Parse(dict["portrait"].ToString());
			if (dict.ContainsKey("slotId"))
				newData.slotId = (string)dict["slotId"];
			if (dict.ContainsKey("multiple"))
				newData.multiple = int.Parse(dict["multiple"].ToString());
			if (dict.ContainsKey("winCoin"))
				newData.winCoin = long.Parse(dict["winCoin"].ToString());
			if (dict.ContainsKey("jackpotData")) {
				var jpDict = dict["jackpotData"] as Dictionary<string, object>;
				// A jackpotData key always creates a JackpotData, even when type and coin are
				// absent, and that alone makes the card use the jackpot background.
				newData.jackpotData = new JackpotData ();
				if (jpDict.ContainsKey ("type"))
					newData.jackpotData.type = (string)jpDict ["type"];
				if (jpDict.ContainsKey ("coin"))
					newData.jackpotData.coin = long.Parse (jpDict ["coin"].ToString ());
			}
			
			return newData;
		}
	}
	
	[SerializeField]
	Image backImage;
	[SerializeField]
	Sprite winBg;
	[SerializeField]
	Sprite jackpotBg;
	[SerializeField]
	Image labelImage;
	[SerializeField]
	Sprite majorLabel;
	[SerializeField]
	Sprite megaLabel;
	[SerializeField]
	Text winMultiple;
	[SerializeField]
	Text totalCoins;
	[SerializeField]
	UserPanel userPanel;
	[SerializeField]
	Text slotTitle;
	[SerializeField]
	Transform slotIconParent;

	NoticeData data;

	Action<RectTransform> closeFunction;

	public void Show(NoticeData _data, Action<RectTransform> _closeFunction)
	{
		data = _data;
		closeFunction = _closeFunction;

		Refresh();

		StartCoroutine(AutoClose());
	}

	void Refresh()
	{
		// Clears the icon left by an earlier Show before a new one is added.
		foreach (Transform trans in slotIconParent.transform) {
			Destroy (trans.gameObject);
		}
		if (data.jackpotData != null) {
			backImage.sprite = jackpotBg;
			labelImage.gameObject.SetActive (true);
			// Only "major" and "mega" get a label. Any other type, null included, hides the label
			// but keeps the jackpot background.
			switch (data.jackpotData.type) {
			case "major":
				labelImage.sprite = majorLabel;
				break;
			case "mega":
				labelImage.sprite = megaLabel;
				break;
			default:
				labelImage.gameObject.SetActive (false);
				break;
			}
		} else {
			backImage.sprite = winBg;
			labelImage.gameObject.SetActive (false);
		}
		backImage.SetNativeSize ();
		winMultiple.text = "X " + DisplayTextUtil.InsertComma(data.multiple.ToString());
		totalCoins.text = DisplayTextUtil.InsertComma(data.winCoin.ToString(), -100);

		userPanel.SetUserInfo(data.userInfo);

		var slotInfo = SingletonPattern.Singleton<SlotMachineManager>.Instance.GetMachineInfo (data.slotId);
		slotTitle.text = slotInfo.title;

		// The lobby prefab named by the machine id serves as the icon. It is centered in
		// slotIconParent and its RoomButton component is disabled.
		var go = UserResourceLoad.PrefabLoad("Lobby/", slotInfo.id);
		if (go != null)
		{
			var lockedMachine = GameObject.Instantiate<GameObject>(go);
			var rt = lockedMachine.GetComponent<RectTransform>();
			rt.SetParent(slotIconParent, false);
			rt.localScale = Vector2.one;
			rt.anchorMin = Vector2.one * 0.5f;
			rt.anchorMax = Vector2.one * 0.5f;
			rt.pivot = Vector2.one * 0.5f;	

			RoomButton rb = lockedMachine.GetComponent<RoomButton>();
			rb.enabled = false;
		}
	}

	public void Close()
	{
		foreach (Transform trans in slotIconParent.transform) {
			Destroy (trans.gameObject);
		}

		if (closeFunction != null) {
			closeFunction(GetComponent<RectTransform>());
			closeFunction = null;
		}
	}

	IEnumerator AutoClose()
	{
		yield return new WaitForSeconds (4.8f);
		Close ();
	}
}
