using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 엠블럼 아이콘
/// </summary>
public class UiAchieveEmblemIcon : MonoBehaviour
{
    /// <summary>
    /// Emblem Icon button
    /// </summary>
    [SerializeField]
    Button Emblem_Icon_Button;

    /// <summary>
    /// Emblem Icon
    /// </summary>
    [SerializeField]
    Image Emblem_Icon_Image;

    /// <summary>
    /// Portrait Icon
    /// </summary>
    [SerializeField]
    Image Portrait_Icon_Image;

    /// <summary>
    /// Emblem Icon Text
    /// </summary>
    [SerializeField]
    Text Emblem_Icon_Text;

    
    /// <summary>
    /// 선택 여부
    /// </summary>
    [SerializeField]
    GameObject selected_icon;

    /// <summary>
    /// 엠블럼 아이디
    /// </summary>
    int Emblem_Id;
    /// <summary>
    /// 가지고 있는지 여부
    /// </summary>
    bool Emblem_Keep;

    Action<UiAchieveEmblemIcon> CallBackClickEmblem;
    /// <summary>
    /// Holds either an emblem id or a portrait id, depending on which setter ran last.
    /// </summary>
    public int emblemId
    {
        get { return Emblem_Id; }
    }

    /// <summary>
    /// 버튼 활성/ 비활성
    /// </summary>
    /// <param name="enable"></param>
    public void SetInteractable(bool enable)
    {
        Emblem_Icon_Button.interactable = enable;
    }

    /// <summary>
    /// 셋팅된 뱃지/초상화가 선택되었는지 선택되면 외곽 이미지 활성화
    /// </summary>
    /// <param name="selcted"></param>
    public void SetSelected(bool selcted)
    {
        selected_icon.SetActive(selcted);
    }

    /// <summary>
    /// 뱃지 셋팅
    /// </summary>
    /// <param name="_emblemId">뱃지 id</param>
    /// <param name="_title">뱃지 제목</param>
    /// <param name="_filename">뱃지 파일명 (리소스 다운로드에 쓰임)</param>
    /// <param name="_iskeep">보유 여부</param>
    /// <param name="_callback">뱃지 클릭 시 action</param>
    public void SetEmblem(int _emblemId, string _title, string _filename, bool _iskeep, Action<UiAchieveEmblemIcon> _callback)
    {
        // Both setters share these fields, so the last call decides the id, ownership and
        // callback.
        CallBackClickEmblem = _callback;

        Emblem_Id = _emblemId;
        Emblem_Keep = _iskeep;
        //Title
        Emblem_Icon_Text.text = _title;
        //Icon
        DownLoadTexture.Instance.GetEmblemSpriteFuncFromAssetBundle(_filename, Emblem_Icon_Image);
    }

    /// <summary>
    /// 초상화 셋팅
    /// </summary>
    /// <param name="_id">초상화 id</param>
    /// <param name="_title">초상화 제목</param>
    /// <param name="_filename">초상화 파일명 (리소스 다운로드에 쓰임)</param>
    /// <param name="_iskeep">보유 여부</param>
    /// <param name="_callback">초상화 클릭 시 action</param>
    public void SetPortrait(int _id, string _title, string _filename, bool _iskeep, Action<UiAchieveEmblemIcon> _callback)
    {
        CallBackClickEmblem = _callback;

        Emblem_Id = _id;
        Emblem_Keep = _iskeep;
        //Title
        Emblem_Icon_Text.text = _title;
        //Icon
        DownLoadTexture.Instance.GetPortraitSpriteFuncFromAssetBundle(_filename, Portrait_Icon_Image);
    }

    /// <summary>
    /// 아이콘/초상화 버튼 눌림
    /// </summary>
    public void OnClickEmblemIcon()
    {
        //보유하고 있는 엠블럼이 없으면 콜백 실행 안되게 막음.
        if (!Emblem_Keep)
        {
            // Clicks on an item the player does not own are ignored, even when the button is
            // interactable.
            return;
        }

        if (CallBackClickEmblem != null)
        {
            CallBackClickEmblem(this);
        }
    }
}
