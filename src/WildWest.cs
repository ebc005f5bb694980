/*
 * Slot scene that adds a roaming wild column and a theme swap to the base GameScene during free
 * games. GlobalShadeInDark and OnEndFreeGame switch between two background and skin objects and
 * toggle the hit light. On each free spin, OnSpinSuccess finds a reel filled with wild symbols,
 * records it in wildColumnIndex and slides the Spine column there; CheckFeverReel then excludes
 * that reel, and EndSpin plays the column's symbol-off or show animation. Every override calls its
 * base method, either before or after its own steps.
 */
using DG.Tweening;
using Spine;
using UnityEngine;

public class WildWest : GameScene {
    [SerializeField]
    private GameObject[] backGround;
    [SerializeField]
    private GameObject[] Skins;
    [SerializeField]
    private Animator Slot_Hit_Light;
    [SerializeField]
    private Animator FreeSpinWheel;
    [SerializeField]
    private float customFreeSpinDuration = 1f;

    [SerializeField]
    private Spine.Unity.SkeletonAnimation wildColumnAnimation;
    /// <summary>
    /// Reel holding the wild column during free games; it persists across spins so a reel that
    /// stops being wild can be restored.
    /// </summary>
    private int wildColumnIndex = 0;

    private const string WILD_COLUMN_SHOW = "wildwest_wild_fadein";
    private const string WILD_COLUMN_HIDE = "wildwest_wild_fadeout";
    private const string WILD_COLUMN_MOVE = "wildwest_wild_move";
    private const string WILD_COLUMN_SHOW_SYM = "wildwest_wild_symbolon";
    private const string WILD_COLUMN_HIDE_SYM = "wildwest_wild_symboloff";

    protected override void OnStart()
    {
        base.OnStart();
        hitSymbolForwardOffset = 2.0f;
    }

    protected override void OnFreeGame()
    {
        base.OnFreeGame();

        // Turning the object off and on restarts the wheel Animator from its default state.
        FreeSpinWheel.gameObject.SetActive(false);
        FreeSpinWheel.gameObject.SetActive(true);

        if (wildColumnAnimation.isActiveAndEnabled)
        {
            ShowWildColumnSymbols(true);
        }
    }

    protected override void OnSpinSuccess()
    {
        // Scans reels left to right; a reel counts as wild only when every row symbol is wild, and
        // if several are, the last one wins.
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            bool isWildColumn = false;
            int prevWildColumnIndex = wildColumnIndex;
            
            for (int i = 0; i < slotMachine.totalReel; i++)
            {
                isWildColumn = true;

                for (int j = 0; j < slotMachine.totalLine[i]; j++)
                {
                    if (!SlotMachineInfo.Symbol.Symbol.IsWildSymbol(slotMachine.ReelSymbol(j, i)))
                    {
                        isWildColumn = false;
                        break;
                    }
                }

                if (isWildColumn)
                {
                    wildColumnIndex = i;

                    if (wildColumnAnimation.isActiveAndEnabled)
                    {
                        MoveWildColumnTo(i);
                    }
                }
                else if (prevWildColumnIndex == i)
                {
                    // Restore the symbol of the wild column
                    reelLines[i].SetSymbolSheet(slotMachine.virtualReels[reelType][i].reel, slotMachine.virtualReels[reelType][i].spin);
                }
            }
        }

        base.OnSpinSuccess();
    }

    protected override bool[] CheckFeverReel() {
        bool[] reels = base.CheckFeverReel();

        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            // The wild column reel is never a fever reel in free games; because wildColumnIndex
            // starts at 0, reel 0 is excluded until a wild column is found.
            reels[wildColumnIndex] = false;
        }

        return reels;
    }

    protected override System.Collections.IEnumerator EndSpin()
    {
        if (gameState == GAME_STATE.ST_GAME_FREE)
        {
            // Restarts the wheel's End state from its first frame.
            FreeSpinWheel.Play("End", -1, 0f);

            if (wildColumnAnimation.isActiveAndEnabled)
            {
                ShowWildColumnSymbols(false);
            }
            else
            {
                // With the Spine column inactive, the end of the spin shows it over the wild reel
                // with the fade-in.
                ShowWildColumn(true);
            }
        }

        return base.EndSpin();
    }

    protected override System.Collections.IEnumerator ShowOverallHitEffect()
    {
        if(slotMachine.hasHitInfo && gameState == GAME_STATE.ST_GAME_FREE)            
        {
            Slot_Hit_Light.Play("hit", -1, 0f);
        }

        return base.ShowOverallHitEffect();
    }

    protected override void StartFreeGame()
    {
        // The hit-light stop and the custom spin duration apply only while reels are in the WAIT
        // state.
        if (reelState.State == ReelState.STATE.WAIT)
        {
            if (slotMachine.hasHitInfo)
            {
                Slot_Hit_Light.Play("stop", -1, 0f);
            }

            spinDuration = customFreeSpinDuration;
        }

        base.StartFreeGame();
    }

    protected override void GlobalShadeInDark()
    {
        base.GlobalShadeInDark();

        // Index 0 is shown outside free games and index 1 during the dark shade, so both arrays
        // need at least two entries.
        backGround[0].SetActive(false);
        backGround[1].SetActive(true);
        Skins[0].SetActive(false);
        Skins[1].SetActive(true);

        Slot_Hit_Light.gameObject.SetActive(true);
    }

    protected override void OnEndFreeGame()
    {
        base.OnEndFreeGame();

        backGround[0].SetActive(true);
        backGround[1].SetActive(false);
        Skins[0].SetActive(true);
        Skins[1].SetActive(false);

        Slot_Hit_Light.gameObject.SetActive(false);
        Slot_Hit_Light.Play("stop", -1, 0f);

        ShowWildColumn(false);
        // Puts back the normal duration that customFreeSpinDuration replaced.
        spinDuration = SpinDuration;
    }

    private void ShowWildColumn(bool show)
    {
        // The show and hide animations play once.
        wildColumnAnimation.loop = false;

        if (show)
        {
            wildColumnAnimation.transform.position = reelLines[wildColumnIndex].transform.position;
            wildColumnAnimation.gameObject.SetActive(true);

            wildColumnAnimation.AnimationName = WILD_COLUMN_SHOW;
        }
        else
        {
            // Hooks the fade-out entry's completion so the column is hidden once the fade-out ends;
            // the fade-out is started first so track 0 holds its entry.
            wildColumnAnimation.AnimationName = WILD_COLUMN_HIDE;
            wildColumnAnimation.state.GetCurrent(0).Complete += OnWildColumnHidden;
        }
    }

    private void ShowWildColumnSymbols(bool show)
    {
        wildColumnAnimation.loop = true;
        wildColumnAnimation.AnimationName = show ? WILD_COLUMN_SHOW_SYM : WILD_COLUMN_HIDE_SYM;
    }

    private void MoveWildColumnTo(int destColumn)
    {
        wildColumnAnimation.loop = false;
        wildColumnAnimation.AnimationName = WILD_COLUMN_MOVE;

        // Moves to wildColumnIndex, which OnSpinSuccess sets to destColumn just before, over 0.65
        // s after a 0.1 s delay.
        wildColumnAnimation.transform.DOMove(reelLines[wildColumnIndex].transform.position, 0.65f).SetDelay(0.1f);
    }

    private void OnWildColumnHidden(TrackEntry trackEntry)
    {
        // Unsubscribing first makes the handler run only once per hide.
        trackEntry.Complete -= OnWildColumnHidden;

        wildColumnAnimation.gameObject.SetActive(false);
    }
}
