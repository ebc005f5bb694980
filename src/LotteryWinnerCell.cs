/*
 * Fills one winner row in a lottery results list from a Winner record, and Clear blanks it for
 * reuse. Places up to the trophy sprite count get the high-ranking object and a trophy, with place
 * 1 using sprite 0. Later places, or every place when no trophy array is set, get the low-ranking
 * object.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class LotteryWinnerCell : MonoBehaviour
{
	[SerializeField] Image picture;
	[SerializeField] Text rankText;
	[SerializeField] Text nameText;
	[SerializeField] Text prizeText;
    [SerializeField] Text serialText;
    [SerializeField] GameObject highRanking;
    [SerializeField] GameObject lowRanking;
    [SerializeField] Image trophyImage;
    [SerializeField] Sprite[] topRankTrophy;

    public void Setup(DailyMission.Lottery.Winner player)
    {
        if(this.rankText != null)
        {
            this.rankText.text = player.place.ToString();
        }
        if(this.nameText != null)
        {
            // Falls back to the user id when the name is null or empty.
            this.nameText.text = string.IsNullOrEmpty(player.name) ? player.userId : player.name;
        }
        if(this.prizeText != null)
        {
            this.prizeText.text = DisplayTextUtil.InsertComma(player.prize.ToString());
        }
        if(this.serialText != null)
        {
            this.serialText.text = player.serial.ToString();
        }

        // Setup only switches one ranking object on, so Clear must run before a cell is refilled,
        // or a row moving from high to low rank shows both.
        if(topRankTrophy == null || player.place > this.topRankTrophy.Length)
        {
            if (this.lowRanking != null)
            {
                this.lowRanking.SetActive(true);
            }
        }
        else
        {
            if (this.highRanking != null)
            {
                this.highRanking.SetActive(true);
            }
            if(this.trophyImage != null)
            {
                this.trophyImage.sprite = this.topRankTrophy[player.place - 1];
            }
        }
    }

    public void Clear()
    {
        // The trophy sprite is not reset here and keeps its last value.
        if(this.picture != null)
        {
            this.picture.sprite = null;
        }
        if(this.rankText != null)
        {
            this.rankText.text = null;
        }
        if(this.nameText != null)
        {
            this.nameText.text = null;
        }
        if(this.prizeText != null)
        {
            this.prizeText.text = null;
        }
        if(this.serialText != null)
        {
            this.serialText.text = null;
        }
        if(this.highRanking != null)
        {
            this.highRanking.SetActive(false);
        }
        if(this.lowRanking != null)
        {
            this.lowRanking.SetActive(false);
        }
    }
}
