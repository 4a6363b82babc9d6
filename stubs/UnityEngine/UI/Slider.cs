// Stand-in for Unity's UnityEngine.UI.Slider (the engine is not available here): a value clamped to 0..1, no drawing.
namespace UnityEngine.UI
{
    public partial class Slider : Selectable
    {
        float mValue = 0f;

        public float value
        {
            get { return mValue; }
            set
            {
                mValue = Mathf.Clamp01(value);
            }
        }
    }
}
