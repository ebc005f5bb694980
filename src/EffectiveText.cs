/*
 * Writes a string to the Text and/or TextMesh on the same object and can add an emphasis effect.
 * If the object has an Animator, its current state restarts; otherwise a short punch scale plays.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 슬롯에서 쓰이는 효과있는 텍스트 변환기
/// </summary>
public class EffectiveText : MonoBehaviour
{

    Animator effectAnimator;
    TextMesh textMesh;
    Text uiText;

    [SerializeField]
    private float zOffset = -0.01f;

    // Use this for initialization
    void Awake()
    {
        effectAnimator = GetComponent<Animator>();

        uiText = GetComponent<Text>();
        textMesh = GetComponent<TextMesh>();
    }

    /// <summary>
    /// 문자열, 이펙트 유무
    /// </summary>
    /// <param name="_st"></param>
    /// <param name="_fx"></param>
    public void SetText(string _st, bool _fx)
    {
        if (uiText != null)
        {
            uiText.text = _st;
        }
        if (textMesh != null)
        {
            textMesh.text = _st;
        }

        // Callers pass false for resting values, such as a multiplier of 1 or a prize of 0, so
        // resets update without any effect.
        if (_fx)
        { // enable fx?
            if (effectAnimator != null)
            {
                effectAnimator.Play(effectAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash, 0, 0f);
            }
            else
            { // play punch animation...
                // Shifts by zOffset (-0.01 by default) on local z during the punch; OnComplete
                // reverses the shift, so the rest position is unchanged.
                transform.Translate(Vector3.forward * zOffset);
                transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 1, 1).OnComplete(() =>
                {
                    transform.Translate(Vector3.back * zOffset);
                });
            }
        }
    }
}
