/*
 * A static front end over SoundManager that plays effects indexed by FX_ID and reel-stop clips
 * chosen by reel style and reel count. Awake stores the instance and keeps it across scene loads;
 * the static methods read _instance, so a SoundHelper must have woken before they are called.
 */
using UnityEngine;

public class SoundHelper : MonoBehaviour
{
    /// <summary>
    /// Each value is cast to int and used as an index into soundEffectClip, so the clips must be in
    /// this order. SOUND_EFFECT_SIZE equals 20, the number of IDs before it.
    /// </summary>
    public enum FX_ID
    {
        PAGE_MOVE,
        COIN_UP,
        BONUS_FX,
        FREESPIN_FX,
        JACKPOT_FX,
        FEVER_FX,
        COIN_MOVE,
        COIN_SET,
        
        WHEEL_SPIN,

        TAB_CLICK,           
        BUTTON_OVER,
        SPIN_CLICK,
        MENU_CLICK,
        BET_PLUS,
        BET_MINUS,
        BET_MAX,
        SLOT_OVER,
        SLOT_CLICK,
        WIN_COIN,
            
        STOP_REEL,
        SOUND_EFFECT_SIZE,
    }
    
	public AudioClip[]	soundEffectClip;
    public AudioClip[]  stopClassic3Clip;
    public AudioClip[]  stopClassic5Clip;
    public AudioClip[]  stopVideo3Clip;
    public AudioClip[]  stopVideo5Clip;

    public static  SoundHelper _instance;
  
    void		Awake()
    {
        _instance = this;
        DontDestroyOnLoad( gameObject );
    }

	/// <summary>
	/// Returns the clip so the caller can pass it to StopEffect later; returns null when sound is
	/// off.
	/// </summary>
	public static AudioClip PlayEffect( FX_ID id, bool loop = false, float vol = 1.0f )
    {
        if ( SoundManager.Instance.soundOn == false )
            return null;
		
		AudioClip clip = _instance.soundEffectClip[ (int)id ];
		
		SoundManager.Instance.PlayClip( clip, loop, vol );
		
		return clip;
    }

    public static void StopEffect( AudioClip clip )
    {
		// Checking IsAlive first means a stop request does not create a SoundManager.
		if ( SoundManager.IsAlive )
			SoundManager.Instance.StopClip( clip );
    }
    
	/// <summary>
	/// index picks the reel's own clip. Only counts of 3 or 5 play anything; other counts stay
	/// silent. Clips play at half volume.
	/// </summary>
	public static void PlayReelStopEffect( int index, int count, bool isClassic )
    {
        if ( SoundManager.Instance.soundOn == false )
            return;
		
		AudioClip clip = null;
        if ( isClassic )
        {
            if ( count == 5 )
            {
                clip = _instance.stopClassic5Clip[index];
            }
            else if ( count == 3 )
            {
                clip = _instance.stopClassic3Clip[index];
            }
        }
        else
        {
            if ( count == 5 )
            {
                clip = _instance.stopVideo5Clip[index];
            }
            else if ( count == 3 )
            {
                clip = _instance.stopVideo3Clip[index];
            }
        }
        if ( clip != null )
        {
            SoundManager.Instance.PlayClip( clip, false, 0.5f );
        }
    }
}
