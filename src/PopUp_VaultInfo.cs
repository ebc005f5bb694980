using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using LitJson;
using Table;
using Product = Table.Product;

public class PopUp_VaultInfo : PopUpCommon
{
    #region Public Variable
    [SerializeField]
    private GameObject Board_Grade;
    [SerializeField]
    private GameObject Board_Upgrade;
    [SerializeField]
    private GameObject Board_FAQ;
    

    [SerializeField]
    private UiTabButton TabGrade;
    [SerializeField]
    private UiTabButton TabUpgrade;
    [SerializeField]
    private UiTabButton TabFAQ;

    [SerializeField]
    private Text SavingsPerSpinText;

    private GameObject CurBoard;
    // 티어 보기용 멤버 변수
    private int MinLevel;
    private int CurrentLevel;
    private int MaxLevel;
    [SerializeField]
    private Text VaultPointText;
    [SerializeField]
    private Text VaultTimeText;
    [SerializeField]
    private Image Grade_Body_Image;
    [SerializeField]
    private Image Grade_Body_Text;

    // 금고 업글용
    [SerializeField]
    private GameObject leftArrowBt;
    [SerializeField]
    private GameObject RightArrowBt;
    [SerializeField]
    private Image CurValutLevelTextImage;
    [SerializeField]
    private Image CurValutLevelImage;
    [SerializeField]
    private Text CurValutCoinText;
    [SerializeField]
    private Image NextValutLevelTextImage;
    [SerializeField]
    private Image NextValutLevelImage;
    [SerializeField]
    private Text NextValutCoinText;

    // 금고 업그레이드 BT
    [SerializeField]
    private GameObject UpGradeBt;
    [SerializeField]
    private Text upgradePriceText;
    private int upgradeItemId;

    [SerializeField]
    private List<Sprite> Grade_Text_Images = new List<Sprite>();
    [SerializeField]
    private List<Sprite> Grade_Images = new List<Sprite>();
    #endregion

    public override void StartPopUp()
    {
        base.StartPopUp();

        int type = 0;
        if (this.PopParametas != null && this.PopParametas.Count > 0)
        {
            type = (int)this.PopParametas[0];
        }

        switch (type)
        {
            case 1: TabGrade.OnDeselect(); TabUpgrade.OnTabClick(); TabFAQ.OnDeselect(); Upgrade(); break;
            case 2: TabGrade.OnDeselect(); TabUpgrade.OnDeselect(); TabFAQ.OnTabClick(); FAQ(); break;
            default: TabGrade.OnTabClick(); TabUpgrade.OnDeselect(); TabFAQ.OnDeselect(); Grade(); break;
        }
    }

    // 티어 보여주기
    public void Grade()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);

        if (SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade >= SingletonPattern.Singleton<TableManager>.Instance.VaultMaxGrade)
        {
            leftArrowBt.SetActive(false);
            RightArrowBt.SetActive(false);
            GameObject bt = base.transform.FindChild("Body/Bt_Upgrade").gameObject;
            if (bt)
            {
                bt.SetActive(false);
            }
        }
        else
        {
            leftArrowBt.SetActive(true);
            RightArrowBt.SetActive(true);
            GameObject bt = base.transform.FindChild("Body/Bt_Upgrade").gameObject;
            if (bt)
            {
                bt.SetActive(true);
            }
        }

        MinLevel = CurrentLevel = SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade;
        MaxLevel = SingletonPattern.Singleton<TableManager>.Instance.VaultMaxGrade;

        ChangeGradePage(MinLevel);

        CurBoard = Board_Grade;
        Board_Grade.SetActive(true);
    }
    public void Benefit_PreBt()
    {
        CurrentLevel--;
        if (CurrentLevel < MinLevel)
            CurrentLevel = MaxLevel;

        ChangeGradePage(CurrentLevel);
    }

    public void Benefit_NextBt()
    {
        CurrentLevel++;
        if (CurrentLevel > MaxLevel)
            CurrentLevel = MinLevel;

        ChangeGradePage(CurrentLevel);
    }

    private void ChangeGradePage(int _pageIndex)
    {
        ShowDetailVipInfo(_pageIndex);
    }

    private void ShowDetailVipInfo(int _vaultLevel)
    {
        Table.Vault.VaultInfo info = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", _vaultLevel);
        Table.Vault.VaultInfo infoload = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("resetCoolTime", _vaultLevel);
        if (info == null || infoload == null)
            return;

        string savingsLatioText = (info.saveRatio * 100).ToString() + "%";
        SavingsPerSpinText.text = string.Format(DisplayTextUtil.FindDisplayText("saves_total_betting"), savingsLatioText);
        VaultPointText.text = DisplayTextUtil.InsertComma(info.coinLimit.ToString());

        VaultTimeText.text = DisplayTextUtil.GetTimeString(infoload.coolTime, true);

        // 티어별 이미지도 변경
        Grade_Body_Image.sprite = Grade_Images[_vaultLevel];
        Grade_Body_Text.sprite = Grade_Text_Images[_vaultLevel];
        Grade_Body_Text.GetComponent<RectTransform>().sizeDelta = new Vector2(Grade_Body_Text.sprite.rect.width, Grade_Body_Text.sprite.rect.height);

    }


    // 금고 업그레이
    public void Upgrade()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);

        Table.Vault.VaultInfo CurValutLevel, NextValutLevel;
        int nextLevel = SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade;


        if (SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade >= SingletonPattern.Singleton<TableManager>.Instance.VaultMaxGrade)
        {
            Table.Vault.VaultInfo bt = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
            CurValutLevel = bt;
            NextValutLevel = bt;
            UpGradeBt.SetActive(false);
        }
        else
        {
            CurValutLevel = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
            NextValutLevel = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade + 1);
            nextLevel = SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade + 1;

            this.upgradeItemId = CurValutLevel.productId;
            this.upgradePriceText.text = "UPGRADE for " + (CurValutLevel.price > 0 ? "$" + CurValutLevel.price : "FREE");

            UpGradeBt.SetActive(true);
            UpGradeBt.GetComponent<Button>().interactable = true;
        }

        CurValutLevelTextImage.sprite = Grade_Text_Images[SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade];
        CurValutLevelImage.sprite = Grade_Images[SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade];
        CurValutCoinText.text = DisplayTextUtil.InsertComma(CurValutLevel.coinLimit.ToString()) + " coins";
        float textWidth = Mathf.Min(CurValutLevelTextImage.sprite.rect.width, 300);
        CurValutLevelTextImage.GetComponent<RectTransform>().sizeDelta = new Vector2(textWidth, CurValutLevelTextImage.sprite.rect.height);

        NextValutLevelTextImage.sprite = Grade_Text_Images[nextLevel];
        NextValutLevelImage.sprite = Grade_Images[nextLevel];
        NextValutCoinText.text = DisplayTextUtil.InsertComma(NextValutLevel.coinLimit.ToString()) + " coins";
        textWidth = Mathf.Min(NextValutLevelTextImage.sprite.rect.width, 300);
        NextValutLevelTextImage.GetComponent<RectTransform>().sizeDelta = new Vector2(textWidth, NextValutLevelTextImage.sprite.rect.height);
        CurBoard = Board_Upgrade;
        Board_Upgrade.SetActive(true);
    }
    public void OnUpgrade()
    {
        this.UpGradeBt.GetComponent<Button>().interactable = false;


        if (upgradeItemId > 0)
        {
            SingletonPattern.Singleton<CashShopManager>.Instance.RequestProductDetail(upgradeItemId, InitUpgradeItem);
        }
        else
        {
            Dictionary<string, object> reqDic = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
            if (reqDic == null)
                return;

            SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_UPGRADE, reqDic, UpGradeResult
    #if UNITY_EDITOR
                , WWWResult.ALLOW_UNITY_ASSERT
    #endif
                );
        }
    }

    #region 자원팩상품리스트 가져오기 -> 특별상품으로 가져오기
    private void InitUpgradeItem(List<Product.Item> productItems)
    {
        for (int i = (productItems.Count - 1); i >= 0; --i)
        {
            Product.Item _info = productItems[i];
            if (_info.id == upgradeItemId)
            {
                SingletonPattern.Singleton<CashShopManager>.Instance.Purchase(_info, UpgradeCallback);
                return;
            }
        }
    }
    #endregion

    private void UpgradeCallback()
    {
        Upgrade();

        PopUp_Vault targetPopup = PopupManager.Instance.transform.FindChild("PopStackParent").GetComponentInChildren<PopUp_Vault>();

        if (targetPopup != null)
        {
            targetPopup.Init();
        }

    }
    private void UpGradeResult(JsonData _result)
    {
        int resultCode = (int)_result["code"];

        if (resultCode == WWWResult.SUCCESS)
        {
            JsonData _data = _result["data"];
            SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade = (int)_data["vaultLevel"];
            
            UpgradeCallback();
        }

    }

    // FAQ 보여주기
    public void FAQ()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);
        CurBoard = Board_FAQ;
        Board_FAQ.SetActive(true);
    }
}
