/*
 * Shows a fixed number on a badge and swaps its sprite to ChangeSprite once a given count reaches
 * that number.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusNumberObj : MonoBehaviour
{
	[SerializeField]
	private Image BodyImage;
	[SerializeField]
	private Sprite OriginalSprite;
	[SerializeField]
	private Sprite ChangeSprite;
	[SerializeField]
	private Text NumberText;
	[SerializeField]
	private int Number;

	private void OnEnable()
	{
		NumberText.text = Number.ToString ();
	}

	public void CheckNumber(int _num)
	{
		// Example: with Number 3, CheckNumber(3) or CheckNumber(5) shows ChangeSprite, and
		// CheckNumber(2) shows OriginalSprite.
		if (_num >= Number)
		{
			BodyImage.sprite = ChangeSprite;
		}
		else
		{
			BodyImage.sprite = OriginalSprite;
		}
	}
}
