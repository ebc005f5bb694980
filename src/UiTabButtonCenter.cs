/*
 * Tracks the one current tab in a group and deselects the previous tab when another is chosen. On
 * each enable it makes StartTab current and runs that tab's click handling, whose own SelectTab
 * call then returns early.
 */
using UnityEngine;
using UnityEngine.UI;       //주석 지우지 마셈 uGUI 사용하려면 무조건 들어가야함
using UnityEngine.EventSystems;

public class UiTabButtonCenter : MonoBehaviour {
    
    [SerializeField] private UiTabButton StartTab;
    private UiTabButton CurClickTab;

    private void OnEnable() {
        if(StartTab != null) {
            SelectTab(StartTab);

            CurClickTab = StartTab;
            CurClickTab.OnTabClick();
        }

        
    }

    public void SelectTab(UiTabButton _tab) {
        if (_tab == CurClickTab) {
            return;
        }

        if (CurClickTab != null) {
            CurClickTab.OnDeselect();
        }

        CurClickTab = _tab;
    }

    public UiTabButton GetStartTab() {
        return StartTab;
    }
}
