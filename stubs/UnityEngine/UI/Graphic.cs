// Stand-in for the engine's UI graphics (Graphic, Image, Text): they keep colour, sprite, text and fill; nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        private Material ownMaterial;

        public Color color { get; set; } = Color.white;

        // No material is ever set, so the graphic renders with a default one, one per graphic here.
        public Material materialForRendering => ownMaterial ??= new Material { name = "Default UI Material" };

        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
