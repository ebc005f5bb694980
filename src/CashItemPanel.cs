/*
 * Fills a shop item card from a product table entry and forwards its buy click to CashShopManager.
 * Awake disables the buy button and records the resting height of the original-value object.
 * Refresh later stores the item and callback, writes each optional text field that is assigned,
 * and shows the event sticker and event value when the combined multiplier exceeds one. Refresh
 * must run before BuyButtonClicked, because the click sends the stored item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CashItemPanel : MonoBehaviour
{
    [SerializeField] [Tooltip("초기화 끝나면 구매버튼 활성화")]
    protected Button buyButton;

    [SerializeField] [Tooltip("original value (extra)")]
    protected Text OriginalValueText;

    [SerializeField] [Tooltip("bonus value (extra). beginners choice 모드일때는 ValueText에 포함시킴.")]
    protected Text BonusText;

    [SerializeField] [Tooltip("final value - bonus value (beginners choice 모드일때는 final value)")]
    protected Text ValueText;

    [SerializeField] [Tooltip("final value")]
    protected Text CoinText;

    [SerializeField] [Tooltip("vip meter")]
    protected Text vipMultiple;

    [SerializeField] protected GameObject vipValue;

    [SerializeField] protected Text classText;

    [SerializeField] [Tooltip("vip point")]
    protected Text PointText;

    [SerializeField] [Tooltip("price")]
    protected Text PriceText;

    [SerializeField] [Tooltip("미구현 - 상품 이미지 동적 설정")]
    protected Image IconImage;

    [SerializeField] [Tooltip("미구현 - 태그(스티커) 동적 설정")]
    protected Image StickerImage;

    [SerializeField] [Tooltip("alternative")]
    protected UiImageAndTextOnlyCenter PriceGroup;

    [SerializeField] [Tooltip("alternative (이미지폰트를 scaling하여 사용시에는 layout group으로 center align 할 수 없다)")]
    protected UiImageAndTextOnlyCenter PointGroup;

    [SerializeField] [Tooltip("이벤트 스티커")]
    protected GameObject EventSticker;

    [SerializeField] protected Text EventStickerText;

    [SerializeField] [Tooltip("이벤트 값")]
    protected GameObject EventValue;

    [SerializeField] protected Text EventValueText;

    [SerializeField] [Tooltip("Original Obj")]
    protected GameObject originVaule;


    /// <summary>
    /// Set by Refresh and passed unchanged to the purchase flow on click.
    /// </summary>
    protected Table.Product.Item item;
    protected Action purchaseCallback;
    protected float originVipVauleY;
    /// <summary>
    /// Anchored y of originVaule captured once in Awake, so Refresh always positions from that
    /// height instead of stacking offsets over repeated calls.
    /// </summary>
    protected float originValueY;

    /// <summary>
    /// Keeps the button unclickable until Refresh has given the card an item to buy.
    /// </summary>
    public virtual void Awake()
    {
        if (null != buyButton)
            buyButton.interactable = false;
        
        if (null != originVaule)
            originValueY = originVaule.GetComponent<RectTransform>().anchoredPosition.y;
    }

    private void Start()
    {

    }

    private void ActivateBuyButton()
    {
        if (null != buyButton)
            buyButton.interactable = true;
    }

    /// <summary>
    /// A field left unassigned in the inspector is skipped. Shown values come from the item's extra
    /// originalValue and bonusValue, the current VIP grade's buyCoin benefit and the shop's event
    /// multipliers.
    /// </summary>
    public void Refresh(Table.Product.Item _item, Action _purchaseCallback = null, bool _isCoinShop = false)
    {
        if (null != buyButton)
            buyButton.interactable = true;

        this.item = _item;
        this.purchaseCallback = _purchaseCallback;
        
        Table.VIP.Table vipBenefit = TableManager.Instance.VipDic[AccountManager.Instance.vipGrade];

        long originalValue = item.extra.originalValue;
        long bonusValue = item.extra.bonusValue;
        long finalValue = originalValue + bonusValue;
        int eventMultiple = CashShopManager.Instance.GetEventvalueFromType(this.item.subType);
        int beginnerPackMultiple = CashShopManager.Instance.BeginnerPackMultiple;
        
        // In the coin shop the beginner-pack multiplier stacks on the event multiplier, e.g. event
        // 2 and beginner pack 3 give 6; elsewhere only the event multiplier counts, which
        // GetEventvalueFromType returns as 1 for subtypes without an event.
        int eventTotalMultiple = 1;
        if (_isCoinShop)
        {
            eventTotalMultiple = (eventMultiple * beginnerPackMultiple); 
        }
        else
        {
            eventTotalMultiple = eventMultiple;
        }
        long coinValue = item.rewardCoin;
        
        string FinalValueText = DisplayTextUtil.InsertComma(finalValue.ToString());
        if (null != OriginalValueText)
        {
            // With the beginner pack active, the original line shows the total including the VIP
            // buyCoin factor, truncated to a whole number: final 1,000 with buyCoin 2 shows 2,000.
            // Otherwise it shows the base value before the bonus.
            if (CashShopManager.Instance.IsBeginnerPackUsable)
            {
                OriginalValueText.text = DisplayTextUtil.InsertComma(((long)(finalValue * vipBenefit.benefit.buyCoin)).ToString(), 0);
            }
            else
            {
                OriginalValueText.text = DisplayTextUtil.InsertComma(originalValue.ToString(), 0);
            }
        }
        if (null != BonusText)
        {
            // The bonus line is blanked when the beginner pack is active or there is no bonus, so
            // no "+0" appears.
            if (CashShopManager.Instance.IsBeginnerPackUsable || (bonusValue == 0))
            {
                BonusText.text = null;
            }
            else
            {
                BonusText.text = $"+{DisplayTextUtil.InsertComma(bonusValue.ToString(), 0)}";
            }
        }
        if (null != ValueText)
        {
            ValueText.text = DisplayTextUtil.InsertComma(finalValue.ToString(), 0);
        }
        if (null != vipMultiple)
        {
            vipMultiple.text = $"x{vipBenefit.benefit.buyCoin.ToString()}";
        }
        if (null != classText)
        {
            classText.text = $"<color=#FFC318FF>{DisplayTextUtil.GetGradeText(AccountManager.Instance.vipGrade)}</color>";
        }
        if (null != PointText)
        {
            PointText.text = $"{DisplayTextUtil.InsertComma(item.vipPoint.ToString(), 0)} <size=20>POINTS</size>";
        }
        if (null != PriceText)
        {
            PriceText.text = $"${item.price.ToString()}";
        }
        if (null != CoinText)
        {
            CoinText.text = DisplayTextUtil.InsertComma(coinValue.ToString(), 0);
        }


        if (null != PointGroup)
        {
            PointGroup.SetUiImageAndText(null, $"{DisplayTextUtil.InsertComma(item.vipPoint.ToString(), 0)}P", 7.0f);
        }
        if (null != PriceGroup)
        {
            PriceGroup.SetUiImageAndText(null, $"{item.price.ToString()}", 7.0f);
        }

        //이벤트 스티커 표시
        if (null != EventSticker)
        {
            // Sticker and event value appear only for a combined multiplier above 1, though the
            // sticker text is written even while hidden.
            EventSticker.SetActive(eventTotalMultiple > 1);
            if (null != EventStickerText)
                EventStickerText.text = $"{eventTotalMultiple.ToString()}";
        }
        
        if (null != EventValue)
        {
            EventValue.SetActive(eventTotalMultiple > 1);

            // Without the event value row, the original-value object sits 10 units below its Awake
            // height; with the row it returns to that height.
            if (!EventValue.activeSelf)
            {
                if (null != originVaule)
                {
                    var arf = originVaule.GetComponent<RectTransform>();
                    arf.anchoredPosition = new Vector2(arf.anchoredPosition.x, originValueY - 10);
                }
            }
            else
            {
                if (null != originVaule)
                {
                    var arf = originVaule.GetComponent<RectTransform>();
                    arf.anchoredPosition = new Vector2(arf.anchoredPosition.x, originValueY);
                }
            }
            
            if (null != EventValueText)
            {
                EventValueText.text = $"x{eventTotalMultiple.ToString()}";
            }
        }
    }
    /// <summary>
    /// Purchase ignores the click while an earlier purchase still holds its completion callback.
    /// </summary>
    public void BuyButtonClicked()
    {
        CashShopManager.Instance.Purchase(item, purchaseCallback);
    }
}
