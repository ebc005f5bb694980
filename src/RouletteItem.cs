using UnityEngine;
using UnityEngine.UI;

public class RouletteItem : MonoBehaviour
{
    private Image iconImage;
    private Text valueText;

    private long _rewardValue;

    public int rewardId { get; set; }
    public string rewardType { get; set; }
    public Sprite rewardIcon
    {
        get { return iconImage.sprite; }
        set
        {
            if (iconImage != null)
                iconImage.sprite = value;
        }
    }

    /// <summary>
    /// Setting the value also updates the label in short K/M form.
    /// </summary>
    public long rewardValue
    {
        get { return this._rewardValue; }
        set
        {
            this._rewardValue = value;
            valueText.text = DailyInsertComma(value.ToString(), 3);
        }
    }

    /// <summary>
    /// Reads the stored _rewardValue, not the argument, and puts each digit on its own line.
    /// </summary>
    string VerticalLetter(long _value)
    {
        string _string = _rewardValue.ToString();
        string[] _changed_value = new string[_string.Length];

        for(int i = 0; i < _string.Length; i++)
        {
            _changed_value[i] = _string[i] + "\n";
        }

        return string.Concat(_changed_value);
    }

    /// <summary>
    /// Uses the first child Image that is not on this object, so the item's own background is
    /// skipped.
    /// </summary>
    void Awake()
    {
        Image[] images = transform.GetComponentsInChildren<Image>();
        foreach (Image image in images)
        {
            if (image.gameObject != gameObject)
            {
                iconImage = image;
                break;
            }
        }

        valueText = transform.GetComponentInChildren<Text>();
    }


    /// <summary>
    /// Six digits drop the last three and add K (250000 becomes 250K); seven or more drop the
    /// last five digits (1500000 becomes 1.5M, 12000000 becomes 12M); shorter values are
    /// unchanged and offset is unused.
    /// </summary>
    private string DailyInsertComma(string _string, int offset = 0)
    {
        int length = _string.Length;
        string postfix = string.Empty;

        if (length == 6)
        {
            _string = _string.Remove(length - 3, 3);
            postfix = "K";
        }
        else if (length >= 7)
        {
            _string = _string.Remove(length - 5, 5);
            length = _string.Length;

            if (length >= 2)
            {
                var dotposstr = _string.Substring(_string.Length-1, 1);
                _string = _string.Insert(length - 1, ".");
                // A zero after the dot is removed together with the dot so 10.0M shows as 10M.
                if(dotposstr == "0")
                {
                    _string = _string.Remove(_string.Length-2, 2);
                }
            }
            else
            {
                _string = _string.Insert(1, ".");
            }
            postfix = "M";
        }

        if (postfix != string.Empty)
        {
            _string += postfix;
        }

        return _string;
    }
}
