using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class PopUpCommon : MonoBehaviour
{
	/// <summary>
	/// 웹 빌드시 제외되어야 할 오브젝트
	/// </summary>
	[SerializeField]
	GameObject[] NotForWebBuild;

	[SerializeField]
	protected PopUpEffect particleEffect;
	/// <summary>
	/// 팝업 시 전달되는 인자 리스트 
	/// </summary>
	public List<object> PopParametas;
	protected UnityEngine.Events.UnityAction Closelistener;
	protected bool IsShare;
	protected float autoCloseDelay;

	private bool IsStartAutoClose;
	private float AutoCloseTick;

    #region 팝업 시스템

    /// <summary>
    /// 팝업 재호출시 사용될수 있는 함수(구현된 팝업에서 사용 - 쿠폰팝업에서 각각 실행)
    /// </summary>
    public virtual void RecallPopUp()
    {

    }

    /// <summary>
    /// 팝업창 시작시 불리는 함수
    /// </summary>
    public virtual void StartPopUp()
    {
        ReorderParticleLayer();
    }

	/// <summary>
	/// 웹 빌드시 제외되어야 할 오브젝트 제외
	/// </summary>
	protected void SetNotForWebBuild() {
		if(NotForWebBuild != null) {
			for(int i = 0; i < NotForWebBuild.Length; i++) {
				NotForWebBuild[i].SetActive(false);
			}
		}
	}


    /// <summary>
    /// 팝업창 닫힐때 제일 처음 불리는 함수
    /// </summary>
    protected virtual void ClosePopupCall()
    {

    }

    /// <summary>
    /// 팝업 닫는 버튼 이벤트로 호출되는 팝업으로 
    /// 이를 다시 Manager 함수로 넘겨서 처리한다 .나머지 모든 창닫기 버튼은 이 함수를 호출한다
    /// </summary>
    public virtual void ClosePopup()
    {
		//팝업 닫힌 후 콜백
		if(Closelistener != null) {
			// The callback is cleared after one call so it never runs twice when the popup is
			// closed again.
			Closelistener();	//일회성 호출 후
			Closelistener = null;//한번만 호출되므로 비워준다.
		}


		AutoCloseTick = 0;
		IsStartAutoClose = false;
        // ClosePopupCall runs before the object is deactivated, while the popup is still active.
        ClosePopupCall();
        gameObject.SetActive(false);
        PopupManager.Instance.PopupHide(gameObject);
        IsShare = false;
    }

    /// <summary>
    /// 팝업 닫기 및 재사용가능성 체크용
    /// 공유에서 사용
    /// </summary>
	public virtual void ShareClosePopup()
	{
        IsShare = true;
        ClosePopup();
    }
    #endregion

	/// <summary>
	/// 팝업 자동닫기 설정
	/// 설정된 시간 초 후 닫기 여부 멈추기
	/// </summary>
	/// <param name="delay">팝업 닫기 까지 시간 ( 초 단위 )</param>
	/// <param name="ignoreSetting">총합 자동 닫기 설정 여부</param>
	protected void StartAutoClose(float delay = 5, bool ignoreSetting = false)
	{
		// Auto-close follows the account setting unless ignoreSetting is true.
		if(!ignoreSetting && !AccountManager.Instance.IsAutoClosePopUp) {
			return;
		}

		AutoCloseTick = 0;
		IsStartAutoClose = true;
		autoCloseDelay = delay;
	}

	void Update()
	{
		if(IsStartAutoClose) {
			this.AutoCloseTick += Time.deltaTime;

			// Delay is in seconds of scaled time, so pausing time also pauses the countdown.
			if( AutoCloseTick >= autoCloseDelay ) {
				ClosePopup();

				this.IsStartAutoClose = false;
				AutoCloseTick = 0;
			}
		}
	}
	
	protected void PopUpImagepixcelPerfect(Image _image)
	{
		//해상도를 정신없이 바꾸면 중간중간 밀려보일 수 있으므로 픽셀 퍼펙트 넣어줌.
		_image.GetComponent<RectTransform>().sizeDelta = new Vector2(_image.sprite.rect.width, _image.sprite.rect.height);
	}
	
	protected virtual void ReorderParticleLayer() {
		if(particleEffect != null) {
			// Particles take the parent canvas sort order so they draw at the popup's depth.
			particleEffect.particleOrder = gameObject.transform.GetComponentInParent<Canvas>().sortingOrder;
		}
    }
}
