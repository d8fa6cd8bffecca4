// Stand-in for Unity's immediate-mode GUI (IMGUI): GUI, GUIStyle, GUIStyleState, GUISkin and
// TextAnchor. Nothing is rendered: GUI.Button answers the host's click in the MouseUp pass, and
// every control drawn in the Repaint pass is recorded in GUI.drawn for the host's "screen" command.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public sealed class GUIStyle
    {
        public string name { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyleState normal { get; set; } = new GUIStyleState();

        public static GUIStyle none
        {
            get { return new GUIStyle(); }
        }

        // A style named after a skin's style; there is no skin here, so only the name is kept.
        public static implicit operator GUIStyle(string name)
        {
            return new GUIStyle { name = name };
        }
    }

    public sealed class GUISkin : Object { }

    public static class GUI
    {
        // One control drawn in a Repaint pass: its kind (Button, Label, Texture, TextField,
        // PasswordField), its rect in GUI coordinates (origin top left), its text or texture name,
        // and GUI.color at the time.
        public sealed class Drawn
        {
            public readonly string kind;
            public readonly Rect rect;
            public readonly string text;
            public readonly Color color;

            internal Drawn(string kind, Rect rect, string text, Color color)
            {
                this.kind = kind;
                this.rect = rect;
                this.text = text;
                this.color = color;
            }
        }

        static readonly List<Drawn> items = new List<Drawn>();
        static int itemsFrame = -1;

        public static Color color { get; set; } = Color.white;

        static GUI()
        {
            Engine.ResetState += () =>
            {
                items.Clear();
                color = Color.white;
            };
        }

        // What the last frame's Repaint pass drew, in drawing order.
        public static IReadOnlyList<Drawn> drawn
        {
            get
            {
                StartFrame();
                return items;
            }
        }

        // A new frame starts with an empty list, even when nothing is drawn in it.
        static void StartFrame()
        {
            if (itemsFrame != Time.frameCount)
            {
                items.Clear();
                itemsFrame = Time.frameCount;
            }
        }

        static void Record(string kind, Rect rect, string text)
        {
            StartFrame();
            if (Event.current != null && Event.current.type == EventType.Repaint)
            {
                items.Add(new Drawn(kind, rect, text, color));
            }
        }

        static string NameOf(Texture texture)
        {
            return texture != null ? texture.name : string.Empty;
        }

        static bool Clicked(Rect position)
        {
            return Event.current != null && Event.current.type == EventType.MouseUp && position.Contains(Event.current.mousePosition);
        }

        public static bool Button(Rect position, Texture image, GUIStyle style)
        {
            Record("Button", position, NameOf(image));
            return Clicked(position);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Record("Button", position, text);
            return Clicked(position);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Record("Label", position, text);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("Texture", position, NameOf(image));
        }

        // There is no typing into IMGUI fields here, so the text comes back as it went in.
        public static string TextField(Rect position, string text, GUIStyle style)
        {
            Record("TextField", position, text);
            return text;
        }

        public static string PasswordField(Rect position, string password, char maskChar, GUIStyle style)
        {
            Record("PasswordField", position, new string(maskChar, password.Length));
            return password;
        }

        // Keyboard focus only matters for typing, which does not happen here.
        public static void FocusControl(string name) { }
    }
}
