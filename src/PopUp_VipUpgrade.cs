/*
 * Plays a grade-up animation that starts with the current grade's art and switches it to the next
 * grade's. StartPopUp reads both grades from PopParametas, sets the starting sprites, then
 * StartUpgrade schedules the switch with DOTween.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PopUp_VipUpgrade : PopUpCommon
{
    #region Private Variables
    private int                 currentGrade;
    private int                 nextGrade;

    [SerializeField]
    private Image               gradeTextImage;    
    [SerializeField]
    private Image               gradeImage;
    [SerializeField]
    private Image               descriptionTextImage;

    [SerializeField]
    private Sprite[]            gradeTextImages;
    [SerializeField]
    private Sprite[]            gradeImages;


    #endregion
    public override void StartPopUp()
    {
        base.StartPopUp();

        // PopParametas must hold two boxed ints, the current grade then the next, each used as an
        // index into both sprite arrays.
        currentGrade = ((int)this.PopParametas[0]);
        nextGrade = ((int)this.PopParametas[1]);

        // The description shows the next grade at once, while the title still starts on the
        // current one.
        descriptionTextImage.sprite = this.gradeTextImages[this.nextGrade];
        gradeImage.sprite = gradeImages[currentGrade];

        gradeTextImage.sprite = this.gradeTextImages[this.currentGrade];
        gradeTextImage.SetNativeSize();

        StartUpgrade();
    }

    private void StartUpgrade()
    {
        this.particleEffect.gameObject.SetActive(true);
        ChangeGradeTextImage(gradeTextImage, gradeTextImages[nextGrade]);
        ChangeGradeImage(gradeImage, gradeImages[nextGrade]);
    }

    private void ChangeGradeTextImage(Image _image, Sprite _spr)
    {
        // After 0.5 s the text fades out over 0.25 s, then swaps sprite and fades back in; the
        // body swap at 0.75 s (ChangeGradeImage) lands exactly at full fade-out.
        _image.DOFade(0, 0.25f).SetDelay(0.5f).OnComplete(() =>
        {
            _image.sprite = _spr;
            _image.SetNativeSize();
            _image.DOFade(1, 0.25f);
        });
    }

    private void ChangeGradeImage(Image _image, Sprite _spr)
    {
        DOVirtual.DelayedCall(0.75f, () => _image.sprite = _spr);
    }

    public void OnClickProfileBenefit()
    {
        PopupManager.Instance.PopupShow("Pop_Benefit");
        ClosePopup();
    }
}
