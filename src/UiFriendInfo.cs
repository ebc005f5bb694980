/*
 * Wraps a friend panel with a selection toggle and raises SelectedStateChanged, passing this item,
 * whenever the toggle's value changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiFriendInfo : MonoBehaviour {
    [SerializeField] private Toggle SelectToggle;
    [SerializeField] private RectTransform RectTr;       //컨텐츠 칸의 사이즈를 조정할 목적
    [SerializeField] private FriendPanel FriendInfoPanel;

    /// <summary>
    /// Raised when the selected state changed
    /// </summary>
    public event Action<UiFriendInfo> SelectedStateChanged;

    private void Start() {
        // The listener is added in Start, so toggle changes made before Start raise no event.
        // After Start, setting IsSelected, calling SelectFromSelectAll or calling SetFriendInfo
        // also raises it, but only when the value actually changes.
        SelectToggle.onValueChanged.AddListener(OnSelected);        
    }

    private void OnSelected(bool isOn) {
        if (SelectedStateChanged != null) {
            SelectedStateChanged(this);
        }
    }

    public bool IsSelected {
        get {
            return SelectToggle.isOn;
        }
        set {
            SelectToggle.isOn = value;            
        }
    }

    public RectTransform GetRectTr {
        get {
            return RectTr;
        }
    }

    public FriendPanel GetFriendPanel {
        get {
            return FriendInfoPanel;
        }
    }

    public void SelectFromSelectAll(bool _isOn) { 
        SelectToggle.isOn = _isOn;
    }

    public void SetFriendInfo(FriendInfo _info, bool _selected = false) {
        // The panel is refilled only when _info differs from the info it already shows.
        if (FriendInfoPanel.GetUserInfo != _info) {
            FriendInfoPanel.SetFriendInfo(_info);
        }
        SelectToggle.isOn = _selected;
    }
}
