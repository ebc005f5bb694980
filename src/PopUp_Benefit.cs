/*
 * Shows the VIP benefit board for a grade: its multipliers, grade art and, for the player's own
 * grade only, a point gauge toward the next grade. Opening the board, which happens on every
 * enable, starts at the player's current grade. The left and right buttons then cycle through
 * grades from that one up to the last table entry, wrapping around. Every grade change re-reads
 * the VIP table and rebuilds all the texts and images.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
public class PopUp_Benefit : PopUpCommon
{
    [SerializeField]
    GameObject Board_Benefit;

    GameObject CurBoard;

    [SerializeField]
    Text Benefit_VipText;
    [SerializeField]
    Text Benefit_BuyCoin;
    [SerializeField]
    Text Benefit_DailyBonus;
    [SerializeField]
    Text Benefit_TimeBonus;
    [SerializeField]
    Text Benefit_SubscriptionCoin;
    [SerializeField]
    Text Benefit_LevelUp;

    [SerializeField]
    GameObject Benefit_PoinGauge_Group;
    [SerializeField]
    RectTransform Benefit_ExpGaugeBar;
    [SerializeField]
    float Benefit_GaugeZeroXpos;
    [SerializeField]
    float Benefit_GaugeMaxXpos;

    [SerializeField]
    Image Benefit_GradeTextImage;
    [SerializeField]
    Image Benefit_GradeImage;

    
    [SerializeField]
    List<Sprite> GradeTextImages;
    [SerializeField]
    List<Sprite> GradeImages;

    /// <summary>
    /// Benefit_StartIndex holds the player's grade when the board opened, and is the lowest grade
    /// browsing can reach; Benefit_CurIndex is the grade currently displayed.
    /// </summary>
    int Benefit_StartIndex;
    int Benefit_CurIndex;

    float ExpRate=1f;

    void OnEnable()
    {
        Benefit();
    }

    /// <summary>
    /// Downloads an image from a URL and turns the whole texture into a centered sprite on the
    /// target. An empty source does nothing, and a failed or empty download leaves the target
    /// untouched.
    /// </summary>
    IEnumerator LoadTexture(Image dest, string source)
    {
        if (string.IsNullOrEmpty(source)) yield break;

        WWW www = new WWW(source);
        yield return www;

        if (www.error == null && www.size > 0)
        {
            Texture2D texture = www.texture;
            
            
            dest.sprite = Sprite.Create(texture,new Rect(0,0,texture.width,texture.height),new Vector2(0.5f,0.5f));
            dest.enabled = true;
        }
    }

    public void Benefit()
    {
        if (CurBoard != null)
            CurBoard.SetActive(false);

        Benefit_CurIndex = Benefit_StartIndex = AccountManager.Instance.vipGrade;

        CurBoard = Board_Benefit;
        Board_Benefit.SetActive(true);

        Benefit_SetGradeInfo();
    }

    /// <summary>
    /// The grade is used directly as a list index, so GradeTextImages needs one sprite per VIP
    /// grade. The image is resized to the sprite's native pixel size.
    /// </summary>
    void GetGradeTextImage(int _grade,Image _image)
    {
        _image.sprite = GradeTextImages[_grade];
        _image.GetComponent<RectTransform>().sizeDelta =
            new Vector2(_image.sprite.rect.width, _image.sprite.rect.height);
    }
    void GetGradeImage(int _grade, Image _image)
    {

        _image.sprite = GradeImages[_grade];
        _image.GetComponent<RectTransform>().sizeDelta =
            new Vector2(_image.sprite.rect.width, _image.sprite.rect.height);
    }

    string GetNextGradeText(int _grade)
    {
        return " ";
    }

    void Benefit_SetGradeInfo()
    {
        Table.VIP.Table _info = TableManager.Instance.VipDic[Benefit_CurIndex];

        Table.VIP.Table _NextInfo;

            // At the last grade there is no next entry, so the current grade's info is reused as
            // the target shown in "points / minPoint" and used by the gauge.
            if (Benefit_CurIndex + 1 >= TableManager.Instance.VipTableCount)
                _NextInfo = TableManager.Instance.VipDic[Benefit_CurIndex];
        else
            _NextInfo = TableManager.Instance.VipDic[Benefit_CurIndex + 1];


        //UI 셋팅
        Benefit_VipText.text = "<color=#FFFF00>" + AccountManager.Instance.vipPoint +"</color> / "+ _NextInfo.minPoint;
        Benefit_SubscriptionCoin.text = "x"+_info.benefit.subscription.ToString();
        Benefit_TimeBonus.text = "x" + _info.benefit.timeBonus.ToString();
        Benefit_BuyCoin.text = "x" + _info.benefit.buyCoin.ToString();
        Benefit_DailyBonus.text = "x" +_info.benefit.dailyBonus.ToString();
        Benefit_LevelUp.text = "x" + _info.benefit.levelUp.ToString();
        GetGradeTextImage(Benefit_CurIndex, Benefit_GradeTextImage);
        GetGradeImage(Benefit_CurIndex, Benefit_GradeImage);

        if(Benefit_CurIndex == AccountManager.Instance.vipGrade)
        {
            float GaugeDistance = Benefit_GaugeMaxXpos - Benefit_GaugeZeroXpos;
            // Worked example: with vipPoint 300 and a next minPoint of 1200, ExpRate is 0.25. With
            // zero and max positions of -100 and 100, the bar sits at -100 + 200 × 0.25 = -50.
            ExpRate = AccountManager.Instance.vipPoint / (float)_NextInfo.minPoint;

            Benefit_ExpGaugeBar.anchoredPosition =
            new Vector2(Benefit_GaugeZeroXpos + (GaugeDistance * ExpRate), Benefit_ExpGaugeBar.anchoredPosition.y);
            Benefit_PoinGauge_Group.SetActive(true);

        }
        else
            Benefit_PoinGauge_Group.SetActive(false);


    }
	
	/// <summary>
	/// Wraps below the starting grade to the last grade. For example, with start 2 and 5 table
	/// entries, stepping left from 2 shows grade 4.
	/// </summary>
	public void Benefit_Left()
    {
        Benefit_CurIndex--;
        if (Benefit_CurIndex < Benefit_StartIndex)
            Benefit_CurIndex = TableManager.Instance.VipTableCount - 1;
        Benefit_SetGradeInfo();
    }

    /// <summary>
    /// Wraps past the last grade back to the starting grade, not to 0. For example, with start 2,
    /// stepping right from 4 shows grade 2 again.
    /// </summary>
    public void Benefit_Right()
    {
        Benefit_CurIndex++;
        if (Benefit_CurIndex >= TableManager.Instance.VipTableCount)
            Benefit_CurIndex = Benefit_StartIndex;
        Benefit_SetGradeInfo();
    }



}
