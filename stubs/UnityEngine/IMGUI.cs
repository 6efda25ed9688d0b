// Stand-in for Unity's immediate mode GUI (Unity is not rebuilt; nothing is drawn): controls take
// the host's mouse events, so a button or a selection grid answers a mouse-up inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8, Ignore = 11 }

    public enum FocusType { Keyboard = 1, Passive = 2 }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Event
    {
        public static Event current;

        public EventType type;
        public int button;
        public Vector2 mousePosition;

        // While another control holds the mouse, mouse events are not for this one.
        public EventType GetTypeForControl(int controlID) =>
            GUIUtility.hotControl != 0 && GUIUtility.hotControl != controlID && type <= EventType.MouseUp ? EventType.Ignore : type;
    }

    public static class GUIUtility
    {
        internal static int lastControlID;

        public static int hotControl;

        // Ids follow the order of the calls in one OnGUI, so a control gets the same id every pass.
        public static int GetControlID(int hint, FocusType focus) => ++lastControlID;
    }

    public class GUIContent
    {
        public string text;
        public Texture image;

        public GUIContent(string text = "") { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    // Text is measured as half the font size a character, one and a half lines high.
    public class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public TextAnchor alignment;
        public int fontSize;
        public Font font;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            name = other.name;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
            alignment = other.alignment;
            fontSize = other.fontSize;
            font = other.font;
        }

        public static implicit operator GUIStyle(string styleName) => GUI.skin.GetStyle(styleName);

        private float Size => fontSize > 0 ? fontSize : 12;

        public Vector2 CalcSize(GUIContent content) => new Vector2((content.text ?? string.Empty).Length * Size / 2, CalcHeight(content, 0));

        /// <summary>
        /// The width is ignored here, whereas Unity wraps the text to it when the style wraps
        /// words, so a long text still gets the height of one line.
        /// </summary>
        public float CalcHeight(GUIContent content, float width) => Size * 1.5f;
    }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle label = new GUIStyle { name = "label" };
        public GUIStyle button = new GUIStyle { name = "button" };
        public GUIStyle box = new GUIStyle { name = "box" };

        public GUIStyle GetStyle(string styleName)
        {
            // Only these three styles are known here; names that Unity's skin also has, such as
            // textfield or toggle, fall through to the warning.
            foreach (GUIStyle style in new[] { label, button, box })
                if (style.name == styleName.ToLowerInvariant())
                    return style;
            Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
            return new GUIStyle();
        }
    }

    public static class GUI
    {
        private static GUISkin currentSkin = new GUISkin();
        private static readonly List<(Rect position, Vector2 scroll)> views = new List<(Rect, Vector2)>();

        public static Color color = Color.white;
        public static bool enabled = true;

        // Null stands for the default skin.
        public static GUISkin skin { get => currentSkin; set => currentSkin = value ?? new GUISkin(); }

        internal static void Reset()
        {
            currentSkin = new GUISkin();
            color = Color.white;
            enabled = true;
            GUIUtility.hotControl = 0;
            Event.current = null;
        }

        internal static void BeginPass()
        {
            views.Clear();
            GUIUtility.lastControlID = 0;
        }

        // A mouse-up inside the rect, inside every open scroll view and with the GUI enabled.
        private static bool MouseUpIn(Rect r, out Vector2 local)
        {
            local = Event.current.mousePosition;
            bool inside = Event.current.type == EventType.MouseUp && enabled;
            foreach ((Rect position, Vector2 scroll) in views)
            {
                inside &= position.Contains(local);
                local = local - new Vector2(position.x, position.y) + scroll;
            }
            return inside && r.Contains(local);
        }

        /// <summary>
        /// A mouse-up alone is enough here, and the content and style go unused; in Unity the
        /// button must also have taken the mouse-down.
        /// </summary>
        public static bool Button(Rect position, GUIContent content) => MouseUpIn(position, out _);
        public static bool Button(Rect position, string text, GUIStyle style) => MouseUpIn(position, out _);

        public static void Label(Rect position, Texture image)
        {
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode = ScaleMode.StretchToFill)
        {
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            views.Add((position, scrollPosition));
            // Handed back unchanged, since this stub has no scrollbars or dragging; Unity returns
            // the position as they moved it.
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            if (views.Count > 0)
                views.RemoveAt(views.Count - 1);
        }

        // The cell under a mouse-up, else the selection as it was.
        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            if (contents.Length == 0 || !MouseUpIn(position, out Vector2 p))
                return selected;
            int rows = (contents.Length + xCount - 1) / xCount;
            int cell = (int)((p.y - position.y) / (position.height / rows)) * xCount + (int)((p.x - position.x) / (position.width / xCount));
            return cell < contents.Length ? cell : selected;
        }
    }
}
