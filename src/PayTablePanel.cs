/*
 * Shows the pay table picture for one slot machine inside a scroll view. Refresh picks a sprite by
 * matching the machine's type string and sizes the image to that sprite. It then sets the scroll
 * content height to the image height, so the whole table can be scrolled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 심볼 페이테이블 표시 UI 
/// </summary>
public class PayTablePanel : MonoBehaviour
{
    #region 멤버변수

    [SerializeField]
    private GameObject payTable_Item;

    [SerializeField]
    private Sprite payTable_BellClassic_Sprite;

    [SerializeField]
    private Sprite payTable_GoldRush_Sprite;

    [SerializeField]
    private Sprite payTable_GoldenBell_Sprite;

    [SerializeField]
    private Sprite payTable_MagicShow_Sprite;

    [SerializeField]
    private Sprite payTable_LuckyWheel_Sprite;

    [SerializeField]
    private Sprite payTable_WildWest_Sprite;

    [SerializeField]
    private Sprite payTable_TripleGold_Sprite;

    [SerializeField]
    private Sprite payTable_WaltzinLove_Sprite;

    [SerializeField]
    private Sprite payTable_LostTreasure_Sprite;

    [SerializeField]
    private Sprite payTable_RoseFestival_Sprite;

    #endregion

    #region 프로퍼티
    #endregion

    #region 델리게이트
    #endregion

    #region 메서드

    public void Refresh(SlotMachine _slotMachine)
    {
        RectTransform viewGroup = transform.FindChild("PayTableView/Viewport/Content").GetComponent<RectTransform>();
        Image payTableImage = payTable_Item.GetComponent<Image>();

		string slotMachineType = _slotMachine.type;
		// Type strings must match exactly, including case, as in "WaltzInLove". An unmatched type
		// leaves whatever sprite the image already had.
		switch(slotMachineType) {
		case "BellClassic":
			payTableImage.sprite = payTable_BellClassic_Sprite;
			break;
		case "GoldRush":
			payTableImage.sprite = payTable_GoldRush_Sprite;
			break;	
		case "GoldenBell":
			payTableImage.sprite = payTable_GoldenBell_Sprite;
			break;	
		case "MagicShow":
			payTableImage.sprite = payTable_MagicShow_Sprite;
			break;	
		case "LuckyWheel":
			payTableImage.sprite = payTable_LuckyWheel_Sprite;
			break;	
		case "WildWest":
			payTableImage.sprite = payTable_WildWest_Sprite;
			break;	
		case "TripleGold":
			payTableImage.sprite = payTable_TripleGold_Sprite;
			break;	
		case "WaltzInLove":
			payTableImage.sprite = payTable_WaltzinLove_Sprite;
			break;
		case "LostTreasure":
			payTableImage.sprite = payTable_LostTreasure_Sprite;
			break;	
		case "RoseFestival":
			payTableImage.sprite = payTable_RoseFestival_Sprite;
			break;	

		}
		
		
		

        // This is applied first so that the rect read on the next step reflects the new sprite
        // rather than the previous one.
        payTableImage.SetNativeSize();
        
		// Only the content height changes and the width keeps its current value, so the scroll
		// range equals the height of the table image.
		viewGroup.sizeDelta = new Vector2(viewGroup.sizeDelta.x, payTableImage.GetPixelAdjustedRect().height);

    }
    
    #endregion

    #region 유니티
    void Start()
    {
    }

    void Update()
    {
    }
    #endregion
}
