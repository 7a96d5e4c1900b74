// A stand-in for the game engine's API: the immediate GUI (top-left based rects). Every control drawn is
// recorded in Engine.Controls; a release of button 0 inside a button makes it return true once.
namespace UnityEngine
{
    // The engine's numbering (three a row, top row first), which GUIText.GetScreenRect relies on.
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleCenter = 4
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }

    public class GUIContent
    {
        internal string text = "";
        internal Texture image;

        internal GUIContent(string text) => this.text = text ?? "";

        public GUIContent(Texture image) => this.image = image;

        internal string Label => text.Length > 0 || !image ? text : image.name;
    }

    public class GUIStyleState
    {
        public Color textColor = new Color(1, 1, 1, 1);
    }

    public class GUIStyle
    {
        public Font font;
        public TextAnchor alignment;
        public bool wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }

    public class GUISkin : Object
    {
        public Font font;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static readonly GUISkin defaultSkin = new GUISkin { name = "Default" };
        static GUISkin currentSkin;

        public static GUISkin skin
        {
            get => currentSkin ?? defaultSkin;
            set => currentSkin = value;
        }

        public static Color color { get; set; }

        public static int depth { get; set; }

        /// <summary>Reset before each OnGUI call, as the engine does.</summary>
        internal static void ResetState()
        {
            currentSkin = null;
            color = new Color(1, 1, 1, 1);
            depth = 0;
        }

        public static bool Button(Rect position, string text) => Button(position, new GUIContent(text), null);

        public static bool Button(Rect position, GUIContent content) => Button(position, content, null);

        internal static bool Button(Rect position, GUIContent content, GUIStyle style) =>
            Engine.TakeClick(Engine.Record("Button", content.Label, null, position));

        public static void Label(Rect position, string text) => Engine.Record("Label", text, null, position);

        public static void Label(Rect position, string text, GUIStyle style) => Engine.Record("Label", text, null, position);

        public static void Box(Rect position, string text) => Engine.Record("Box", text, null, position);

        public static void DrawTexture(Rect position, Texture image) =>
            Engine.Record("DrawTexture", image ? image.name : "", null, position);

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) =>
            HorizontalSlider(position, value, leftValue, rightValue, null, null);

        static Rect? pressedSlider;

        /// <summary>Once button 0 is pressed inside, the value follows the pointer's x, clamped to the ends, until release.</summary>
        internal static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue,
            GUIStyle slider, GUIStyle thumb)
        {
            Rect abs = Engine.Record("HorizontalSlider", "", null, position);
            if (Engine.downEdge && Engine.PointerIn(abs))
            {
                pressedSlider = abs;
            }
            else if (!Engine.held)
            {
                pressedSlider = null;
            }
            if (pressedSlider.Equals(abs) && abs.width > 0)
            {
                float t = System.Math.Clamp((Engine.px - abs.x) / abs.width, 0f, 1f);
                value = leftValue + t * (rightValue - leftValue);
            }
            Engine.TakeClick(abs);
            Engine.Controls[Engine.Controls.Count - 1].Value = value;
            return value;
        }

        /// <summary>Records the window and draws its controls offset by its position.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Engine.Record("Window", text, null, clientRect);
            Engine.InWindow(clientRect, () => func(id));
            return clientRect;
        }
    }
}
