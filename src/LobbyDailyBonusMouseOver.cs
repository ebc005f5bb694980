/*
 * Hover and press animation for the daily bonus; pressing uses LobbyMouseOver's behaviour
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LobbyDailyBonusMouseOver : LobbyMouseOver
{
	[SerializeField] Image wheel;
	[SerializeField] Image panel;
	[SerializeField] Image title;

	public override void OnPointerDown(PointerEventData data)
	{
		base.OnPointerDown(data);
	}
}
