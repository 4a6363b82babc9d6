// Stand-in for Unity's UnityEngine.UI.Graphic, Text and Image (the engine is not available here): state only, no drawing.
namespace UnityEngine.UI
{
    public partial class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public partial class Text : Graphic
    {
        public string text = "";
    }

    public partial class Image : Graphic
    {
        public Sprite sprite;

        /// <summary>Sizes the RectTransform to the sprite's pixel size, as Unity does at 100 pixels per unit.</summary>
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null)
            {
                return;
            }
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }
}
