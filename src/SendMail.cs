/*
 * Popup form for sending mail. SendButtonClicked reads the recipient, message and coin fields,
 * passes them to MailManager.SendMail and closes the form without waiting for the reply. Popup and
 * Close act on the parent object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class SendMail : MonoBehaviour
{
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

	public void SendButtonClicked()
	{
		// Values come from the Text child of each input field.
		Text _recipientId = transform.FindChild("RecipientIdInputField/Text").GetComponent<Text>();
		string recipientId = _recipientId.text;

		Text _message = transform.FindChild("MessageInputField/Text").GetComponent<Text>();
		string _sendMessage = _message.text;

		Text _coins = transform.FindChild("CoinsInputField/Text").GetComponent<Text>();
		List<MailAttachment> _attachment = new List<MailAttachment>();
		// Coins are attached only when the field holds a whole number.
		int coins;
		if (int.TryParse(_coins.text, out coins))
			_attachment.Add(new MailAttachment("coin", coins));

		MailManager.Instance.SendMail(recipientId, _sendMessage, _attachment);
		
		Close();
	}

	void Start ()
	{
		
	}
	

	void Update ()
	{
		
	}
}
