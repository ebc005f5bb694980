using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class SocialTests : GameTest
{
    /// <summary>
    /// Popups the mail and gift code opens (their prefabs are not in the source; the loading
    /// overlay's is active, as it is looked up in children), and the popup layer's canvas and cover.
    /// </summary>
    void PopupPrefabs()
    {
        NoticePopup notice = Prefab("Common/NoticePopup", typeof(NoticePopup)).GetComponent<NoticePopup>();
        foreach (string button in new[] { "okButton", "closeButton" })
        {
            GameObject go = Get<GameObject>(notice, button), caption = new GameObject("Text");
            go.AddComponent<Button>();
            caption.transform.SetParent(go.transform);
            caption.AddComponent<Text>();
        }
    }

    /// <summary>The inbox popup as the scene holds it, each row prefab carrying Mail.</summary>
    PopUp_SendGift OpenInbox()
    {
        Engine.AddressMap["https://graph.facebook.com"] = Server.Url;
        GameObject row = Prefab("Common/Row_Mail", typeof(Mail));
        row.SetActive(true);
        PopUp_SendGift prefab = Prefab("Common/Pop_SendGift", typeof(PopUp_SendGift)).GetComponent<PopUp_SendGift>();
        foreach (string field in new[] { "Gift", "Collect", "Invite", "Link", "Lottery", "Contest", "OpenToAll", "GamePlay", "LinkCoin" })
            Set(prefab, "InBoxInfoType" + field, row);
        PopupManager.Instance.PopupShow("Pop_SendGift");
        return PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_SendGift>();
    }

    static Mail[] Rows(PopUp_SendGift popup) => Get<RectTransform>(popup, "InBoxScrollContent").GetComponentsInChildren<Mail>();

    [Fact]
    public void InboxListsMailsAndCollectingOneCreditsIt()
    {
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        var user = Server.UserByToken(AccountManager.Instance.token);
        AccountManager.Instance.GetMailData();
        StepUntil(() => AccountManager.Instance.NewMailCount == 2);

        PopUp_SendGift popup = OpenInbox();
        StepUntil(() => Rows(popup).Length == 2);
        Mail[] rows = Rows(popup);
        Assert.Equal(new[] { "<color=#ffff00>20,000 coins</color>", "1,000 coins" },
            rows.Select(r => Get<Text>(r, "AttachmentText").text).OrderBy(t => t.Length).Reverse().ToArray());

        long before = AccountManager.Instance.credit;
        rows.First(r => Get<MailDetails>(r, "mail").type == "system").ActionButtonClicked();
        StepUntil(() => Rows(popup).Length == 1);
        Assert.Equal(before + 20000, AccountManager.Instance.credit);
        Assert.Single(user.mails);
        Assert.Equal("1", Get<Text>(popup, "InBoxNewMailCount").text);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void CollectAllCreditsTheTotal()
    {
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        PopUp_SendGift popup = OpenInbox();
        StepUntil(() => Rows(popup).Length == 2);
        long before = AccountManager.Instance.credit;

        popup.OnCollectAll();
        StepUntil(() => Rows(popup).Length == 0);
        Assert.Equal(before + 21000, AccountManager.Instance.credit);
        Assert.Equal("You've got 21,000 coins.", Get<Text>(Object.FindObjectOfType<NoticePopup>(), "firstText").text);
        Assert.Empty(Server.UserByToken(AccountManager.Instance.token).mails);
    }

    [Fact]
    public void DeletingAndSendingMailChangeTheServersLists()
    {
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        var user = Server.UserByToken(AccountManager.Instance.token);
        Prefab("Common/Pop_MailDelete", typeof(PopUp_MailDelete));
        PopupManager.Instance.PopupShow("Pop_MailDelete", false, new List<object> { user.mails[0].id });
        PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_MailDelete>().OkBt();
        StepUntil(() => user.mails.Count == 1);

        GameObject parent = new GameObject("Pop_SendMail");
        GameObject send = new GameObject("SendMail");
        send.transform.SetParent(parent.transform);
        foreach (var field in new[] { ("RecipientIdInputField", "npc4"), ("MessageInputField", "hello"), ("CoinsInputField", "500") })
        {
            GameObject box = new GameObject(field.Item1), text = new GameObject("Text");
            box.transform.SetParent(send.transform);
            text.transform.SetParent(box.transform);
            text.AddComponent<Text>().text = field.Item2;
        }
        long coins = user.coins;
        send.AddComponent<SendMail>().SendButtonClicked();
        var receiver = Server.UserByUserId("npc4");
        StepUntil(() => receiver.mails.Count == 1);
        Assert.Equal("hello", receiver.mails[0].message);
        Assert.Equal(coins - 500, user.coins);
        Steps(1);
        Assert.True(parent == null);
    }

    [Fact]
    public void FriendListIsRankedByTheChosenSortAndInvitesAreAccepted()
    {
        Server.UserByUserId("npc0").level = 50;
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        string me = AccountManager.Instance.userId;
        FriendManager friends = AccountManager.Instance.friendInfo;
        StepUntil(() => Server.UserByUserId("npc2").friends.TryGetValue(me, out int s) && s == 2);

        FacebookManager.Instance.UseFriendshipPermission();
        var panels = Enumerable.Range(0, 4).Select(i => Engine.CreateSceneRoot<FriendPanel>()).ToArray();
        var list = Engine.CreateSceneRoot<FriendListPanel>();
        Set(list, "userPanel", panels);
        Steps(2);
        string[] Shown() => panels.Skip(1).Select(p => p.GetUserInfo?.userId).ToArray();

        friends.SetSortFriends(3);
        Assert.Equal(me, panels[0].GetUserInfo.userId);
        Assert.Equal(new[] { "npc0", "npc2", "npc1" }, Shown());
        friends.SetSortFriends(4);
        Assert.Equal(new[] { "npc2", "npc1", "npc0" }, Shown());
        Assert.Equal(Enumerable.Range(1, 4), friends.FriendList.Select(f => f.ranking).OrderBy(r => r));
    }

    [Fact]
    public void GiftReachesTheFriendsMailAndStartsTheCoolTime()
    {
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        FriendInfo npc0 = AccountManager.Instance.friendInfo.FriendList.First(f => f.userId == "npc0");
        var panel = Engine.CreateSceneRoot<FriendPanel>();
        panel.SetFriendInfo(npc0);
        var receiver = Server.UserByUserId("npc0");

        StandInUser.SendNextRequestTo("npc0");
        panel.ClickedActionButton();
        StepUntil(() => receiver.mails.Count == 1);
        Steps(3);
        Assert.Equal("gift", receiver.mails[0].type);
        Assert.False(Get<Button>(panel, "actionButton").enabled);

        StandInUser.SendNextRequestTo("npc0");
        panel.ClickedActionButton();
        Steps(10);
        Assert.Single(receiver.mails);
        Assert.Single(Server.RequestLog, p => p == "/friend/sendGift");
    }

    [Fact]
    public void FacebookInviteShareAndProfileGoThroughTheSignInService()
    {
        PopupPrefabs();
        GuestLoginToLobby();
        int errors = Errors().Length;
        string me = AccountManager.Instance.userId;
        var besocial = Engine.CreateSceneRoot<PopUp_Besocial>();
        besocial.ShareGame();
        besocial.BeFan();
        Assert.Contains("Application.OpenURL: https://www.facebook.com/example-fan-page", Log);

        var list = Engine.CreateSceneRoot<FriendListPanel>();
        StandInUser.SendNextRequestTo("npc5");
        list.ClickedInviteFriends();
        StepUntil(() => Server.UserByUserId("npc5").friends.ContainsKey(me));
        Assert.True(FacebookManager.Instance.IsLoggedIn == false);

        FacebookManager.Instance.UsingBasePermission();
        string name = null;
        FacebookManager.Instance.GetProfileName(StandInUser.Id, n => name = n);
        Assert.Equal(StandInUser.Name, name);
        Assert.Equal("https://graph.facebook.com/" + StandInUser.Id + "/picture?type=normal&width=130&height=130",
            FacebookManager.Instance.GetProfilePictureUrl(StandInUser.Id));
        Assert.Equal(errors, Errors().Length);
    }
}
