/*
 * Fills a UserPanel-derived ranking row for a lottery winner, or for a row with no user behind it.
 * Places up to the number of trophy sprites get the high-ranking look and a trophy, and larger
 * places get the low-ranking look. Setup only switches one of those objects on, so Clear must run
 * before a row is reused to keep both from showing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LotteryPlayer : UserPanel
{
    [SerializeField] Text placeText;
    [SerializeField] Text prizeText;
    [SerializeField] Text serialText;
    [SerializeField] GameObject highRanking;
    [SerializeField] GameObject lowRanking;
    [SerializeField] Image trophyImage;
    [SerializeField] Sprite[] topRankTrophy;

    [SerializeField] Sprite noProfileImage;
    [SerializeField] string noNameText;
    [SerializeField] string noSerialText;

    public void Setup(DailyMission.Lottery.Winner player)
    {
        if (this.placeText != null)
        {
            this.placeText.text = player.place.ToString();
        }
        if (this.prizeText != null)
        {
            this.prizeText.text = DisplayTextUtil.InsertComma(player.prize.ToString());
        }
        if (this.serialText != null)
        {
            this.serialText.text = player.serial.ToString();
        }

        // Place 1 uses trophy sprite 0, and a null trophy array sends every place to the
        // low-ranking look.
        if (topRankTrophy == null || player.place > this.topRankTrophy.Length)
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
            if (this.trophyImage != null)
            {
                this.trophyImage.sprite = this.topRankTrophy[player.place - 1];
            }
        }

        // Name and picture come from the inherited SetUserInfo.
        this.SetUserInfo(player);
    }

    /// <summary>
    /// Uses the same layout as Setup for a given place and prize, but shows the configured
    /// no-serial text, no-name text and no-profile sprite instead of user data.
    /// </summary>
    public void SetupDummy(int _place, long _prize)
    {
        if (this.placeText != null)
        {
            this.placeText.text = _place.ToString();
        }
        if (this.prizeText != null)
        {
            this.prizeText.text = DisplayTextUtil.InsertComma(_prize.ToString());
        }
        if (this.serialText != null)
        {
            this.serialText.text = noSerialText;
        }

        if (topRankTrophy == null || _place > this.topRankTrophy.Length)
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
            if (this.trophyImage != null)
            {
                this.trophyImage.sprite = this.topRankTrophy[_place - 1];
            }
        }

        if (nameText)
        {
            nameText.text = noNameText;
        }

        if (profileImage)
        {
            profileImage.sprite = noProfileImage;
        }
    }

    /// <summary>
    /// Empties the three labels and hides both ranking objects; the trophy sprite and the inherited
    /// name and picture keep their last values.
    /// </summary>
    public void Clear()
    {
        if (this.placeText != null)
        {
            this.placeText.text = null;
        }
        if (this.prizeText != null)
        {
            this.prizeText.text = null;
        }
        if (this.serialText != null)
        {
            this.serialText.text = null;
        }
        if (this.highRanking != null)
        {
            this.highRanking.SetActive(false);
        }
        if (this.lowRanking != null)
        {
            this.lowRanking.SetActive(false);
        }
    }
}
