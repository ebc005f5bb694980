/*
 * Draws one payline as a small grid of cells, one column per reel and one row per line, and shows
 * the cell on the payline with a different sprite. The layout numbers are pixel sizes for cells,
 * margins and gaps. The four-argument Refresh sizes the background and draws every cell. The
 * two-argument Refresh uses the serialized reel and line counts plus per-reel top offsets and
 * draws only the on cells. Both clear earlier cells first, keep the IdText child, and write the
 * id.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaylineSlot : MonoBehaviour
{
    #region 멤버변수
    private const uint MAX_REEL_COUNT = 5;

    [SerializeField]
    private Sprite backgroundSprite_3line;
    [SerializeField]
    private Sprite backgroundSprite_4line;

    [SerializeField]
    private Sprite onSymbolSprite;
    [SerializeField]
    private Sprite offSymbolSprite;
    [SerializeField]
    private uint id;

    [SerializeField]
    private int symbolWidth = 15;
    [SerializeField]
    private int symbolHeight = 10;

    [SerializeField]
    private int leftMargin = 3;
    [SerializeField]
    private int rightMargin = 3;
    [SerializeField]
    private int topMargin = 3;
    [SerializeField]
    private int bottomMargin = 7;

    [SerializeField]
    private int horizontalGap = 3;
    [SerializeField]
    private int verticalGap = 2;

    [SerializeField]
    private uint reelCount = 5;
    [SerializeField]
    private uint lineCount = 4;
    /// <summary>
    /// 어디 라인이 체크되었는지 저장하는 배열
    /// </summary>
    [SerializeField]
    private uint[] payline = new uint[5];

    /// <summary>
    /// 릴마다 내려와 보여지는 높이가 다르므로 그 값
	/// 대부분은 0이 많고 줄이 다른 릴과 같이 움직이는게 아닐경우 오프셋값을 적용
    /// </summary>
    [SerializeField]
    private uint[] topOffset = new uint[5];
    #endregion
    #region 프로퍼티
    #endregion
    #region 델리게이트
    #endregion
    #region 내부클래스
    #endregion
    #region 메서드

    /// <summary>
    /// A cell sits at the left margin plus one cell-and-gap step per column, and below the top
    /// margin by one step per row. With the default sizes, column 2 row 1 sits at (39, -15).
    /// </summary>
    private void createSymbolObject(Image _backgroundImage, uint _column, uint _row, bool _on = false)
    {
        GameObject symbolObject = new GameObject();

        Image symbolImage = symbolObject.AddComponent<Image>();
        symbolImage.sprite = _on ? onSymbolSprite : offSymbolSprite;

        RectTransform symbolRectTransform = symbolObject.GetComponent<RectTransform>();
        symbolRectTransform.SetParent(_backgroundImage.transform);
        symbolRectTransform.anchoredPosition = new Vector2(0f, 1f);
        symbolRectTransform.pivot = new Vector2(0f, 1f);
        symbolRectTransform.localPosition = new Vector2(leftMargin + (symbolWidth + horizontalGap) * _column, -topMargin + -(symbolHeight + verticalGap) * _row);
        symbolRectTransform.sizeDelta = new Vector2(symbolWidth, symbolHeight);
        symbolRectTransform.localScale = Vector3.one;

        symbolObject.SetActive(true);
    }

    /// <summary>
    /// _payline needs at least _reelCount entries, each the row index of the on cell for that reel.
    /// A value that is not below _lineCount leaves that column with only off cells.
    /// </summary>
    public void Refresh(uint _reelCount, uint _lineCount, uint _id, uint[] _payline)
    {
        Image backgroundImage = transform.FindChild("BackgroundImage").GetComponent<Image>();
        Text idText = transform.FindChild("BackgroundImage/IdText").GetComponent<Text>();

        this.reelCount = _reelCount;
        this.lineCount = _lineCount;
        this.id = _id;
        this.payline = _payline;

        foreach (Transform child in backgroundImage.transform)
        {
            if (child != idText.transform)
            {
                Destroy(child.gameObject);
            }
        }

        // Checking that both counts are positive also keeps reelCount - 1 and lineCount - 1 from
        // wrapping around as unsigned values.
        if (reelCount > 0 && lineCount > 0)
        {
            if (backgroundImage)
            {
                // Only 3 or 4 lines have their own background. Any other count keeps the current
                // sprite.
                if (lineCount == 3)
                {
                    backgroundImage.sprite = backgroundSprite_3line;
                }
                else if (lineCount == 4)
                {
                    backgroundImage.sprite = backgroundSprite_4line;
                }

                RectTransform backgroundImageRectTransform = backgroundImage.GetComponent<RectTransform>();
                // With the defaults, 5 reels and 4 lines give a width of 3 + 3 + 5*15 + 4*3 = 93
                // and a height of 3 + 7 + 4*10 + 3*2 = 56.
                backgroundImageRectTransform.sizeDelta = new Vector2(
                    leftMargin + rightMargin + symbolWidth * reelCount + horizontalGap * (reelCount - 1),
                    topMargin + bottomMargin + symbolHeight * lineCount + verticalGap * (lineCount - 1)
                    );
            }

            for (uint row = 0; row < lineCount; row++)
            {
                for (uint column = 0; column < reelCount; column++)
                {
                    createSymbolObject(backgroundImage, column, row, payline[column] == row);
                }
            }
        }

        if (idText)
        {
            idText.text = id.ToString();
        }
    }

    private void createSymbolObject(Transform _parent, Vector2 _anchoredPosition, bool _on = false)
    {
        GameObject symbolObject = new GameObject();

        Image symbolImage = symbolObject.AddComponent<Image>();
        symbolImage.sprite = _on ? onSymbolSprite : offSymbolSprite;

        RectTransform symbolRectTransform = symbolObject.GetComponent<RectTransform>();
        symbolRectTransform.SetParent(_parent);
        symbolRectTransform.anchorMin = Vector2.up;
        symbolRectTransform.anchorMax = Vector2.up;
        symbolRectTransform.pivot = Vector2.up;
        symbolRectTransform.localScale = Vector3.one;
        symbolRectTransform.sizeDelta = new Vector2(symbolWidth, symbolHeight);
        symbolRectTransform.anchoredPosition = _anchoredPosition;

        symbolObject.SetActive(true);
    }
	
    public void Refresh(uint _id, uint[] _payline)
	{
		Transform backgroundImage = transform.FindChild("BackgroundImage");
		Text idText = transform.FindChild("BackgroundImage/IdText").GetComponent<Text>();
		
		foreach(Transform child in backgroundImage) {
			if(child != idText.transform) {
				Destroy(child.gameObject);
			}
		}
		
		float offset = 0;
		Vector2 pos;

		for(uint column = 0; column < reelCount; column++) {
            // A null topOffset leaves every column at offset 0. Otherwise topOffset, like
            // _payline, must have at least reelCount entries.
            if( topOffset != null )
            {
                offset = topOffset[column];
            }

            for (uint row = 0; row < lineCount; row++)
			{
				// At most one cell per column is drawn, at the first row that matches the payline.
				// The column's offset moves it further down, so an offset of 4 puts row 0 at y =
				// -7 with the default sizes.
				if(_payline[column] == row) {
					pos = new Vector2(leftMargin + (symbolWidth + horizontalGap) * column, -topMargin - offset + -(symbolHeight + verticalGap) * row);
					createSymbolObject(backgroundImage, pos, true);
					break;
				}
			}
		}
		
		if(idText) {
			idText.text = _id.ToString();
		}
	}

    #endregion
    #region 유니티
    #endregion
    #region 이벤트핸들러
    #endregion
}
