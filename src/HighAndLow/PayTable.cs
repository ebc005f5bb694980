using UnityEngine;

namespace HighAndLow
{
    public class PayTable : MonoBehaviour
    {
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
