/*
 * Shows the full contest leaderboard. Each enable requests the top rankings, and the response
 * drives Refresh. Refresh sets the time gauge from the current contest's open and close times,
 * fills in the player's own rank, and rebuilds the list. The list is one fixed panel holding the
 * first three places, followed by one row per remaining player stacked downward. Each rebuild
 * destroys the previous rows first, and the content height is set to match what was laid out so
 * the scroll area covers every row.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUp_ContestMore : PopUpCommon
{
    [SerializeField]
    ContestTimeStatus timeGauge;

    [SerializeField]
    Text myPlaceText;
    [SerializeField]
    Text myScoreText;
    [SerializeField]
    Text myPrizeText;

    [SerializeField]
    RectTransform placesContent;

    void OnEnable()
    {
        ContestManager.Instance.RequestContestTopRankings(Refresh);
    }

    void Refresh(ContestTopRank _data)
    {
        // The gauge gets time left as close minus now and total as close minus open. If there is
        // no current contest, the gauge is left as it was.
        ContestRoomDetails contest = ContestManager.Instance.currentContest;
        if (contest != null)
        {
            System.DateTime openTime = DateTimeUtil.UnixTimeSecondsToDateTime(contest.opened);
            System.DateTime closeTime = DateTimeUtil.UnixTimeSecondsToDateTime(contest.closed);

            var totalDuration = closeTime - openTime;
            var timeLeft = closeTime - DateTimeUtil.currentTime;

            timeGauge.Setup(timeLeft, totalDuration, Color.white);
        }

        UpdateMyPlace(_data.myPlaceData);

        UpdatePlaces(_data.topPlayers);
        
    }

    private void UpdateMyPlace(ContestRanking _myPlace)
    {
        // A ranking of 0 or below means unranked, and the score and prize then show 0.
        if (_myPlace.ranking > 0)
        {
            myPlaceText.text = _myPlace.ranking.ToString();
            myScoreText.text = DisplayTextUtil.InsertComma(_myPlace.points.ToString());
            myPrizeText.text = DisplayTextUtil.InsertComma(_myPlace.prize.ToString());
        }
        else
        {
            myPlaceText.text = "UNRANKED";
            myScoreText.text = "0";
            myPrizeText.text = "0";
        }
    }

    private void UpdatePlaces(List<ContestRanking>_places)
    {
        if (placesContent)
        {
            // Scrolls back to the top and destroys the previous rows. Destroy takes effect at the
            // end of the frame, so iterating the children while destroying them still visits each
            // one.
            if (placesContent != null) placesContent.anchoredPosition = new Vector2(placesContent.anchoredPosition.x, 0);
                foreach (RectTransform child in placesContent)
                {
                    Destroy(child.gameObject);
                }

            float offset = 0;
            // offset grows downward: each panel is placed at y = -offset and then offset is
            // advanced by its height.
            float groupGap = 2;
            
            GameObject placesGroupPrefab= UserResourceLoad.PrefabLoad("Contest/", "ContestTopPlacesPanel");
            float placesGroupPanelHeight = placesGroupPrefab.GetComponent<RectTransform>().sizeDelta.y;

            GameObject placesGroup = (GameObject)Instantiate(placesGroupPrefab);
            placesGroup.transform.SetParent(placesContent.transform, false);
            placesGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -offset);
            offset += placesGroupPanelHeight;

            GameObject placePrefab = UserResourceLoad.PrefabLoad("Contest/", "ContestPlacePanel");
            float placePanelHeight = placePrefab.GetComponent<RectTransform>().sizeDelta.y;

            // Each podium slot is shown only if a player exists for it; for example, with 2
            // players the 3rd slot is hidden.
            placesGroup.transform.FindChild("1stPlacePanel").gameObject.SetActive(_places.Count > 0);
            placesGroup.transform.FindChild("2ndPlacePanel").gameObject.SetActive(_places.Count > 1);
            placesGroup.transform.FindChild("3rdPlacePanel").gameObject.SetActive(_places.Count > 2);

            // The first three entries fill the group's fixed slots, and each later entry gets its
            // own instantiated row.
            for (int index = 0, loopTo = _places.Count; index < loopTo; index++)
            {
                ContestRanking place = _places[index];
                if (index == 0)
                {
                    placesGroup.transform.FindChild("1stPlacePanel/ScoreText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.points.ToString());
                    placesGroup.transform.FindChild("1stPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.prize.ToString());
                    UserPanel _userPanel = placesGroup.transform.FindChild("1stPlacePanel").GetComponent<UserPanel>();
                    _userPanel.SetUserInfo(place);
                }
                else if (index == 1)
                {
                    placesGroup.transform.FindChild("2ndPlacePanel/ScoreText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.points.ToString());
                    placesGroup.transform.FindChild("2ndPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.prize.ToString());


                    UserPanel _userPanel = placesGroup.transform.FindChild("2ndPlacePanel").GetComponent<UserPanel>();
                    _userPanel.SetUserInfo(place);

                }
                else if (index == 2)
                {
                    placesGroup.transform.FindChild("3rdPlacePanel/ScoreText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.points.ToString());
                    placesGroup.transform.FindChild("3rdPlacePanel/CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.prize.ToString());


                    UserPanel _userPanel = placesGroup.transform.FindChild("3rdPlacePanel").GetComponent<UserPanel>();
                    _userPanel.SetUserInfo(place); 

                }
                else
                {
                    // Trace with a group height of 300, row height of 80 and gap of 2: the 4th
                    // player's row sits at y = -302 and offset becomes 382, then the 5th sits at
                    // -384 and offset becomes 464.
                    offset += groupGap;

                    GameObject placeObject = (GameObject)Instantiate(placePrefab);
                    placeObject.transform.SetParent(placesContent.transform, false);
                    placeObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -offset);

                    // set data
                    placeObject.transform.FindChild("PlaceText").GetComponent<Text>().text = place.ranking.ToString();
                    placeObject.transform.FindChild("ScoreText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.points.ToString());
                    placeObject.transform.FindChild("CoinPanel/CoinsText").GetComponent<Text>().text = DisplayTextUtil.InsertComma(place.prize.ToString());

                    UserPanel _userPanel = placeObject.GetComponent<UserPanel>();
                    _userPanel.SetUserInfo(place);

                    offset += placePanelHeight;
                }
            }
            RectTransform placesContentRec = placesContent.GetComponent<RectTransform>();
            // The content height equals the final offset, for example 300 + 2 × 82 = 464 for five
            // players.
            placesContentRec.sizeDelta = new Vector2(placesContentRec.sizeDelta.x, offset);
        }
    }
}
