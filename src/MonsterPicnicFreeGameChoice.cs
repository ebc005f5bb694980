/*
 * Makes each choice button react to the mouse: hovering plays Scale and leaving plays Idle. A
 * click is refused once the controller reports a completed pick; otherwise it calls the handler
 * matching the object's name, firstChoice or secondChoice, and the third handler for any other
 * name.
 */
using UnityEngine;

public class MonsterPicnicFreeGameChoice: MonoBehaviour {

    MonsterPicnic controller;
    Animator buttonScaleAni;

    public void Start()
    {
        controller = GameScene.CurrentGameScene.GetComponent<MonsterPicnic>();
        buttonScaleAni = GetComponent<Animator>();
    }

    void OnMouseOver()
    {
        if (buttonScaleAni != null)
        {
            buttonScaleAni.Play("Scale", -1);
        }
    }

    void OnMouseExit()
    {
        if (buttonScaleAni != null)
        {
            buttonScaleAni.Play("Idle", -1);
        }
    }
    void OnMouseUpAsButton()
    {
        if (controller.FreeGameSelectCompleted == true)
            return;

        if(transform.name == "firstChoice")
        {
            controller.OnFreeChoiceFirstButton();
        }
        else if (transform.name == "secondChoice")
        {
            controller.OnFreeChoiceSecondButton();
        }
        else
        {
            controller.OnFreeChoiceThirdButton();
        }
    }
}
