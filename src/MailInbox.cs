/*
 * Turns a JSON array of mails into a scrolling list of MailPanel rows. Refresh parses each element
 * into MailDetails and destroys the rows already in the content. It then sizes the content, stacks
 * one panel per mail and writes the count to StatusText. Popup and Close act on the parent object,
 * which is moved or destroyed as a whole.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class MailInbox : MonoBehaviour
{
	List<MailDetails> mails = new List<MailDetails>();

	/// <summary>
	/// Replaces the list on each call. An empty array leaves it empty.
	/// </summary>
	void Parse(JsonData _mailsData)
	{
		mails.Clear();
		for (int i = 0; i < _mailsData.Count; i++)
		{
			JsonData mailData = _mailsData[i];
			MailDetails mail = JsonMapper.ToObject<MailDetails>(mailData.ToJson());
			
			mails.Add(mail);
		}
	}
	
	public void Refresh(JsonData _mailsData)
	{
		Parse( _mailsData );
		
		Transform trasformMailsContent = transform.FindChild("Scroll View/Viewport/Content");
		foreach (Transform child in trasformMailsContent)
		{
			// Destroy takes effect at the end of the frame, so old rows can still be children
			// while the new ones are added.
			GameObject.Destroy(child.gameObject);
		}

		GameObject prefabMail = UserResourceLoad.PrefabLoad("Mail/", "MailPanel");
		RectTransform rectPrefabMail = prefabMail.GetComponent<RectTransform>();
		float prefabHeight = rectPrefabMail.sizeDelta.y;

		RectTransform contentRectTransform = trasformMailsContent.GetComponent<RectTransform>();
		// Content height is row height times row count. For example, rows 120 high and 5 mails
		// give 600.
		contentRectTransform.sizeDelta = new Vector2(contentRectTransform.sizeDelta.x, prefabHeight * mails.Count); //키조절
		for (int j = 0; j < mails.Count; j++)
		{
			GameObject _mail = GameObject.Instantiate(prefabMail) as GameObject;
			_mail.transform.SetParent(trasformMailsContent, false);
			RectTransform rectMailPanel = _mail.GetComponent<RectTransform>();
			float x = rectMailPanel.transform.localPosition.x;
			float y = rectMailPanel.transform.localPosition.y;
			float z = rectMailPanel.transform.localPosition.z;
			// Each row moves down one row height per index from where the prefab places it. With
			// height 120, the third row (j = 2) sits 240 lower. Rows get a null callback, so their
			// clicks never reload this list.
			rectMailPanel.transform.localPosition = new Vector3(x, y + (-prefabHeight * j), z);

			Mail mail = _mail.GetComponent<Mail>();
			mail.Refresh(this.mails[j], null);
		}

		Text statusText = transform.FindChild("StatusText").GetComponent<Text>();
		statusText.text = DisplayTextUtil.MakeMailsText(mails.Count); 
	}

	public void Popup(GameObject _parent)
	{
		transform.parent.SetParent(_parent.transform, false);
	}

	public void Close()
	{
		GameObject.Destroy(transform.parent.gameObject);	
	}

	public void CloseButtonClicked()
	{
		Close();
	}

	public void SendMailButtonClicked()
	{
	}
	 
	void Start ()
	{
	}

	void Update ()
	{
		
	}
}
