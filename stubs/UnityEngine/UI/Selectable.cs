// Stand-in for UnityEngine.UI.Selectable, Button, Toggle, ToggleGroup, Slider and Scrollbar: the
// controls' values and events. A pointer click on an active, interactable Button invokes onClick and
// flips a Toggle; a Toggle in a group turns the group's others off; Slider and Scrollbar clamp their
// value. Value setters fire onValueChanged only when the value changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get { return m_TargetGraphic as Image; }
            set { m_TargetGraphic = value; }
        }

        /// <summary>
        /// Only the flag counts here; Unity's Selectable also returns false when an enclosing
        /// CanvasGroup has interactable turned off.
        /// </summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// Empty in this stub; in Unity, selecting and deselecting update the selection state and
        /// its colour or sprite transition.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public Graphic graphic;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                    m_Group.UnregisterToggle(this);
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn && IsActive())
                        m_Group.NotifyToggleOn(this);
                }
            }
        }

        /// <summary>
        /// Sets the value; in a group, turning on turns the others off, and the last one on stays on
        /// unless the group allows switching off. Fires onValueChanged when the value changed. The
        /// checkmark graphic shows while on.
        /// </summary>
        void Set(bool value)
        {
            if (m_IsOn == value)
                return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            if (graphic != null)
                graphic.CrossFadeAlpha(m_IsOn ? 1 : 0, 0, true);
            // This stub fires only when the final value is the one asked for, so a toggle the
            // group forced back on stays silent; Unity's Toggle fires onValueChanged with the
            // final value in that case too.
            if (m_IsOn == value)
                onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            if (m_Group != null)
            {
                m_Group.RegisterToggle(this);
                if (m_IsOn)
                    m_Group.NotifyToggleOn(this);
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] readonly List<Toggle> m_Toggles = new List<Toggle>();

        /// <summary>
        /// No setter here, unlike Unity's ToggleGroup, where allowSwitchOff can also be set from
        /// code.
        /// </summary>
        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
        }

        public void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
                m_Toggles.Add(toggle);
        }

        public void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            // Unity throws an ArgumentException when the toggle is not registered with the group;
            // this stub just turns the others off.
            foreach (var t in m_Toggles.ToArray())
                if (t != toggle)
                    t.isOn = false;
        }

        public bool AnyTogglesOn()
        {
            return m_Toggles.Any(t => t.isOn);
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        public virtual float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        /// <summary>Clamps to min..max; fires onValueChanged when it changed.</summary>
        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v)
                return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_Value;
        public int numberOfSteps;
        public ScrollEvent onValueChanged = new ScrollEvent();

        /// <summary>The position 0..1 (snapped to numberOfSteps when above 1); fires onValueChanged when it changed.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (numberOfSteps > 1)
                    v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
                if (m_Value == v)
                    return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
