/*
 * Drives a reward wheel. Child items are sorted by angle and filled with rewards cycled over them.
 * A spin picks a random item matching the given reward, rotates the wheel to it along an animation
 * curve, and then calls back.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TimeBonusRoulette : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve animationCurve;

    [SerializeField]
    private Sprite coinIcon;

    [SerializeField]
    private Sprite vipIcon;

    [HideInInspector]
    public Action spinClickListener;

    RouletteItem[] items;

    private void Awake()
    {
        items = transform.GetComponentsInChildren<RouletteItem>();

        Array.Sort(items, delegate (RouletteItem a, RouletteItem b)
        {
            // Turns each item's z rotation into a clockwise angle from 0 to 359, e.g. 90 becomes
            // 270 and 0 stays 0, so index order follows the wheel.
            int zA = (int)(360.0f - a.gameObject.transform.localRotation.eulerAngles.z) % 360;
            int zB = (int)(360.0f - b.gameObject.transform.localRotation.eulerAngles.z) % 360;

            return zA.CompareTo(zB);
        });
    }

    public void SpinButtonClicked()
    {
        if (spinClickListener != null)
        {
            spinClickListener();
        }
    }

    public void SetupRewards(List<Reward> rewards)
    {
        int rewardListCount = rewards.Count;
        int rewardIndex;

        for (int i = 0; i < items.Length; i++)
        {
            // Rewards repeat around the wheel: 8 items with 3 rewards get 0,1,2,0,1,2,0,1. An
            // empty list throws on the modulo by zero.
            rewardIndex = i % rewardListCount;

            Reward reward = rewards[rewardIndex];

            items[i].rewardType = reward.type;

            switch (reward.type)
            {
                case "coin":
                    items[i].rewardIcon = coinIcon;
                    break;
                case "vipPoint":
                    items[i].rewardIcon = vipIcon;
                    break;
                default:
                    items[i].rewardIcon = null;
                    break;
            }

            items[i].rewardValue = reward.value;
        }
    }

    public void PlayReward(string type, long value, Action callback)
    {
        int outcome = ItemIndexOfRewardAsRandom(type, value);

        float time = 5.0f;
        float unitAngle = (360.0f / items.Length);
        // The integer Range excludes its upper bound, so this is four full turns, 1440 degrees.
        float vibid = UnityEngine.Random.Range(4, 5) * 360.0f;

        // With 8 items unitAngle is 45, so outcome 3 gives 1440 + 135 = 1575 degrees.
        float angle = vibid + unitAngle * outcome;

        StartCoroutine(Spin(time, angle, callback));
    }

    int ItemIndexOfRewardAsRandom(string type, long value)
    {
        RouletteItem item;

        // The scan starts at a random item and wraps, checking every item once, so a random one is
        // chosen among equal rewards; -1 means no match.
        int randomIndex = UnityEngine.Random.Range(0, items.Length - 1);

        for (int i = 0; i < items.Length; i++)
        {
            item = items[randomIndex];

            if (item.rewardType.Equals(type))
            {
                if (item.rewardValue.Equals(value))
                {
                    return randomIndex;
                }
            }

            randomIndex = (randomIndex + 1) % items.Length;
        }

        return -1;
    }

    IEnumerator Spin(float time, float angle, Action callback)
    {
        float timer = 0.0f;
        float startAngle = 0.0f;

        while (timer < time)
        {
            timer += Time.deltaTime;

            if (timer > time)
            {
                timer = time;
            }

            // The curve maps normalized time to a fraction of the total angle, and the rotation is
            // set absolutely each frame.
            float endAngle = animationCurve.Evaluate(timer / time) * angle;
            transform.eulerAngles = new Vector3(0.0f, 0.0f, endAngle + startAngle);

            yield return 0;
        }

        if (callback != null)
        {
            yield return new WaitForSeconds(0.5f);

            callback();
        }
    }
}
