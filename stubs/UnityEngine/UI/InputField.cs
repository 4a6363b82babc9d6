// Stand-in for Unity's UnityEngine.UI.InputField (the engine is not available here): text, focus and the edit events, no caret or drawing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class InputField : Selectable
    {
        public partial class SubmitEvent : UnityEvent<string>
        {
        }

        public partial class OnChangeEvent : UnityEvent<string>
        {
        }

        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        /// <summary>Shows the text, if set.</summary>
        public Text textComponent;
        string mText = "";
        bool mFocused;

        public bool isFocused
        {
            get { return mFocused; }
        }

        /// <summary>A change shows the new text and fires onValueChanged.</summary>
        public string text
        {
            get { return mText; }
            set
            {
                value = value ?? "";
                if (mText == value)
                {
                    return;
                }
                mText = value;
                if (textComponent != null)
                {
                    textComponent.text = mText;
                }
                onValueChanged.Invoke(mText);
            }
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

        /// <summary>While focused, typed characters (Input.inputString) go into the text; Backspace deletes, Return ends the edit.</summary>
        void Update()
        {
            if (!mFocused)
            {
                return;
            }
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                {
                    if (mText.Length > 0)
                    {
                        text = mText.Substring(0, mText.Length - 1);
                    }
                }
                else if (c == '\n' || c == '\r')
                {
                    DeactivateInputField();
                    return;
                }
                else
                {
                    text = mText + c;
                }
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
