/*
 * Loads the shop's product table from the server, groups products by subtype, and drives the
 * purchase pipeline. Server replies arrive through WWWManager callbacks as encrypted data that
 * AccountManager decrypts. A purchase runs Purchase, InitializeIAP, RequestProductOrder,
 * InAppPurchase, RequestProductPurchase, ProductPurchaseCallback, RequestProductTransfer and
 * ProductTransferCallback in that order. These steps share _product, _store, _uuid and
 * purchaseCallback, so one purchase runs at a time, with purchaseCallback acting as the
 * in-progress flag. Undelivered payments found by TransferPayments queue in transferUuid and pass
 * through the same transfer callback one by one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Firebase.Messaging;
using UnityEngine.Purchasing;
using Random = UnityEngine.Random;

/// <summary>
/// Row of the mobile product list reply; only google_id is read from it.
/// </summary>
public class MobileProductIds
{
    public String google_id;
}

public class CashShopManager : SingletonPattern.Singleton<CashShopManager>
{
    public delegate void ProductListDelegate(List<Table.Product.Item> _item);
    public delegate void MobileProductIdsDelegate(List<string> _item);
    public const string ITEM_TYPE_VAULT_UPGRADE = "vaultUpgrade";
    public const string ITEM_TYPE_VAULT_RESET = "valutReset";

    /// <summary>
    /// Products keyed by subType; AddProduct keeps at most one entry per id within each list.
    /// </summary>
    public Dictionary<String, List<Table.Product.Item>> items = new Dictionary<string, List<Table.Product.Item>>();
    public List<DailySubscription> subscribingItems;
    private DateTime subscriptionUpdateTime;
    private bool readyForList;
    List<string> transferUuid;
    /// <summary>
    /// 2 means the beginner pack is applied, 0 that a beginnerPack product is listed, and 3
    /// neither; ParseProductList sets it.
    /// </summary>
    private int beginnerPackState = 0;
    /// <summary>
    /// Beginner-pack buff multiplier from the product table, which CashItemPanel multiplies into
    /// coin-shop event values.
    /// </summary>
    private int beginnerPackValue = 1;

    /// <summary>
    /// Price per product id, recorded when an id first enters items and read for the purchase
    /// result popup.
    /// </summary>
    private Dictionary<int, double> productIdPriceList = new Dictionary<int, double>();
    /// <summary>
    /// Event multiplier per subType, taken from the table's events_multiple object.
    /// </summary>
    private Dictionary<string, int> subTypeEventMultipleValues = new Dictionary<string, int>();

    ProductListDelegate continueOfferCallback;
    ProductListDelegate subProductListCallback;
    MobileProductIdsDelegate mobileProductListCallback;

    IAPHelper iapHelper;

    /// <summary>
    /// Store name chosen by InitializeIAP and sent with each order.
    /// </summary>
    string _store;
    Table.Product.Item _product;
    /// <summary>
    /// Order uuid from the order reply, sent back together with the store receipt.
    /// </summary>
    string _uuid;
    /// <summary>
    /// Non-null while a purchase is in progress; Purchase and InquiryPending refuse to start while
    /// it is set, and both the success and failure paths clear it.
    /// </summary>
    Action purchaseCallback;

    public bool IsBeginnerPackUsable
    {
        get { return beginnerPackState == 2; }
    }
    public bool IsBeginnerPackPurchasable
    {
        get { return beginnerPackState == 0; }
    }
    public int BeginnerPackMultiple
    {
        get { return beginnerPackValue; }
    }

    /// <summary>
    /// Scans the keys for an exact match and returns that subtype's multiplier, otherwise 1, which
    /// stays neutral when multiplied. With {"coin":2}, "coin" gives 2 and any other subtype gives
    /// 1.
    /// </summary>
    public int GetEventvalueFromType(string _type)
    {
        bool hasValue = false;
        if (null != subTypeEventMultipleValues)
        {
            foreach(string key in subTypeEventMultipleValues.Keys)
            {
                if (key == _type)
                {
                    hasValue = true;
                    break;
                }
            }

            if (hasValue)
                return subTypeEventMultipleValues[_type];
            
            return 1;
        }
        
        return 1;
    }
    private void Awake()
    {
        Initialize();
    }

    /// <summary>
    /// Drops readiness before reloading, so SetInitializeCallback queues callers until the new
    /// table has been parsed.
    /// </summary>
    public void Initialize()
    {
        readyForList = false;
        RequestProductList();
    }

    private event Action initCallback;

    /// <summary>
    /// Runs the action at once when the table is already loaded; otherwise it is queued for
    /// OnReadyForList, which fires each queued action once and then clears the queue.
    /// </summary>
    public void SetInitializeCallback(Action action)
    {
        if (readyForList)
        {
            action?.Invoke();
            return;
        }
        initCallback += action;
    }

    private void OnReadyForList()
    {
        readyForList = true;
        if (null != initCallback)
        {
            initCallback();
            initCallback = null;
        }
    }

    public void RequestProductList()
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_TABLE, param, ProductListCallback);
    }

    /// <summary>
    /// Only a successful reply clears and rebuilds the three lookups and marks the list ready; on
    /// any other code they stay as they were and queued init callbacks keep waiting.
    /// </summary>
    void ProductListCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            String decryptedData = AccountManager.Instance.GetDecrypt((string)data["data"]);
            JsonData jsonData = JsonMapper.ToObject(decryptedData);
            items.Clear();
            productIdPriceList.Clear();
            subTypeEventMultipleValues.Clear();

            ParseProductList(jsonData);

            OnReadyForList();
        }
    }

    void ParseProductList(JsonData _itemsData)
    {
        // Round-trips the JSON through text to map it onto the typed table.
        var tableData = JsonMapper.ToObject<Table.Product.ProductTable>(_itemsData.ToJson());
        
        foreach (Table.Product.Item _item in tableData.products)
        {
            AddProduct(_item);
        }

        // events_multiple is optional and its presence is tested on the serialized text; each
        // value's JSON text is converted to an int.
        if (_itemsData.ToJson().Contains("events_multiple"))
        {
            foreach (string subType in _itemsData["events_multiple"].Keys)
            {
                string ds = _itemsData["events_multiple"][subType].ToJson();
                int value = System.Convert.ToInt32(ds);
                subTypeEventMultipleValues.Add(subType, value);
            }
        }

        beginnerPackValue = tableData.beginnerPackBuffMultiple;
        // applyBeginnerPack takes precedence over a listed beginnerPack product.
        if (tableData.applyBeginnerPack)
        {
            beginnerPackState = 2;
        }
        else if (items.ContainsKey("beginnerPack") && items["beginnerPack"].Count > 0)
        {
            beginnerPackState = 0;
        }
        else
        {
            beginnerPackState = 3;
        }
    }

    /// <summary>
    /// An id already in its subtype list replaces that entry in place and returns early, so its
    /// price stays as first recorded; a new id is appended and its price stored.
    /// </summary>
    void AddProduct(Table.Product.Item item)
    {
        if (!items.ContainsKey(item.subType))
        {
            items.Add(item.subType, new List<Table.Product.Item>());
        }

        List<Table.Product.Item> list = items[item.subType];
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == item.id)
            {
                list[i] = item;
                return;
            }
        }

        list.Add(item);
        productIdPriceList.Add(item.id, item.price);
    }

    /// <summary>
    /// Fetches one subtype's products. This method and RequestProductDetail share
    /// subProductListCallback, so a later call replaces the callback of a request still waiting.
    /// Returns false without sending when no session parameters exist.
    /// </summary>
    public bool RequestProductList(String _type, ProductListDelegate _callback)
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return false;
        }

        param.Add("subType", AccountManager.Instance.GetEncrypt(_type));

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_TABLE, param, SubProductListCallback);
        subProductListCallback = _callback;
        return true;
    }

    public bool RequestProductDetail(int _id, ProductListDelegate _callback)
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return false;
        }

        param.Add("productId", AccountManager.Instance.GetEncrypt(_id.ToString()));

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_TABLE, param, SubProductListCallback);
        subProductListCallback = _callback;
        return true;
    }

    /// <summary>
    /// Merges the received products into items and hands only this reply's items to the waiting
    /// callback, which is then cleared so it fires once.
    /// </summary>
    void SubProductListCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            String decryptedData = AccountManager.Instance.GetDecrypt((string)data["data"]);
            JsonData jsonData = JsonMapper.ToObject(decryptedData);

            JsonData products = jsonData["products"];
            List<Table.Product.Item> allItems = new List<Table.Product.Item>();
            for (int i = 0; i < products.Count; i++)
            {
                JsonData item = products[i];
                Table.Product.Item _item = JsonMapper.ToObject<Table.Product.Item>(item.ToJson());

                AddProduct(_item);
                allItems.Add(_item);
            }

            if (null != subProductListCallback)
            {
                subProductListCallback(allItems);
                subProductListCallback = null;
            }
        }
    }

    public void RequestMobileProductList(MobileProductIdsDelegate callback)
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_TABLE_MOBILE, param, MobileProductListCallback);
        mobileProductListCallback = callback;
    }

    /// <summary>
    /// Collects each product's google_id in reply order and passes the list to the stored callback
    /// once; a failed reply shows a message instead.
    /// </summary>
    void MobileProductListCallback(JsonData data)
    {
        ResponseUtil resData = new ResponseUtil(data);

        if (resData.IsSuccess)
        {
            String decryptedData = AccountManager.Instance.GetDecrypt((string)resData.data);
            JsonData jsonData = JsonMapper.ToObject(decryptedData);
            JsonData jsonData1 = JsonMapper.ToObject(decryptedData);

            JsonData products = jsonData1["products"];
            List<MobileProductIds> productList = JsonMapper.ToObject<List<MobileProductIds>>(products.ToJson());

            List<string> ids = new List<string>(productList.Count);
            foreach (MobileProductIds m in productList)
            {
                ids.Add(m.google_id);
            }

            if (mobileProductListCallback != null)
            {
                mobileProductListCallback(ids);
                mobileProductListCallback = null;
            }
        }
        else
        {
            PopupManager.Instance.PopupMessage("Failed to retrieving the list.");
        }
    }

    public void RequestSubscriptionData()
    {
        AccountManager.Instance.GetUserData(new List<string>() {"subscriptions"});
    }

    /// <summary>
    /// Stores the user's subscriptions and, once the product list is ready, checks them with isShow
    /// set to true.
    /// </summary>
    public void UpdateSubscriptionData(List<DailySubscription> _itemList, DateTime _updateTime)
    {
        subscribingItems = _itemList;
        this.subscriptionUpdateTime = _updateTime;
        if (readyForList)
        {
            CheckDailySubscription(true);
        }
    }

    /// <summary>
    /// Opens a Pop_DailyVip popup for each collectable subscription, then requests fresh
    /// subscription data when the last update is older than today.
    /// </summary>
    public void CheckDailySubscription(bool isShow = false)
    {
        if (null != subscribingItems)
        {
            foreach (DailySubscription item in subscribingItems)
            {
                if (item.PopCollectable)
                {
                    PopupManager.Instance.PopupShow("Pop_DailyVip", isShow, new List<System.Object>() {item});
                }
            }

            if (subscriptionUpdateTime < DateTimeUtil.today)
            {
                RequestSubscriptionData();
            }
        }
    }

    public void CheckSpecialOffers()
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        WWWManager.Instance.RequestPost(WWWManager.URL_OFFER_LIST, param, SpecialOfferCallback);
    }

    /// <summary>
    /// A reply of {} means there are no offers. Otherwise each product is added to items, and for
    /// each offer kind the last product seen is kept. At most one popup opens per offer kind, and
    /// the beginner pack popup also receives the table's buff multiple.
    /// </summary>
    void SpecialOfferCallback(JsonData data)
    {
        ResponseUtil resData = new ResponseUtil(data);

        if (resData.IsSuccess)
        {
            if (resData.data.ToJson().Equals("{}"))
            {
                //체크할 패키지가 없음
                return;
            }

            String encryptString = resData.data.ToString();
            String decryptedData = AccountManager.Instance.GetDecrypt(encryptString);

            Table.Product.ProductTable productTable = JsonMapper.ToObject<Table.Product.ProductTable>(decryptedData);

            if (null != productTable.products)
            {
                Table.Product.Item timeLimitItem = null;
                Table.Product.Item randomItem = null;
                Table.Product.Item beginnerPackItem = null;

                foreach (Table.Product.Item p in productTable.products)
                {
                    AddProduct(p);

                    switch (p.subType)
                    {
                        case "timeLimitOffer":
                            timeLimitItem = p;
                            break;
                        case "randomOffer":
                            randomItem = p;
                            break;
                        case "beginnerPack":
                            beginnerPackItem = p;
                            break;
                    }
                }

                if (null != timeLimitItem)
                {
                    PopupManager.Instance.PopupShow("Pop_CashShopTimeLimit", false, new List<System.Object>() {timeLimitItem});
                }

                if (null != randomItem)
                {
                    PopupManager.Instance.PopupShow("Pop_CashShopSpecial", false, new List<System.Object>() {randomItem});
                }

                if (null != beginnerPackItem)
                {
                    int beginnerPacMultiple = productTable.beginnerPackBuffMultiple;
                    PopupManager.Instance.PopupShow("Pop_BeginnerPack", false, new List<System.Object>() {beginnerPackItem, beginnerPacMultiple});
                }
            }
        }
    }

    /// <summary>
    /// Stores the callback before sending; ContinueOfferCallback does not clear it after firing.
    /// </summary>
    public void RequestContinueOffer(ProductListDelegate _callback)
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        continueOfferCallback = _callback;
        param.Add("type", AccountManager.Instance.GetEncrypt("continueOffer"));

        WWWManager.Instance.RequestPost(WWWManager.URL_OFFER_LIST, param, ContinueOfferCallback);
    }

    void ContinueOfferCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            JsonData jsonData = JsonMapper.ToObject(AccountManager.Instance.GetDecrypt((string)data["data"]));

            JsonData products = jsonData["products"];
            List<Table.Product.Item> allItems = new List<Table.Product.Item>();
            for (int i = 0; i < products.Count; i++)
            {
                JsonData item = products[i];
                Table.Product.Item _item = JsonMapper.ToObject<Table.Product.Item>(item.ToJson());

                AddProduct(_item);
                allItems.Add(_item);
            }

            if (null != continueOfferCallback)
            {
                continueOfferCallback(allItems);
            }
        }
    }

    /// <summary>
    /// Returns at once while purchaseCallback is set. Otherwise it records the product and
    /// callback, shows the purchase loading popup that later steps hide, and initializes the store
    /// helper with RequestProductOrder as the continuation.
    /// </summary>
    public void Purchase(Table.Product.Item product, Action _callback = null)
    {
        if (null != purchaseCallback)
        {
            return;
        }

        this._product = product;
        purchaseCallback = _callback;

        PopupManager.Instance.ShowLoadingPopUp("purchase", 0.7f);

        InitializeIAP(RequestProductOrder);
    }

    /// <summary>
    /// Creates the store helper once, chosen by platform, together with the store name sent to the
    /// server; later calls reuse it and only call Init with the new continuation.
    /// </summary>
    void InitializeIAP(Action _callback)
    {
        if (iapHelper == null)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    iapHelper = new UnityIAPHelper();
                    _store = "google";
                    break;
                case RuntimePlatform.IPhonePlayer:
                    iapHelper = new UnityIAPHelper();
                    _store = "apple";
                    break;
                case RuntimePlatform.WindowsWebPlayer:
                case RuntimePlatform.WebGLPlayer:
                    iapHelper = new FacebookIAPHelper();
                    _store = "facebook";
                    break;
                case RuntimePlatform.WindowsEditor:
                    iapHelper = new DevIAPHelper();
                    _store = "dev";
                    break;
            }
        }

        iapHelper.Init(_callback);
    }

    /// <summary>
    /// Asks the server to open an order for the current product on this store; the reply carries
    /// the uuid used when submitting the receipt.
    /// </summary>
    void RequestProductOrder()
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        param.Add("storeId", AccountManager.Instance.GetEncrypt(_store));
        param.Add("productId", AccountManager.Instance.GetEncrypt(_product.id.ToString()));

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_ORDER, param, ProductOrderCallback);
    }

    /// <summary>
    /// On failure the pipeline ends here: the in-progress flag is cleared, loading is hidden and
    /// the server's message is shown.
    /// </summary>
    void ProductOrderCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            var decryptData = AccountManager.Instance.GetDecrypt((string)data["data"]);
            JsonData jsonData = JsonMapper.ToObject(decryptData);
            _uuid = (string)jsonData["uuid"];


            InAppPurchase();
        }
        else
        {
            purchaseCallback = null;
            PopupManager.Instance.HideLoadingPopUp("purchase");

            PopupManager.Instance.PopupMessage(data["code_msg"].ToString());
        }
    }

    /// <summary>
    /// Handlers are wired before Buy, so the store result reaches RequestProductPurchase on success
    /// or ShowErrorMessage on cancel.
    /// </summary>
    void InAppPurchase()
    {
        iapHelper.OnPurchaseCompleted = RequestProductPurchase;
        iapHelper.OnPurchaseCancelled = ShowErrorMessage;
        iapHelper.Buy(_product);
    }

    /// <summary>
    /// Cancellation path: unhooks the store handlers, clears the in-progress flag and hides
    /// loading.
    /// </summary>
    void ShowErrorMessage(string msg)
    {
        PostBuy();

        purchaseCallback = null;

        PopupManager.Instance.HideLoadingPopUp("purchase");
    }
    
    /// <summary>
    /// Handlers are unhooked first so a later store event cannot resubmit this purchase. The
    /// receipt goes to the server unencrypted, alongside the encrypted product id and order uuid.
    /// </summary>
    void RequestProductPurchase(object receipt)
    {
        PostBuy();

        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        param.Add("productId", AccountManager.Instance.GetEncrypt(_product.id.ToString()));
        param.Add("uuid", AccountManager.Instance.GetEncrypt(_uuid));
        param.Add("receipt", receipt);

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_PAYMENT, param, ProductPurchaseCallback);
    }

    void PostBuy()
    {
        iapHelper.OnPurchaseCompleted = null;
        iapHelper.OnPurchaseCancelled = null;
    }

    /// <summary>
    /// A successful payment check returns the uuid to transfer; failure clears the flag and hides
    /// loading.
    /// </summary>
    void ProductPurchaseCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            var decryptData = AccountManager.Instance.GetDecrypt((string)data["data"]);
            JsonData jsonData = JsonMapper.ToObject(decryptData);

            String uuid = (string)jsonData["uuid"];

            RequestProductTransfer(uuid);
        }
        else
        {
            purchaseCallback = null;
            PopupManager.Instance.HideLoadingPopUp("purchase");
        }
    }

    void RequestProductTransfer(string uuid)
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        param.Add("uuid", AccountManager.Instance.GetEncrypt(uuid));

        WWWManager.Instance.RequestPost(WWWManager.URL_PRODUCT_TRANSFER, param, ProductTransferCallback);
    }

    /// <summary>
    /// Applies each reward and reserved reward through AddReward while summing coin and vipPoint.
    /// vipBonus is then removed from the coin total so the popup can show it separately: coin 1,200
    /// with vipBonus 200 leaves rewardCoin at 1,000.
    /// </summary>
    void ProductTransferCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            JsonData jsonData = JsonMapper.ToObject(AccountManager.Instance.GetDecrypt((string)data["data"]));

            long rewardCoin = 0;
            long rewardVipPoint = 0;
            long vipBonus = 0;

            List<Reward> rewards = JsonMapper.ToObject<List<Reward>>(jsonData["reward"].ToJson());

            foreach (Reward item in rewards)
            {
                AccountManager.Instance.AddReward(item.type, item.value);

                if (item.type.Equals("coin"))
                {
                    rewardCoin += item.value;
                }
                else if (item.type.Equals("vipPoint"))
                {
                    rewardVipPoint += item.value;
                }
            }

            if (jsonData.Keys.Contains("reservedReward"))
            {
                rewards = JsonMapper.ToObject<List<Reward>>(jsonData["reservedReward"].ToJson());
                foreach (Reward item in rewards)
                {
                    AccountManager.Instance.AddReward(item.type, item.value);

                    if (item.type.Equals("coin"))
                    {
                        rewardCoin += item.value;
                    }
                    else if (item.type.Equals("vipPoint"))
                    {
                        rewardVipPoint += item.value;
                    }
                }
            }

            if (jsonData.Keys.Contains("vipBonus"))
            {
                vipBonus = ResponseUtil.IntOrLongToLong(jsonData["vipBonus"]);
                rewardCoin -= vipBonus;
            }

            // Only the first matching branch runs, checked in the order daily reward, vault
            // upgrade, vault reset, then product result.
            if (jsonData.Keys.Contains("dailyReward"))
            {
                rewards = JsonMapper.ToObject<List<Reward>>(jsonData["dailyReward"].ToJson());

                AccountManager.Instance.AddReward(rewards);
            }
            else if (jsonData.Keys.Contains(ITEM_TYPE_VAULT_UPGRADE))
            {
                AccountManager.Instance.vaultGrade = (int) jsonData[ITEM_TYPE_VAULT_UPGRADE]["vaultLevel"];
                AccountManager.Instance.vaultCoolEndTime = (int) jsonData[ITEM_TYPE_VAULT_UPGRADE]["coolTime"];
            }
            else if (jsonData.Keys.Contains("vaultReset"))
            {
                AccountManager.Instance.vaultCoolEndTime = (int) jsonData["vaultReset"]["coolTime"];
            }
            else if (jsonData.Keys.Contains("productType") && rewardCoin > 0)
            {
                string productType = (string) jsonData["productType"];
                int productId = (int) jsonData["productId"];
                double productPrice = 0;
                if (productIdPriceList.ContainsKey(productId))
                {
                    productPrice = productIdPriceList[productId];
                }

                PopupManager.Instance.PopupShow("Pop_PurchaseResult", true, new List<System.Object>()
                    {vipBonus, rewardVipPoint, rewardCoin, productPrice, productType});
            }

            if (jsonData.Keys.Contains("vip"))
            {
                AccountManager.Instance.ParseVipData(jsonData["vip"]);
            }

            // The completion callback runs after rewards and VIP data are applied, and then the
            // flag is cleared.
            if (null != purchaseCallback)
            {
                purchaseCallback();
                purchaseCallback = null;
            }
        }
        else
        {
            purchaseCallback = null;
        }

        // While queued uuids remain, the next transfer starts and the loading popup stays up; the
        // last reply hides it.
        if (transferUuid != null && transferUuid.Count > 0)
        {
            ProcessTransferUUID();
        }
        else
        {
            PopupManager.Instance.HideLoadingPopUp("purchase");
        }
    }

    /// <summary>
    /// Initializes the store helper without a continuation; skipped while a purchase is in
    /// progress.
    /// </summary>
    public void InquiryPending()
    {
        if (null != purchaseCallback)
        {
            return;
        }

        InitializeIAP(null);
    }

    public void TransactionPending(object receipt)
    {
        MailManager.SendPurchaseResultMail(receipt);
    }

    public void TransferPayments()
    {
        Dictionary<string, System.Object> param = AccountManager.Instance.CreateSessionParameter();
        if (param == null)
        {
            return;
        }

        WWWManager.Instance.RequestPost(WWWManager.URL_INQUIRY_PAYMENT, param, InquiryPaymentsCallback);
    }

    /// <summary>
    /// Stores the server's list of undelivered payment uuids and starts transferring them one at a
    /// time.
    /// </summary>
    void InquiryPaymentsCallback(JsonData data)
    {
        int code = (int)data["code"];

        if (code == WWWResult.SUCCESS)
        {
            JsonData jsonData = JsonMapper.ToObject(AccountManager.Instance.GetDecrypt((string)data["data"]));

            JsonData uuids = jsonData["uuid"];
            transferUuid = JsonMapper.ToObject<List<string>>(uuids.ToJson());

            if (transferUuid.Count > 0)
            {
                ProcessTransferUUID();
            }
        }
    }

    /// <summary>
    /// Pops the first uuid and sets the list to null once it is empty, which ends the chain checked
    /// in ProductTransferCallback; returns whether a transfer was started. With [a, b], a is
    /// transferred, then b after a's reply, and after b's reply loading is hidden.
    /// </summary>
    bool ProcessTransferUUID()
    {
        if (null != transferUuid && transferUuid.Count > 0)
        {
            string uuid = transferUuid[0];
            transferUuid.RemoveAt(0);
            if (transferUuid.Count == 0)
            {
                transferUuid = null;
            }

            RequestProductTransfer(uuid);

            return true;
        }

        return false;
    }
}
