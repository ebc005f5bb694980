/*
 * Shows a lottery ticket's serial and, once the draw is closed, either a rank badge or a greyed
 * card.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryCard : MonoBehaviour
{
    [SerializeField] Text serialText;
    [SerializeField] Image rankImage;
    [SerializeField] Sprite[] rankSrouces;

    public void Setup(DailyMission.Lottery.Winner lottery, bool closed = false)
    {
        this.serialText.text = lottery.serial.ToString();
        // Before closing only the serial changes. Place 1 maps to sprite 0, a positive place
        // beyond the sprite count shows no badge, and place 0 or below dims the card to half grey.
        if (closed)
        {
            if (lottery.place > 0)
            {
                if (lottery.place <= this.rankSrouces.Length)
                {
                    this.rankImage.gameObject.SetActive(true);
                    this.rankImage.sprite = this.rankSrouces[lottery.place - 1];
                }
            }
            else
            {
                GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f);
            }
        }
    }
}
