// Stand-in for Unity's UnityEngine.UI components (Graphic, Text, Image, Button, SpriteState, CanvasScaler, ScrollRect, GraphicRaycaster): only the members the game calls.
namespace UnityEngine.UI
{
    /// <summary>
    /// Unity's Graphic requires a RectTransform; this stub does not, so rectTransform's cast throws
    /// on a plain Transform.
    /// </summary>
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
    }

    public class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class ScrollRect : Behaviour
    {
        public float verticalNormalizedPosition { get; set; }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : Behaviour
    {
    }
}
