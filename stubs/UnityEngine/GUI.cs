// Stand-in for the Unity engine: the immediate-mode GUI, its styles and skins, and GUITexture. Nothing is
// drawn: each frame's calls are kept so that the player can describe the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal class Call
        {
            public string Kind, Text;
            public Rect Rect;
        }

        public delegate void WindowFunction(int id);

        internal static readonly List<Call> Calls = new List<Call>();
        private static readonly GUISkin DefaultSkin = new GUISkin();
        private static GUISkin _skin = DefaultSkin;
        private static Vector2 _offset;

        public static GUISkin skin
        {
            get { return _skin; }
            set { _skin = value ?? DefaultSkin; }
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("texture", image == null ? null : image.name, position);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("label", text, position);
        }

        public static bool Button(Rect position, Texture image)
        {
            return Button(position, image == null ? null : image.name);
        }

        /// <summary>True in the frame that the mouse is released inside the button.</summary>
        public static bool Button(Rect position, string text)
        {
            var rect = Record("button", text, position);
            return Input.Released && rect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Record("window", text, clientRect);
            var outer = _offset;
            _offset = new Vector2(_offset.x + clientRect.x, _offset.y + clientRect.y);
            func(id);
            _offset = outer;
            return clientRect;
        }

        public static void FocusWindow(int windowID)
        {
        }

        private static Rect Record(string kind, string text, Rect position)
        {
            var rect = new Rect(position.x + _offset.x, position.y + _offset.y, position.width, position.height);
            Calls.Add(new Call { Kind = kind, Text = text, Rect = rect });
            return rect;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public Font font;
        public GUIStyleState normal = new GUIStyleState();
        public TextAnchor alignment;
    }

    public class GUISkin : Object
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
    }

    public enum TextAnchor
    {
        UpperLeft,
        MiddleCenter,
    }

    /// <summary>A texture on screen: transform.position in viewport units times the screen size, plus pixelInset.</summary>
    public class GUITexture : Behaviour
    {
        public Texture texture;
        public Rect pixelInset;

        /// <summary>The rect on screen, in pixels from the bottom left.</summary>
        internal Rect ScreenRect
        {
            get { return new Rect(transform.position.x * Screen.width + pixelInset.x, transform.position.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height); }
        }

        public bool HitTest(Vector3 screenPosition, Camera camera)
        {
            return enabled && ScreenRect.Contains(screenPosition);
        }
    }
}
