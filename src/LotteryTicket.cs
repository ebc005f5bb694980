/*
 * Shows a lottery ticket in one of three states: not yet drawn (serial only), won (place badge) or
 * lost (losing panel). IsPrized is reset on every Setup and turns true only for a drawn ticket
 * with a positive place.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryTicket : MonoBehaviour
{
	[SerializeField] Text serialText;
	[SerializeField] Image placeImage;
	[SerializeField] Text placeText;
    [SerializeField] GameObject losingPanel;

    [SerializeField] Sprite placeEtcSrouce;
    [SerializeField] Sprite[] placeSrouces;
    
    private bool isPrized;

    public bool IsPrized { get { return isPrized; } }

    public void Setup(DailyMission.Lottery.Winner lottery, bool closed = false)
    {
        this.isPrized = false;
        this.serialText.text = lottery.serial.ToString();
        if (closed)
        {
            if (lottery.place > 0)
            {
                // case prized
                this.isPrized = true;
                // A place that has its own sprite shows the image alone, with place 1 using index
                // 0; higher places use the shared sprite with the number written over it.
                if (lottery.place <= placeSrouces.Length)
                {   // place milestone exist case
                    if (this.placeImage)
                    {
                        this.placeImage.gameObject.SetActive(true);
                        this.placeImage.sprite = this.placeSrouces[lottery.place - 1];
                    }
                    if(this.placeText)
                    {   // standardization
                        this.placeText.gameObject.SetActive(false);
                    }
                }
                else
                {   // place number out of index exist case
                    if (this.placeImage) {
                        this.placeImage.gameObject.SetActive(true);
                        this.placeImage.sprite = placeEtcSrouce;
                    }
                    if (this.placeText) {
                        this.placeText.gameObject.SetActive(true);
                        this.placeText.text = lottery.place.ToString();
                    }
                }

                if (this.losingPanel)
                {
                    this.losingPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                // case not prized
                if (this.placeImage)
                {
                    // placeText is not touched in this branch or the undrawn one, so it keeps
                    // whatever a previous Setup left.
                    this.placeImage.gameObject.SetActive(false);
                }

                if(this.losingPanel)
                {
                    this.losingPanel.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            // case closed mystery ticket
            if (this.placeImage)
            {
                this.placeImage.gameObject.SetActive(false);
            }

            if (this.losingPanel)
            {
                // Before the draw neither the badge nor the losing panel shows.
                this.losingPanel.gameObject.SetActive(false);
            }
        }
    }
}
