using UnityEngine;
using System.Collections.Generic;


using UnityEngine.UI;

using LitJson;
using Table;

public class PopUp_VaultUpgrade : PopUpCommon
{
    #region Public Variable
    [SerializeField]
    private Text CurGrade;
    [SerializeField]
    private Text NextGrade;
    [SerializeField]
    private Text CurGradeCoin;
    [SerializeField]
    private Text NextGradeCoin;

    [SerializeField]
    private GameObject LvUpforBt;
    #endregion

    void OnEnable()
    {
        SetCurGradePayment();
    }
	public void LvUpFor()
	{
        Dictionary<string, object> reqDic = SingletonPattern.Singleton<AccountManager>.Instance.CreateSessionParameter();
        if (reqDic == null)
            return;

        PopupManager.Instance.ShowLoadingPopUp("vaultupgrade");
        SingletonPattern.Singleton<WWWManager>.Instance.RequestPost(WWWManager.URL_VAULT_UPGRADE, reqDic, UpGradeResult
    #if UNITY_EDITOR
            , WWWResult.ALLOW_UNITY_ASSERT
    #endif
            );
	}
	
    private void UpGradeResult(JsonData _result)
    {
        int resultCode = (int)_result["code"];

        if (resultCode == WWWResult.SUCCESS)
        {
            JsonData _data = _result["data"];
            SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade = (int)_data["vaultLevel"];
            SetCurGradePayment();
        }
        PopupManager.Instance.HideLoadingPopUp("vaultupgrade");
    }
    private void SetCurGradePayment()
    {

        Table.Vault.VaultInfo CurValutLevel, NextValutLevel;

        if (SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade >= SingletonPattern.Singleton<TableManager>.Instance.VaultMaxGrade)
        {
            Table.Vault.VaultInfo bt = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
            CurValutLevel = bt;
            NextValutLevel = bt;
            LvUpforBt.SetActive(false);
        }
        else
        {
            CurValutLevel = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade);
            NextValutLevel = SingletonPattern.Singleton<TableManager>.Instance.VaultTable.getVaultInfo("upgrade", SingletonPattern.Singleton<AccountManager>.Instance.vaultGrade + 1);
            LvUpforBt.SetActive(true);
        }

        CurGrade.text = "Level : " + CurValutLevel.level;
        CurGradeCoin.text = DisplayTextUtil.InsertComma(CurValutLevel.coinLimit.ToString()) + " coins";
        NextGrade.text = "Level : " + NextValutLevel.level;
        NextGradeCoin.text = DisplayTextUtil.InsertComma(NextValutLevel.coinLimit.ToString()) + " coins";
    }
}
