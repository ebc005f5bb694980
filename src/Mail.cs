/*
 * Fills one inbox row from a MailDetails record and reacts to its action button. Refresh passes
 * the record to the background, icon, attachment, message and countdown helpers, and each helper
 * switches on the mail type string. Refresh also keeps the record and an optional callback for
 * later clicks. ActionButtonClicked picks a server request from the type and link: collect an
 * attachment, delete the mail, invite someone, or open a popup or slot. Update runs the countdown
 * that RefreshTime sets up, and the response handlers call the stored callback so the owner can
 * reload its list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;


public class Mail : MonoBehaviour
{
	/// <summary>
	/// Last record passed to Refresh. ActionButtonClicked reads it, so Refresh must run before the
	/// button is pressed.
	/// </summary>
	private MailDetails mail;
	/// <summary>
	/// Stored by Refresh. It is called after collect and delete responses and after invite and
	/// gamePlay clicks. It may be null, and every call site checks for that.
	/// </summary>
	private Action RefreshMailFunc;

	[SerializeField]
	private Text ReceiveTimeText;
	/// <summary>
	/// Time left until expiry, read as milliseconds when shown in ReceiveTimeText. Update stops
	/// counting once it reaches zero.
	/// </summary>
	private long RemainTime;
	/// <summary>
	/// Set together with RemainTime. It only decides whether the first label shows a time or is
	/// cleared.
	/// </summary>
	private long RemainTimeMax;
	/// <summary>
	/// Seconds of frame time gathered toward the next one-second step of the countdown.
	/// </summary>
	private float RemainTimeTick;

	[SerializeField]
	private Image BackGroundImage;

	[SerializeField]
	private Image IconImage;

	[SerializeField]
	private Text MessageText;

	[SerializeField]
	private Text AttachmentText;

	[SerializeField]
	private Button ActionButton;

	[SerializeField]
	private Sprite[] lotteryRankTexture;
	
	/// <summary>
	/// Passing null for _refreshFunc, as MailInbox does, turns every later refresh step into a
	/// no-op.
	/// </summary>
	public void Refresh(MailDetails _mail, Action _refreshFunc = null)
	{
		this.mail = _mail;

		//BackGround
		RefreshBackGroundBg(_mail);

		//Icon
		RefreshIcon(_mail);
		
		//Attachment
		RefreshAttachment(_mail);
		
		//Message
		RefreshMessage(_mail);

		//Time
		RefreshTime(_mail);

		this.RefreshMailFunc = _refreshFunc;
	}

	void RefreshBackGroundBg(MailDetails _mail)
	{
		if ( _mail.link == null )
			return;
		
		// If the link has no image URL, or one of two characters or fewer, the background image
		// stays as it is.
		if ( _mail.link.imageUrl != null && _mail.link.imageUrl.Length > 2 )
		{
			StartCoroutine(LoadTexture(BackGroundImage, _mail.link.imageUrl));
		}
	}

	void RefreshIcon(MailDetails _mail)
	{
		GameObject prefab = null;
		switch (_mail.type)
		{
			case "gift":
				SetUserPicture(IconImage, _mail.senderType, _mail.sender);
				break;
			case "invite":
				SetUserPicture(IconImage, _mail.senderPicture);
				break;
			case "contest":
			case "gamePlay":
			{
				// The slot id is turned into a machine id, which selects a lobby prefab under
				// "Lobby/". If no prefab loads, the icon stays as it was.
				prefab = UserResourceLoad.PrefabLoad("Lobby/", SlotMachineManager.Instance.GetMachineId(_mail.contents.slotId));
				
				if ( prefab != null )
				{
					// The Image stays active as the parent but stops drawing, so only the lobby
					// tile shows. The tile is half size and centred on the icon through its
					// anchors and pivot. Its RoomButton and Animator components are disabled.
					IconImage.gameObject.SetActive(true);
					IconImage.enabled = false;
					GameObject _room = GameObject.Instantiate(prefab) as GameObject;
					_room.transform.SetParent(IconImage.transform, false);
					_room.transform.localScale = Vector2.one * 0.5f;
		
					RectTransform contentRectTransform = _room.GetComponent<RectTransform>();
					contentRectTransform.anchorMin = Vector2.one * 0.5f;
					contentRectTransform.anchorMax = Vector2.one * 0.5f;
					contentRectTransform.pivot     = Vector2.one * 0.5f;

					RoomButton btn = _room.GetComponent<RoomButton>();
					btn.enabled = false;
					Animator anim = _room.GetComponent<Animator>();
					anim.enabled = false;
				}
				break;
			}
			case "openToAll":
			{
				// Only slot links get an icon. Any other link type leaves the method early.
				if ( _mail.link.type != "slot" )
					return;
				
				prefab = UserResourceLoad.PrefabLoad("Lobby/", SlotMachineManager.Instance.GetMachineId(_mail.link.value));
				
				if ( prefab != null )
				{
					IconImage.gameObject.SetActive(true);
					IconImage.enabled = false;
					GameObject _room = GameObject.Instantiate(prefab) as GameObject;
					_room.transform.SetParent(IconImage.transform, false);
					_room.transform.localScale = Vector2.one * 0.5f;
		
					RectTransform contentRectTransform = _room.GetComponent<RectTransform>();
					contentRectTransform.anchorMin = Vector2.one * 0.5f;
					contentRectTransform.anchorMax = Vector2.one * 0.5f;
					contentRectTransform.pivot     = Vector2.one * 0.5f;

					RoomButton btn = _room.GetComponent<RoomButton>();
					btn.enabled = false;
					Animator anim = _room.GetComponent<Animator>();
					anim.enabled = false;
				}
				break;
			}
				
			case "lottery":
			{
				// place indexes the rank sprites directly. A place past the end of the array, e.g.
				// 5 with five sprites, keeps the current sprite.
				if ( this.lotteryRankTexture != null && this.lotteryRankTexture.Length > _mail.contents.place )
				{
					IconImage.sprite = this.lotteryRankTexture[_mail.contents.place];
				}
				break;
			}
		}
	}

	void RefreshAttachment(MailDetails _mail)
	{
		string titleText = string.Empty;
		// Only the first attachment is shown: its value with commas inserted, then a unit for coin
		// or vipPoint. Other types get no unit.
		if ( _mail.attachment != null && _mail.attachment.Count > 0)
		{
			titleText += DisplayTextUtil.InsertComma(_mail.attachment[0].value.ToString(), 3);
			if( _mail.attachment[0].type == "coin" )
			{
				titleText += " coins";
			}
			else if( _mail.attachment[0].type == "vipPoint" )
			{
				titleText += " VIP points";
			}
		}

		// Types not listed here, such as gift, fall to the default and show the mail's total coins
		// instead of titleText. gamePlay leaves the text untouched.
		switch (_mail.type)
		{
			case "contest":
				AttachmentText.text = "You got <color=#ffff00>" + titleText + "</color>" + "\nfrom the Live Contest";
				break;
			case "lottery":
				AttachmentText.text = "You got <color=#ffff00>" + titleText + "</color>" + "\nfrom the LOTTERY";
				break;
			case "openToAll":
			{
				string slotName = DisplayTextUtil.getPrettySlotName(_mail.link.value);
				AttachmentText.text = slotName + " " + _mail.contents.message + " <color=#ffff00>" + titleText + "</color>" + "\nin Today Only";
				break;
			}
			case "system":
			case "linkCoin":
				AttachmentText.text = "<color=#ffff00>" + titleText + "</color>";
				break;
			case "gamePlay":
				break;
			default:
				AttachmentText.text = DisplayTextUtil.MakeCoinsText(_mail.GetTotalCoins());
				break;
		}
	}

	void RefreshMessage(MailDetails _mail)
	{
		switch (_mail.type)
		{
			case "contest":
			{
				// contents.place is zero-based here, so place 0 is shown as 1.
				MessageText.text = (_mail.contents.place + 1).ToString();
				break;
			}
			case "lottery":
			{
				MessageText.text = _mail.contents.message;
				break;
			}
			case "gift":
				//유저의 이름 가져오기
				SetUserName(MessageText, _mail.senderType, _mail.sender);
				break;
			case "invite":
				MessageText.text = "Invite <color=#ffff00>" + _mail.sender + "</color>" + " to play slots and exchange gifts!";
				break;
			case "openToAll":
				break;
			default:
				MessageText.text = _mail.contents.message;
				break;
		}
	}

	void RefreshTime(MailDetails _mail)
	{
		switch (_mail.type)
		{
			default:
				// Every type except invite counts down from expiryTime minus the current Unix
				// time, and the difference is read as milliseconds. For example, 90000 left shows
				// a span of 1 minute 30 seconds. An already expired mail gets an empty label.
				RemainTimeMax = RemainTime = _mail.expiryTime - DateTimeUtil.DateTimeToUnixTimeStamp(DateTimeUtil.currentTime);
				if ( ReceiveTimeText != null )
				{
					if ( this.RemainTimeMax > 0 )
					{
						TimeSpan ts = TimeSpan.FromMilliseconds(RemainTime);
						ReceiveTimeText.text = DisplayTextUtil.MakeTimeText(ts, true);
					}
					else
					{
						ReceiveTimeText.text = string.Empty;
					}
				}
				break;
			
			// Invite mails have no countdown. A RemainTime of zero keeps Update idle and leaves
			// the label alone.
			case "invite":
				RemainTime = 0;
				break;
		}
	}

	void SetUserName(Text text, string loginType, string userId)
	{
		if ( string.IsNullOrEmpty(userId) )
		{
			text.text = null;
			return;
		}

		// Facebook names are fetched asynchronously and written in the callback. Any other login
		// type shows the raw user id.
		if ( loginType != null && loginType.Equals("facebook") )
		{
			//FB
			FacebookManager.Instance.GetProfileName(userId, delegate(string _name) {
				text.text = _name;
			});
		}
		else	
		{
			//게스트
			text.text = userId;
		}
	}

	void SetUserPicture(Image image, string loginType, string userId)
	{
		if ( string.IsNullOrEmpty(userId) )
		{
			image.sprite = null;
			return;
		}

		// Facebook users get their profile picture downloaded into the image. Other login types
		// clear the sprite.
		if ( loginType != null && loginType.Equals("facebook") )
		{
			//FB
			string url = FacebookManager.Instance.GetProfilePictureUrl(userId);
			DownLoadTexture.Instance.SetSpriteByUrl(url, image);
		}
		else						
		{
			//게스트
			image.sprite = null;
		}
	}

	/// <summary>
	/// Overload for mails that carry a picture URL directly. An empty URL clears the sprite.
	/// </summary>
	void SetUserPicture(Image image, string url)
	{
		if ( string.IsNullOrEmpty(url) )
		{
			image.sprite = null;
			return;
		}
			
		DownLoadTexture.Instance.SetSpriteByUrl(url, image);
	}

	/// <summary>
	/// Coroutine started by RefreshBackGroundBg. The sprite is replaced only when the download has
	/// no error and a non-empty body. The new sprite covers the whole texture with a centred pivot,
	/// and the image is then enabled. Failed downloads leave the image as it was.
	/// </summary>
	IEnumerator LoadTexture(Image dest, string source)
	{
		if ( string.IsNullOrEmpty(source) )
			yield break;
		
		WWW www = new WWW(source);
		yield return www;

		if ( www.error == null && www.size > 0 )
		{
			Texture2D texture = www.texture;
			dest.sprite = Sprite.Create(texture, new Rect(0,0,texture.width, texture.height), new Vector2(0.5f, 0.5f));
			dest.enabled = true;
		}
	}

	/// <summary>
	/// Only the value "cash" opens a popup. Other values do nothing.
	/// </summary>
	void LinkPopUp(string _popup)
	{
		switch (_popup) {
		case "cash":
			PopupManager.Instance.PopupShow("Pop_CashShop", false);
			break;
		}
	}
	
	void LinkSlot(string _slot)
	{
		SceneLoader.Instance.SelectSlotMachineWithID(_slot);
	}

	void LinkSpin(string _spin)
	{
	}

	/// <summary>
	/// Runs only while RemainTime is positive and a label exists. Frame time adds up until one
	/// second has passed; then one second is taken off and the label is redrawn. The tick restarts
	/// at zero, dropping any overshoot. For example, 1500 becomes 500 and then 0, after which
	/// counting stops.
	/// </summary>
	void Update()
	{
		if( RemainTime <= 0 )
        	return;

        if ( ReceiveTimeText == null )
        	return;

        RemainTimeTick += Time.deltaTime;
        
		if( RemainTimeTick >= 1.0f )
		{
			RemainTime -= 1000;

            if ( RemainTime < 0 )
                RemainTime = 0;

			TimeSpan ts = TimeSpan.FromMilliseconds(RemainTime);
			ReceiveTimeText.text = DisplayTextUtil.MakeTimeText(ts, true);
			
			RemainTimeTick = 0.0f;
		}
	}

	/// <summary>
	/// Asks the server for this mail's attachment; ResultMailClick handles the answer. Nothing is
	/// sent when no session parameters can be made.
	/// </summary>
	void CollectMailClick(int _mailId)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		param.Add("id", _mailId);
		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_RECV_ATTACHMENT, param, ResultMailClick);
	}

	/// <summary>
	/// The refresh callback runs first, whatever the result. On success only the first entry of the
	/// returned attachment array is read. Coin or vipPoint values are credited to the account, and
	/// other types are ignored.
	/// </summary>
	void ResultMailClick(JsonData _result)
	{
		if ( RefreshMailFunc != null )
		{
			RefreshMailFunc.Invoke();
		}
		
		ResponseUtil responseUtil = new ResponseUtil(_result);
		
		if (responseUtil.code == WWWResult.SUCCESS)
		{
			JsonData data = responseUtil.data;
			JsonData attachment = data["attachment"];
			MailAttachment a = JsonMapper.ToObject<MailAttachment>(attachment[0].ToJson());
			string _text = "You've got ";

			if ( a.type == "coin" )
			{
				AccountManager.Instance.AddReward("coin", a.value);
				_text += DisplayTextUtil.InsertComma(a.value.ToString(), 0) + " coins.";
			}
			else if ( a.type == "vipPoint" )
			{
				AccountManager.Instance.AddReward("vipPoint", a.value);
				_text += DisplayTextUtil.InsertComma(a.value.ToString(), 0) + " VIP points.";
			}
		}
	}

	/// <summary>
	/// Deletes the mail on the server. With _isRefresh false the response has no handler, so the
	/// refresh callback does not run.
	/// </summary>
	void OkMailClick(int _mailId, bool _isRefresh = true)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;

		param.Add("id", _mailId);
		if ( _isRefresh )
			WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_DELETE, param, ResultOkmailClick);
		else
			WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_DELETE, param, null);
	}

	void ResultOkmailClick(JsonData _result)
	{
		if ( RefreshMailFunc != null )
		{
			RefreshMailFunc.Invoke();
		}
	}

	/// <summary>
	/// Clicks on mail types not listed below do nothing.
	/// </summary>
	public void ActionButtonClicked()
	{
		switch (this.mail.type)
		{
			case "system":
			case "openToAll":
			{
				// Popup and spin links delete the mail with a refresh before following the link.
				// Slot links delete it without a refresh and then load the slot. For other link
				// types, the attachment is collected if there is one.
				if( mail.link.type == "popup" )
				{
					OkMailClick(mail.mailId);
					LinkPopUp( mail.link.value );
				}
				else if( mail.link.type == "slot" )
				{
					OkMailClick(mail.mailId, false);
					LinkSlot( mail.link.value );
				}
				else if( mail.link.type == "spin" )
				{
					OkMailClick(mail.mailId);
					LinkSpin( mail.link.value );
				}
				else if( mail.attachment.Count == 0 )
				{
					//do nothing
				}
				else
				{
					CollectMailClick(mail.mailId);
				}
				break;
			}
			
			case "invite":
			{
				//Invite 요청
				List<string> invitees = new List<string>();
				invitees.Add(mail.uid);
				AccountManager.Instance.friendInfo.InviteFriends(invitees.ToArray());
				if ( RefreshMailFunc != null )
				{
					RefreshMailFunc.Invoke();
				}
				break;
			}
			
			case "gamePlay":
			{
				// The refresh callback runs here right away, and again when the delete response
				// reaches ResultOkmailClick.
				OkMailClick(mail.mailId);
				if ( RefreshMailFunc != null )
				{
					RefreshMailFunc.Invoke();
				}
				break;
			}
			
			case "gift":
			case "inviteReward":
			case "acceptReward":
			case "reward":
			case "lottery":
			case "contest":
			case "linkCoin":
				CollectMailClick(mail.mailId);
				break;
		}
	}
}
