/*
 * Turns game numbers, times, ids and table lookups into display strings. Most helpers only format
 * values. FindDisplayText, FindSlotSymbolText, ExpRate and VipRate read tables through the
 * TableManager singleton. MakeSimpleExponentialText and InsertComma pick a unit suffix from the
 * digit count, and DecodeSimpleExponential expands what EncodeSimpleExponential packed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DisplayTextUtil
{
	/// <summary>
	/// Indexed by (digit count - 1) / 3, so index 0 needs no suffix.
	/// </summary>
	static string[] ScoreNumberUnitText = new string[] { string.Empty, "K", "M", "B", "T", "aa", "bb", "cc", "dd", "ee" };
	
	static string[] GradeNameText = new string[] 
	{ 
		"BRONZE", 
        "SILVER3",
		"SILVER2",
        "SILVER1",
        "GOLD3",
        "GOLD2",
		"GOLD1",
		"PLATINUM3",
		"PLATINUM2",
		"PLATINUM1",
		"DIAMOND3",
        "DIAMOND2",
		"DIAMOND1",
		"BLACK DIAMOND",
	};

	/// <summary>
	/// Ids missing here are shown unchanged by getPrettySlotName.
	/// </summary>
	static Dictionary<string, string> SlotNameConvertText = new Dictionary<string, string>
    {
		{"BellClassic", "Bell Classic"},
		{"LostTreasure", "Lost Treasure"},
		{"WildWest", "Wild West"},
		{"LuckyWheel", "Lucky Wheel"},
		{"MagicShow", "Magic Show"},
		{"WaltzInLove", "Waltz in Love"},
        {"RoseFestival", "Rose Festival"},
		{"GoldRush", "Gold Rush"},
		{"GoldenBell", "Golden Bell"},
		{"TripleGold", "Triple Gold"},
		{"Neverland", "Never Land"},
        {"ManOfJungle", "Man of Jungle"},
		{"ChicagoGangsters", "Chicago Gangsters"},
		{"ScarletDiamond", "ScarletDiamond" },
		{"NeonSevens", "NeonSevens" },


	};

    public static string getPrettySlotName(string _slotName)
    {
        if (SlotNameConvertText.ContainsKey(_slotName))
        {
            return SlotNameConvertText[_slotName];
        }
		else
		{
			return _slotName;
		}
    }

	public static string CoinsToCurrency(long _coins)
    {
        // Uses the culture's group separators and no decimals: 1234567 gives "1,234,567" under an
        // English culture.
        return _coins.ToString("N0");
    }

	public static string MakeTimeText(TimeSpan _timeSpan, bool _isMail = false)
	{
		string st = string.Empty;
		// Under a day this gives e.g. "05:07:09"; otherwise the day count is prefixed, e.g. "1d
		// 02:03:04", and Hours is only the 0-23 part.
		if(_timeSpan.Days <= 0)
		{
			st = string.Format("{0:00}:{1:00}:{2:00}", _timeSpan.Hours, _timeSpan.Minutes, _timeSpan.Seconds);
		}
		else
		{
			st = string.Format("{0:0}d {1:00}:{2:00}:{3:00}", _timeSpan.Days, _timeSpan.Hours, _timeSpan.Minutes, _timeSpan.Seconds);
		}
        if (_isMail) st += " left"; 
		return st;
	}

	public static string MakeUsersText(int _userCount)
    {
		return _userCount.ToString() + " users";
    }

	public static string MakeCoinsText(long _coins)
    {
        return CoinsToCurrency(_coins) + " coins";
    }

	public static string MakeMultiplierText(double _multiplier)
    {
        return "x" + _multiplier.ToString();
    }

	public static string MakeMailsText(int _mailCount)
    {
		return _mailCount.ToString() + " mails";
    }

	public static string MakeContestsText(int _contestCount)
    {
        return _contestCount.ToString() + " contests";
    }

    public static string MakeRankingText(int _ranking)
    {
        return _ranking > 0 ? _ranking.ToString() : "Not Ranked";
    }

	public static string MakePrizeText(string _prize)
	{
		return _prize;
	}

	public static string TypeToSlotsTitle(string _type)
	{
		return _type;
	}

	/// <summary>
	/// Packs into an int as (dropped three-digit groups × 1,000,000) + the leading 4 to 6 digits,
	/// and up to six digits pass through whole. E.g. 1234567890 has 10 digits, so ceil(4 / 3) = 2
	/// groups go, leaving 1234 and giving 2,001,234; DecodeSimpleExponential turns that into
	/// 1234000000.
	/// </summary>
	public static int EncodeSimpleExponential(long _number)
	{
		string numberString = _number.ToString();
		int remainLength = Mathf.CeilToInt(Mathf.Max(0, numberString.Length - 6) / 3f);
		string significantString = numberString.Substring(0, numberString.Length - remainLength * 3);

		return (remainLength * 1000000) + int.Parse(significantString);
	}

	public static long DecodeSimpleExponential(int _number)
	{
		int remainLength = _number / 1000000;
		string significantString = (_number % 1000000).ToString();
		for (int i = 0; i < remainLength; ++i)
		{
			significantString += "000";
		}

		return long.Parse(significantString);
	}

	public static string MakeSimpleExponentialText(long _number)
    {        
        if (_number < 1000)
        {
            return _number.ToString();
        }

		// Whole groups are divided off until the value is below 1,000,000, then one float division
		// leaves a fraction: 1234567 becomes 1234, then 1.234, and its 7 digits select index 2,
		// giving "1.2M".
		long leftNumber = _number;
		while (leftNumber >= 1000000)
		{
			leftNumber /= 1000;
		}

		float significand = leftNumber;
        if (significand >= 1000)
        {
            significand /= 1000;
        }

		string numberString = _number.ToString();
		int index = Mathf.FloorToInt((numberString.Length - 1) / 3);
        string unitText = ScoreNumberUnitText[index];

		return string.Format("{0:F1}{1}", significand, unitText);
    }
    /// <summary>
    /// Lengths 10-12 drop three digits with "K", 13-15 drop six with "M", 16-18 drop nine with "B",
    /// and offset lowers every bound. The rest is comma-grouped, so "1234567890" gives
    /// "1,234,567K".
    /// </summary>
    public static string InsertComma(string _string, int offset = 0)
    {
        int numLength = _string.Length;
        string subfix = string.Empty;;
        if (numLength >= 10 - offset && numLength <= 12 - offset)
        {
            _string = _string.Remove((numLength - 3), 3);
            subfix = "K";
        }
        else if (numLength >= 13 - offset && numLength <= 15 - offset)
        {
            _string = _string.Remove((numLength - 6), 6);
            subfix = "M";
        }
        else if (numLength >= 16 - offset && numLength <= 18 - offset)
        {
            _string = _string.Remove((numLength - 9), 9);
            subfix = "B";
        }

        numLength = _string.Length; // apply the subfix!
        int count = 1;
        if (numLength > 0)
        {
            // Going right to left, each comma lands where the loop has already been, so unvisited
            // indexes do not shift; count != numLength avoids a leading comma, so "123456" gives
            // "123,456".
            for (int i = numLength - 1; i >= 0; i--)
            {
                if (count % 3 == 0 && count != numLength)
                {
                    _string = _string.Insert(i, ",");
                }
                count++;
            }
        }        
        if (subfix != string.Empty)
        {
            _string += subfix;
        }
        return _string;
    }

    public static string GetTimeString(float _time, bool _blank = true)
    {
        // _time is in seconds and hours are not wrapped at 24; 3725.5 gives "01 : 02 : 05".
        int m = (int)(_time / 60);
        int h = m / 60;
        int s = (int)(_time % 60);
        m = m % 60;

        string _h = CheckStringLengthAndAppendZero(h.ToString());
        string _m = CheckStringLengthAndAppendZero(m.ToString());
        string _s = CheckStringLengthAndAppendZero(s.ToString());

        if (_blank)
            return _h + " : " + _m + " : " + _s;
        else
            return _h + ":" + _m + ":" + _s;
    }

    static string CheckStringLengthAndAppendZero(string _st)
    {
        if (_st.Length == 1)
            return "0" + _st;
        else
            return _st;
    }

    public static string FindWordAndChange(string _sentence, string _fromWord, string _toWord)
    {
        // Only "@"-prefixed words are replaced, every occurrence: "Hi @name" with ("name", "Tom")
        // gives "Hi Tom".
        _sentence = _sentence.Replace("@" + _fromWord, _toWord);
        return _sentence;
    }

    public static string FindDisplayText(string textId)
    {
		string displayText;
        // A missing entry returns the id itself, so the key is shown rather than failing.
        if (SingletonPattern.Singleton<TableManager>.Instance.textTable.TryGetValue(textId, out displayText))
        {
            return displayText;
        }

        return textId;
    }

	public static string FindSlotSymbolText(string slotId, string symbolId)
	{
		string bomName = (string.Format("{0}_{1}", slotId, symbolId));

		return DisplayTextUtil.FindDisplayText(bomName);
	}

    /// Exp
	public static float ExpRate(long _exp, int _level)
	{
		// Progress within the level: min 100, max 300 and exp 200 give 0.5; equal bounds make the
		// decimal division throw DivideByZeroException.
		long expMin = SingletonPattern.Singleton<TableManager>.Instance.levelTable.ExpMin(_level);
		long expMax = SingletonPattern.Singleton<TableManager>.Instance.levelTable.ExpMax(_level);

		decimal a = decimal.Divide(_exp - expMin, expMax - expMin);
		return (float)(decimal.ToDouble(a));
	}

	/// VIP
	public static float VipRate(int _vipPoint, int _vipGrade)
	{
		long vipMax = SingletonPattern.Singleton<TableManager>.Instance.VipDic[_vipGrade].maxPoint;
		// A maxPoint of 0 makes the decimal division throw DivideByZeroException.
		decimal a = decimal.Divide(_vipPoint, vipMax);
		return (float)(decimal.ToDouble(a));
	}

    public static Dictionary<string, string> ParseString(TextAsset asset)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        if (asset != null)
        {
            System.IO.StringReader stringReader = new System.IO.StringReader(asset.text);
            string line;
            while ((line = stringReader.ReadLine()) != null)
            {
                // Runs of tabs count as one separator. The first two fields become key and value,
                // lines with fewer fields are skipped, and a repeated key makes Add throw
                // ArgumentException.
                string[] splitData = line.Split(new char[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (splitData.Length > 1)
                {
                    string key = splitData[0];
                    string value = splitData[1];
                    dictionary.Add(key, value);
                }
            }
            stringReader.Close();
        }
        return dictionary;
    }

	public static string GetGradeText(int _vipGrade)
	{
		// Only the upper end is clamped; a negative grade indexes outside the array.
		if (_vipGrade >= GradeNameText.Length)
		{
			_vipGrade = GradeNameText.Length - 1;
		}

		return GradeNameText[_vipGrade];
	}
}
