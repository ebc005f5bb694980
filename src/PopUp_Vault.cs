using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using Table;
using Product = Table.Product;
using Spine.Unity;

public class PopUp_Vault : PopUpCommon
{
    #region Public Variables
    [SerializeField]
    private List<Sprite> Grade_Text_Images = new List<Sprite>();
    [SerializeField]
    private List<Sprite> Grade_Images = new List<Sprite>();

    [SerializeField]
    private Text GaugePointText;
    [SerializeField]
    private Text VaultCoinText;

    // 게이지
    [SerializeField]
    private RectTransform Vault_Gauge;
    [SerializeField]
    private float Valut_Gauge_Zero;
    [SerializeField]
    private float Valut_Gauge_Max;

    // 쿨다운
    [SerializeField]
    private GameObject CoolEndGroup;
    [SerializeField]
    private GameObject CoolingGroup;
    [SerializeField]
    private Text CoolingTimeText;
    [SerializeField]
    private Text CoolingTimeResetPriceText;

    [SerializeField]
    private Button collectButton;
    [SerializeField]
    private Button coolingTimeResetButton;

    [SerializeField]
    private Image Grade_Body_Image;
    [SerializeField]
    private Image Grade_Body_Text;

    private bool IsCooling = true;

    private float MaxSize;
    private long MaxValue;

    private int coolingTimeResetItemId;
    #endregion

    #region Public Methods
    void OnEnable()
    {
        // 저금통 초기화
        Init();
    }

    public void Init()
    {
        TimeTick = 0.0f;

        long currentTimeStamp = DateTimeUtil.DateTimeToUnixTimeStampSecond(DateTimeUtil.currentTime);

        if (SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime == 0)
        {            
            InitCoolEnd();
        }
        else
        {
            if (currentTimeStamp > SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime)
            {
                InitCoolEnd();
            }
            else
            {
                SetGauge(0, 1);
                InitCooling();

                CoolingTimeText.text = string.Format(DisplayTextUtil.FindDisplayText("vault_is_unlock"), DisplayTextUtil.GetTimeString(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime - currentTimeStamp));
            }
        }

        ShowDetailVipInfo(SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);

        Button bt_Upgrade = base.transform.FindChild("Body/Bt_Upgrade").GetComponent<Button>();
        if (bt_Upgrade)
        {
            if (SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade >= SingletonPattern.Singleton<TableManager>.Instance.VaultMaxGrade )
            {
                bt_Upgrade.interactable = false;
            }
        }
    }
    private void ShowDetailVipInfo(int _vaultGrade)
    {
        Table.Vault.VaultInfo info = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", _vaultGrade);
        Table.Vault.VaultInfo infoload = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("resetCoolTime", _vaultGrade);

        if (info == null || infoload == null)
            return;

        // 티어별 이미지도 변경
        Grade_Body_Image.sprite = Grade_Images[_vaultGrade];
        Grade_Body_Image.GetComponent<RectTransform>().sizeDelta = new Vector2(Grade_Body_Image.sprite.rect.width, Grade_Body_Image.sprite.rect.height);
        Grade_Body_Text.sprite = Grade_Text_Images[_vaultGrade];
        Grade_Body_Text.GetComponent<RectTransform>().sizeDelta = new Vector2(Grade_Body_Text.sprite.rect.width, Grade_Body_Text.sprite.rect.height);
    }


    // 저금통 갱신 이벤트
    private float TimeTick = 0.0f;
    private void Update()
    {
        if (IsCooling == false)
            return;

        TimeTick += Time.deltaTime;
        if (TimeTick < 1.0f)
            return;
        TimeTick = 0.0f;

        long currentTimeStamp = DateTimeUtil.DateTimeToUnixTimeStampSecond(DateTimeUtil.currentTime);

        if (currentTimeStamp > SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime)
        {
            InitCoolEnd();
        }
        else
        {
            CoolingTimeText.text = string.Format(DisplayTextUtil.FindDisplayText("vault_is_unlock"), DisplayTextUtil.GetTimeString(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime - currentTimeStamp));
        }
    }
    // 쿨 종료
    private void InitCoolEnd()
    {
        CoolingTimeText.text = string.Empty;

        Table.Vault.VaultInfo info = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
        if (info == null)
            return;

        VaultCoinText.text = "<color=#FFFF00>" + DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins.ToString()) + "</color> / " + DisplayTextUtil.InsertComma(info.coinLimit.ToString());
        MaxValue = info.coinLimit;

        CoolEndGroup.SetActive(true);
        CoolingGroup.SetActive(false);
        collectButton.gameObject.SetActive(true);
        SetGauge(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins, MaxValue);

        IsCooling = false;
        collectButton.interactable = (SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins > 0);
        coolingTimeResetButton.GetComponent<Image>().color = new Color(1, 1, 1);
    }
    // 쿨 진행중에 초기화
    private void InitCooling()
    {
        Table.Vault.VaultInfo info = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
        Table.Vault.VaultInfo infoReset = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("resetCoolTime", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
        if (info == null || infoReset == null)
            return;

        VaultCoinText.text = "<color=#FFFF00>" + DisplayTextUtil.InsertComma(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins.ToString()) + "</color> / " + DisplayTextUtil.InsertComma(info.coinLimit.ToString());
        MaxValue = info.coinLimit;

        CoolEndGroup.SetActive(false);
        collectButton.gameObject.SetActive(false);
        SetGauge(SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins, MaxValue);        

        CoolingGroup.SetActive(true);
        coolingTimeResetButton.interactable = false;
        IsCooling = true;
        coolingTimeResetItemId = infoReset.productId;

        coolingTimeResetButton.GetComponent<Image>().color = new Color(0.6f, 0.6f, 0.6f);
    }

    // 게이지 갱신
    private void SetGauge(long _value, long _max)
    {
        float _maxValue = Valut_Gauge_Max - Valut_Gauge_Zero;
        float _gaugeValue = (float)_value / _max;
        Vault_Gauge.anchoredPosition = new Vector2(Valut_Gauge_Zero + _maxValue * _gaugeValue, Vault_Gauge.anchoredPosition.y);
    }

    // 정보	
    public void Info()
    {
        PopupManager.Instance.PopupShow("Pop_VaultInfo", true);
    }
    // 언락	
    public void Unlock()
    {
        Dictionary<string, object> reqDic = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (reqDic == null)
            return;

        //젬이 아닌 잠금해제
        PopupManager.Instance.ShowLoadingPopUp("vaultunlock", 0.7f);
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_UNLOCK, reqDic, UnlockResult
    #if UNITY_EDITOR
            , WWWResult.ALLOW_UNITY_ASSERT
    #endif
            );

    }

    private void UnlockResult(JsonData _result)
    {
        int resultCode = (int)_result["code"];

        if (resultCode == WWWResult.SUCCESS)
        {
            JsonData _data = _result["data"];
            SingletonPattern.Singleton<AccountManager>.Instance.AddReward("coin", (int)_data["coinsSaved"]);
            SingletonPattern.Singleton<AccountManager>.Instance.vaultCoins = 0;
            SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime = (int)_data["coolTime"];

            Init();

            if (_data.ToJson().Contains("dailyMission"))
            {
                JsonData dailyMissionData = _data["dailyMission"];
                DailyMission.DailyMissionData missionData = JsonMapper.ToObject<DailyMission.DailyMissionData>(dailyMissionData.ToJson());
                SingletonPattern.Singleton<DailyMissionManager>.Instance.UpdateDailyMission(missionData);
            }
        }
        
        PopupManager.Instance.HideLoadingPopUp("vaultunlock");
    }

    // 즉시해제
    public void ResetCoolTime()
    {
        coolingTimeResetButton.interactable = false;


        if (coolingTimeResetItemId > 0)
        {
            SingletonPattern.Singleton<CashShopManager>.Instance.RequestProductDetail(coolingTimeResetItemId, InitResetItem);
        }
        else
        {
            Dictionary<string, object> reqDic = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
            if (reqDic == null)
                return;

            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_RESETCOOL, reqDic, ResetCoolTimeResult
    #if UNITY_EDITOR
                , WWWResult.ALLOW_UNITY_ASSERT
    #endif
                );
        }
    }

    #region 자원팩상품리스트 가져오기 -> 특별상품으로 가져오기
    private void InitResetItem(List<Product.Item> productItems)
    {
        for (int i = (productItems.Count - 1); i >= 0; --i)
        {
            Product.Item _info = productItems[i];
            if (_info.id == coolingTimeResetItemId)
            {
                SingletonPattern.Singleton<CashShopManager>.Instance.Purchase(_info, ResetCoolTimeCallback);
                return;
            }
        }
    }
    #endregion

    private void ResetCoolTimeCallback()
    {
        Init();
    }

    private void ResetCoolTimeResult(JsonData _result)
    {
        int resultCode = (int)_result["code"];

        if (resultCode == WWWResult.SUCCESS)
        {
            JsonData _data = _result["data"];

            SingletonPattern.Singleton<AccountManager>.Instance.vaultCoolEndTime = (int)_data["coolTime"];
            ResetCoolTimeCallback();
        }
    }
    #endregion

    // 업그레이드
    public void Upgrade()
    {
        PopupManager.Instance.PopupShow("Pop_VaultInfo", true, new List<object>() { 1 });
    }

    private void UpGradeResult(JsonData _result)
    {
        int resultCode = (int)_result["code"];

        if (resultCode == WWWResult.SUCCESS)
        {
            JsonData _data = _result["data"];
            SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade = (int)_data["vaultLevel"];
        }
        PopupManager.Instance.HideLoadingPopUp("vaultupgrade");
        Init();
    }
}
