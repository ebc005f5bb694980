/*
 * Fills a scroll view with one payline slot per payline of the machine, laid out left to right in
 * rows of columnCount. Refresh clears the old slots and sizes the content to the number of rows.
 * It then clones a template slot for each payline and passes it that payline's row for each reel,
 * with a 1-based id.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaylinesPanel : MonoBehaviour
{
    #region 멤버변수
    [SerializeField]
    private GameObject preparedSlot;
    [SerializeField]
    private uint columnCount = 8;
    [SerializeField]
    private int horizontalGap = 10;
    [SerializeField]
    private int verticalGap = 10;
    #endregion
    #region 프로퍼티
    #endregion
    #region 델리게이트
    #endregion
    #region 내부클래스
    #endregion
    #region 메서드
    public void Refresh(SlotMachine _slotMachine)
    {
        Transform viewGroup = transform.FindChild("PaylinesView/Viewport/Content");

        foreach (Transform child in viewGroup)
        {
            Destroy(child.gameObject);
        }

        uint payLineCount = (uint)_slotMachine.payLineCount;

        // Requiring columnCount above 0 keeps the divisions below from dividing by zero. With no
        // paylines, only the clearing happens.
        if (columnCount > 0 && payLineCount > 0)
        {
            // This rounds up: 20 paylines in 8 columns give (19 / 8) + 1 = 3 rows.
            uint rowCount = ((payLineCount - 1) / columnCount) + 1;

            GameObject payLineSlot = preparedSlot != null ? preparedSlot : UserResourceLoad.PrefabLoad("PayTable/", "PaylineSlot");
            RectTransform rectTransform = payLineSlot.GetComponent<RectTransform>();

            float width = rectTransform.sizeDelta.x;
            float height = rectTransform.sizeDelta.y;

            RectTransform viewGroupRectTransform = viewGroup.GetComponent<RectTransform>();

            // With slots 60 high, 3 rows and a gap of 10, the content is 60*3 + 10*2 = 200 high.
            float contentHeight = height * rowCount + verticalGap * (rowCount - 1);

            viewGroupRectTransform.sizeDelta = new Vector2(viewGroupRectTransform.sizeDelta.x, contentHeight);

            uint reelCount = (uint)_slotMachine.totalReel;
            uint lineCount = (uint)_slotMachine.maxLine;

            for (uint payLineIndex = 0; payLineIndex < payLineCount; payLineIndex++)
            {
                uint columnIndex = payLineIndex % columnCount;
                uint rowIndex = payLineIndex / columnCount;

                GameObject instance = (GameObject)Instantiate(payLineSlot);
                instance.transform.SetParent(viewGroup, false);

                RectTransform subRectTransform = instance.GetComponent<RectTransform>();

                // Each clone starts at the template's own local position, then moves one
                // slot-plus-gap step right per column and one step down per row.
                float x = subRectTransform.transform.localPosition.x + (width + horizontalGap) * columnIndex;
                float y = subRectTransform.transform.localPosition.y + -(height + verticalGap) * rowIndex;
                float z = subRectTransform.transform.localPosition.z;

                subRectTransform.localPosition = new Vector3(x, y, z);

                PaylineSlot paylineSlot = instance.GetComponent<PaylineSlot>();
                if (paylineSlot)
                {
                    uint[] paylines = new uint[reelCount];
                    for (uint reelIndex = 0; reelIndex < reelCount; reelIndex++)
                    {
                        paylines[reelIndex] = (uint)_slotMachine.payLine[payLineIndex, reelIndex];
                    }

                    // A prepared slot is refreshed with its own serialized reel and line counts
                    // and draws only the on cells. A loaded prefab is refreshed with the machine's
                    // reel and line counts and draws the full grid.
                    if (preparedSlot != null)
                    {
                        paylineSlot.Refresh(payLineIndex + 1, paylines);
                    }
                    else
                    {
                        paylineSlot.Refresh(reelCount, lineCount, payLineIndex + 1, paylines);
                    }
                }
            }
        }
    }
    #endregion
    #region 유니티
    #endregion
    #region 이벤트핸들러
    #endregion
}
