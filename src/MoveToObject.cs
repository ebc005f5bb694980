/*
 * Moves Tr from one position to another while scaling it from 1 to a given size, optionally fading
 * a sprite out alongside, then runs the caller's callback and hides Tr. Both StartMoveTo overloads
 * build the same sequence through MakeMoveTo and keep it in objTween for IsPlaying.
 */
using DG.Tweening;
using UnityEngine;

public class MoveToObject : MonoBehaviour
{
    public SpriteRenderer ObjectSprite { get { return Sp; } }
    [SerializeField]
    private Transform Tr;
    [SerializeField]
    private SpriteRenderer Sp;
    
    private Tween objTween;
    private System.Action CallBack;

    public bool IsPlaying()
    {
        if (objTween != null)
        {
            return objTween.IsPlaying();
        }
        return false;
    }
    public void StartMoveTo(Vector2 fromPos, Vector2 toPos, float duration, float toSize, SpriteRenderer _sp, System.Action callback = null)
    {
        CallBack = callback;
        Sequence seq = MakeMoveTo(fromPos, toPos, duration, toSize);
        // The extra sprite is set to opaque white and fades to 0 over the same duration, starting
        // with the move.
        if (_sp != null)
        {
            _sp.color = Color.white;
            seq.Insert(0f, _sp.DOFade(0f, duration).SetEase(Ease.InQuad));
        }
        seq.Play();
    }
    public void StartMoveTo(Vector2 fromPos, Vector2 toPos, float duration, float toSize, System.Action callback = null)
    {
        CallBack = callback;
        Sequence seq = MakeMoveTo(fromPos, toPos, duration, toSize);
        seq.Play();
    }
    
    private Sequence MakeMoveTo(Vector2 fromPos, Vector2 toPos, float duration, float toSize)
    {
        Tr.gameObject.SetActive(true);
        Tr.localScale = Vector3.one;
        // The Vector2 converts to a Vector3 with z set to 0.
        Tr.position = fromPos;
        Sequence move = DOTween.Sequence();
        // Only the move carries the completion handler; the scale runs in parallel from time 0.
        move.Append(Tr.DOMove(toPos, duration).OnComplete(CompleteTween));
        move.Insert(0.0f, Tr.DOScale(new Vector3(toSize, toSize, 1f), duration));
        objTween = move;
        return move;
    }
    private void CompleteTween()
    {
        // The callback runs before Tr is deactivated; each start replaces the stored callback.
        if (CallBack != null)
        {
            CallBack();
        }
        Tr.gameObject.SetActive(false);
    }
}
