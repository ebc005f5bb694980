/*
 * Flickers background lights at random: one second after Start, and every three seconds after
 * that, RandomLightAnimaiton plays BGLight on a random number of randomly picked child animators,
 * skipping any already in that state.
 */
using UnityEngine;

public class MonsterPicnicNormalLight : MonoBehaviour {

    private Animator[] childAnimator;

    void Start()
    {
        childAnimator = new Animator[transform.childCount];

        for(var i = 0; i < transform.childCount; ++i)
        {
            var child = transform.GetChild(i);
            if(child != null)
            {
                var childAni = child.GetComponent<Animator>();

                if(childAni != null)
                {
                    childAnimator[i] = childAni;
                }
            }
        }

        Invoke("RandomLightAnimaiton", 1.0f);
    }
    private void RandomLightAnimaiton()
    {
        // Both draws use the integer range 0 to childCount exclusive, so a pass may light no child
        // and may pick the same child twice.
        var repeatCount = Random.RandomRange(0, transform.childCount);

        for(var i = 0; i< repeatCount; ++i)
        {
            var index = Random.RandomRange(0, transform.childCount);

            if(childAnimator[index].GetCurrentAnimatorStateInfo(0).IsName("BGLight") == false)
            {
                childAnimator[index].Play("BGLight");
            }
        }

        Invoke("RandomLightAnimaiton", 3.0f);
    }
}
