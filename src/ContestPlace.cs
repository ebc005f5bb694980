/*
 * Shows one row of the contest ranking. Refresh writes user info through the base panel, then the
 * points, the ranking text and colour, and the prize. Awake must run first because it caches the
 * child texts and the detail panel by path. Clicking toggles a detail panel, deselecting closes
 * it, and opening brings the row in front of its siblings; LoadTexture fetches an image from a URL
 * into an Image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ContestPlace : UserPanel, IPointerClickHandler, IDeselectHandler
{
    private bool detailMode;                                            // UI가 커짐
    private GameObject detailPanel;                                     // UI 커짐에 따른 상세 정보 표시패널
    private Transform unrankText;                                       // 순위 없음
    private Text pointsText;                                            // 컨테스트 상위 랭킹 표시 포인트 
    private Text rankingText;                                           // 컨테스트 상위 랭킹 표시 숫자
    private Text scoreText;                                             // 컨테스트 점수 표시 상세정보 포인트
    private Text prizeText;                                             // 컨테스트 상금 표시 상세정보 상금

    private string userName;                                            // 플레이어 아이디 (닉네임)

     Color[] textColor = new Color[] {
        new Color(1.0f, 0.89f, 0.19f),
        new Color(0.79f,0.85f,0.92f),
        new Color(1.0f,0.4f,0.07f),                 
        new Color(0.31f,0.69f,1.0f) };               // 1등, 2등, 3등, 그 외 랭킹 색상 순서대로

    Color Colormeth = new Color(0.25f, 0.84f, 0.00f);      // 본인 랭킹 컬러




    public void Refresh(ContestRanking _contestRanking)
    {
        SetUserInfo(_contestRanking);
        SetPoint(_contestRanking.points);
        SetRanking(_contestRanking.ranking);
        SetRankingTextColor(_contestRanking.ranking);
        SetPrize(_contestRanking.prize);
    }

    private void SetRankingTextColor(int _ranking)
    {
        // Ranking 0 leaves the current colours as they are.
        if (_ranking == 0)
            return;

        if (_ranking <= 3)
        {
            // Rankings 1 to 3 map to textColor[ranking - 1]; for example, ranking 2 uses the
            // second colour.
            rankingText.color = textColor[_ranking - 1];
            pointsText.color = textColor[_ranking - 1];
        }
        else if (this.name.Contains("ContestPlaceSelf")) // 4위이상중 본인의 랭킹을 표시할경우.
        {
            // The player's own row is recognised by its object name containing ContestPlaceSelf.
            rankingText.color = Colormeth;
            pointsText.color = Colormeth;

        }
        else
        {
            rankingText.color = textColor[3];
            pointsText.color = textColor[3];

        }
    }

    private void SetPrize(long _score)
    {

        // Hidden for zero or less. The value is shown without comma grouping, unlike the points.
        prizeText.gameObject.SetActive(_score > 0);
        prizeText.text = _score.ToString();
    }

    protected override void SetUserLv(Text text)
    {
        // The level text is hidden when the level is zero or below.
        text.gameObject.SetActive(pu.level > 0);
        text.text = pu.level.ToString();
    }

    public void SetPoint(long point)
    {
        if (point > 0)
        {
            pointsText.text = DisplayTextUtil.InsertComma(point.ToString(), 0);
        }
        else
        {
            // Zero or negative points show nothing, and the detail score mirrors the same text.
            pointsText.text = string.Empty;
        }
        scoreText.text = pointsText.text;
    }

    public void SetRanking(int ranking)
    {
        if (unrankText != null)
        {
            // WinToRank is optional; when present, it shows only for a ranking of zero or below.
            unrankText.gameObject.SetActive(ranking <= 0);
        }

        // Suffixes are added as size-20 rich text; for example, 2 gives the MakeRankingText result
        // followed by nd. Only 1, 2 and 3 get their own suffix, and every value above 3 gets th.
        string ranking2string = DisplayTextUtil.MakeRankingText(ranking);

        if (ranking <= 0)
        {
            ranking2string = string.Empty;
        }
        else if(ranking == 1)
        {
            ranking2string += "<size=20>st</size>";
        }
        else if(ranking == 2)
        {
            ranking2string += "<size=20>nd</size>";

        }
        else if(ranking == 3)
        {
            ranking2string += "<size=20>rd</size>";
        }
        else
        {
            ranking2string += "<size=20>th</size>";
        }

        rankingText.text = ranking2string;
    }

    public void SetRankingText(string ranking)
    {
        rankingText.text = ranking;
    }

    IEnumerator LoadTexture(Image dest, string source)
    {
        if (string.IsNullOrEmpty(source))
            yield break;

        WWW www = new WWW(source);
        yield return www;
        // On an error or an empty download the Image is left as it was. Otherwise the whole
        // texture becomes a sprite with a centred pivot.
        if (www.error == null && www.size > 0)
        {
            Texture2D texture = www.texture;
            dest.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            dest.enabled = true;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SetDetailMode(!detailMode);
    }

    /// <summary>
    /// Deselect events arrive only after this object was selected through the EventSystem.
    /// </summary>
    public void OnDeselect(BaseEventData data)
    {
        SetDetailMode(false);
    }

    void SetDetailMode(bool detail)
    {
        if (detail != detailMode)
        {
            detailMode = detail;
            detailPanel.SetActive(detailMode);
            if (detailMode)
            {
                // Moving to the last sibling draws the opened row above its siblings in the UI.
                transform.SetAsLastSibling();
            }
        }
    }

    void Awake()
    {
        pointsText = transform.FindChild("PointsText").GetComponent<Text>();
        rankingText = transform.FindChild("RankingText").GetComponent<Text>();
        scoreText = transform.FindChild("DetailPanel/ScoreText").GetComponent<Text>();
        // The prize text lives under DetailPanel/PointsText, while the top-level PointsText holds
        // the points.
        prizeText = transform.FindChild("DetailPanel/PointsText").GetComponent<Text>();
        detailPanel = transform.FindChild("DetailPanel").gameObject;
        // detailMode is false here, so the detail panel starts hidden.
        detailPanel.SetActive(detailMode);

        unrankText = transform.FindChild("WinToRank");
        if (unrankText != null)
        {
            unrankText.gameObject.SetActive(false);
        }
    }
}
