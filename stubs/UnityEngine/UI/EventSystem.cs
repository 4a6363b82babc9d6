// Stand-in for Unity's UnityEngine.EventSystems (the engine is not available here): the current event system, pointer event data and the handler interfaces.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public partial class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable()
        {
            current = this;
        }

        void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>Whether the pointer is over an active UI graphic (UI is laid out in screen pixels).</summary>
        public bool IsPointerOverGameObject()
        {
            Vector3 p = Input.mousePosition;
            Vector3[] corners = new Vector3[4];
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (!g.isActiveAndEnabled || g.rectTransform == null)
                {
                    continue;
                }
                g.rectTransform.GetWorldCorners(corners);
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public partial class PointerEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;

        public PointerEventData(EventSystem eventSystem)
        {
        }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
