/*
 * Shows a time-limited product once the cash shop is initialized. It counts down its timeLimit
 * seconds on two LED digits and a gauge, then closes on its own. Buying or pressing close ends it
 * earlier.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopUp_CashShopTimeLimit : PopUpCommon
{
    Table.Product.Item product;
    uint timeLeft;
    [SerializeField]
    CashItemPanel productPanel;
    [SerializeField]
    Text buyPriceButtonText;
    [SerializeField]
    GameObject timeLeftLedDigit10;
    [SerializeField]
    GameObject timeLeftLedDigit1;
    [SerializeField]
    GameObject[] timeLeftGauge;

    public override void StartPopUp()
    {
        base.StartPopUp();
        CashShopManager.Instance.SetInitializeCallback(Setup);
    }

    private void Setup()
    {
        product = PopParametas[0] as Table.Product.Item;

        productPanel.Refresh(product);
        buyPriceButtonText.text = string.Format("BUY NOW <color=#ffff00>FOR <size=32>${0}</size></color>", product.price);

        StartCoroutine(CountDown());
    }

    public void CloseButtonClicked()
    {
        ClosePopup();
    }

    /// <summary>
    /// Trace with timeLimit 5: it shows 05 with gauges 0–4 lit and waits 1s. Each pass then
    /// decrements, turns off gauge[timeLeft] and waits 1s, through 4, 3, 2 and 1. The loop stops
    /// once timeLeft is 1, so the popup closes after 5 seconds in total. The two digits display
    /// correctly only up to 99.
    /// </summary>
    IEnumerator CountDown()
    {
        timeLeft = (uint)product.extra.timeLimit;
        timeLeftLedDigit10.GetComponent<LedDigit>().TurnOn(timeLeft / 10);
        timeLeftLedDigit1.GetComponent<LedDigit>().TurnOn(timeLeft % 10);
        for (int i = 0; i < timeLeftGauge.Length; ++i)
        {
            timeLeftGauge[i].SetActive(i < timeLeft);
        }

        yield return new WaitForSeconds(1);

        while (timeLeft > 1) 
        {
            --timeLeft;
            timeLeftLedDigit10.GetComponent<LedDigit>().TurnOn(timeLeft / 10);
            timeLeftLedDigit1.GetComponent<LedDigit>().TurnOn( timeLeft % 10);
            // The guard skips gauge updates while the remaining time exceeds the gauge count.
            if (timeLeft < timeLeftGauge.Length)
            {
                timeLeftGauge[timeLeft].SetActive(false);
            }
            yield return new WaitForSeconds(1);
        }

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
