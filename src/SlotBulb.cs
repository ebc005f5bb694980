/*
 * A bulb that is placed at a position and fades through FadeInOutObject. GetIsActive is true from
 * StartBulb until EndBulb or the fade's end callback, and pause and resume pass straight to the
 * sprite.
 */
using UnityEngine;

public class SlotBulb : MonoBehaviour {

    [SerializeField] FadeInOutObject BulbSprite;

    private bool IsActive = false;
    public bool GetIsActive
    {
        get { return IsActive; }
    }

    public void StartBulb(Vector2 _pos , float _duration, float _scale, int _sortOrder)
    {
        transform.position = _pos;
        IsActive = true;
        // Passes half of _duration to the fade, along with FadeEndCallBack, which clears IsActive
        // when the fade ends.
        BulbSprite.StartFadeInOut(2, _duration * 0.5f, _scale, _sortOrder, FadeEndCallBack);
    }

    public void EndBulb()
    {
        IsActive = false;
        BulbSprite.StopFadeInOut();
    }

    public void PauseBulb()
    {
        BulbSprite.Pause();
    }

    public void ResumeBulb()
    {
        BulbSprite.Resume();
    }

    public void FadeEndCallBack()
    {
        IsActive = false;
    }
}
