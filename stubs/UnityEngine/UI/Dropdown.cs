// Stand-in for Unity's UnityEngine.UI.Dropdown (the engine is not available here): options and the chosen index, no list drawing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public partial class Dropdown : Selectable
    {
        public partial class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        /// <summary>Shows the chosen option's text, if set.</summary>
        public Text captionText;
        int mValue;

        /// <summary>Clamped to the options; a change shows the new option.</summary>
        public int value
        {
            get { return mValue; }
            set
            {
                if (options.Count == 0)
                {
                    return;
                }
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (value == mValue)
                {
                    return;
                }
                mValue = value;
                RefreshShownValue();
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            mValue = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
            {
                captionText.text = options.Count > 0 ? options[Mathf.Clamp(mValue, 0, options.Count - 1)].text : "";
            }
        }
    }
}
