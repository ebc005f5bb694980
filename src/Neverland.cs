using System.Collections;
using UnityEngine;

/// <summary>
/// 네버랜드 슬롯머신 클래스
/// </summary>
public class Neverland : GameScene
{
    /// <summary>
    /// 심볼이 변경될 때 심볼들에 표시되는 효과
    /// </summary>
    [SerializeField]
    GameObject transformEffect;
    /// <summary>
    /// 스핀 종료 시 수행할 작업 정의 함수
    /// </summary>
    protected override IEnumerator EndSpin()
    {
        if (slotMachine.symbolTransformOn)
        {
            foreach (System.Collections.Generic.Dictionary<string, int> transformSymbol in slotMachine.symbolTransform.transforms)
            {
                // In the server transform entries, y is the row inside a reel and x is the reel
                // index, which is why x selects the reel in reelLines.
                int row = transformSymbol["y"];
                int col = transformSymbol["x"];
                int toSymbol = transformSymbol["symbol"];
                // All transforms run at the same time; this coroutine does not wait for them.
                StartCoroutine(TransformSymbol(row, col, reelLines[col].GetVisibleTile(row), toSymbol));
            }
            AudioClip symbolHitSound = FindSoundEffect("Box");
            if (symbolHitSound != null)
            {
                SoundManager.Instance.PlayClip(symbolHitSound, false, 1f, false);
            }
            // 1.1 seconds lets the transforms get underway before the post-spin steps. Each
            // transform lasts longer than this (0.1 + 1.9 seconds), so its effect object may still
            // exist when the post-spin effects start.
            yield return new WaitForSeconds(1.1f);
        }
        AutoSpinCount = slotMachine.autoSpin;
        // Stops coroutines that are still running from this spin, then empties the list so they
        // are not stopped again.
        foreach (Coroutine hItem in stoppableCoroutine)
        {
            if (hItem != null) StopCoroutine(hItem);
        }
        stoppableCoroutine.Clear();

        topUI.UpdateLevelExp(levelUpInfo);
        yield return new WaitForSeconds(HitEffectDelay);

        StartPostSpinEffect();
    }
    /// <summary>
    /// 심볼 변경시 코루틴 함수
    /// </summary>
    /// <param name="row">리엘 내부 행</param>
    /// <param name="col">리엘</param>
    /// <param name="original">기존 심볼 오브젝트</param>
    /// <param name="newSymbolType">변경할 심볼 타입</param>
    private IEnumerator TransformSymbol(int row, int col, GameObject original, int newSymbolType)
    {
        GameObject effect = null;
        Animator effectAni = null;
        if (transformEffect != null)
        {
            // 심볼에 얹어질 오브젝트 생성
            effect = (GameObject)Instantiate(transformEffect);
            // Parented to the symbol tile so the effect moves with the reel.
            effect.transform.SetParent(original.transform, false);
            // 앞쪽에 표시해야 하므로 일단 위치 조정함
            effect.transform.Translate(0f, 0f, 100f);
            // 효과에서 애니매이션 찾기
            effectAni = effect.GetComponent<Animator>();
            yield return new WaitForSeconds(0.1f);
            // 100만큼 이동시킨 것을 복원함
            effect.transform.Translate(0f, 0f, -100f);
            if (effectAni != null)
            {
                // 애니매이션 플레이
                effectAni.Play("SymbolHiddenAni", -1, 0f);
            }
        }
        // 원래 심볼의 타입 변경
        NewSymbol symbol = original.GetComponent<NewSymbol>();
        // The symbol type changes 0.1 seconds after the effect appears, or right away when no
        // effect prefab is set.
        symbol.type = newSymbolType;
        yield return new WaitForSeconds(1.9f);
        // 이펙트 오브젝트 제거
        if (effect != null)
        {
            Destroy(effect);
        }
    }
}
