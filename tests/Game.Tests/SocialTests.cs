/*
 * Drives the lobby's mail, gift, friend and social features from a guest login, checking both the
 * client's UI text and the server's user records. LobbyPopups.Front clears whatever lobby popups
 * stand in front until the wanted kind is current. OpenInbox and Friends build on it and on frame
 * stepping to reach a filled inbox or friend list. StandInUser.SendNextRequestTo names the players
 * the next request goes to. Most tests note the error count first and require that no new errors
 * were logged.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The popup a lobby button opens, in front once the player has closed the lobby's own (its offers).</summary>
static class LobbyPopups
{
    /// <summary>
    /// Steps frames of 1/30 second, up to 300, closing the current popup on each step if it is not
    /// a T, so stacked lobby offers are dismissed one by one until a T is current. If no popup is
    /// in front it only waits. It fails with a message naming T when the limit runs out.
    /// </summary>
    public static T Front<T>() where T : Component
    {
        Assert.True(UnityEngine.StandIn.Engine.StepUntil(() =>
        {
            GameObject current = PopupManager.Instance.CurShowPopUp;
            if (current != null && current.GetComponent<T>() == null) current.GetComponent<PopUpCommon>().ClosePopup();
            return current != null && current.GetComponent<T>() != null;
        }, 1f / 30f, 300), "no " + typeof(T).Name + " in front");
        return PopupManager.Instance.CurShowPopUp.GetComponent<T>();
    }
}

public class SocialTests : GameTest
{
    /// <summary>
    /// Looked up on every use, so it finds the bottom panel of whichever lobby is loaded.
    /// </summary>
    static LobbyBottomPanel Bottom => Object.FindObjectOfType<LobbyBottomPanel>();

    /// <summary>
    /// The server's record for the signed-in token, read afresh each time so it reflects what the
    /// client's requests changed.
    /// </summary>
    StandIn.GameServer.Server.User User => Server.UserByToken(AccountManager.Instance.token);

    /// <summary>
    /// The number of these rows is what the inbox tests wait on after each action.
    /// </summary>
    static Mail[] Rows(PopUp_SendGift inbox) => Get<RectTransform>(inbox, "InBoxScrollContent").GetComponentsInChildren<Mail>();

    /// <summary>
    /// First throws if no row has that message, so the test fails at the lookup.
    /// </summary>
    static Mail Row(PopUp_SendGift inbox, string message) => Rows(inbox).First(r => Get<MailDetails>(r, "mail").contents.message == message);

    /// <summary>Guest login, then the inbox opened from the lobby's gift button once it lists its rows.</summary>
    PopUp_SendGift OpenInbox(int rows)
    {
        GuestLoginToLobby();
        Bottom.OnGiftClick();
        PopUp_SendGift inbox = LobbyPopups.Front<PopUp_SendGift>();
        // Waits for exactly the given number of rows, so a caller passing the wrong count times
        // out here.
        StepUntil(() => Rows(inbox).Length == rows);
        return inbox;
    }

    [Fact]
    public void InboxListsMailsAndCollectingOneCreditsIt()
    {
        PopUp_SendGift inbox = OpenInbox(3);
        // Errors already logged during login are counted, so only errors this test causes fail it.
        int errors = Errors().Length;
        // The welcome mail's attachment carries a rich-text colour tag while the friend's gift is
        // plain; both amounts are comma-grouped.
        Assert.Equal("<color=#ffff00>20,000 coins</color>", Get<Text>(Row(inbox, "Welcome!"), "AttachmentText").text);
        Assert.Equal("1,000 coins", Get<Text>(Row(inbox, "A gift from a friend"), "AttachmentText").text);
        // The lobby's new-mail badge counts all three mails.
        Assert.Equal("3", Get<Text>(Bottom, "NewMailCount").text);
        long before = AccountManager.Instance.credit;

        Row(inbox, "Welcome!").ActionButtonClicked();
        // Collecting removes the row, credits its 20000 coins, and the server keeps the other two
        // mails.
        StepUntil(() => Rows(inbox).Length == 2);

        Assert.Equal(before + 20000, AccountManager.Instance.credit);
        Assert.Equal(2, User.mails.Count);
        Assert.Equal("2", Get<Text>(inbox, "InBoxNewMailCount").text);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void CollectAllCreditsTheTotal()
    {
        PopUp_SendGift inbox = OpenInbox(3);
        long before = AccountManager.Instance.credit;

        // Collects the two coin mails, 20,000 + 1,000 = 21,000, and leaves the shop mail as the
        // only row.
        inbox.OnCollectAll();
        StepUntil(() => Rows(inbox).Length == 1);

        Assert.Equal(before + 21000, AccountManager.Instance.credit);
        // DialogText reads firstText of the dialog that reports the total.
        Assert.Equal("You've got 21,000 coins.", DialogText("firstText"));
        Assert.Equal("Shop", User.mails.Single().title);
    }

    [Fact]
    public void ALinkedMailIsDeletedAndOpensItsLinkAndTheDeletePromptRemovesTheMailItIsGiven()
    {
        PopUp_SendGift inbox = OpenInbox(3);
        int errors = Errors().Length;

        // Acting on the shop mail deletes it on the server and opens Pop_CashShop instead of
        // crediting coins.
        Row(inbox, "New coin packages in the shop!").ActionButtonClicked();
        StepUntil(() => Rows(inbox).Length == 2);
        Assert.DoesNotContain(User.mails, m => m.title == "Shop");
        Assert.True(PopupManager.Instance.IsExist("Pop_CashShop"));

        // The delete prompt is given the id of the first mail the server still holds, and OK
        // removes exactly that one.
        PopupManager.Instance.PopupShow("Pop_MailDelete", true, new List<object> { User.mails[0].id });
        PopupManager.Instance.CurShowPopUp.GetComponent<PopUp_MailDelete>().OkBt();
        StepUntil(() => Rows(inbox).Length == 1);
        Assert.Single(User.mails);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void TheLobbysMailFormSendsCoinsToAnotherPlayer()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;
        SendMail form = Object.FindObjectOfType<SendMail>();
        // The child Text labels are written directly: recipient npc4, message hello, 500 coins.
        foreach (var (field, text) in new[] { ("RecipientIdInputField", "npc4"), ("MessageInputField", "hello"), ("CoinsInputField", "500") })
            form.transform.Find(field + "/Text").GetComponent<Text>().text = text;
        long coins = User.coins;

        form.SendButtonClicked();
        var receiver = Server.UserByUserId("npc4");
        StepUntil(() => receiver.mails.Count == 1);
        // One more frame lets the form close after the server has stored the mail.
        Steps(1);

        Assert.Equal("hello", receiver.mails[0].message);
        Assert.Equal(coins - 500, User.coins);
        // Unity makes a destroyed object compare equal to null, so this checks that sending
        // destroyed the form.
        Assert.True(form == null);
        Assert.Equal(errors, Errors().Length);
    }

    /// <summary>Guest login; the lobby's friend list asks for the friendship permission, which lists the friends.</summary>
    FriendListPanel Friends()
    {
        GuestLoginToLobby();
        FriendListPanel list = Object.FindObjectOfType<FriendListPanel>();
        list.ClickedFacebookPermission();
        // The list is ready when friendsGroup shows and /friend/list has been requested twice; two
        // further frames let the panels fill.
        StepUntil(() => Get<GameObject>(list, "friendsGroup").activeSelf && Server.RequestLog.Count(p => p == "/friend/list") == 2);
        Steps(2);
        return list;
    }

    /// <summary>
    /// Panels with no user info are skipped, leaving the shown user ids in display order.
    /// </summary>
    static string[] Shown(FriendListPanel list) =>
        Get<FriendPanel[]>(list, "userPanel").Select(p => p.GetUserInfo?.userId).Where(id => id != null).ToArray();

    [Fact]
    public void FriendListIsRankedByTheChosenSortAcceptsInvitesAndInvitesFriends()
    {
        // npc0's level is raised before login so the level sort has a known leader among the
        // friends.
        Server.UserByUserId("npc0").level = 50;
        FriendListPanel list = Friends();
        int errors = Errors().Length;
        string me = AccountManager.Instance.userId;
        Assert.Equal(2, Server.UserByUserId("npc2").friends[me]);

        Bottom.OnLevelSort();
        // The player's own panel stays first in both sorts; npc0 (level 50) leads by level and
        // comes last by balance.
        Assert.Equal(new[] { me, "npc0", "npc2", "npc1" }, Shown(list));
        Bottom.OnBalanceSort();
        Assert.Equal(new[] { me, "npc2", "npc1", "npc0" }, Shown(list));
        // The first friend after the player's own panel is ranked 1.
        Assert.Equal("1", Get<Text>(Get<FriendPanel[]>(list, "userPanel")[1], "rankingText").text);

        // The invite goes to npc5; the wait checks that npc5 now lists the player, and the player
        // then lists npc5 with value 1.
        StandInUser.SendNextRequestTo("npc5");
        list.ClickedInviteFriends();
        StepUntil(() => Server.UserByUserId("npc5").friends.ContainsKey(me));
        Assert.Equal(1, User.friends["npc5"]);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void GiftReachesTheFriendsMailAndStartsTheCoolTime()
    {
        FriendListPanel list = Friends();
        int errors = Errors().Length;
        FriendPanel panel = Get<FriendPanel[]>(list, "userPanel").First(p => p.GetUserInfo?.userId == "npc0");
        var receiver = Server.UserByUserId("npc0");

        // The first gift lands as a mail of type gift and disables the action button.
        StandInUser.SendNextRequestTo("npc0");
        panel.ClickedActionButton();
        StepUntil(() => receiver.mails.Count == 1);
        Steps(3);
        Assert.Equal("gift", receiver.mails[0].type);
        Assert.False(Get<Button>(panel, "actionButton").enabled);

        // A second gift right away sends nothing: npc0 still has one mail, and only one
        // /friend/sendGift request was made.
        StandInUser.SendNextRequestTo("npc0");
        panel.ClickedActionButton();
        Steps(10);
        Assert.Single(receiver.mails);
        Assert.Single(Server.RequestLog, p => p == "/friend/sendGift");
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void GiftsToSeveralFriendsGoOnPastOneTheServerRefuses()
    {
        FriendListPanel list = Friends();
        // The queued refusal answers the first gift, to npc0, and npc1's gift still goes through.
        Server.QueueReply("/friend/sendGift", "{\"code\":1,\"code_msg\":\"Try again later\",\"data\":null}");

        StandInUser.SendNextRequestTo("npc0", "npc1");
        list.ClickedSendGifts();
        StepUntil(() => Server.UserByUserId("npc1").mails.Count == 1);
        Steps(3);
        Assert.Empty(Server.UserByUserId("npc0").mails);
        // The sendgift loading id must be gone, so the overlay is not left up after the refusal.
        Assert.DoesNotContain("sendgift", Get<HashSet<string>>(PopupManager.Instance, "loadingPopupObjects"));
    }

    [Fact]
    public void BeSocialSharesAndInvitesThroughTheSignInService()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;
        PopupManager.Instance.PopupShow("Pop_Besocial");
        PopUp_Besocial besocial = LobbyPopups.Front<PopUp_Besocial>();

        // Share and Facebook run without logging the player in, and BeFan opens the fan page
        // through Application.OpenURL, as the log line shows.
        besocial.ShareGame();
        besocial.Facebook();
        besocial.BeFan();

        Assert.Contains("Application.OpenURL: https://www.facebook.com/example-fan-page", Log);
        Assert.False(FacebookManager.Instance.IsLoggedIn);
        Assert.Equal(errors, Errors().Length);
    }
}
