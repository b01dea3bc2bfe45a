// Stand-in for the engine's UnityEngine.UI.Toggle: a click flips isOn; a change of isOn tells
// the toggle's group and invokes onValueChanged. The group a prefab sets (m_Group) is joined when
// the toggle is enabled; a prefab's toggle may start on (m_IsOn).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        private ToggleGroup toggleGroup;
        [SerializeField] private ToggleGroup m_Group;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null) toggleGroup.UnregisterToggle(this);
                toggleGroup = m_Group = value;
                if (toggleGroup != null)
                {
                    toggleGroup.RegisterToggle(this);
                    if (m_IsOn) toggleGroup.NotifyToggleOn(this);
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null && toggleGroup != m_Group) group = m_Group;
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_IsOn && toggleGroup != null && toggleGroup.isActiveAndEnabled) toggleGroup.NotifyToggleOn(this);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData != null && eventData.button != PointerEventData.InputButton.Left) return;
            Flip();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Flip();
        }

        // In a group that may not be left empty, the toggle that is on stays on.
        private void Flip()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (m_IsOn && toggleGroup != null && toggleGroup.isActiveAndEnabled && !toggleGroup.allowSwitchOff) return;
            isOn = !m_IsOn;
        }
    }
}
