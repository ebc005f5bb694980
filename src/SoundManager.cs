/*
 * A lazily created sound mixer that survives scene loads, with 16 AudioSource channels on one
 * GameObject. Each channel has a volume ramp from oldVolume to newVolume, starting at
 * transitionStart and lasting transitionTime. Update applies the ramp every frame and stops
 * channels that have faded to zero. Music may only use channel 15, which ignores listener volume,
 * so muting effects through AudioListener leaves music audible. customPlaying marks retained
 * channels so that PlayClip will not reuse them. The Instance getter builds the object and applies
 * the account's music and effect settings.
 */
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour
{
    private const  float         musicTransitionTime = 5.0f;
    /// <summary>
    /// Target volume for the music channel.
    /// </summary>
    private const  float         musicVolumnMax      = 0.4f;
    /// <summary>
    /// Bit 15 alone (32768), so the mask overload of PlayClip can only pick channel 15.
    /// </summary>
    private const  int			    musicMask           = 0x01 << 15;
    private const  int			    soundMask           = 0x7fff;

    private SoundManager() { }
    
    private static GameObject            sGameObj   = null;
    
    private AudioClip                   musicSource    = null;
    private int                         musicChan      = -1;
    private int                         musicChoice    = (int)(UnityEngine.Random.value * (float)int.MaxValue);
    private AudioSource[]               sources        = null;
    private float[]                     oldVolume      = null;
    private float[]                     newVolume      = null;
    private float[]                     transitionStart= null;
    private float[]                     transitionTime = null;
    private bool[]                      customPlaying  = null;
    private Transform                   cam            = null;
    
    public static SoundManager		Instance
    {
        get
        {
            // AddComponent runs Awake at once, and Awake relies on sGameObj already being set. The
            // account settings then override the PlayerPrefs values that Awake read.
            if ( sGameObj == null )
            {
                sGameObj = new GameObject();
                sGameObj.name = "SoundManager";
            
                SoundManager inst = (SoundManager)sGameObj.AddComponent( typeof( SoundManager ) );

                if( AccountManager.Instance.IsBgOn == true )
                {
                    inst.OnMusic();
                }
                else
                {
                    inst.OffMusic();
                }

                if( AccountManager.Instance.IsEffectSoundOn == true )
                {
                    inst.OnSound();
                }
                else
                {
                    inst.OffSound();
                }
            
                return inst;
            }
            return (SoundManager)sGameObj.GetComponent( typeof( SoundManager ) );
        }
    }
    
    public static bool      IsAlive  {   get { return  sGameObj != null; } }
    
    public void        SetVolume( int i, float newVol )
    {
        // Setting old and new to the same value makes Update's lerp hold that volume.
        oldVolume[i] = newVol;
        newVolume[i] = newVol;
        sources[i].volume = newVol;
    }
    public void        SetVolume( int i, float newVol, float time )
    {
        // Ramps from the current volume. Example: volume 0.4 and SetVolume(i, 0, 1) at t=10 gives
        // 0.2 at t=10.5, and 0 at t=11, when Update stops the channel.
        oldVolume[i] = sources[i].volume;
        newVolume[i] = newVol;
        transitionStart[i] = Time.time;
        transitionTime[i]  = time;
    }
    public void SetVolume( AudioClip c, float newVol )
    {
        for ( int i = 0; i < sources.Length; i++ )
        {
            AudioSource source = sources[i];
            if ( source.clip == c )
            {
                oldVolume[i] = newVol;
                newVolume[i] = newVol;
                source.volume = newVol;
            }
        }
    }
    public void SetVolume( AudioClip c, float newVol, float time )
    {
        for ( int i = 0; i < sources.Length; i++ )
        {
            AudioSource source = sources[i];
            if ( source.clip == c )
            {
                oldVolume[i] = source.volume;
                newVolume[i] = newVol;
                transitionStart[i] = Time.time;
                transitionTime[i]  = time;
            }
        }
    }
     
    public int			PlayClip( AudioClip c, bool loop, float vol = 1.0f, bool retain = false )
    {
        // With effects off, only the remembered music clip may play.
        if ( ( !soundOn && c != musicSource ) )
            return -1;

        for ( int i = 0; i < sources.Length; i++ )
        {
            AudioSource src = sources[i];
            // Takes the first idle, unretained channel and matches its pitch to timeScale. Returns
            // the channel, or -1 when all channels are busy. A retained channel stays reserved
            // until StopClip, StopChannel or a scene load.
            if ( !src.isPlaying && !customPlaying[i] )
            {
                src.pitch = Time.timeScale;
                src.clip  = c;
                src.loop  = loop;
                src.Play();
                SetVolume( i, vol );
                if ( retain ) customPlaying[ i ] = true;
                return i;
            }
        }

        return -1;
    }

    public int			PlayClip( AudioClip c, int mask, bool loop )
    {
        if ( ( !soundOn && c != musicSource ) )
            return -1;

        for ( int i = 0; i < sources.Length; i++ )
        {
            // Example: with musicMask, only i = 15 passes the bit test.
            if ( ( ( mask & ( 0x01 << i ) ) > 0 ) && !sources[i].isPlaying && !customPlaying[i] )
            {
                sources[i].clip = c;
                sources[i].loop = loop;
                sources[i].Play();
                SetVolume( i, 1.0f );
                return i;
            }
        }
        
        return -1;
    }

    public void			StopClip( AudioClip c )
    {
        for ( int i = 0; i < sources.Length; i++ )
        {
            AudioSource source = sources[i];
            if ( source.clip == c )
            {
                if ( source.isPlaying )
                {
                    source.Stop();
                }
                // The retained flag is cleared even when the channel is no longer playing.
                customPlaying[ i ] = false;
            }
        }
    }
    public void			StopClip( AudioClip c, float duration )
    {
        for ( int i = 0; i < sources.Length; i++ )
        {
            AudioSource source = sources[i];
            if ( source.clip == c )
            {
                if ( source.isPlaying )
                {
                    // The channel keeps playing until Update sees it reach zero volume.
                    SetVolume( i, 0.0f, duration );
                }
                customPlaying[ i ] = false;
            }
        }
    }

    public void PlayChannel( int i )
    {
        sources[i].Play();
    }

    public void StopChannel( int i )
    {
        sources[i].Stop();
        customPlaying[ i ] = false;
    }
    
    public void			PlayMusic( AudioClip c )
    {
        // The clip is remembered even when music is off, so OnMusic can start it later.
        musicSource = c;
        if ( !musicOn ) return;
        int chan = musicChan;
        if ( chan >= 0 )
        {
            if ( sources[ chan ].clip == c )
            {
                // Same clip already on the channel: it ramps back up to 0.4 over the time since
                // that channel's last ramp began, instead of restarting.
                float delta = Time.time - transitionStart[ chan ];
                SetVolume( chan, musicVolumnMax, delta );
                return;
            }
            ClearMusic();
        }
        musicChan = PlayClip( c, musicMask, true );
        // If channel 15 is busy, musicChan is -1 and no volume is set.
        if ( musicChan >= 0 )
            SetVolume(musicChan, musicVolumnMax);
    }

    public void         StopMusic( float duration = 5.0f )
    {
        int chan = musicChan;
        if ( chan >= 0 )
        {
            // musicChan stays set until Update stops the faded channel and resets it to -1.
            SetVolume( chan, 0.0f, duration );
        }
    }

    public void         ClearMusic()
    {
        // Forgetting the source means a later OnMusic has no track to resume.
        musicSource = null;
        if ( musicChan >= 0 )
        {
            sources[musicChan].Stop();
            musicChan = -1;
        }
    }
    
    public bool         musicOn
    {
        get; private set;
    }
    
    public bool         soundOn
    {
        get; private set;
    }

    void        OnLevelWasLoaded( int level )
    {
        // Looping channels, music among them, keep playing across scenes; one-shots stop, and
        // every retained flag is cleared.
        cam = GameObject.FindGameObjectWithTag( "MainCamera" ).transform;

        for ( int i = 0; i < sources.Length; i++ )
        {
            if ( !sources[i].loop )
            {
                sources[i].Stop();
            }
            customPlaying[ i ] = false;
        }
    }
    
    void        Awake()
    {
        musicOn = PopUp_Setting.IntToBool( PlayerPrefs.GetInt( "BgSound" ) );
        soundOn = PopUp_Setting.IntToBool( PlayerPrefs.GetInt( "EffectSound" ) );

        DontDestroyOnLoad( sGameObj );

        sources = new AudioSource[ 16 ];
        for ( int i = 0; i < sources.Length; i++ )
        {
            sources[ i ] = (AudioSource)sGameObj.AddComponent( typeof( AudioSource ) );
        }
        // Exempt from AudioListener.volume, which is what OffSound sets to zero.
        sources[15].ignoreListenerVolume = true;

        cam = GameObject.FindGameObjectWithTag( "MainCamera" ).transform;
        // Update keeps the mixer at the camera's position every frame.
        transform.position = cam.position;

        oldVolume = new float[sources.Length];
        newVolume = new float[sources.Length];
        transitionStart = new float[sources.Length];
        transitionTime = new float[sources.Length];
        customPlaying = new bool[sources.Length];

        for ( int i = 0; i < sources.Length; i++ )
        {
            oldVolume[i] = 1.0f;
            newVolume[i] = 1.0f;
            transitionStart[i] = 0.0f;
            // The tiny duration makes the first lerp fraction huge; it is clamped to 1, so each
            // channel starts at full volume without dividing by zero.
            transitionTime[i]  = 0.00001f;
            customPlaying[ i ] = false;
        }
    }

    void        Update()
    {
        transform.position = cam.position;

        for ( int i = 0; i < sources.Length; i++ )
        {
            sources[i].volume = Mathf.Lerp( oldVolume[i], newVolume[i], Mathf.Min( 1.0f, ( Time.time - transitionStart[i] ) / transitionTime[i] ) );

            // Frees a fully faded channel, including the music channel, for reuse.
            if ( newVolume[i] <= 0.0f && sources[i].volume <= 0.0f && sources[i].isPlaying )
            {
                sources[i].Stop();

                if ( i == musicChan )
                {
                    musicChan = -1;
                }
            }
        }
    }
    
    public void OffMusic()
    {
        musicOn = false;
        // A near-instant fade, so the music channel stops on the next Update.
        StopMusic( 0.00001f );
    }
    
    public void OnMusic()
    {
        musicOn = true;
        PlayMusic( musicSource );
    }

    public void OffSound()
    {
        soundOn = false;
        // Only the listener is muted; channel 15 and its music keep playing.
        AudioListener.volume = 0.0f;
    }

    public void OnSound()
    {
        soundOn = true;
        AudioListener.volume = 1.0f;
    }
}
