/*
 * Shows a single special product, passed as the first popup parameter, once the cash shop is
 * initialized. It buys that product through the cash shop and closes after the purchase callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp_CashShopSpecial : PopUpCommon
{
    Table.Product.Item product;
    [SerializeField]
    CashItemPanel productPanel;
    [SerializeField]
    Text buyPriceButtonText;

    public override void StartPopUp()
    {
        base.StartPopUp();
        CashShopManager.Instance.SetInitializeCallback(Setup);
    }

    private void Setup()
    {
        product = PopParametas[0] as Table.Product.Item;
        
        productPanel.Refresh(product);
        // The price is inserted as-is, and rich-text tags colour and size it.
        buyPriceButtonText.text = string.Format("BUY NOW <color=#ffff00>FOR <size=32>${0}</size></color>", product.price);
    }

    public void CloseButtonClicked()
    {
        ClosePopup();
    }

    public void Buy()
    {
        CashShopManager.Instance.Purchase(product, OnBought);
    }

    void OnBought()
    {
        ClosePopup();
    }
}
