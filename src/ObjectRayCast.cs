/*
 * Turns left clicks on 3D objects into RayObject clicks. A press not over UI is raycast from
 * MainCam, and a hit collider tagged "3dclick" must carry a RayObject, whose Click then runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ObjectRayCast : MonoBehaviour {
    [SerializeField] Camera MainCam;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // When the pointer is over UI, the UI takes the click and nothing behind it is tested.
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                Ray ray = MainCam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                if (Physics.Raycast(ray, out hit, Mathf.Infinity))
                {
                    if (hit.collider.tag == "3dclick")
                    {
                        RayObject ClickButton = hit.transform.GetComponent<RayObject>();
                        ClickButton.Click();
                    }
                }
            }               
        }
    }
}
