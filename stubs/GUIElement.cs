// A stand-in for the game engine's API: screen-space GUI elements placed by transform.position in
// viewport units (0 to 1), in the bottom-left based coordinates of Input.mousePosition.
using System.Linq;

namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
        public virtual Rect GetScreenRect() => new Rect(0, 0, 0, 0);
    }

    public class GUITexture : GUIElement
    {
        public Texture texture { get; set; }

        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public Rect pixelInset { get; set; }

        /// <summary>The position times the screen plus pixelInset, widened by localScale times the screen, centred.</summary>
        public override Rect GetScreenRect()
        {
            Vector3 p = transform.position, s = transform.localScale;
            float w = Screen.width, h = Screen.height;
            Rect i = pixelInset;
            return new Rect(p.x * w + i.x - s.x * w / 2, p.y * h + i.y - s.y * h / 2, i.width + s.x * w, i.height + s.y * h);
        }
    }

    public class GUIText : GUIElement
    {
        public string text { get; set; } = "";

        public Font font { get; set; }

        internal int fontSize { get; set; }

        internal TextAnchor anchor { get; set; }

        internal Vector2 pixelOffset { get; set; }

        /// <summary>The text's approximate box (fontSize or 16 px a line, half that a character) placed by anchor.</summary>
        public override Rect GetScreenRect()
        {
            float size = fontSize > 0 ? fontSize : 16;
            string[] lines = (text ?? "").Split('\n');
            float w = lines.Max(l => l.Length) * size / 2, h = lines.Length * size;
            Vector3 p = transform.position;
            float x = p.x * Screen.width + pixelOffset.x, y = p.y * Screen.height + pixelOffset.y;
            int a = (int)anchor;
            return new Rect(x - w * (a % 3) / 2, y - h + h * (a / 3) / 2, w, h);
        }
    }
}
