using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    // A Google Play receipt as Unity IAP hands it over (the test's own paid store answer).
    const string Receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"t1\",\"Payload\":\"{\\\"json\\\":\\\"{\\\\\\\"orderId\\\\\\\":\\\\\\\"o1\\\\\\\"}\\\",\\\"signature\\\":\\\"s1\\\"}\"}";

    /// <summary>UnityIAPHelper keeps the store in static fields; each test is a fresh start of the app.</summary>
    public ShopTests()
    {
        foreach (var field in typeof(UnityIAPHelper).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            field.SetValue(null, null);
    }

    static T Popup<T>(string name) where T : Component => Prefab("Common/" + name, typeof(T)).GetComponent<T>();

    static T Shown<T>() where T : Component =>
        Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);

    /// <summary>Guest login; the test's own checks start from the lobby.</summary>
    void Lobby()
    {
        GuestLoginToLobby();
        lock (Log) Log.Clear();
    }

    /// <summary>A part of a popup as its scene holds it: an object with the component, its fields filled.</summary>
    static GameObject Part(Component parent, System.Type component)
    {
        GameObject go = Engine.CreateSceneRoot(component);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static readonly string[] Segments = { "LeftTopImage", "TopImage", "RightTopImage", "CenterImage", "LeftBottomImage", "BottomImage", "RightBottomImage" };

    static GameObject Led(Component parent)
    {
        GameObject led = Part(parent, typeof(LedDigit));
        foreach (string name in Segments) Child(led, name);
        return led;
    }

    static bool Lit(GameObject led, string segment) => led.transform.FindChild(segment).gameObject.activeSelf;

    /// <summary>The server's next vault table gives every row this product (0: none).</summary>
    void VaultTable(int productId, long coinsSaved)
    {
        JsonData table = JsonMapper.ToObject(System.IO.File.ReadAllText(System.IO.Path.Combine(Server.DataDir, "vault.json")))["table"];
        foreach (JsonData row in table) { row["productId"] = productId; row["price"] = productId > 0 ? 1.99 : 0.0; }
        Server.QueueReply("/vault/table", JsonMapper.ToObject("{\"coinsSaved\":" + coinsSaved + ",\"table\":" + table.ToJson() + "}"));
    }

    StandIn.GameServer.Server.User User => Server.UserByToken(AccountManager.Instance.token);

    [Fact]
    public void TheProductTablesFillTheShopRows()
    {
        Lobby();
        CashShopPopup prefab = Popup<CashShopPopup>("Pop_CashShop");
        Set(prefab, "Items", new List<CashItemPanel> { Part(prefab, typeof(CashItemPanel)).GetComponent<CashItemPanel>(), Part(prefab, typeof(CashItemPanel)).GetComponent<CashItemPanel>() });
        Set(prefab, "Bt_Coins", Part(prefab, typeof(UiTabButton)));
        Set(prefab, "Bt_Coins_Begin", Part(prefab, typeof(UiTabButton)));
        GameObject normal = Prefab("Shop/SubItemPanel_normal", typeof(SubscriptionItemPanel));
        normal.AddComponent<LayoutElement>();
        foreach (string field in new[] { "totalDurationText", "extendBonusText" })
            Set(normal.GetComponent<SubscriptionItemPanel>(), field, null);   // a row with no subscription has none
        Set(normal.GetComponent<SubscriptionItemPanel>(), "totalDurationSprite", new List<Sprite> { new Sprite(), new Sprite(), new Sprite() });
        Popup<PopUp_BeginnerPack>("Pop_BeginnerPack");

        PopupManager.Instance.PopupShow("Pop_CashShop");
        StepUntil(() => Shown<CashShopPopup>() != null);
        StepUntil(() => PopupManager.Instance.IsExist("Pop_BeginnerPack"));
        CashShopPopup shop = Shown<CashShopPopup>();
        CashItemPanel first = Get<List<CashItemPanel>>(shop, "Items")[1];
        Assert.Equal("$1.99", Get<Text>(first, "PriceText").text);
        Assert.Equal("20,000", Get<Text>(first, "ValueText").text);
        Transform subscriptions = Get<RectTransform>(shop, "subscriptionContent");
        Assert.Equal(1, subscriptions.childCount);
        Assert.Equal("$4.99", Get<Text>(subscriptions.GetChild(0).GetComponent<SubscriptionItemPanel>(), "PriceText").text);

        Assert.Empty(Errors());
    }

    [Fact]
    public void APaidPurchaseIsTransferredAndShowsTheResult()
    {
        Lobby();
        Popup<PopUp_PurchaseResult>("Pop_PurchaseResult");
        long credit = AccountManager.Instance.credit;
        StandInStore.PayNextPurchase(Receipt);
        Server.AcceptPayments(true);
        bool bought = false;

        CashShopManager.Instance.Purchase(CashShopManager.Instance.items["coinPackage"][0], () => bought = true);
        StepUntil(() => bought);
        Steps(5);

        Assert.Equal(credit + 20000, AccountManager.Instance.credit);
        Assert.Equal(User.coins, AccountManager.Instance.credit);
        PopUp_PurchaseResult result = Shown<PopUp_PurchaseResult>();
        Assert.Equal("2 POINTS", Get<Text>(result, "vipPointText").text);
        Assert.False(Get<GameObject>(result, "vipRewardPanel").activeSelf);
        Assert.Empty(Errors());
    }

    [Fact]
    public void SpecialOffersOpenAndABuyEndsUnpaid()
    {
        Lobby();
        PopUp_CashShopTimeLimit timeLimit = Popup<PopUp_CashShopTimeLimit>("Pop_CashShopTimeLimit");
        Set(timeLimit, "timeLeftLedDigit10", Led(timeLimit));
        Set(timeLimit, "timeLeftLedDigit1", Led(timeLimit));
        Popup<PopUp_CashShopSpecial>("Pop_CashShopSpecial");
        Popup<PopUp_BeginnerPack>("Pop_BeginnerPack");

        CashShopManager.Instance.CheckSpecialOffers();
        StepUntil(() => PopupManager.Instance.IsExist("Pop_BeginnerPack"));

        Assert.True(PopupManager.Instance.IsExist("Pop_CashShopSpecial"));
        PopUp_CashShopTimeLimit shown = Shown<PopUp_CashShopTimeLimit>();
        GameObject tens = Get<GameObject>(shown, "timeLeftLedDigit10"), ones = Get<GameObject>(shown, "timeLeftLedDigit1");
        Assert.True(Lit(tens, "CenterImage") && !Lit(tens, "LeftTopImage"));   // 3
        Assert.True(!Lit(ones, "CenterImage") && Lit(ones, "LeftTopImage"));   // 0
        Steps(36);
        Assert.True(Lit(tens, "LeftBottomImage") && !Lit(tens, "LeftTopImage")); // 2
        Assert.True(Lit(ones, "CenterImage") && !Lit(ones, "LeftBottomImage")); // 9
        Assert.Equal("BUY NOW <color=#ffff00>FOR <size=32>$2.99</size></color>", Get<Text>(shown, "buyPriceButtonText").text);
        long credit = AccountManager.Instance.credit;

        shown.Buy();
        StepUntil(() => Server.RequestLog.Contains("/shop/purchaseOrder"));
        Steps(10);

        Assert.Single(User.orders.Values, o => o.productId == 401 && !o.paid);
        Assert.DoesNotContain("/shop/purchasePayment", Server.RequestLog);
        Assert.Equal(credit, AccountManager.Instance.credit);
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ContinueOfferListsItsProducts()
    {
        Lobby();
        List<Table.Product.Item> offered = null;

        CashShopManager.Instance.RequestContinueOffer(list => offered = list);
        StepUntil(() => offered != null);

        Assert.All(offered, p => Assert.Equal("continueOffer", p.subType));
        Assert.NotEmpty(offered);
    }

    [Fact]
    public void PendingPaymentsAreTransferredAtLobbyStart()
    {
        Lobby();
        Server.AcceptPayments(true);
        var order = new StandIn.GameServer.Server.Order { uuid = "u1", productId = 101, paid = true };
        User.orders[order.uuid] = order;
        long credit = AccountManager.Instance.credit;

        CashShopManager.Instance.TransferPayments();
        StepUntil(() => order.transferred);
        Steps(5);

        Assert.Equal(credit + 20000, AccountManager.Instance.credit);
    }

    [Theory]
    [InlineData(0)]     // no product: the free server upgrade
    [InlineData(101)]   // a product: the purchase, which the store leaves unpaid
    public void VaultUpgradeTakesTheFreePathOrAnUnpaidPurchase(int productId)
    {
        VaultTable(productId, 0);
        Lobby();
        PopUp_VaultInfo prefab = Popup<PopUp_VaultInfo>("Pop_VaultInfo");
        var sprites = Enumerable.Range(0, 6).Select(_ => new Sprite()).ToList();
        Set(prefab, "Grade_Images", sprites);
        Set(prefab, "Grade_Text_Images", sprites);
        Get<GameObject>(prefab, "UpGradeBt").AddComponent<Button>();

        PopupManager.Instance.PopupShow("Pop_VaultInfo", true, new List<object> { 1 });
        PopUp_VaultInfo info = Shown<PopUp_VaultInfo>();
        Assert.Equal(productId > 0 ? "UPGRADE for $1.99" : "UPGRADE for FREE", Get<Text>(info, "upgradePriceText").text);
        info.OnUpgrade();
        StepUntil(() => Server.RequestLog.Contains(productId > 0 ? "/shop/purchaseOrder" : "/vault/upgrade"));
        Steps(10);

        Assert.Equal(productId > 0 ? 1 : 2, AccountManager.Instance.vaultGrade);
        Assert.Equal(AccountManager.Instance.vaultGrade, User.vaultLevel);
        Assert.Equal(productId > 0 ? 1 : 0, User.orders.Count);
        Assert.DoesNotContain("/shop/purchasePayment", Server.RequestLog);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData(0)]     // no product: the free server reset
    [InlineData(101)]   // a product: the purchase, which the store leaves unpaid
    public void VaultUnlockCreditsTheSavingsAndResetCoolTimeIsFreeOrUnpaid(int productId)
    {
        Lobby();
        User.vaultCoins = 5000;
        VaultTable(productId, 5000);
        PopUp_Vault prefab = Popup<PopUp_Vault>("Pop_Vault");
        var sprites = Enumerable.Range(0, 6).Select(_ => new Sprite()).ToList();
        Set(prefab, "Grade_Images", sprites);
        Set(prefab, "Grade_Text_Images", sprites);
        Child(prefab.gameObject, "Body/Bt_Upgrade", typeof(Button));
        Get<Button>(prefab, "coolingTimeResetButton").gameObject.AddComponent<Image>();
        PopupManager.Instance.PopupShow("Pop_Vault");
        StepUntil(() => Shown<PopUp_Vault>() != null);
        PopUp_Vault vault = Shown<PopUp_Vault>();
        long credit = AccountManager.Instance.credit;

        vault.Unlock();
        StepUntil(() => AccountManager.Instance.vaultCoolEndTime > 0);
        Steps(5);

        Assert.Equal(credit + 5000, AccountManager.Instance.credit);
        Assert.Equal(User.coins, AccountManager.Instance.credit);
        Assert.Matches("^Unlocks in (04 : 00 : 00|03 : 59 : 5.)$", Get<Text>(vault, "CoolingTimeText").text);

        vault.ResetCoolTime();
        StepUntil(() => Server.RequestLog.Contains(productId > 0 ? "/shop/purchaseOrder" : "/vault/resetCoolTime"));
        Steps(10);

        Assert.Equal(productId == 0, Get<GameObject>(vault, "CoolEndGroup").activeSelf);
        Assert.Equal(productId > 0 ? 1 : 0, User.orders.Count);
        Assert.DoesNotContain("/shop/purchasePayment", Server.RequestLog);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ASubscriptionDayDeliveredOpensTheDailyVipPopup()
    {
        Lobby();
        Popup<PopUp_DailyVip>("Pop_DailyVip");
        Prefab("Common/RewardSlotBig", typeof(RewardSlotBig)).GetComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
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
        Assert.Empty(Errors());
    }
}
