/*
 * Shows a purchase's outcome from five positional parameters in PopParametas, read in order as VIP
 * bonus, VIP points, base reward, price and product id.
 */
using UnityEngine.UI;
using UnityEngine;

public class PopUp_PurchaseResult : PopUpCommon
{
    [SerializeField]
    private Text rewardCoinText;
    [SerializeField]
    private Text vipBonusText;
    [SerializeField]
    private Text vipPointText;
    [SerializeField]
    private GameObject vipRewardPanel;
    [SerializeField]
    private GameObject vipBonusPanel;
    [SerializeField]
    private GameObject vipPointPanel;
    [SerializeField]
    private Text ThankyouText;

    public override void StartPopUp()
    {
        base.StartPopUp();

        if (PopParametas != null)
        {
            long rewardCoin = 0;

            // Indices 0 to 4 must hold a boxed long, long, long, double and string; these casts
            // unbox, so a boxed int would throw InvalidCastException.
            long vipBonus = (long)PopParametas[0];
            vipRewardPanel.SetActive(vipBonus > 0);
            
            long vipPoint = (long)PopParametas[1];
            vipPointPanel.SetActive(vipPoint > 0);
            vipPointText.text = DisplayTextUtil.InsertComma(vipPoint.ToString()) + " POINTS";

            long rewardValue = (long)PopParametas[2];
            double purchaseValue = (double)PopParametas[3];
            string tableProductID = (string)PopParametas[4];

            string thanksMSG;
            thanksMSG = "Your purchase made successfully.\n";

            // Subscription products get a fixed message, and all others quote the price spent.
            if (tableProductID == "subscription")
            {
                thanksMSG += "You have acquired extend bonus of subscription purchase as below.";
            }
            else
            {
                thanksMSG += "You have acquired as below by spending $" + purchaseValue.ToString() + " USD.";
            }

            // The total is the base reward plus the VIP bonus, for example 10000 plus 2000 gives
            // 12000 before InsertComma formats it.
            rewardCoin = rewardValue + vipBonus;

            // The coin text and thank-you message are written only when a VIP bonus exists.
            if (vipBonus > 0)
            {
                rewardCoinText.text = DisplayTextUtil.InsertComma(rewardCoin.ToString());
                ThankyouText.text = thanksMSG;
            }
        }
    }
}
