/*
 * Mail model. MailConsts holds the strings compared against details, attachment and link type
 * fields. MailDetails decides whether a mail can be collected or removed, and sums its coin
 * attachments.
 */
using System;
using System.Collections.Generic;

using LitJson;

public class MailConsts
{
	public const string DETAILS_TYPE_CONTEST = "contest";
	public const string DETAILS_TYPE_SYSTEM = "system";
	public const string DETAILS_TYPE_GIFT = "gift";
	public const string DETAILS_TYPE_LOTTERY = "lottery";
	public const string DETAILS_TYPE_INVITE = "invite";
	public const string DETAILS_TYPE_OPENTOALL = "openToAll";
	public const string DETAILS_TYPE_GAMEPLAY = "gamePlay";
	public const string DETAILS_TYPE_INVITEREWARD = "inviteReward";
	public const string DETAILS_TYPE_ACCEPTREWARD = "acceptReward";
    public const string DETAILS_TYPE_REWARD = "reward";
    public const string DETAILS_TYPE_LINKCOIN = "linkCoin";
														
	public const string ATTACHMENT_TYPE_COIN = "coin";
	public const string ATTACHMENT_TYPE_VIPPOINT = "vipPoint";
	public const string ATTACHMENT_TYPE_EMBLEM = "emblem";

    public const string ATTACHMENT_TYPE_GEM = "gem";
    public const string ATTACHMENT_TYPE_TICKET = "slotMachineTicket";

    public const string LINK_TYPE_POPUP = "popup";
    public const string LINK_TYPE_SLOT = "slot";
    public const string LINK_TYPE_SPIN = "spin";
}

public class MailContents
{
	public string message;
	public int place;
	public string title;
    public string slotId;
    public string friendUserId;
}

public class MailLink
{
	public string type;
	public string value;
    public string imageUrl;
}

public class MailAttachment
{
	public string type;
	public int value;

    public MailAttachment() {}

    public MailAttachment(string _type, int _value)
    {
        this.type = _type;
        this.value = _value;
    }
}

public class MailDetails
{
	public List<MailAttachment> attachment;
	public MailContents contents;
    public Int64 createTime;
	public bool deleted;
    public Int64 expiryTime;
	public int mailId;
    public MailLink link;
	public bool recvAttachment;
	public string sender;
	public string senderPicture;
	/// <summary>
	/// Default sender type used unless another value is assigned.
	/// </summary>
	public string senderType = "facebook";
	public string type;
	public string uid;

	public bool IsRemovable()
	{
		// Always the exact opposite of IsCollectable.
		return !IsCollectable();
	}

	public bool IsCollectable()
	{
		// Collectable while it has attachments not yet received, or whenever it is a gamePlay
		// mail, whatever its attachments.
		return (attachment != null && attachment.Count > 0 && recvAttachment == false) || type == MailConsts.DETAILS_TYPE_GAMEPLAY;
	}

    /// <summary>
    /// Sums only the coin attachments; no attachments gives 0.
    /// </summary>
    public int GetTotalCoins()
    {
        var total = 0;

        if(attachment != null){
            for(int i=0;i<attachment.Count;i++){
                if(attachment[i].type == MailConsts.ATTACHMENT_TYPE_COIN){
                    total += attachment[i].value;
                }
            }
        }

        return total;
    }
}
