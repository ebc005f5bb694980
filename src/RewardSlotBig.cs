/*
 * Sets a large reward slot's icon, text colour and amount text from a reward type and value. Known
 * types pick a sprite, the icon's order among its siblings and a colour; lottery also resizes the
 * icon and moves the text beside it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardSlotBig : MonoBehaviour
{
    [SerializeField] Sprite coinIcon;
    [SerializeField] Sprite vipPointIcon;
    [SerializeField] Sprite lotteryIcon;

    public Image rewardIcon;
    public Text rewardText;

    private readonly Color defaultTextColor = Color.white;
    private readonly Color coinTextColor = new Color32(255, 255, 35, 255);
    private readonly Color vipTextColor = new Color32(255, 0, 90, 255);
    private readonly Color lotteryTextColor = new Color32(186, 51, 109, 255);

    public void Setup(string type, long value)
    {
        // Cleared first so an unknown type shows no icon left from an earlier Setup.
        rewardIcon.sprite = null;

        switch (type)
        {
            case "coin":
                rewardIcon.sprite = coinIcon;
                rewardIcon.transform.SetAsFirstSibling();
                rewardText.color = coinTextColor;
                break;

            case "vipPoint":
                rewardIcon.sprite = vipPointIcon;
                rewardIcon.transform.SetAsLastSibling();
                rewardText.color = vipTextColor;
                break;

            case "lottery":
                rewardIcon.sprite = lotteryIcon;
                rewardIcon.transform.SetAsFirstSibling();
                rewardText.color = lotteryTextColor;
                ResizeIcon();
                break;

            default:
                rewardText.color = defaultTextColor;
                break;
        }

        // Amounts of 0 or 1 show no text; larger ones get comma grouping and a trailing " + ".
        if (value > 1)
            rewardText.text = DisplayTextUtil.InsertComma(value.ToString(), 0) + " + ";
        else
            rewardText.text = string.Empty;
    }

    private void ResizeIcon()
    {
        rewardIcon.SetNativeSize();

        RectTransform icon = rewardIcon.gameObject.GetComponent<RectTransform>();
        RectTransform text = rewardText.gameObject.GetComponent<RectTransform>();
        // Places the text left of the native-size icon with a 4-unit gap, e.g. icon width 40 gives
        // x = -44; y is the text's own height.
        text.anchoredPosition = new Vector2(-icon.sizeDelta.x - 4f, text.sizeDelta.y);
    }
}
