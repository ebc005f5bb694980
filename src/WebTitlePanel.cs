using UnityEngine;
using UnityEngine.UI;

public class WebTitlePanel : MonoBehaviour {

    private void Awake() { 
        // Hidden on Awake so the panel starts inactive no matter how it was saved in the scene.
        gameObject.SetActive(false);    //TitlePanel은 OnEnable에서 넘어가면 안된다...
    }
}
