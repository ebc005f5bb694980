using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>VIP, achievements, profile, settings and contact popups (J28-J30, J35, J36).</summary>
public class AccountTests : GameTest
{
    /// <summary>
    /// Looks up the server's record for the token the client logged in with. Tests can then change
    /// server state, and compare the client's copy with what the server saved.
    /// </summary>
    StandIn.GameServer.Server.User User => Server.UserByToken(AccountManager.Instance.token);

    /// <summary>
    /// Takes the first instance whose GameObject is active in the hierarchy, so a closed popup of
    /// the same type is skipped. It gives null while none is shown, which is what StepUntil waits
    /// on.
    /// </summary>
    static T Shown<T>() where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);

    static TopUI Top => Object.FindObjectOfType<TopUI>();

    /// <summary>
    /// Null unless the popup in front is a NoticePopup, so tests can wait on Notice() != null and
    /// assert null to mean that no message appeared.
    /// </summary>
    static string Notice()
    {
        GameObject cur = PopupManager.Instance.CurShowPopUp;
        return cur != null && cur.GetComponent<NoticePopup>() != null ? Get<Text>(cur.GetComponent<NoticePopup>(), "firstText").text : null;
    }

    /// <summary>
    /// Passing true keeps inactive rows, so rows hidden by a type filter are still returned; tests
    /// check activeSelf themselves.
    /// </summary>
    static UiAchieveItem[] Rows(PopUp_VIP vip) =>
        Get<RectTransform>(vip, "Achievement_Emblem_Tr").GetComponentsInChildren<UiAchieveItem>(true);

    [Fact]
    public void VipProfileShowsTheServersStatisticsAndBenefitsBrowseTheVipTable()
    {
        // The login chain's VIP table fails, so the popup asks for it through PopupManager.
        Server.QueueReply("/vip/table", "{\"code\":1,\"code_msg\":\"busy\",\"data\":null}");
        GuestLoginToLobby();
        lock (Log) Log.Clear();   // the lobby's time bonus and offers read the missing table
        // The failed reply left the table empty, which proves that the five grades asserted below
        // came from the popup's own retry.
        Assert.Empty(TableManager.Instance.VipDic);
        // 1234 spins checks the profile's thousands separator, "1,234".
        User.spins = 1234;

        Top.OnVipShowButton();
        // Both conditions are awaited, because the popup can be shown before the retried table and
        // profile values have arrived.
        StepUntil(() => Shown<PopUp_VIP>() != null && Get<Text>(Shown<PopUp_VIP>(), "Profile_TotalSpinCount").text == "1,234");
        PopUp_VIP vip = Shown<PopUp_VIP>();
        Assert.Equal(5, TableManager.Instance.VipDic.Count);
        Assert.Equal("SILVER3", Get<Text>(vip, "Profile_NextGradeText").text);

        vip.OnClickProfileBenefit();
        vip.ClosePopup();
        PopUp_Benefit shown = Shown<PopUp_Benefit>();
        // The benefit popup opens on the player's own grade: 0 of 100 points, and a coin bonus of
        // x1.
        Assert.Equal("<color=#FFFF00>0</color> / 100", Get<Text>(shown, "Benefit_VipText").text);
        Assert.Equal("x1", Get<Text>(shown, "Benefit_BuyCoin").text);
        shown.Benefit_Right();
        Assert.Equal("x1.1", Get<Text>(shown, "Benefit_BuyCoin").text);
        // On a grade other than the player's own, the point gauge group is hidden.
        Assert.False(Get<GameObject>(shown, "Benefit_PoinGauge_Group").activeSelf);
        shown.Benefit_Left();
        shown.Benefit_Left();   // below the player's own grade wraps to the top grade
        // Trace: own grade 0, Right to grade 1 (x1.1), Left back to 0, and Left again wraps to the
        // top grade, which shows x2.
        Assert.Equal("x2", Get<Text>(shown, "Benefit_BuyCoin").text);
        Assert.Empty(Errors());
    }

    [Fact]
    public void APurchaseThatRaisesTheVipGradeShowsTheUpgrade()
    {
        GuestLoginToLobby();
        // 95 points plus the 5 that product 201 grants make 100, the threshold shown as "/ 100" in
        // the benefit popup.
        User.vipPoint = 95;
        Server.AcceptPayments(true);
        var order = new StandIn.GameServer.Server.Order { uuid = "u1", productId = 201, paid = true };   // 5 VIP points: grade 0 -> 1
        User.orders[order.uuid] = order;

        // Sends the paid order through the client; the grade rise it brings opens
        // PopUp_VipUpgrade.
        CashShopManager.Instance.TransferPayments();
        StepUntil(() => Shown<PopUp_VipUpgrade>() != null);
        PopUp_VipUpgrade upgrade = Shown<PopUp_VipUpgrade>();
        // Forty frames let the upgrade popup finish setting its images before they are read.
        Steps(40);

        Assert.Equal(1, AccountManager.Instance.vipGrade);
        Sprite[] grades = Get<Sprite[]>(upgrade, "gradeImages");
        // Assert.Same checks by reference that the shown sprite is the grade-1 entry of the
        // popup's own arrays.
        Assert.Same(grades[1], Get<Image>(upgrade, "gradeImage").sprite);
        Assert.Same(Get<Sprite[]>(upgrade, "gradeTextImages")[1], Get<Image>(upgrade, "descriptionTextImage").sprite);
        Assert.Empty(Errors());
    }

    [Fact]
    public void AchievementsListProgressAndAClaimCreditsItsRewardsOnce()
    {
        GuestLoginToLobby();
        // Ten spins complete achievement 1 and give achievement 2 a progress of 10 out of 100.
        User.spins = 10;
        long credit = AccountManager.Instance.credit;

        Top.OnVipShowButton();
        PopUp_VIP vip = Shown<PopUp_VIP>();
        // The rows arrive only after the /achievement/list reply, so the test steps until
        // achievement 1 is listed.
        StepUntil(() => Rows(vip).Any(r => r.Achieve_ID == 1));
        UiAchieveItem spin = Rows(vip).Single(r => r.Achieve_ID == 1);
        Assert.Equal("Completed", Get<Text>(spin, "Achieve_State_Text").text);
        // The claim button is shown on the completed row.
        Assert.True(spin.transform.FindChild("rightRect/ActionButton").gameObject.activeSelf);

        spin.Achieve_GetReward_Click();
        StepUntil(() => Notice() != null && Rows(vip).Any(r => r.Achieve_ID == 2));
        // The claim credits 1,000 coins and an emblem. The reloaded list then also holds the next
        // spin achievement, 2.
        Assert.Equal("You've got\n1,000 coins. an emblem.", Notice());
        UiAchieveItem next = Rows(vip).Single(r => r.Achieve_ID == 2);
        Assert.Equal("<color=#FFFF00>10</Color>/100", Get<Text>(next, "Achieve_Completed_Level_Text").text);
        // 10 / 100 gives a fill of 0.1, compared to three decimal places.
        Assert.Equal(0.1f, Get<Image>(next, "Achieve_Gauge_Bar").fillAmount, 3);
        Assert.True(TableManager.Instance.EmblemDic[2].keep);

        spin.Achieve_GetReward_Click();   // the old row again: the server refuses, nothing more is credited
        // The test waits for the fourth list fetch, then ten more frames, so that any late credit
        // from the refused claim would show before the checks.
        StepUntil(() => Server.RequestLog.Count(p => p == "/achievement/list") == 4);
        Steps(10);
        Assert.Equal(2, Server.RequestLog.Count(p => p == "/achievement/recvReward"));
        // Only one claim paid: the credit rose by exactly 1,000 and matches the server's coins.
        Assert.Equal(credit + 1000, AccountManager.Instance.credit);
        Assert.Equal(User.coins, AccountManager.Instance.credit);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ChoosingAnAchievementTypeShowsOnlyItsRowsAndGeneralShowsAll()
    {
        GuestLoginToLobby();
        Top.OnVipShowButton();
        PopUp_VIP vip = Shown<PopUp_VIP>();
        StepUntil(() => Rows(vip).Length == 4);

        // Opens the sort board, whose buttons name the four achievement types in order.
        vip.OnClickSortAchievement();
        UiButtonWithText[] buttons = Get<RectTransform>(vip, "Achievement_Sort_Board").GetComponentsInChildren<UiButtonWithText>();
        Assert.Equal(new[] { "SPIN", "WIN", "LEVEL", "SLOT-SPIN" }, buttons.Select(b => b.GetButtonWithText_Text()));
        buttons[1].OnClickButtonWithText();
        // Button 1 is WIN, and afterwards only the WIN row is left active.
        Assert.Equal(new[] { "WIN" }, Rows(vip).Where(r => r.gameObject.activeSelf).Select(r => r.GetAchieveType()));

        vip.OnClickSortAchievement();
        // Once a type is chosen, its slot on the board reads GENERAL; pressing it shows every row
        // again and resets the placeholder text.
        Assert.Equal("GENERAL", buttons[1].GetButtonWithText_Text());
        buttons[1].OnClickButtonWithText();
        Assert.All(Rows(vip), r => Assert.True(r.gameObject.activeSelf));
        Assert.Equal("GENERAL", Get<Text>(vip, "Achievement_Placehod_Text").text);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ProfileSavesNicknameAndPortraitAndShowsWhatTheServerSaved()
    {
        GuestLoginToLobby();

        PopupManager.Instance.PopupShow("Pop_Profile");
        PopUp_Profile profile = Shown<PopUp_Profile>();
        profile.OnClickNickname();
        Get<InputField>(profile, "nicknameField").text = "Lucky7";
        // The stub InputField raises no change event, so the handler is called by hand after the
        // text is set.
        profile.OnChangedNickname("Lucky7");
        profile.OnClickPortrait();
        UiAchieveEmblemIcon[] icons = Get<RectTransform>(profile, "contentTransform").GetComponentsInChildren<UiAchieveEmblemIcon>();
        Assert.Equal(new[] { 1, 2, 3 }, icons.Select(i => i.emblemId));
        // icons[2] holds emblem 3, which becomes the saved portrait.
        icons[2].OnClickEmblemIcon();
        profile.Save();
        // The popup closes only after the server's reply, so the server's record is complete by
        // then.
        StepUntil(() => !profile.gameObject.activeInHierarchy);

        Assert.Equal("Lucky7", User.nickName);
        Assert.Equal(3, User.portrait);
        Assert.Equal("Lucky7", AccountManager.Instance.userInfo.name);
        Assert.Equal(3, AccountManager.Instance.userInfo.portrait);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData("ab", null)]                                  // too short: the field falls back, nothing changes
    [InlineData("ABCDEFGHIJKLMNOPQ", "invalid input")]        // the server refuses it: its message, the popup stays
    public void ANicknameTheRulesRefuseIsNotSaved(string nickname, string message)
    {
        GuestLoginToLobby();
        string before = AccountManager.Instance.userInfo.name;

        PopupManager.Instance.PopupShow("Pop_Profile");
        PopUp_Profile profile = Shown<PopUp_Profile>();
        InputField field = Get<InputField>(profile, "nicknameField");
        field.text = nickname;
        profile.OnChangedNickname(nickname);
        profile.Save();
        // Save sends /user/saveProfile in both cases; ten more frames let its reply be handled.
        StepUntil(() => Server.RequestLog.Contains("/user/saveProfile"));
        Steps(10);

        // A name that is too short makes the field revert to the old name, while one the server
        // refuses stays typed in.
        Assert.Equal(message == null ? before : nickname, field.text);
        Assert.Equal(message, Notice());
        Assert.Equal(before, AccountManager.Instance.userInfo.name);
        // The server record keeps the empty nickname of a new account.
        Assert.Equal("", User.nickName);
    }

    [Fact]
    public void EmblemListShowsOwnedEmblemsAndOkSelectsOne()
    {
        GuestLoginToLobby();
        User.emblems.Add(2);
        Top.OnVipShowButton();   // its refresh brings the emblem list
        StepUntil(() => TableManager.Instance.EmblemDic[2].keep);
        // The VIP popup is closed so that Pop_Emblem becomes the one shown.
        Shown<PopUp_VIP>().ClosePopup();

        PopupManager.Instance.PopupShow("Pop_Emblem");
        PopUp_Emblem emblems = Shown<PopUp_Emblem>();
        UiAchieveEmblemIcon[] icons = Get<RectTransform>(emblems, "contentTransform").GetComponentsInChildren<UiAchieveEmblemIcon>();
        // The list holds emblem 1 and the emblem 2 that was just granted; icons[1] is emblem 2.
        Assert.Equal(new[] { 1, 2 }, icons.Select(i => i.emblemId));
        icons[1].OnClickEmblemIcon();
        emblems.OK();
        StepUntil(() => !emblems.gameObject.activeInHierarchy);

        Assert.Equal(2, User.emblem);
        Assert.Equal(2, AccountManager.Instance.emblem);
        Assert.Empty(Errors());
    }

    [Fact]
    public void SettingsAreSavedOnCloseReadBackAndTurnSoundOff()
    {
        GuestLoginToLobby();
        Top.OnMenuSettingsButton();
        PopUp_Setting setting = Shown<PopUp_Setting>();
        // A fresh install: every option on but the auto-spin lock.
        Assert.Equal(new[] { true, true, true, false, true, true }, Get<UiSideButton[]>(setting, "SideBts").Select(b => b.IsOn));
        setting.SoundSwitch();
        setting.EffectSoundSwitch();
        setting.LockAutoSpinSwitch();
        setting.JackPotAnnounceSwitch();
        setting.SendGiftSwitch();
        setting.PopupAutoCloseSwitch();
        // The options are written to PlayerPrefs only when the popup closes.
        setting.ClosePopup();

        Assert.Equal(new[] { 1, 1, 1, 2, 2, 1, 1 }, new[] { "BgSound", "EffectSound", "SendGift", "Notify", "AutoLockSpin", "JackPotAnnounce", "AutoPopUpClose" }.Select(k => PlayerPrefs.GetInt(k)));
        AccountManager account = AccountManager.Instance;
        // Notification was never switched and stays on; only the auto-spin lock went from off to
        // on.
        Assert.Equal(new[] { false, false, true, true, false, false },
            new[] { account.IsBgOn, account.IsEffectSoundOn, account.IsNotificationOn, account.IslockAutoSpinOn, account.IsJackPotAnnounceOn, account.IsAutoClosePopUp });
        Assert.False(SoundManager.Instance.musicOn);
        Assert.False(SoundManager.Instance.soundOn);
        // With music and effects both off, the game mutes the AudioListener as well.
        Assert.Equal(0f, AudioListener.volume);

        Top.OnMenuSettingsButton();
        // Reopening the popup reads the saved values back into the switches.
        Assert.Equal(new[] { false, false, true, true, false, false }, Get<UiSideButton[]>(Shown<PopUp_Setting>(), "SideBts").Select(b => b.IsOn));
        Assert.Empty(Errors());
    }

    /// <summary>
    /// The stub Dropdown raises no event, so OnSelectCategory is called after value is set.
    /// OnSelectNext then moves on to the address and description fields.
    /// </summary>
    PopUp_ContactUs FillContact(string email, string description)
    {
        GuestLoginToLobby();
        Top.OnMenuContactUsButton();
        PopUp_ContactUs contact = Shown<PopUp_ContactUs>();
        Get<Dropdown>(contact, "categoryDropdown").value = 0;
        contact.OnSelectCategory(0);
        contact.OnSelectNext();
        Get<InputField>(contact, "senderAddressField").text = email;
        Get<InputField>(contact, "descriptionField").text = description;
        return contact;
    }

    [Fact]
    public void ContactUsSendsTheCategoryAndDescription()
    {
        PopUp_ContactUs contact = FillContact("me@example.com", "Coins missing");
        // Category 0 gives the subject line that is sent with the message.
        Assert.Equal("Payment / Not received", Get<Text>(contact, "subjectText").text);

        contact.OnSelectSend();
        StepUntil(() => !contact.gameObject.activeInHierarchy);

        Assert.Contains("/user/contactUs", Server.RequestLog);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData("me@example.com", "", "Please enter description.", false)]
    [InlineData("me", "Coins missing", "Please fill your e-mail address.", false)]
    [InlineData("me@example.com", "Coins missing", "Try again later.", true)]
    public void ContactUsAnswersWhatItCannotSend(string email, string description, string message, bool sent)
    {
        // The queued refusal is used only when the request is sent; the first two cases fail the
        // popup's checks first.
        Server.QueueReply("/user/contactUs", "{\"code\":1,\"code_msg\":\"Try again later.\",\"data\":null}");
        PopUp_ContactUs contact = FillContact(email, description);

        contact.OnSelectSend();
        // Two frames are enough when nothing is sent; thirty let the refusal arrive.
        Steps(sent ? 30 : 2);

        Assert.Equal(message, Notice());
        Assert.Equal(sent, Server.RequestLog.Contains("/user/contactUs"));
        // The popup stays open in every case, so the user can correct the entry and send again.
        Assert.True(contact.gameObject.activeInHierarchy);
    }
}
