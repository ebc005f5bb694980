// Stand-in for Unity's engine (UnityEngine.UI): Selectable, Button, Toggle/ToggleGroup, InputField
// and Dropdown as state holders. Button.onClick.Invoke (or a tap, OnPointerClick) runs its listeners; a Toggle raises
// onValueChanged when isOn changes, and its ToggleGroup keeps at most one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;
        SpriteState m_SpriteState;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public SpriteState spriteState
        {
            get => m_SpriteState;
            set => m_SpriteState = value;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick ??= new ButtonClickedEvent();

        /// A tap: onClick runs while the button is active and interactable.
        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored in this stub, so a null event still runs onClick. Unity's
            // Button reads eventData.button and runs onClick only for a left click.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        bool m_IsOn;
        ToggleGroup m_Group;
        ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged ??= new ToggleEvent();

        /// An active toggle belongs to its group's list; an inactive one is left out (as in Unity).
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group != null) m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
            }
        }

        /// A change raises onValueChanged. In a group, turning on turns the others off (each
        /// raising false), and the last one on stays on unless the group allows switching off.
        public bool isOn
        {
            get => m_IsOn;
            set => Set(value);
        }

        void OnEnable()
        {
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
        }

        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && isActiveAndEnabled && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
                if (other != toggle && other != null) other.isOn = false;
        }

        internal bool AnyTogglesOn()
        {
            foreach (Toggle t in m_Toggles) if (t != null && t.isOn) return true;
            return false;
        }

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in m_Toggles.ToArray()) if (t != null) t.isOn = false;
            allowSwitchOff = old;
        }
    }

    public class InputField : Selectable
    {
        string m_Text = "";
        Graphic m_Placeholder;
        bool m_Focused;

        public string text
        {
            get => m_Text;
            // Setting text raises no event in this stub. Unity's InputField text setter invokes
            // onValueChanged, so here a test must call the popup's change handler itself.
            set => m_Text = value ?? "";
        }

        public Graphic placeholder
        {
            get => m_Placeholder;
            set => m_Placeholder = value;
        }

        public void ActivateInputField() => m_Focused = true;

        public void DeactivateInputField() => m_Focused = false;
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        Text m_CaptionText;
        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;

        /// The label showing the chosen option (null until set, as the scene would).
        public Text captionText
        {
            get => m_CaptionText;
            set
            {
                m_CaptionText = value;
                RefreshShownValue();
            }
        }

        public List<OptionData> options => m_Options ??= new List<OptionData>();

        /// Clamped to the options; the caption shows the chosen option.
        public int value
        {
            get => m_Value;
            set
            {
                // Setting value raises no onValueChanged in this stub, unlike Unity's Dropdown. A
                // handler that the scene would wire to that event has to be called directly.
                m_Value = Math.Clamp(value, 0, Math.Max(0, options.Count - 1));
                RefreshShownValue();
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options) this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Value >= 0 && m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }
    }
}
