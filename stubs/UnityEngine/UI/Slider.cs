// Stand-in for Unity's UnityEngine.UI.Slider (the engine is not available here): a clamped value with its event, no drawing.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Slider : Selectable
    {
        public partial class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        float mMinValue = 0f;
        float mMaxValue = 1f;
        float mValue = 0f;

        public float minValue
        {
            get { return mMinValue; }
            set { mMinValue = value; this.value = mValue; }
        }

        public float maxValue
        {
            get { return mMaxValue; }
            set { mMaxValue = value; this.value = mValue; }
        }

        public float value
        {
            get { return mValue; }
            set
            {
                float v = Mathf.Clamp(value, mMinValue, mMaxValue);
                if (mValue == v)
                {
                    return;
                }
                mValue = v;
                onValueChanged.Invoke(mValue);
            }
        }
    }
}
