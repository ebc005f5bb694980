/*
 * Animates three jackpot map tiles from the screen positions of the trigger symbols back to their
 * rest layout. Awake records each tile's rest local position and scale, the root's world position
 * and scale, and freezes the child Animator. Play shrinks the tiles and moves each onto a symbol
 * position. It then runs two coroutines: MatchMap tweens the tiles home one after another, and
 * ZoomInAniMap lets the Animator run for a fixed window.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class THJackpotController : MonoBehaviour
{
#pragma warning disable
    private const int mapTileCount = 3;
    /// <summary>
    /// 0.167 s before the Animator starts, 6 s of running, and 0.33 s per tile move.
    /// </summary>
    private const float animationDelay = 167e-3f;
    private const float animationDuration = 6.0f;
    private const float tileMoveDuration = 330e-3f;

    private Transform[] jackpotMap;
    private Vector3[] jackpotPosition;
    private Vector3[] jackpotScale;

    /// <summary>
    /// Captured once in Awake; Play converts world positions with these, so the conversion assumes
    /// the root has not moved or been rescaled since.
    /// </summary>
    private Vector3 rootPosition;
    private Vector3 rootScale;

    private new Animator animator;

    private Sequence playSequence;

    private void Awake()
    {
        Transform jackpotRoot = transform.GetChild(0);

        jackpotMap = new Transform[] {
            jackpotRoot.FindChild("TH_map_01"),
            jackpotRoot.FindChild("TH_map_02"),
            jackpotRoot.FindChild("TH_map_03")
        };

        jackpotPosition = new Vector3[mapTileCount];
        jackpotScale = new Vector3[mapTileCount];

        for (int i = 0; i < jackpotMap.Length; ++i)
        {
            if (jackpotMap[i])
            {
                jackpotPosition[i] = jackpotMap[i].localPosition;
                jackpotScale[i] = jackpotMap[i].localScale;
            }
        }

        rootPosition = jackpotRoot.position;
        rootScale = jackpotRoot.lossyScale;

        animator = transform.GetComponentInChildren<Animator>();
        animator.speed = 0.0f;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        if (playSequence != null && playSequence.IsActive())
        {
            playSequence.Kill(false);
        }
    }

    public void Play(Vector3[] symbolPositions)
    {
        Reset();

        Vector3 inverseRootSale = new Vector3(
            1f / rootScale.x,
            1f / rootScale.y,
            1f / rootScale.z
        );
        for (int i = 0; i < symbolPositions.Length && i < jackpotMap.Length; ++i)
        {
            // Converts world to root-local space without rotation: with rootPosition (0,0,0),
            // rootScale (2,2,1) and a symbol at (3,1,0), the tile goes to (1.5,0.5,0). Only the
            // first three positions are used, and a tile with no position keeps its previous
            // place.
            jackpotMap[i].localPosition = Vector3.Scale(symbolPositions[i] - rootPosition, inverseRootSale);
        }

        StartCoroutine(MatchMap());
        StartCoroutine(ZoomInAniMap());
    }

    private IEnumerator MatchMap()
    {
        for (int i = 0; i < jackpotMap.Length; ++i)
        {
            // Each tile gets its own sequence; the field keeps only the latest one, which is the
            // one OnDisable kills.
            playSequence = DOTween.Sequence();

            playSequence.Append(
                jackpotMap[i].DOLocalMove(jackpotPosition[i], tileMoveDuration)
            );
            playSequence.Insert(
                0.0f,
                jackpotMap[i].DOScale(jackpotScale[i], tileMoveDuration)
            );

            // Waiting one move's length staggers the tiles, so each starts as the previous one
            // finishes.
            yield return new WaitForSeconds(tileMoveDuration);
        }
    }

    private IEnumerator ZoomInAniMap()
    {
        animator.speed = 0.0f;

        yield return new WaitForSeconds(animationDelay);
        animator.speed = 1.0f;

        yield return new WaitForSeconds(animationDuration);
        animator.speed = 0.0f;
    }

    private void Reset()
    {
        // Local x and y of 0.5 divided by the root scale give the tiles a world scale of about 0.5
        // before MatchMap grows them back.
        Vector3 targetScale = new Vector3(
            0.5f / rootScale.x,
            0.5f / rootScale.y,
            1.0f
        );

        for (int i = 0; i < jackpotMap.Length; ++i)
        {
            jackpotMap[i].localScale = targetScale;
        }

        animator.SetTime(0.0);
    }
}
