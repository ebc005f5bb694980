/*
 * Drives a row of child sprite lamps through looping on/off frame patterns. LampPattern is the
 * data: each inner bool array is one frame, and it also holds a fade time and a hold time per
 * frame. The state methods (OnWait, OnIdle, OnRespin, OnHit, OnJackpot) pick a PatternType by
 * lampType. The patternType setter then looks up the matching LampPattern and restarts the
 * PatternTest coroutine, which fades each lamp to alpha 0.5 or 0 on every frame. playSpeed divides
 * both times and is read on every frame, so changing it alone takes effect without a restart.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class LampPattern
{
    /// <summary>
    /// Frames of the pattern; each inner array gives on/off per lamp and repeats when it is shorter
    /// than the lamp count.
    /// </summary>
    public bool[][] pattern;
    /// <summary>
    /// Fade time of a lamp change, with delay below as the wait between frames, both in seconds
    /// before division by playSpeed.
    /// </summary>
    public float transitDuration;
    public float delay;

    public LampPattern(bool[][] _pattern, float _transitDuration, float _delay)
    {
        pattern = _pattern;
        transitDuration = _transitDuration;
        delay = _delay;
    }
}

public class SinglePatternLamp : MonoBehaviour
{
    public enum LampType
    {
        top,
        middle,
        bottom
    }

    public enum PatternType
    {
        AlwaysOff,
        AlwaysOn,
        BlinkCross,
        BlinkFast,
        BlinkSlow,
        Circuit,
        Twinkle
    }

    public LampType lampType;
    private PatternType _patternType;
    public PatternType patternType
    {
        get {return _patternType;}
        set
        {
            // Only a real change restarts the coroutine, so reassigning the current type keeps the
            // frame position. Since _patternType starts as AlwaysOff, assigning AlwaysOff first
            // starts no coroutine and the lamps keep their Awake state.
            if (_patternType != value)
            {
                _patternType = value;
                // patternTable is indexed by the enum value, so its entries must stay in the same
                // order as PatternType, from AlwaysOff at 0 to Twinkle at 6.
                patternData = patternTable[(int)_patternType];
                // Stopping the old coroutine first keeps two loops from driving the same lamps.
                if (patternController != null) { StopCoroutine(patternController); }
                patternController = StartCoroutine(PatternTest());
            }
        }
    }

    private SpriteRenderer[] lamps;
    private bool[] lampOn;

    private Coroutine patternController;

    /// <summary>
    /// Two frames that swap alternate lamps: with four lamps the rows give on,off,on,off and then
    /// off,on,off,on.
    /// </summary>
    private static LampPattern patternBlinkCross = new LampPattern(
        new bool[][] { new bool[] { true, false },
                        new bool[] { false, true }
        },
        0.06f, 0.12f);

    private static LampPattern patternTwinkle = new LampPattern(
        new bool[][] { new bool[] { true, false, false, false, false, false, false, false, false, false },
                            new bool[] { false, false, false, false, false, true, false, false, false, false },
                            new bool[] { false, false, false, false, false, false, false, false, true, false },
                            new bool[] { false, false, true, false, false, false, false, false, false, false }
        },
        0.6f, 1.2f);

    /// <summary>
    /// Ten lamps with a block of five lit that moves one place per frame, every 0.33 s at speed 1.
    /// </summary>
    private static LampPattern patternCircuit = new LampPattern(
        new bool[][] { new bool[] { true, true, true, true, true, false, false, false, false, false },
                        new bool[] { false, true, true, true, true, true, false, false, false, false },
                        new bool[] { false, false, true, true, true, true, true, false, false, false },
                        new bool[] { false, false, false, true, true, true, true, true, false, false },
                        new bool[] { false, false, false, false, true, true, true, true, true, false },
                        new bool[] { false, false, false, false, false, true, true, true, true, true },
                        new bool[] { true, false, false, false, false, false, true, true, true, true },
                        new bool[] { true, true, false, false, false, false, false, true, true, true },
                        new bool[] { true, true, true, false, false, false, false, false, true, true },
                        new bool[] { true, true, true, true, false, false, false, false, false, true }
        },
        0.33f, 0.33f);

    private static LampPattern patternBlinkFast = new LampPattern(
        new bool[][] { new bool[] { true },
                        new bool[] { false }
        },
        0.06f, 0.12f);

    private static LampPattern patternBlinkSlow = new LampPattern(
        new bool[][] { new bool[] { true },
                        new bool[] { false }
        },
        0.33f, 0.33f);

    /// <summary>
    /// float.MaxValue as the delay keeps the loop waiting after its single frame, so the lamps hold
    /// their state.
    /// </summary>
    private static LampPattern patternAlwaysOn = new LampPattern(
        new bool[][] { new bool[] { true }
        },
        0.33f, float.MaxValue);

    private static LampPattern patternAlwaysOff = new LampPattern(
        new bool[][] { new bool[] { false }
        },
        0.33f, float.MaxValue);

    private LampPattern[] patternTable = new LampPattern[]
    {
        patternAlwaysOff,
        patternAlwaysOn,
        patternBlinkCross,
        patternBlinkFast,
        patternBlinkSlow,
        patternCircuit,
        patternTwinkle
    };

    private LampPattern patternData = patternAlwaysOff;
    /// <summary>
    /// Divisor for the fade and frame times; 0.5 makes the pattern run at half speed. Only OnWait,
    /// OnHit and OnJackpot on the top lamp change it.
    /// </summary>
    private float playSpeed = 1.0f;

    private void Awake()
    {
        // Lamps are every SpriteRenderer under this object in hierarchy order, and that order is
        // how pattern columns map to lamps.
        lamps = transform.GetComponentsInChildren<SpriteRenderer>();
        lampOn = new bool[lamps.Length];

        for (int i = 0; i < lamps.Length; ++i)
        {
            // A zero-duration fade hides each lamp, so lampOn being false matches what is shown.
            lamps[i].DOFade(0.0f, 0.0f);
            lampOn[i] = false;
        }
    }

    private void Start()
    {
        // OnWait always sets Circuit or Twinkle, so a pattern coroutine is running after Start.
        OnWait();
    }

    public void OnWait()
    {

        switch (lampType)
        {
            case LampType.top:
                patternType = PatternType.Circuit;
                break;
            case LampType.middle:
                patternType = PatternType.Twinkle;
                break;
            case LampType.bottom:
                patternType = PatternType.Twinkle;
                break;
        }
        // Restores normal speed after a slowed OnHit.
        playSpeed = 1.0f;
    }

    public void OnIdle()
    {
        switch (lampType)
        {
            case LampType.top:
                patternType = PatternType.Circuit;
                break;
            case LampType.middle:
                patternType = PatternType.Twinkle;
                break;
            case LampType.bottom:
                patternType = PatternType.AlwaysOn;
                break;
        }
    }

    public void OnRespin()
    {
        switch (lampType)
        {
            case LampType.middle:
                patternType = PatternType.BlinkSlow;
                break;
        }
    }

    /// <summary>
    /// Only the middle lamp reacts. Level 0 halves the speed, level 1 restores it, and any other
    /// level leaves playSpeed as it was.
    /// </summary>
    public void OnHit(int level = 0)
    {
        if (lampType == LampType.middle)
        {
            patternType = PatternType.BlinkCross;

            switch (level)
            {
                // At level 0, BlinkCross fades in 0.06 / 0.5 = 0.12 s and changes frame every 0.12
                // / 0.5 = 0.24 s.
                case 0: playSpeed = 0.5f; break;
                case 1: playSpeed = 1.0f; break;
            }
        }
    }

    public void OnJackpot()
    {
        switch (lampType)
        {
            case LampType.top:
                patternType = PatternType.BlinkCross;
                playSpeed = 1.0f;
                break;
            case LampType.middle:
                patternType = PatternType.BlinkFast;
                break;
        }
    }

    private IEnumerator PatternTest()
    {
        // Random.Range with ints excludes the upper bound, so the start frame is from 0 to
        // Length-2; patterns with one or two frames always start at frame 0.
        int patternSetIndex = Random.Range(0, patternData.pattern.Length - 1);

        while (true)
        {
            if(patternSetIndex >= patternData.pattern.Length)
            {
                patternSetIndex = 0;
            }


            bool[] patterns = patternData.pattern[patternSetIndex];
            int patternIndex = 0;

            for (int lampIndex = 0; lampIndex < lamps.Length; ++lampIndex)
            {
                if (patterns[patternIndex] == true)
                {
                    // Tween only when the state changes, so a lamp that is already on or off is
                    // not faded again on each frame.
                    if (lampOn[lampIndex] == false)
                    {
                        // Kill the running fade before starting the opposite one, so two tweens
                        // never drive the same alpha.
                        lamps[lampIndex].DOKill(false);
                        lamps[lampIndex].DOFade(0.5f, (patternData.transitDuration / playSpeed)).SetEase(Ease.InQuad);
                        lampOn[lampIndex] = true;
                    }
                }
                else
                {
                    if (lampOn[lampIndex] == true)
                    {
                        lamps[lampIndex].DOKill(false);
                        lamps[lampIndex].DOFade(0.0f, (patternData.transitDuration / playSpeed)).SetEase(Ease.InQuad);
                        lampOn[lampIndex] = false;
                    }
                }

                // Wrapping the column lets a one-entry frame such as BlinkFast apply to every
                // lamp; a frame longer than the lamp count uses only its first entries.
                patternIndex = (patternIndex + 1) % patterns.Length;
            }

            // Advance to the next frame, wrapping to 0 after the last.
            patternSetIndex = (patternSetIndex + 1) % patternData.pattern.Length;

            // The wait is scaled by playSpeed on each frame, so a speed change applies from the
            // next frame.
            yield return new WaitForSeconds( patternData.delay / playSpeed);
        }
    }
}
