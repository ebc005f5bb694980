/*
 * Fills a contest entry's UI from an OngoingContestRanking: the TitleText child gets a slots title
 * built from its type, and the RankingText child gets text built from its ranking.
 */
using UnityEngine;
using UnityEngine.UI;

public class Contest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

  public void Refresh(OngoingContestRanking _ongoingContestPlace){
    Text nameTitle	= transform.FindChild("TitleText").GetComponent<Text>();
    nameTitle.text = DisplayTextUtil.TypeToSlotsTitle(_ongoingContestPlace.type);

    Image icon = transform.FindChild ("IconImage").GetComponent<Image> ();

    Text place = transform.FindChild("RankingText").GetComponent<Text>();
    place.text = DisplayTextUtil.MakeRankingText(_ongoingContestPlace.ranking);
  }
}
