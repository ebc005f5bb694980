/*
 * Notice popup whose Text shows whatever string NoticeSetText is given, replacing the previous
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PopUp_Notice : PopUpCommon
{
    [SerializeField] private Text NoticeText;

    public void NoticeSetText(string _text)
    {
        NoticeText.text = _text;
    }
}
