using UnityEngine;

using DG.Tweening;

/// <summary>
/// 로즈가든 장미 배경에 업데이트를 자동으로 수행할 수 있게 캡슐화한 컴포넌트
/// </summary>
public class RoseGarden_Bg_Rose : MonoBehaviour 
{
    /// <summary>
    /// 장미 트랜스폼
    /// </summary>
    [SerializeField]
    Transform RoseTrans;

    /// <summary>
    /// 최대 스케일 크기
    /// </summary>
    private float maxSize = -1.0f;
    /// <summary>
    /// 흔들리는 각도
    /// </summary>
    float shakeDegree = 18.0f;
    /// <summary>
    /// 흔들리는 시간
    /// </summary>
    float shakeTime = 0.1f;
    /// <summary>
    /// 장미 스케일 갱신 메서드
    /// </summary>
    /// <param name="_scaleRate">스케일 비율</param>
    /// <param name="_isInit">초기화 여부</param>
    public void UpdateRoseScale(float _scaleRate, bool _isInit = false)
    {
        // -1 marks "not read yet"; the first call stores the original x scale as the full size.
        if(maxSize == -1.0f)
        {
            maxSize = RoseTrans.localScale.x;
        }

        // 최대 크기보다 커지지 않도록 보정해준다
        if(_scaleRate > 1.0f)
        {
            _scaleRate = 1.0f;
        }

        float scaleSize = maxSize * _scaleRate;

        if (_isInit)
        {
            // Initial sizing is set at once with no shake; later changes shake and then tween.
            RoseTrans.localScale = new Vector3(scaleSize, scaleSize, 1.0f);
        }
        else
        {
            TweenScale(scaleSize);
        }
    }
    /// <summary>
    /// 크기 변경 및 이펙트 효과 적용 메서드
    /// </summary>
    /// <param name="_scale">변경할 스케일 크기</param>
    void TweenScale(float _scale)
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, shakeDegree), shakeTime));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, -shakeDegree), shakeTime));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, shakeDegree * 0.5f), shakeTime * 0.5f));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, -shakeDegree * 0.5f), shakeTime * 0.5f));
        seq.Append(RoseTrans.DOLocalRotate(Vector3.zero, shakeTime * 0.25f));
        // Scale is the last step, so the rose finishes shaking, over about 0.325 seconds, before
        // it grows.
        seq.Append(RoseTrans.DOScale(new Vector2(_scale, _scale), 0.3f));
        seq.Play();
    }
    public void ShakeRose()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, shakeDegree), shakeTime));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, -shakeDegree), shakeTime));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, shakeDegree * 0.5f), shakeTime * 0.5f));
        seq.Append(RoseTrans.DOLocalRotate(new Vector3(0, 0, -shakeDegree * 0.5f), shakeTime * 0.5f));
        seq.Append(RoseTrans.DOLocalRotate(Vector3.zero, shakeTime * 0.25f));
        seq.Play();
    }
}
