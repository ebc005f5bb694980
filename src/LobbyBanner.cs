/*
 * BannerInfo groups EventBannerInfo entries by position / 3 into parallel per-group lists.
 * LobbyBanner rotates up to three banner objects with matching index buttons. SetBannerInfo lays
 * out the index buttons for 1 to 3 banners, shows the first one and turns on the Update timer,
 * which moves to the next banner every BannerChangeTime seconds. ButtonClick jumps to a banner and
 * restarts the timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BannerInfo
{
    /// <summary>
    /// Number of banners in each group, indexed from group 0 up to the highest group.
    /// </summary>
    public List<int> BannerCounts = new List<int>();

    /// <summary>
    /// These dictionaries are keyed by group. Element j of each list describes the same banner, in
    /// input order.
    /// </summary>
    public Dictionary<int, List<string>> BannerTypes = new Dictionary<int, List<string>>();

    public Dictionary<int, List<long>> BannerTimes = new Dictionary<int, List<long>>();


    public Dictionary<int, List<string>> BannerId = new Dictionary<int, List<string>>();

    public Dictionary<int, List<string>> BannerBG = new Dictionary<int, List<string>>();

    public Dictionary<int, List<int>> BannerActive = new Dictionary<int, List<int>>();

    public BannerInfo()
    {
    }

    /// <summary>
    /// A banner at position p goes to group p / 3 and slot p % 3. Positions 0, 1 and 4 give group 0
    /// with slots 0 and 1, and group 1 with slot 1, so BannerCounts becomes [2, 1].
    /// </summary>
    public BannerInfo(List<EventBannerInfo> _bannerList)
    {
		int _maxBannerCnt = 0;
		Dictionary<int, List<int>> _temp = new Dictionary<int, List<int>>();
		Dictionary<int, List<string>> _tempType = new Dictionary<int, List<string>>();
		for (int i = 0; i < _bannerList.Count; i++)
		{
			int _localP = _bannerList[i].position / 3;
			if (!_temp.ContainsKey(_localP))
			{
				_temp.Add(_localP, new List<int>());
				BannerTypes.Add(_localP, new List<string>());
				BannerTimes.Add(_localP, new List<long>());
                BannerId.Add(_localP, new List<string>());
                BannerBG.Add(_localP, new List<string>());
                BannerActive.Add(_localP, new List<int>());
            }

			_temp[_localP].Add(_bannerList[i].position % 3);
			BannerTypes[_localP].Add(_bannerList[i].link.linkType);
			BannerTimes[_localP].Add(_bannerList[i].endTime);
			BannerId[_localP].Add(_bannerList[i].link.linkValue);
			BannerBG[_localP].Add(_bannerList[i].link.imagePath);
			BannerActive[_localP].Add(_bannerList[i].activate);

            if (_localP > _maxBannerCnt)
				_maxBannerCnt = _localP;
		}

		// Turns the highest group index into a count. Empty input leaves BannerCounts empty.
		if (_bannerList.Count > 0)
			_maxBannerCnt += 1;

		// Every group from 0 to the highest is read by index, so each is expected to hold at least
		// one banner.
		for (int i = 0; i < _maxBannerCnt; i++)
		{
			BannerCounts.Add(_temp[i].Count);
		}
	}

	/// <summary>
	/// Counts through groups 0, 1 and so on, and returns the type at the given overall index. With
	/// counts [2, 1], id 2 is group 1, entry 0. An index past the end gives an empty string.
	/// </summary>
	public string GetBannerType(int _countId)
	{
		int _globalConunt = 0;
		for (int i = 0; i < BannerTypes.Count; i++)
		{
			for (int j = 0; j < BannerTypes[i].Count; j++)
			{
				if (_globalConunt == _countId)
					return BannerTypes[i][j];
				else
					_globalConunt++;
			}
		}

        return string.Empty;
	}
}

public class LobbyBanner : MonoBehaviour
{
    /// <summary>
    /// The three banner objects; only the first BannerCount take part in rotation.
    /// </summary>
    public GameObject[] Banners = new GameObject[3];
    [SerializeField]
    private Sprite BannerBtOnSprite;
    [SerializeField]
    private Sprite BannerBtOffSprite;
    [SerializeField]
    private Image[] BannerIndexBts;

    public Transform Mask;
    private GameObject CurBannerImage;
    private int CurBannerIndex;
    private bool IsOn;

    /// <summary>
    /// Number of banners in rotation, set by SetBannerInfo.
    /// </summary>
    private int BannerCount = 1;
    [SerializeField]
    private float BannerChangeTime;
    /// <summary>
    /// Seconds since the last change, reset by each ButtonClick.
    /// </summary>
    private float TimeTick;

    /// <summary>
    /// Enables all three index buttons, then places them at y = −226. One banner is centred, two
    /// sit at ±39, and three at −78, 0 and 78. Any other count keeps earlier positions. It then
    /// shows the first banner and starts rotation.
    /// </summary>
    public void SetBannerInfo(int _count)
    {
        BannerIndexBts[0].gameObject.SetActive(true);
        BannerIndexBts[1].gameObject.SetActive(true);
        BannerIndexBts[2].gameObject.SetActive(true);

        if(_count == 1)
        {
            BannerIndexBts[0].transform.localPosition = new Vector2(0,-226);
            BannerIndexBts[1].gameObject.SetActive(false);
            BannerIndexBts[2].gameObject.SetActive(false);
        }
        else if(_count == 2)
        {
            BannerIndexBts[0].transform.localPosition = new Vector2(-39, -226);
            BannerIndexBts[1].transform.localPosition = new Vector2(39, -226);
            BannerIndexBts[2].gameObject.SetActive(false);
        }
        else if(_count == 3)
        {
            BannerIndexBts[0].transform.localPosition = new Vector2(-78, -226);
            BannerIndexBts[1].transform.localPosition = new Vector2(0, -226);
            BannerIndexBts[2].transform.localPosition = new Vector2(78, -226);
        }

        CurBannerImage = Banners[0];
        CurBannerIndex = 0;
        BannerCount = _count;
        ButtonClick(0);
        IsOn = true;
    }

    /// <summary>
    /// Only the first BannerCount banners are toggled. Resetting the timer gives a manually chosen
    /// banner a full interval.
    /// </summary>
    public void ButtonClick(int _id)
    {
        for (int i = 0; i < BannerCount; i++)
        {
            if(_id == i)
            {
                Banners[i].SetActive(true);
                CurBannerImage = Banners[i];
                CurBannerIndex = _id;
            }
            else
            {
                Banners[i].SetActive(false);
            }
        }
        TimeTick = 0.0f;
        BannerButtonOnOff(_id);
    }

    /// <summary>
    /// The selected index gets the on sprite and the rest the off sprite, each resized to its
    /// sprite's rect.
    /// </summary>
    private void BannerButtonOnOff(int _btId)
    {
        for (int i = 0; i< BannerIndexBts.Length; i++)
        {
            if (i == _btId)
            {
                BannerIndexBts[i].sprite = BannerBtOnSprite;
                BannerIndexBts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(BannerBtOnSprite.rect.width, BannerBtOnSprite.rect.height);
            }
            else
            {
                BannerIndexBts[i].sprite = BannerBtOffSprite;
                BannerIndexBts[i].GetComponent<RectTransform>().sizeDelta = new Vector2(BannerBtOffSprite.rect.width, BannerBtOffSprite.rect.height);
            }
        }
    }

    void Update()
    {
        // Nothing rotates until SetBannerInfo has run.
        if (!IsOn)
            return;

        TimeTick += Time.deltaTime;
        if(TimeTick > BannerChangeTime)
        {
            TimeTick = 0.0f;
            NextBanner();
        }
    }

    /// <summary>
    /// Wraps to the first banner. With 3 banners, index 2 becomes 3 and then 0.
    /// </summary>
    void NextBanner()
    {
        CurBannerIndex++;
        if(CurBannerIndex > BannerCount-1)
        {
            CurBannerIndex = 0;
        }

        ButtonClick(CurBannerIndex);
        BannerButtonOnOff(CurBannerIndex);
    }

}
