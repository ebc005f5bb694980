/*
 * Rebuilds a row of small reward slots under this object, one per Reward, clearing old children
 * first and again on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardSlotContainer : MonoBehaviour
{
    public void Setup(List<Reward> rewards)
    {
        Clear();

        var rewardSlot = UserResourceLoad.PrefabLoad("Common/", "RewardSlotSmall");

        GameObject slotObject;
        RewardSlotSmall rewardSlotSmall;
        foreach (Reward reward in rewards)
        {
            slotObject = Instantiate(rewardSlot);
            slotObject.transform.SetParent(transform, false);

            rewardSlotSmall = slotObject.GetComponent<RewardSlotSmall>();
            rewardSlotSmall.Setup(reward.type, reward.value);
        }
    }

    void OnDestroy()
    {
        Clear();
    }

    void Clear()
    {
        // Destroy is deferred to the end of the frame, so old slots still exist beside the new
        // ones until then.
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }
}
