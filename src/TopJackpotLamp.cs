/*
 * Runs chasing light segments around a ring of child sprite lamps. Awake hides every lamp, then
 * lights each pattern's run of lamps at half alpha, counting in duplicatedOn how many segments
 * cover each lamp. Start gives each pattern its own coroutine, which moves its segment forward one
 * lamp per delay.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TopJackpotLamp : MonoBehaviour
{
    SpriteRenderer[] lamps;
    int[] duplicatedOn;
    TopLampPattern[] patterns = new TopLampPattern[] {
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f),
        new TopLampPattern(5, 0.33f, 0.33f)
	};

    void Awake()
    {
        lamps = GetComponentsInChildren<SpriteRenderer>();
        duplicatedOn = new int[lamps.Length];

        for (int i = 0; i < lamps.Length; i++)
        {
            // A zero-duration fade sets the alpha at once.
            lamps[i].DOFade(0, 0);
            duplicatedOn[i] = 0;
        }

        int count = 0;

        foreach (TopLampPattern pattern in patterns)
        {
            // Segments start 10 lamps apart: pattern 0 at 0, pattern 1 at 10, pattern 2 at 20.
            // With fewer lamps than the start offsets, this index wraps around the ring.
            pattern.lastIndex = (count* 10) % lamps.Length;
            count++;
            for (int i = 0; i < pattern.length; i++)
            {
                int index = (pattern.lastIndex + i) % lamps.Length;
                lamps[index].DOFade(0.5f, 0);
                duplicatedOn[index] += 1;
            }
        }
    }

    void Start()
    {
        foreach (TopLampPattern pattern in patterns)
        {
            StartCoroutine(PatternTest(pattern));
        }
    }

    IEnumerator PatternTest(TopLampPattern pattern)
    {
        while(true)
        {   // 꺼지는 라이트의 꺼질 회수를 줄인다
            // A lamp dims only when no other segment still covers it. Two overlapping segments
            // give a count of 2, and the first one to leave only drops it to 1.
            if (--duplicatedOn[pattern.lastIndex] == 0)
            {
                lamps[pattern.lastIndex].DOKill();
                lamps[pattern.lastIndex].DOFade(0, pattern.transitDuration).SetEase(Ease.Linear);
            }

            // The lamp just past the segment's end lights up, so the run of length lamps shifts
            // forward by one and wraps at the end of the ring.
            int firstIndex = (pattern.lastIndex + pattern.length) % lamps.Length;
            duplicatedOn[firstIndex] += 1;
            lamps[firstIndex].DOKill();
            lamps[firstIndex].DOFade(0.5f, pattern.transitDuration).SetEase(Ease.Linear);
                        
            pattern.lastIndex = (pattern.lastIndex + 1) % lamps.Length;
            yield return new WaitForSeconds(pattern.delay);
        }
    }
}
