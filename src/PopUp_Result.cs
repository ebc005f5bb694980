/*
 * Plays the slot win popup: ShowSlotResult stores a type and coin amount, and SetResultType, run
 * at once if the popup is active or else on enable, hides every part and shows the visuals mapped
 * to that type. The coin counter rolls from 0 to the amount and then calls CoinNumberChanged,
 * which schedules the auto-close and shows the close button one second later. The first background
 * click skips the count, and a later click closes once the close button is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Visuals and timings for one result type; coinDuration drives the count-up and closeDelay the
/// auto-close.
/// </summary>
[System.Serializable]
public class PopUp_Result_Display
{
    public GameObject background;
    public GameObject text;
    public GameObject effect;
    public AudioClip soundEffect;
    public float coinDuration;
    public float closeDelay;
}

public class PopUp_Result : PopUpCommon {
    //	Basic Parameter
    //			string	resultType	= 	freegame / bonusgame / normalwin / nicewin / jackpotwin / jackpotgame
    //			long	result	=	result coins
    public const string TYPE_FREEGAME = "freegame";
    public const string TYPE_BONUSGAME = "bonusgame";
    public const string TYPE_JACKPOTGAME = "jackpotgame";

    public const string TYPE_NORMALWIN = "normalwin";
    public const string TYPE_NICEWIN = "nicewin";
    public const string TYPE_BIGWIN = "bigwin";
    public const string TYPE_SUPERWIN = "superwin";
    public const string TYPE_MEGAWIN = "megawin";

    public const string TYPE_MINIJACKPOT = "mini";
    public const string TYPE_MINORJACKPOT = "minor";
    public const string TYPE_MAJORJACKPOT = "major";
    public const string TYPE_MEGAJACKPOT = "mega";

    public const string TYPE_JACKPOT = "jackpot";

	public const string TYPE_BELLJACKPOT_5 = "bell_5";
	public const string TYPE_BELLJACKPOT_6 = "bell_6";
	public const string TYPE_BELLJACKPOT_7 = "bell_7";
	public const string TYPE_BELLJACKPOT_8 = "bell_8";
	public const string TYPE_BELLJACKPOT_9 = "bell_9";

    [SerializeField]
    private Transform backgroundGroup;
    [SerializeField]
    private Transform textGroup;
    [SerializeField]
    private Transform effectGroup;

    [SerializeField]
    private PopUp_Result_Display freeGameParts;
    [SerializeField]
    private PopUp_Result_Display bonusGameParts;
    [SerializeField]
    private PopUp_Result_Display jackpotGameParts;

    [SerializeField]
    protected NumberSynchronizing CoinText;
    [SerializeField]
    protected Button closeButton;

    /// <summary>
    /// Only freegame, bonusgame and jackpotgame are mapped; any other type hides all parts and
    /// shows none.
    /// </summary>
    protected Dictionary<string, PopUp_Result_Display> displaySetting;
    protected PopUp_Result_Display currentDisplay;
    /// <summary>
    /// Counts background clicks since the last ShowSlotResult; 0 means the count-up can still be
    /// skipped.
    /// </summary>
    protected int ResultBgClickCount;
    protected long resultCoins;
    protected string resultType;

    protected UnityEngine.Events.UnityAction Updatelistener;

    #region MonoBehaviour
    void Awake()
    {
        displaySetting = new Dictionary<string, PopUp_Result_Display>();
        displaySetting.Add(TYPE_FREEGAME, freeGameParts);
        displaySetting.Add(TYPE_BONUSGAME, bonusGameParts);
        displaySetting.Add(TYPE_JACKPOTGAME, jackpotGameParts);
    }

    void OnEnable()
    {
        // Applies a result that was set while the object was inactive; ClosePopupCall clears
        // resultType so an old result is not replayed.
        if (!string.IsNullOrEmpty(resultType))
        {
            SetResultType(resultType);
        }
    }
    #endregion
    public virtual void ShowSlotResult(string type, long coins)
    {
        ResultBgClickCount = 0;
        resultCoins = coins;
        resultType = type;

        // When the object is inactive, OnEnable applies the stored type later.
        if (gameObject.activeSelf)
        {
            SetResultType(type);
        }
    }

    //	카운트가 숫자가 정확히 맞아 들어 갈 경우 불려지는 함수 
    public virtual void CoinNumberChanged(long coin)
    {
        // Runs once the counter reaches the target; when resultCoins is 0 it is called straight
        // from ShowParts.
        if (resultCoins <= coin)
        {
            // currentDisplay is null for unmapped types, so no auto-close is scheduled then.
            if (currentDisplay != null)
                StartAutoClose(currentDisplay.closeDelay, false);
            StartCoroutine(ActivateCloseButton());
        }
    }

    #region Show/Hide Part.
    private void HideAllParts()
    {
        foreach (Transform ctrl in backgroundGroup)
        {
            ctrl.gameObject.SetActive(false);
        }

        foreach (Transform ctrl in textGroup)
        {
            ctrl.gameObject.SetActive(false);
        }

        foreach (Transform ctrl in effectGroup)
        {
            ctrl.gameObject.SetActive(false);
        }
    }

    protected void ShowParts(PopUp_Result_Display parts)
    {
        if (parts.background != null)
            parts.background.SetActive(true);
        if (parts.text != null)
            parts.text.SetActive(true);
        if (parts.effect != null)
        {
            parts.effect.SetActive(true);
            PopUpEffect effect = parts.effect.GetComponent<PopUpEffect>();
            // Effect particles take the parent canvas's sorting order so they draw with this
            // popup.
            effect.particleOrder = transform.GetComponentInParent<Canvas>().sortingOrder;
        }
        if (parts.soundEffect != null)
        {
            SoundManager.Instance.PlayClip(parts.soundEffect, false);
        }

        if (resultCoins > 0)
        {
            // The counter resets to 0 so each count-up starts from zero.
            CoinText.ResetNumberText(0);
			//	모바일과 유니티 씬간의 버전이 달라 Action으로 캐스팅이 가능하지만 강제로 형변환
			CoinText.SetNumberText(resultCoins, parts.coinDuration, CoinNumberChanged);
        }
        else
        {
            CoinNumberChanged(0);
        }
    }
    #endregion

    //	결과에 따라서 화면 보이는 것을 다르게 설정
    protected virtual void SetResultType(string _type)
    {
        SoundManager.Instance.ClearMusic();

        HideAllParts();

        // TryGetValue sets currentDisplay to null when the type is not found.
        if (displaySetting.TryGetValue(_type, out currentDisplay))
        {
            ShowParts(currentDisplay);
        }

        // Hiding the button after ShowParts still works when the coins are 0, because
        // ActivateCloseButton waits a second before showing it.
        closeButton.gameObject.SetActive(false);
    }

    protected override void ClosePopupCall()
    {
        // Clearing resultType stops OnEnable from replaying this result the next time the popup is
        // activated.
        resultType = null;
    }

    public void AddUpdateListener(UnityEngine.Events.UnityAction _listener)
    {
        // Assignment replaces any earlier listener; it runs on the first background click.
        Updatelistener = _listener;
    }

    public void AddCloseListener(UnityEngine.Events.UnityAction _listener)
    {
        // Assignment replaces any earlier close listener.
        Closelistener = _listener;
    }

    public virtual void BgClick()
    {
        // The first click jumps the counter to the final amount and runs the same completion path
        // as a finished count-up.
        if (ResultBgClickCount == 0)
        {
            CoinText.ResetNumberText(resultCoins);
            CoinNumberChanged(resultCoins);

            if (Updatelistener != null)
                Updatelistener();

            ++ResultBgClickCount;
        }
        else
        {
            // Later clicks close only once the close button has appeared and is interactable.
            if (closeButton.gameObject.activeSelf && closeButton.interactable)
                ClosePopup();
        }
    }

    protected IEnumerator ActivateCloseButton()
    {
        // One second passes before the button appears, which also blocks closing by background
        // click.
        yield return new WaitForSeconds(1.0f);
        closeButton.gameObject.SetActive(true);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        // The counter is zeroed after closing so the next show starts from 0.
        CoinText.ResetNumberText(0);
    }
}
