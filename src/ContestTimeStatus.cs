/*
 * Counts down a contest's remaining time as text, colours it by the share left and, in gauge
 * style, fills an image with the elapsed share. Setup records the spans and an absolute end time
 * and restarts the Refresh coroutine, which ticks about once a second and corrects its drift
 * against DateTimeUtil.currentTime until the time runs out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ContestTimeStatus : MonoBehaviour
{
    [SerializeField] Image backgroundImage;
    [SerializeField] Text remainTimeText;

    [SerializeField] bool isGaugeStyle;
    [SerializeField] RectTransform gaugeEffect;

    #region Unity Methods
    void Awake()
    {

    }

    void OnEnable()
    {
        // Coroutines stop when the object is disabled, so re-enabling restarts the countdown once
        // Setup has supplied a total.
        if (totalTime > TimeSpan.Zero)
        {
            StopAllCoroutines();
            StartCoroutine( Refresh() );
        }
    }    
    #endregion
    
    DateTime endTime;
    TimeSpan remainTime;
    TimeSpan totalTime;
    Color defaultTextColor;

    public void Setup(TimeSpan remain, TimeSpan total, Color defaultColor)
    {
        remainTime = remain;
        totalTime = total;
        defaultTextColor = defaultColor;
        endTime = DateTimeUtil.currentTime + remainTime;

        StopAllCoroutines();
        StartCoroutine(Refresh());
    }

    IEnumerator Refresh()
    {
        while (remainTime.TotalMilliseconds >= 0)
        {
            remainTimeText.text = DisplayTextUtil.MakeTimeText(remainTime, false);
            SetProgress( remainTime.TotalMilliseconds / totalTime.TotalMilliseconds * 100f );

            // diff is how far the stored remainTime runs ahead of real time; with 60 s left the
            // second pass sees diff near 1.02 s, drops remainTime to 59 s and waits 0.98 s,
            // keeping ticks aligned with the clock.
            var diff = remainTime - (endTime - DateTimeUtil.currentTime);
            remainTime -= TimeSpan.FromSeconds(Math.Floor(diff.TotalSeconds));
            yield return new WaitForSeconds(1.0f + (float)diff.Negate().TotalSeconds);
        }
        remainTimeText.text = "Finished";
        if(gaugeEffect != null)
        {
            gaugeEffect.anchoredPosition = new Vector2(- 10.0f, gaugeEffect.anchoredPosition.y);
        }
    }

    ProgressLevel progressLevel = ProgressLevel.UNKNOWN;
    
    /// <summary>
    /// progress is the percentage remaining: 30 s of 120 s gives 25, which is green, and a gauge
    /// fill of 0.75.
    /// </summary>
    void SetProgress(double progress)
    {
        if (progress < 10)
        {
            SetProgressLevel(ProgressLevel.RED);
        }
        else if (progress < 25)
        {
            SetProgressLevel(ProgressLevel.YELLOW);
        }
        else
        {
            SetProgressLevel(ProgressLevel.GREEN);
        }

        if (isGaugeStyle)
        {
            float ratio = (100f - (float)progress) / 100f;
            backgroundImage.fillAmount = ratio;
            if (gaugeEffect != null)
            {
                float width = backgroundImage.preferredWidth;
                float x = ratio * width - 3.0f;
                gaugeEffect.anchoredPosition = new Vector2(x, gaugeEffect.anchoredPosition.y);
            }
        }
    }

    void SetProgressLevel(ProgressLevel level)
    {
        // Starting at UNKNOWN forces the first call to set a colour; later calls change it only
        // when the level changes.
        if (progressLevel != level)
        {
            progressLevel = level;
            switch (progressLevel)
            {
                case ProgressLevel.GREEN:
                    remainTimeText.color = defaultTextColor;
                    break;
                case ProgressLevel.YELLOW:
                    remainTimeText.color = Color.yellow;
                    break;
                case ProgressLevel.RED:
                    remainTimeText.color = new Color(0.9f, 0.0f, 0.0f);
                    break;
            }
        }
    }
    
    enum ProgressLevel
    {
        GREEN = 0,
        YELLOW = 1,
        RED = 2,
        UNKNOWN = 3
    }
}
