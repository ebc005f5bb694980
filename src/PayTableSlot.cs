/*
 * Fills one pay table cell for a symbol: its name, its icon, a live copy of the symbol prefab, and
 * up to three payout lines, coloured by a normal or special theme. Refresh does all the work.
 * RefreshWildSymbol and RefreshScatterSymbol call it with the special theme and keep the name text
 * already shown. The scatter variant then writes its payouts as one multi-line text instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PayTableSlot : MonoBehaviour
{
    #region 내부클래스
    /// <summary>
    /// One payout entry: how many matching symbols pay, and the multiplier for that count. The
    /// parameterless constructor gives 0 and 0.
    /// </summary>
    [System.Serializable]
    public class PayRule
    {
        public uint count;
        public uint multiplier;
    
        public PayRule()
        {
            this.count = 0;
            this.multiplier = 0;
        }
        public PayRule(uint _count, uint _multiplier)
        {
            this.count = _count;
            this.multiplier = _multiplier;
        }
    }
    #endregion
    #region 멤버변수

    [SerializeField]
    private Sprite normalBackgroundSprite;
    [SerializeField]
    private Color normalHeaderTextColor;
    [SerializeField]
    private Color normalBodyTextColor;
    [SerializeField]
    private Sprite specialBackgroundSprite;
    [SerializeField]
    private Color specialHeaderTextColor;
    [SerializeField]
    private Color specialBodyTextColor;
    [SerializeField]
    private bool isSpecial = false;

    //심볼
    [SerializeField]
    private string symbolName = "Symbol Name";
    [SerializeField]
    private Sprite symbolSprite;
	[SerializeField]
	private GameObject symbolHolder;
	private GameObject symbolInstance;
    //배당
    [SerializeField]
    private PayRule payRule1 = new PayRule();
    [SerializeField]
    private PayRule payRule2 = new PayRule();
    [SerializeField]
    private PayRule payRule3 = new PayRule();
    [SerializeField]
    private string payRuleFormat = "x{0} = {1}";
    [SerializeField]
    private string payRuleHeader = "on any position";

    #endregion
    #region 프로퍼티
    #endregion
    #region 델리게이트
    #endregion
    #region 메서드
    /// <summary>
    /// Every call instantiates a copy of the symbol prefab under symbolHolder, replacing the
    /// copy made by the previous call.
    /// </summary>
    public void Refresh( bool _isSpecial, string _symbolName, GameObject _symbolPrefab, Sprite _symbolSprite, List<PayRule> _payRules )
    {
		Image backgroundImage = transform.FindChild("BackgroundImage").GetComponent<Image>();
		Text symbolNameText = transform.FindChild("SymbolNameText").GetComponent<Text>();
		Image symbolImage = transform.FindChild("SymbolImage").GetComponent<Image>();
		
		Text payRuleText1 = null;
		Text payRuleText2 = null;
		Text payRuleText3 = null;
		// The three payout texts are looked up only when rules are given. With null rules they
		// stay null, and every later step that touches them is skipped.
		if(_payRules != null) {
            payRuleText1 = transform.FindChild("BackgroundImage/PayRule1Text").GetComponent<Text>();
			payRuleText2 = transform.FindChild("BackgroundImage/PayRule2Text").GetComponent<Text>();
			payRuleText3 = transform.FindChild("BackgroundImage/PayRule3Text").GetComponent<Text>();
		}

		this.isSpecial = _isSpecial;
        this.symbolName = _symbolName;
        this.symbolSprite = _symbolSprite;

		if(symbolInstance) {
			Destroy(symbolInstance);
		}
		GameObject symbolPrefab = (GameObject)Instantiate(_symbolPrefab);
		symbolInstance = symbolPrefab;

        // Parenting with worldPositionStays false keeps the prefab's local values, so the position
        // and scale set next are relative to symbolHolder.
        symbolPrefab.transform.SetParent(symbolHolder.transform, false);


        RectTransform parentRectTransform = symbolHolder.GetComponent<RectTransform>();

        // Offsets the copy by half the holder's width to the right and half its height downward. A
        // 120 by 80 holder gives the local position (60, -40).
        symbolPrefab.transform.localPosition = new Vector2((parentRectTransform.sizeDelta.x / 2), (-parentRectTransform.sizeDelta.y / 2));

        // 크기
        Canvas canvas = transform.GetComponentInParent<Canvas>();
        // Multiplies the copy's scale by the canvas scaler's reference pixels per unit, so with a
        // value of 100 a scale of 1 becomes 100. The parent Canvas must have a CanvasScaler.
        symbolPrefab.transform.localScale *= canvas.GetComponent<CanvasScaler>().referencePixelsPerUnit;

        // Sorting Layer
        Renderer[] renderers = symbolPrefab.GetComponentsInChildren<Renderer>();

        // Every renderer in the copy takes the canvas's sorting layer and order, so it sorts
        // together with this canvas's UI.
        foreach ( Renderer renderer in renderers )
        {
            renderer.sortingLayerName = canvas.sortingLayerName;
            renderer.sortingOrder = canvas.sortingOrder;
        }

		// Rules beyond the third are ignored. A shorter list leaves the later payRule fields with
		// their previous values, so the texts below check the count again and print only the rules
		// given.
		if(_payRules != null) {
            if( _payRules.Count > 0 ) {
                payRule1 = _payRules[0];
            }
			if(_payRules.Count > 1) {
				payRule2 = _payRules[1];
			}
			if(_payRules.Count > 2) {
				payRule3 = _payRules[2];
			}
	    }
		
		if(!isSpecial) {
			if(backgroundImage && normalBackgroundSprite) {
				backgroundImage.sprite = normalBackgroundSprite;
			}
			if(symbolNameText) {
				symbolNameText.color = normalHeaderTextColor;
			}
			if(payRuleText1) {
				payRuleText1.color = normalBodyTextColor;
			}
			if(payRuleText2) {
				payRuleText2.color = normalBodyTextColor;
			}
			if(payRuleText3) {
				payRuleText3.color = normalBodyTextColor;
			}
		} else {
			if(backgroundImage && specialBackgroundSprite) {
				backgroundImage.sprite = specialBackgroundSprite;
			}
			if(symbolNameText) {
				symbolNameText.color = specialHeaderTextColor;
			}
			if(payRuleText1) {
				payRuleText1.color = specialBodyTextColor;
			}
			if(payRuleText2) {
				payRuleText2.color = specialBodyTextColor;
			}
			if(payRuleText3) {
				payRuleText3.color = specialBodyTextColor;
			}
		}
        
		if(symbolNameText) {
			symbolNameText.text = symbolName;
		}

		if(symbolImage) {
			symbolImage.sprite = symbolSprite;
		}

		if(payRuleText1) {
			// With the default format, a rule with count 3 and multiplier 20 prints "x3 = 20". A
			// missing rule prints an empty string.
			payRuleText1.text = (_payRules != null && _payRules.Count > 0) ? string.Format(payRuleFormat, this.payRule1.count, this.payRule1.multiplier) : string.Empty;
		}
		if(payRuleText2) {
			payRuleText2.text = (_payRules != null && _payRules.Count > 1) ? string.Format(payRuleFormat, this.payRule2.count, this.payRule2.multiplier) : string.Empty;
		}
		if(payRuleText3) {
			payRuleText3.text = (_payRules != null && _payRules.Count > 2) ? string.Format(payRuleFormat, this.payRule3.count, this.payRule3.multiplier) : string.Empty;
		}
    }

    public void RefreshWildSymbol( GameObject _symbolPrefab, Sprite _symbolSprite )
    {
		Text symbolNameText = transform.FindChild("SymbolNameText").GetComponent<Text>();
		// Reuses the name text currently shown, so only the art and theme change. Because the
		// rules are null, the three payout texts are left untouched.
		Refresh( true, symbolNameText ? symbolNameText.text : string.Empty, _symbolPrefab, _symbolSprite, null );
    }

    public void RefreshScatterSymbol( GameObject _symbolPrefab, Sprite _symbolSprite, List<PayRule> _payRules )
    {
		Text symbolNameText = transform.FindChild("SymbolNameText").GetComponent<Text>();
		// Null rules are passed so that Refresh leaves the three single-line payout texts alone.
		// The rules go into one PayRuleText child instead.
		Refresh( true, symbolNameText ? symbolNameText.text : string.Empty, _symbolPrefab, _symbolSprite, null );
        
        string payRule = payRuleHeader;
        // Builds the header followed by one line per rule. With rules (3, 5) and (4, 10) and the
        // default strings, the text is "on any position", "x3 = 5" and "x4 = 10" on separate
        // lines. _payRules must not be null here.
        for ( int i = 0, cnt = _payRules.Count; i < cnt; i++ )
        {
            payRule += "\n" + string.Format( payRuleFormat, _payRules[i].count, _payRules[i].multiplier );
        }
        Text payRuleText = transform.FindChild("BackgroundImage/PayRuleText").GetComponent<Text>();
        if ( payRuleText )
        {
            payRuleText.text = payRule;
        }
    }

    #endregion
    #region 유니티
    private void Start()
    {
    }

    private void Update()
    {
    }
    #endregion
}
