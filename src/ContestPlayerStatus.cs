/*
 * Shows a player's contest standing: a positive ranking shows only the ranking label, otherwise
 * the players icon and label show the total count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContestPlayerStatus : MonoBehaviour
{
    [SerializeField] GameObject playersIcon;
    [SerializeField] Text playersText;
    [SerializeField] Text rankingText;

    public void Setup(int ranking, int total)
    {
        bool is_ranking = ranking > 0;
        playersIcon.SetActive(!is_ranking);
        playersText.gameObject.SetActive(!is_ranking);
        rankingText.gameObject.SetActive(is_ranking);

        if(is_ranking)
        {
            // For ranking 3 of 50 entrants this reads "3/50".
            rankingText.text = string.Format("{0}/{1}", ranking, total);
        }
        else
        {
            playersText.text = total.ToString();
        }           
    }     
}
