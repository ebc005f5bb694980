/*
 * Handles one lobby machine button. CheckSlotLevel sets the lock, level and development flags, and
 * the pointer handlers use them to decide on hover sound, animations and starting the machine. A
 * click notifies clickListener first and then asks SceneLoader to select the machine by id.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoomButton : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerExitHandler
{
	public string id;
    public DelegateFunction clickListener;

	public delegate void DelegateFunction(object target);
	
	[SerializeField] Animator ButtonAnimator;
	[SerializeField] GameObject LockImage;

	[SerializeField] Text limitLevel;
	[SerializeField] Image backgroundImage;
	[SerializeField] Sprite lowVersionBackground;

	[SerializeField] bool IsIdleAni; 
	
	public bool IsLock
	{
		get;
		set;
	}

	public bool IsDevelop
	{
		get;
		set;
	}

	public bool IsLevelLimit
	{
		get;
		set;
	}

	/// <summary>
	/// Open-to-all overrides the level check; otherwise the button locks and shows the required
	/// level when that level exceeds the player's. A negative level, as used for filler buttons,
	/// unlocks without touching IsLevelLimit.
	/// </summary>
	public void CheckSlotLevel( int _lv , bool _develop , bool _openToAll , bool _lowVersion )
	{
		this.IsDevelop	= _develop;

		if(_openToAll)
		{
			this.IsLock = false;
			LockImage.SetActive(false);
		}else{
			if(_lv > SingletonPattern.Singleton<AccountManager>.Instance.level)
			{
				LockImage.SetActive(true);
				this.IsLock = true;
				IsLevelLimit = true;
				limitLevel.text = _lv.ToString();
			}else
			{
				if( _lv < 0 )
				{
					this.IsLock = false;
					LockImage.SetActive(false);
				}
				else
				{
					this.IsLock = false;
					IsLevelLimit = false;
					LockImage.SetActive(false);
				}
			}
		}

		if( _lowVersion == true && backgroundImage != null )
			backgroundImage.sprite = lowVersionBackground;
	}
	
	public void OnPointerClick( PointerEventData data )
	{
		if(this.IsDevelop == true) // -> IsDevelop 항목은, isLock 항목과 별개로 isDevelop항목은 슬롯머신 추가 phase를 지칭함.
		{
            SoundHelper.PlayEffect(SoundHelper.FX_ID.SLOT_CLICK, false, 1f);

            if (clickListener != null)
            {
                clickListener(this);
            }
            SingletonPattern.Singleton<SceneLoader>.Instance.SelectSlotMachineWithID(this.id);
        }
	}
	
	public void OnPointerEnter( PointerEventData data )
	{
		// By operator precedence this returns when IsDevelop is false (a machine in development)
		// or when the button is locked but not level-limited; level-locked buttons still get the
		// hover effect.
		if( IsLock == true && IsLevelLimit == false || IsDevelop == false)
			return;

		SoundHelper.PlayEffect(  SoundHelper.FX_ID.SLOT_OVER , false , 1f);

		if(ButtonAnimator != null)
		{
			ButtonAnimator.Play("UILobby_Over_02" , -1 , 0f);
		}
	}
	
	public void OnPointerExit( PointerEventData data )
	{
		if(IsLock==true && IsLevelLimit == false || IsDevelop == false)
			return;

		if(ButtonAnimator != null)
		{
			ButtonAnimator.Play("UILobby_idle_02" , -1 , 0f);
		}
	}



	public void EnterAniEndCall()
	{
		// The loop animation plays only when IsIdleAni is enabled in the inspector.
		if( IsIdleAni == false )
			return;

		if(ButtonAnimator != null)
		{
			ButtonAnimator.Play("UILobby_Over_Lw_Loop" , -1 , 0f);
		}

	}
}
