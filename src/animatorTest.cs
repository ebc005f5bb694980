using UnityEngine;

public class animatorTest : MonoBehaviour
{
    [SerializeField]
    private Animator an;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(an.GetCurrentAnimatorStateInfo(0).length > an.GetCurrentAnimatorStateInfo(0).normalizedTime)
        {
            return;
        }
    }
}
