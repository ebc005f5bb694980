/*
 * Shows the how-to-play image for a slot machine in a scroll view. Refresh picks the sprite for
 * the machine's type, sizes the image to it and then sets the scroll content height to match.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HowtoPlayPanel : MonoBehaviour
{
	[SerializeField] private GameObject payTable_Item;
	[SerializeField] private Sprite howtoPlay_BellClassic_Sprite;
	[SerializeField] private Sprite howtoPlay_GoldRush_Sprite;
	[SerializeField] private Sprite howtoPlay_GoldenBell_Sprite;
	[SerializeField] private Sprite howtoPlay_MagicShow_Sprite;
	[SerializeField] private Sprite howtoPlay_LuckyWheel_Sprite;
	[SerializeField] private Sprite howtoPlay_WildWest_Sprite;
	[SerializeField] private Sprite howtoPlay_TripleGold_Sprite;
	[SerializeField] private Sprite howtoPlay_WaltzinLove_Sprite;
	[SerializeField] private Sprite howtoPlay_LostTreasure_Sprite;
	[SerializeField] private Sprite howtoPlay_RoseFestival_Sprite;

    static Dictionary<string, int> op;
    
	public void Refresh(SlotMachine _slotMachine)
	{
		// Returns the item's parent to its origin before the new image is shown.
		payTable_Item.transform.parent.localPosition = Vector3.zero;

		// Found by path on each call, so this hierarchy must exist under the panel.
		Transform tf = this.transform.FindChild("HowtoPlayView/Viewport/Content");
		RectTransform contentRT = tf.GetComponent<RectTransform>();

		Image itemImg = payTable_Item.GetComponent<Image>();
		// Types without a case here keep the previously assigned sprite.
		switch (_slotMachine.type)
		{
		case "BellClassic":
			itemImg.sprite = howtoPlay_BellClassic_Sprite;
			break; 
		case "GoldRush":
			itemImg.sprite = howtoPlay_GoldRush_Sprite;
			break; 
		case "GoldenBell":
			itemImg.sprite = howtoPlay_GoldenBell_Sprite;
			break; 
		case "MagicShow":
			itemImg.sprite = howtoPlay_MagicShow_Sprite;
			break; 
		case "LuckyWheel":
			itemImg.sprite = howtoPlay_LuckyWheel_Sprite;
			break; 
		case "WildWest":
			itemImg.sprite = howtoPlay_WildWest_Sprite;
			break; 
		case "TripleGold":
			itemImg.sprite = howtoPlay_TripleGold_Sprite;
			break; 
		case "WaltzInLove":
			itemImg.sprite = howtoPlay_WaltzinLove_Sprite;
			break; 
		case "LostTreasure":
			itemImg.sprite = howtoPlay_LostTreasure_Sprite;
			break; 
		case "RoseFestival":
			itemImg.sprite = howtoPlay_RoseFestival_Sprite;
			break; 
		}
		itemImg.SetNativeSize();
		// Must follow SetNativeSize so the height read is that of the new sprite; only the height
		// changes and the content keeps its width.
		contentRT.sizeDelta = new Vector2(contentRT.sizeDelta.x , itemImg.GetPixelAdjustedRect().height);
	}

	void Start()
	{
	
	}
	
	void Update()
	{
	
	}	
}
