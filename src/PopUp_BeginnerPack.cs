/*
 * Shows a one-off beginner pack offer. It waits for the cash shop to finish initializing, then
 * reads the product from the popup parameters and shows its price on the button. The product is
 * bought through the cash shop, and the popup closes once the purchase callback fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopUp_BeginnerPack : PopUpCommon
{
    Table.Product.Item product;
    [SerializeField]
    CashItemPanel productPanel;
    [SerializeField]
    UnityEngine.UI.Text priceText;

    public override void StartPopUp()
    {
        base.StartPopUp();
        CashShopManager.Instance.SetInitializeCallback(Setup);
    }

    private void Setup()
    {
        product = PopParametas[0] as Table.Product.Item;
        int remainTime = (int)PopParametas[1];

        Table.Product.Item coinPackOriginal = null;
        priceText.text = string.Format("For ${0}", product.price);
        List<Table.Product.Item> coinPackages = CashShopManager.Instance.items["coinPackage"];
        foreach(Table.Product.Item item in coinPackages)
        {
            if (item.id == product.extra.originalProductId)
            {
                coinPackOriginal = item;
                break;
            }
        }

        // The panel is refreshed with the matching coin package's price swapped in, so the panel
        // shows that package's price. The product's own price is then put back, so Buy charges the
        // real price and the button text keeps it.
        double price = product.price;
        if (coinPackOriginal != null)
        {
            product.price = coinPackOriginal.price;
            productPanel.Refresh(product);
        }
        product.price = price;
    }

    public void Buy()
    {
        CashShopManager.Instance.Purchase(product, OnBought);
    }

    void OnBought()
    {
        ClosePopup();
    }

    public void CloseButtonClicked()
    {
        ClosePopup();
    }
}
