/*
 * Plays Animator states named in the inspector on pointer enter, exit and down, each from its
 * start; a missing animator or an empty name skips the play. The handlers are virtual so
 * subclasses can extend them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LobbyMouseOver : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler
{
	[SerializeField] Animator mouseOverAnimator;

	public string mouseOverAniName;
	public string mouseIdleAniName;
	public string mouseDownAniName;

	public virtual void OnPointerEnter(PointerEventData data)
	{
		if(mouseOverAnimator != null)
		{
			if(mouseOverAniName != string.Empty)
			{
				mouseOverAnimator.Play(mouseOverAniName, -1, 0f);
			}
		}
	}

	public virtual void OnPointerExit(PointerEventData data)
	{
		if (mouseOverAnimator != null)
		{
			if (mouseIdleAniName != string.Empty)
			{
				mouseOverAnimator.Play(mouseIdleAniName, -1, 0f);
			}
		}
	}

	public virtual void OnPointerDown(PointerEventData data)
	{
		if (mouseOverAnimator != null)
		{
			if (mouseDownAniName != string.Empty)
			{
				mouseOverAnimator.Play(mouseDownAniName, -1, 0f);
			}
		}
	}

	/// <summary>
	/// Does nothing here, unlike the banner version.
	/// </summary>
	public void EnterAniEndCall()
	{
	}
}
