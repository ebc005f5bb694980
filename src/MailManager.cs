/*
 * Singleton that sends the mail requests to the game server. Each request is built from a session
 * parameter set and skipped when none can be made. PopMails fetches the list and hands the raw
 * response to MailListUpdateListener subscribers; RemoveMail fetches the list again after a
 * successful delete. GetMailAttachments collects several mails one after another and adds up the
 * rewards by type. It then credits coins and VIP points, shows one summary message and reloads the
 * list. Failed responses are shown with PopupNotice.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using SingletonPattern;


public class MailManager : Singleton<MailManager>
{
	public delegate void CallbackFunction(JsonData _data);
	/// <summary>
	/// Raised with the raw list response from PopMails. Nothing is raised when there are no
	/// subscribers.
	/// </summary>
	public event CallbackFunction MailListUpdateListener;

	public void PopMails()
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_LIST, param, PopMailsCallback);
	}

	void PopMailsCallback(JsonData _responseData)
	{
		if ( MailListUpdateListener != null )
		{
			MailListUpdateListener(_responseData);
		}
	}

	/// <summary>
	/// The attachment list goes into the request parameters unchanged. A failure shows a notice;
	/// success does nothing.
	/// </summary>
	public void SendMail(string _recipientId, string _message, List<MailAttachment> _attachments)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		param.Add("userId", _recipientId);
		param.Add("message", _message);
		param.Add("attachment", _attachments);

		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_SEND, param, SendMailCallback);
	}

	void SendMailCallback(JsonData _responseData)
	{
		ResponseUtil responseUtil = new ResponseUtil(_responseData);
		if (responseUtil.code == WWWResult.SUCCESS)
		{
		}
		else
		{
			PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
		}
	} 

	public void RemoveMail(int _mailId)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		param.Add("id", _mailId);

		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_DELETE, param, RemoveMailCallback);
	}

	void RemoveMailCallback(JsonData _responseData)
	{
		ResponseUtil responseUtil = new ResponseUtil(_responseData);
		if (responseUtil.code == WWWResult.SUCCESS)
		{
			PopMails();
		}
		else
		{
			PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
		}
	}

	/// <summary>
	/// Null or empty input sends nothing. The ids are copied into a queue, and a new totals
	/// dictionary starts the chain.
	/// </summary>
	public void GetMailAttachments(int[] _mailId)
	{
		if ( _mailId != null && _mailId.Length > 0 )
		{
			Queue q = new Queue(_mailId);
			GetMailAttachments(q, new Dictionary<string, long>());
		}
	}

	/// <summary>
	/// Each call takes one id off the queue and recurses from the response handler, so requests
	/// never overlap. A failed mail shows a notice, and the chain moves on to the next id. For
	/// example, one mail giving coin 100 and another giving coin 50 and vipPoint 2 end with coin
	/// 150 and vipPoint 2.
	/// </summary>
	void GetMailAttachments(Queue _mailId, Dictionary<string, long> _gained)
	{
		if ( _mailId.Count > 0 )
		{
			PopupManager.Instance.ShowLoadingPopUp("mailreward");
			
			Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
			if (param == null)
				return;
			
			param.Add("id", (int)_mailId.Dequeue());
			
			WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_RECV_ATTACHMENT, param, delegate(JsonData data)
			{
				ResponseUtil responseUtil = new ResponseUtil(data);
				
				if (responseUtil.code == WWWResult.SUCCESS)
				{
					JsonData _attachmentData = responseUtil.data["attachment"];
					List<Reward> _attachment = JsonMapper.ToObject<List<Reward>>(_attachmentData.ToJson());

					foreach (Reward reward in _attachment)
					{
						if ( _gained.ContainsKey(reward.type) )
						{
							_gained[reward.type] += reward.value;
						}
						else
						{
							_gained.Add(reward.type, reward.value);
						}
					}

					//loop to others
					GetMailAttachments(_mailId, _gained);
				}
				else
				{
					PopupManager.Instance.PopupNotice(responseUtil.code, responseUtil.codeMessage);
					GetMailAttachments(_mailId, _gained);
				}
			});
		}
		else //loop end
		{
			//summary
			bool hasReward = false;
			// Only coin and vipPoint totals are credited and named in the message; other reward
			// types are added up but not used here. The message appears only when something was
			// credited. The loading popup is hidden and the list reloaded in every case.
			string _text = "You've got ";

			foreach(KeyValuePair<string, long> item in _gained)
			{
				if ( item.Key.Equals("coin" ) )
				{
					AccountManager.Instance.AddReward("coin", item.Value);
					_text += DisplayTextUtil.InsertComma(item.Value.ToString(), 0) + " coins.";
					hasReward = true;
				}
				else if ( item.Key.Equals("vipPoint" ) )
				{
					AccountManager.Instance.AddReward("vipPoint", item.Value);
					_text += DisplayTextUtil.InsertComma(item.Value.ToString(), 0) + " VIP points.";
					hasReward = true;
				}
			}

			if ( hasReward )
				PopupManager.Instance.PopupMessage(_text);

			PopupManager.Instance.HideLoadingPopUp("mailreward");
			PopMails(); 
		}
	}


	/// <summary>
	/// Sends the collect request with no handler, so the response and any reward in it are not
	/// processed here.
	/// </summary>
	public void GetMailAttachment(int _mailId)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		param.Add("id", _mailId);
		WWWManager.Instance.RequestPost(WWWManager.URL_MAIL_RECV_ATTACHMENT, param, null);
	}

	/// <summary>
	/// Posts the receipt to the contact endpoint as a purchase failure report, with no response
	/// handler.
	/// </summary>
	public static void SendPurchaseResultMail(object receipt)
	{
		Dictionary<string, object> param = AccountManager.Instance.CreateSessionParameter();
		if (param == null)
			return;
		
		param.Add("type", "Purchases");
		param.Add("subType", "system_fail");
		param.Add("desc", receipt);
		
		WWWManager.Instance.RequestPost(WWWManager.URL_CONTACT_US, param, null);
	}
}
