/*
 * Tests the cash shop and its purchase paths: product rows, queued special offers, the continue
 * offer, pending payment transfer, vault upgrades and cool-time resets, and subscription delivery.
 * A purchase is paid only when the test queues a receipt with StandInStore.PayNextPurchase and the
 * server accepts payments; otherwise the order stays unpaid. Most tests count the error log after
 * login and require the same count at the end, so only errors raised during the flow fail them.
 * Server-side results are read through User, the server record for the current token.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    // A Google Play receipt as Unity IAP hands it over (the test's own paid store answer).
    const string Receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"t1\",\"Payload\":\"{\\\"json\\\":\\\"{\\\\\\\"orderId\\\\\\\":\\\\\\\"o1\\\\\\\"}\\\",\\\"signature\\\":\\\"s1\\\"}\"}";

    /// <summary>UnityIAPHelper keeps the store in static fields; each test is a fresh start of the app.</summary>
    public ShopTests()
    {
        // xUnit builds a new instance for each test, so this reset runs before every test.
        foreach (var field in typeof(UnityIAPHelper).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            field.SetValue(null, null);
    }

    /// <summary>
    /// Null when no popup is shown or the shown one lacks T, which lets StepUntil wait on it.
    /// </summary>
    static T Shown<T>() where T : Component => PopupManager.Instance.CurShowPopUp?.GetComponent<T>();

    static TopUI Top => Object.FindObjectOfType<TopUI>();

    /// <summary>
    /// Looked up by the current token on each read, so it follows whatever session is in place at
    /// that moment.
    /// </summary>
    StandIn.GameServer.Server.User User => Server.UserByToken(AccountManager.Instance.token);

    [Fact]
    public void TheProductTablesFillTheShopRows()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;

        Top.OnCreditChargeButton();
        CashShopPopup shop = LobbyPopups.Front<CashShopPopup>();
        Transform rows = shop.transform.Find("Scroll View/Viewport/Content");
        // Rows are filled after the popup opens, so the test steps until all six exist.
        StepUntil(() => rows.childCount == 6);

        CashItemPanel first = rows.GetChild(0).GetComponent<CashItemPanel>();
        Assert.Equal("$1.99", Get<Text>(first, "PriceText").text);
        Assert.Equal("20,000", Get<Text>(first, "ValueText").text);
        // Subscriptions are filled into their own container, apart from the coin rows.
        Transform subscriptions = Get<RectTransform>(shop, "subscriptionContent");
        Assert.Equal(1, subscriptions.childCount);
        Assert.Equal("$4.99", Get<Text>(subscriptions.GetChild(0).GetComponent<SubscriptionItemPanel>(), "PriceText").text);
        Assert.Equal(errors, Errors().Length);
    }

    /// <summary>
    /// True when the named segment image of a digit object is active.
    /// </summary>
    static bool Lit(GameObject led, string segment) => led.transform.Find(segment).gameObject.activeSelf;

    [Fact]
    public void SpecialOffersQueueAndATimeLimitBuyEndsUnpaid()
    {
        GuestLoginToLobby();
        CashShopManager.Instance.CheckSpecialOffers();   // as the Lobby does on entry
        StepUntil(() => PopupManager.Instance.IsExist("Pop_BeginnerPack"));
        Assert.True(PopupManager.Instance.IsExist("Pop_CashShopSpecial"));
        PopUp_CashShopTimeLimit shown = Shown<PopUp_CashShopTimeLimit>();
        GameObject tens = Get<GameObject>(shown, "timeLeftLedDigit10"), ones = Get<GameObject>(shown, "timeLeftLedDigit1");
        Assert.True(Lit(tens, "CenterImage") && !Lit(tens, "LeftTopImage"));   // 3
        Assert.True(!Lit(ones, "CenterImage") && Lit(ones, "LeftTopImage"));   // 0
        // Enough steps for the countdown to drop from 30 to 29, which shows the display updates
        // while the popup stays up.
        Steps(36);
        Assert.True(Lit(tens, "LeftBottomImage") && !Lit(tens, "LeftTopImage")); // 2
        Assert.True(Lit(ones, "CenterImage") && !Lit(ones, "LeftBottomImage")); // 9
        Assert.Equal("BUY NOW <color=#ffff00>FOR <size=32>$2.99</size></color>", Get<Text>(shown, "buyPriceButtonText").text);
        long credit = AccountManager.Instance.credit;

        // No receipt is queued for the store, so the purchase creates an order but never pays it.
        // The result is one unpaid order for product 401, no payment request and unchanged credit.
        shown.Buy();
        StepUntil(() => Server.RequestLog.Contains("/shop/purchaseOrder"));
        Steps(10);

        Assert.Single(User.orders.Values, o => o.productId == 401 && !o.paid);
        Assert.DoesNotContain("/shop/purchasePayment", Server.RequestLog);
        Assert.Equal(credit, AccountManager.Instance.credit);
    }

    [Fact]
    public void AContinueOfferBoughtAndPaidIsTransferredAndShowsTheResult()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;
        long credit = AccountManager.Instance.credit;
        // As a machine opens it when a spin leaves less than the bet: credit, bet, minimum bet, baby-spin level, lower-bet action.
        PopupManager.Instance.PopupShow("Pop_CashShopContinue", false, new List<object> { 100L, 500L, 50L, 0, new System.Action(() => { }) });
        PopUp_CashShopContinue offer = LobbyPopups.Front<PopUp_CashShopContinue>();
        StepUntil(() => Get<RectTransform>(offer, "contentPanel").childCount == 1);
        Assert.Equal("LOWER THE BET", Get<GameObject>(offer, "lowerBetButton").GetComponentInChildren<Text>().text);
        CashItemPanel row = Get<RectTransform>(offer, "contentPanel").GetChild(0).GetComponent<CashItemPanel>();
        Assert.Equal("$1.99", Get<Text>(row, "PriceText").text);

        // Both are needed for a paid purchase: the store hands back the receipt, and the server
        // accepts the payment it carries.
        StandInStore.PayNextPurchase(Receipt);
        Server.AcceptPayments(true);
        row.BuyButtonClicked();
        StepUntil(() => Shown<PopUp_PurchaseResult>() != null);

        // The $1.99 row adds 40,000 coins here, and the client credit then matches the server's
        // coins.
        Assert.Equal(credit + 40000, AccountManager.Instance.credit);
        Assert.Equal(User.coins, AccountManager.Instance.credit);
        Assert.Equal("2 POINTS", Get<Text>(Shown<PopUp_PurchaseResult>(), "vipPointText").text);
        Assert.False(Get<GameObject>(Shown<PopUp_PurchaseResult>(), "vipRewardPanel").activeSelf);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void PendingPaymentsAreTransferred()
    {
        GuestLoginToLobby();
        Server.AcceptPayments(true);
        var order = new StandIn.GameServer.Server.Order { uuid = "u1", productId = 101, paid = true };
        // Planted directly on the server as paid but not yet transferred, so TransferPayments must
        // find it and credit its coins.
        User.orders[order.uuid] = order;
        long credit = AccountManager.Instance.credit;

        // As the lobby does when it is entered fresh.
        CashShopManager.Instance.TransferPayments();
        StepUntil(() => order.transferred);
        // A few more steps let the client credit update after the server marks the order
        // transferred.
        Steps(5);

        Assert.Equal(credit + 20000, AccountManager.Instance.credit);
    }

    /// <summary>
    /// Grade 1 unlocks, resets its cool time and upgrades for free; grade 2 resets and upgrades
    /// through the store, which leaves them unpaid.
    /// </summary>
    [Fact]
    public void VaultUnlocksResetsAndUpgradesFreeThenThroughUnpaidPurchases()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;
        // Puts a known 5,000 coins in the vault so that unlocking has an exact amount to credit.
        User.vaultCoins = 5000;
        Top.OnVaultShowButton();
        PopUp_Vault vault = LobbyPopups.Front<PopUp_Vault>();
        long credit = AccountManager.Instance.credit;

        vault.Unlock();
        StepUntil(() => AccountManager.Instance.vaultCoolEndTime > 0);
        Assert.Equal(credit + 5000, AccountManager.Instance.credit);
        // The timer may already have ticked by the first read, so any second from 04:00:00 down to
        // 03:59:50 is accepted.
        Assert.Matches("^Unlocks in (04 : 00 : 00|03 : 59 : 5.)$", Get<Text>(vault, "CoolingTimeText").text);
        vault.ResetCoolTime();
        StepUntil(() => Get<GameObject>(vault, "CoolEndGroup").activeSelf);

        vault.Upgrade();
        PopUp_VaultInfo info = Shown<PopUp_VaultInfo>();
        Assert.Equal("UPGRADE for FREE", Get<Text>(info, "upgradePriceText").text);
        // At grade 1 the upgrade is free, so it completes at once, and the same popup then prices
        // the next grade.
        info.OnUpgrade();
        StepUntil(() => AccountManager.Instance.vaultGrade == 2);
        Assert.Equal(2, User.vaultLevel);
        Assert.Equal("UPGRADE for $2.99", Get<Text>(info, "upgradePriceText").text);
        // The grade-2 upgrade goes through the store. With no receipt queued, it leaves one unpaid
        // order and the grade stays 2.
        info.OnUpgrade();
        StepUntil(() => User.orders.Count == 1);
        Steps(5);
        info.ClosePopup();

        vault.Unlock();
        StepUntil(() => Get<GameObject>(vault, "CoolingGroup").activeSelf);
        // Resetting the cool time at grade 2 is a store purchase too, and it makes the second
        // order.
        vault.ResetCoolTime();
        StepUntil(() => User.orders.Count == 2);
        Steps(10);

        // Sorting makes the check independent of the order in which the orders dictionary
        // enumerates its values.
        Assert.Equal(new[] { 601, 602 }, User.orders.Values.Select(o => o.productId).OrderBy(id => id));
        Assert.DoesNotContain(User.orders.Values, o => o.paid);
        Assert.DoesNotContain("/shop/purchasePayment", Server.RequestLog);
        Assert.Equal(2, AccountManager.Instance.vaultGrade);
        Assert.True(Get<GameObject>(vault, "CoolingGroup").activeSelf);
        Assert.Equal(errors, Errors().Length);
    }

    [Fact]
    public void ASubscriptionDayDeliveredOpensTheDailyVipPopupAndTheShopShowsItOngoing()
    {
        GuestLoginToLobby();
        int errors = Errors().Length;
        // The reply's timestamp is in milliseconds and the subscription times are in seconds. For
        // example, expired is sec + 867,600, which the popup shows as 10 days left.
        long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), sec = now / 1000;
        // The server delivered product 201's day at this answer's time; ten days (and an hour) are left.
        Server.QueueReply("/user/data", "{\"timestamp\":" + now + ",\"subscriptions\":{\"201\":{\"purchased\":" + (sec - 20 * 86400)
            + ",\"transferred\":" + sec + ",\"reserved\":0,\"expired\":" + (sec + 10 * 86400 + 3600) + "}}}");

        CashShopManager.Instance.RequestSubscriptionData();
        StepUntil(() => Shown<PopUp_DailyVip>() != null);

        PopUp_DailyVip vip = Shown<PopUp_DailyVip>();
        Assert.Equal("10", Get<Text>(vip, "leftDaysText").text);
        Transform rewards = Get<Transform>(vip, "rewardRoot");
        Assert.Equal(1, rewards.childCount);
        Assert.Equal("10,000 + ", rewards.GetChild(0).GetComponent<RewardSlotBig>().rewardText.text);

        // The shop then shows the subscription as ongoing, with its days left.
        Top.OnCreditChargeButton();
        Transform subscriptions = Get<RectTransform>(LobbyPopups.Front<CashShopPopup>(), "subscriptionContent");
        StepUntil(() => subscriptions.childCount == 1);
        // Once the subscription data is in, the shop uses the ongoing variant of the subscription
        // panel.
        Assert.StartsWith("SubItemPanel_ongoing", subscriptions.GetChild(0).name);
        Assert.Equal("<size=40>10</size> <size=32>days left</size>", Get<Text>(subscriptions.GetChild(0).GetComponent<SubscriptionItemPanel>(), "totalDurationText").text);
        Assert.Equal(errors, Errors().Length);
    }
}
