// Stand-in for Unity's UnityEngine.UI.ScrollRect and CanvasScaler (the engine is not available here): scroll positions and their event, no layout.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class ScrollRect : MonoBehaviour
    {
        public partial class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public RectTransform content;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 mNormalizedPosition;

        public float horizontalNormalizedPosition
        {
            get { return mNormalizedPosition.x; }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return mNormalizedPosition.y; }
            set { SetNormalizedPosition(value, 1); }
        }

        /// <summary>
        /// Keeps the position (0 = left/bottom, 1 = right/top), moves the content inside the view so the
        /// same fraction of its hidden part lies before the view, and fires onValueChanged on a change.
        /// </summary>
        void SetNormalizedPosition(float value, int axis)
        {
            if (mNormalizedPosition[axis] == value)
            {
                return;
            }
            mNormalizedPosition[axis] = value;
            RectTransform view = transform as RectTransform;
            if (content != null && view != null)
            {
                Rect contentRect = content.rect;
                Rect viewRect = view.rect;
                float hidden = axis == 0 ? contentRect.width - viewRect.width : contentRect.height - viewRect.height;
                if (hidden > 0)
                {
                    Vector3 local = content.localPosition;
                    float contentMin = local[axis] + (axis == 0 ? contentRect.xMin : contentRect.yMin);
                    float viewMin = axis == 0 ? viewRect.xMin : viewRect.yMin;
                    local[axis] += viewMin - value * hidden - contentMin;
                    content.localPosition = local;
                }
            }
            onValueChanged.Invoke(mNormalizedPosition);
        }
    }

    public partial class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}
