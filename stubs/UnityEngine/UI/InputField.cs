// Stand-in for Unity's UnityEngine.UI.InputField (the engine is not available here): text, focus and the end-edit event, no caret or drawing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        public partial class SubmitEvent : UnityEvent<string>
        {
        }

        public SubmitEvent onEndEdit = new SubmitEvent();
        string mText = "";
        bool mFocused;

        public bool isFocused
        {
            get { return mFocused; }
        }

        public string text
        {
            get { return mText; }
            set { mText = value ?? ""; }
        }

        /// <summary>Focuses the field: typed text goes into it until Return or deactivation.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            mFocused = true;
        }

        /// <summary>Ends the edit: unfocuses and fires onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!mFocused)
            {
                return;
            }
            mFocused = false;
            onEndEdit.Invoke(mText);
        }

        /// <summary>While focused, Return ends the edit.</summary>
        void Update()
        {
            if (!mFocused)
            {
                return;
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                DeactivateInputField();
            }
        }

        /// <summary>Hiding the field drops the focus without ending the edit (keys here are down and up in one frame,
        /// so an onEndEdit sent from a Return-driven hide would see Return again).</summary>
        void OnDisable()
        {
            mFocused = false;
        }
    }
}
