// Stand-in for Unity's UnityEngine.UI.Selectable, Button and Toggle (the engine is not available here): state and events, no drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        public virtual bool IsInteractable()
        {
            // Only the field counts here; Unity also honours the interactable flag of parent
            // CanvasGroups.
            return interactable;
        }

        public bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public partial class Button : Selectable, IPointerClickHandler
    {
        public partial class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click invokes onClick only while the button is active and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any click passes here, as eventData is ignored; Unity also requires the left mouse
            // button.
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            onClick.Invoke();
        }
    }

    public partial class Toggle : Selectable, IPointerClickHandler
    {
        public partial class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool mIsOn;

        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value)
                {
                    return;
                }
                mIsOn = value;
                onValueChanged.Invoke(mIsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }
    }
}
