/*
 * Offers coin packages when a player wants to continue, alongside an optional lower-bet or
 * angel-spin button. StartPopUp clears old panels and requests the offer. InitItem then reads the
 * caller's parameters, sorts the items, sets the event sticker and registers CreateItem to run
 * once the cash shop is initialized. CreateItem relies on the fields set in InitItem, so it must
 * run after it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopUp_CashShopContinue : PopUpCommon
{
    List<Table.Product.Item> items;
    List<CashItemPanel> itemPanels;

    [SerializeField]
    RectTransform contentPanel;
    [SerializeField]
    GameObject lowerBetButton;
    [SerializeField]
    GameObject EventSticker;
    [SerializeField]
    Text EventStickerText;

    long credit;
    long currentBet;
    long minimumBet;
    int maximumLevel;
    System.Action lowerBetFunction;
    Text lowerBetText;

    void Awake()
    {
        lowerBetText = lowerBetButton.GetComponentInChildren<Text>();
    }

    public override void StartPopUp()
    {
        base.StartPopUp();
        ClearItem();

        CashShopManager.Instance.RequestContinueOffer(InitItem);
    }

    void ClearItem()
    {
        items  = new List<Table.Product.Item>();

        if (itemPanels != null)
        {
            foreach (CashItemPanel itemPanel in itemPanels)
            {
                Destroy(itemPanel.gameObject);
            }
        }
        itemPanels = new List<CashItemPanel>();
    }

    void InitItem(List<Table.Product.Item> productItems)
    {
        credit = (long)PopParametas[0]; 
        currentBet = (long)PopParametas[1]; 
        minimumBet = (long)PopParametas[2]; 
        maximumLevel = (int)PopParametas[3]; 
        lowerBetFunction = (System.Action)PopParametas[4];

        items = productItems;
        // Sorts the offer by ascending product id.
        items.Sort((a, b) =>
        {
            return a.id - b.id;
        });

        CashShopManager.Instance.SetInitializeCallback(CreateItem);

        int EventValue = 1;

        // The event multiplier comes from the first item's subType. The sticker shows only when it
        // exceeds 1; for example, a value of 2 shows "2".
        if (items != null && items.Count > 0)
            EventValue = CashShopManager.Instance.GetEventvalueFromType(items[0].subType);
            

        if (EventSticker != null)
        {
            EventSticker.SetActive(EventValue > 1);
            if (EventStickerText != null)
            {
                EventStickerText.text = EventValue.ToString();
            }

        }
    }

    void CreateItem()
    {
        // Three cases. If the bet can drop and credit covers the minimum, the button lowers the
        // bet. Otherwise, if the player's level is at most maximumLevel, it offers an angel spin.
        // Otherwise it is hidden. Example: bet 1000, minimum 100 and credit 50 fail the first
        // test; at level 5 with maximumLevel 10 it shows ANGEL SPIN.
        bool lowerAvailable = true;
        //보유 금액이 lowbet보다 큰 경우.
        if (currentBet > minimumBet && credit >= minimumBet)
        {
            lowerBetText.text = "LOWER THE BET";
        }
        else if (maximumLevel >= AccountManager.Instance.level)
        {
            lowerBetText.text = "ANGEL SPIN";
        }
        else
        {
            lowerAvailable = false;
        }

        lowerBetButton.SetActive(lowerAvailable);

        GameObject itemPrefab = UserResourceLoad.PrefabLoad("Shop/", "ContinueOfferItem");
        float height = itemPrefab.GetComponent<RectTransform>().sizeDelta.y;
        float offset = 0;
        // Iterates in reverse, so the highest id is added first. Panels are not positioned here;
        // offset only sizes the content, for example 3 items at height 150 give 450.
        for (int i = items.Count - 1; i >= 0; --i)
        {
            GameObject itemPanel = (GameObject)Instantiate(itemPrefab);
            itemPanel.transform.SetParent(contentPanel, false);

            offset += height ;

            CashItemPanel itemPanelObj = itemPanel.GetComponent<CashItemPanel>();
    		// Close is passed to each panel, so a purchase made from a panel closes the popup
    		// after 0.5 seconds.
    		itemPanelObj.Refresh (items[i], Close, false);
            itemPanels.Add (itemPanelObj);
        }
        contentPanel.sizeDelta = new Vector2(contentPanel.sizeDelta.x, offset);

        
    }

    void Close()
    {
        StartAutoClose(0.5f);
    }

    /// <summary>
    /// Runs the caller's lower-bet action, if one was given, before the delayed close.
    /// </summary>
    public void LowerBetButtonClicked()
    {
        if (lowerBetFunction != null)
            lowerBetFunction();

        Close();
    }

    public void CloseButtonClicked()
    {
        ClosePopup();
    }
}
