/*
 * Hides the normal wheel object while this effect is enabled, restores it when disabled, and lets
 * either of two effect objects be restarted.
 */
using UnityEngine;

public class Wild_Wheel_Effect : MonoBehaviour {
    [SerializeField] GameObject wheel_fx_1;
    [SerializeField] GameObject wheel_fx_2;
            
    [SerializeField] GameObject NormalWheel;
	
	
    void OnEnable () {
		
        if ( NormalWheel != null )
        {
            NormalWheel.SetActive(false);
        }
		
    }
	
    void OnDisable () {
        if ( NormalWheel != null ) {
            NormalWheel.SetActive(true);
        }
    }
	
	
    /// <summary>
    /// Deactivating and then reactivating restarts the effect object from its enabled state.
    /// </summary>
    public void OnFx_1(){
        wheel_fx_1.SetActive(false);
        wheel_fx_1.SetActive(true);
    }
	
    public void OnFx_2(){
        wheel_fx_2.SetActive(false);
        wheel_fx_2.SetActive(true);
    }
}
