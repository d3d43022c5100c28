// Plain stand-in for the Unity engine (not Unity's code): immediate-mode GUI that records labels and fills and handles buttons.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextClipping { Overflow, Clip }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        static GUISkin defaultSkin;
        public static GUISkin skin { get => defaultSkin ??= new GUISkin(); set => defaultSkin = value; }

        static Vector2? pressPoint;

        internal static void ResetState()
        {
            matrix = Matrix4x4.identity; color = backgroundColor = contentColor = Color.white; enabled = true;
        }
        internal static void ResetAll() { ResetState(); defaultSkin = null; pressPoint = null; }
        internal static void ClearPress() { pressPoint = null; }

        static bool Repainting => Event.current != null && Event.current.type == EventType.Repaint;

        /// <summary>The rect on screen: the GUI rect through GUI.matrix.</summary>
        static Rect ToScreen(Rect r)
        {
            Vector3 a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
            Vector3 b = matrix.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0));
            return Rect.MinMaxRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.x, b.x), Math.Max(a.y, b.y));
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            // The style is ignored and nothing is drawn: on Repaint the stub only records the text
            // and its screen rect, where Unity renders the text with the style.
            if (Repainting) StandInPlayer.AddLabel(text ?? "", ToScreen(position));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            // The image is ignored; the stub records only the screen rect and the current
            // GUI.color, where Unity draws the texture tinted by that color.
            if (Repainting) StandInPlayer.fills.Add(new StandInPlayer.Fill(ToScreen(position), color));
        }

        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, new GUIContent(text), style);

        /// <summary>Pressed on MouseDown inside, clicked (true) on MouseUp inside the same rect, only while enabled.</summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Event e = Event.current;
            if (e == null) return false;
            Rect screen = ToScreen(position);
            if (e.type == EventType.Repaint)
            {
                if (!string.IsNullOrEmpty(content?.text)) StandInPlayer.AddLabel(content.text, screen);
                return false;
            }
            if (!enabled) return false;
            if (e.type == EventType.MouseDown && screen.Contains(e.mousePosition))
            {
                pressPoint = e.mousePosition; e.Use();
            }
            else if (e.type == EventType.MouseUp && screen.Contains(e.mousePosition) && pressPoint.HasValue && screen.Contains(pressPoint.Value))
            {
                pressPoint = null; e.Use(); return true;
            }
            return false;
        }

        /// <summary>
        /// Empty in this stub; Unity moves keyboard focus to the control named through
        /// GUI.SetNextControlName.
        /// </summary>
        public static void FocusControl(string name) { }
    }

    public sealed class GUIContent
    {
        public static GUIContent none => new GUIContent();
        public string text { get; set; } = "";
        public GUIContent() { }
        internal GUIContent(string text) { this.text = text; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle { wordWrap = true, padding = new RectOffset(2, 2, 1, 2), margin = new RectOffset(4, 4, 2, 2) };
    }

    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }
        internal GUIStyleState Copy() => new GUIStyleState { textColor = textColor, background = background };
    }

    public sealed class GUIStyle
    {
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public bool richText { get; set; } = true;
        public bool wordWrap { get; set; }
        public TextClipping clipping { get; set; }
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }

        public GUIStyle() { }
        public GUIStyle(GUIStyle other)
        {
            font = other.font; fontSize = other.fontSize; fontStyle = other.fontStyle; richText = other.richText;
            wordWrap = other.wordWrap; clipping = other.clipping; alignment = other.alignment;
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            margin = new RectOffset(other.margin.left, other.margin.right, other.margin.top, other.margin.bottom);
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy();
        }

        /// <summary>
        /// Height of the text wrapped to the width by a plain character advance: a CJK character
        /// (U+2E80 and above) is fontSize wide, any other half of it; lines are fontSize * 1.2 high.
        /// </summary>
        public float CalcHeight(GUIContent content, float width)
        {
            // A fontSize of zero falls back to 13 here, where Unity uses the font's own size; font
            // and fontStyle are never read, so heights only approximate Unity's glyph measurement.
            float size = fontSize > 0 ? fontSize : 13;
            float inner = width - padding.left - padding.right;
            int lines = 0;
            foreach (string part in (content?.text ?? "").Split('\n'))
                lines += wordWrap ? WrappedLines(part, size, inner) : 1;
            return lines * size * 1.2f + padding.top + padding.bottom;
        }

        static float Advance(char c, float size) => c >= '\u2E80' ? size : size * .5f;

        /// <summary>Greedy wrap: Latin words stay whole when they fit on a line, CJK characters break anywhere.</summary>
        static int WrappedLines(string text, float size, float width)
        {
            int lines = 1; float x = 0; int i = 0;
            while (i < text.Length)
            {
                int end = i + 1;
                if (text[i] != ' ' && text[i] < '\u2E80')
                    while (end < text.Length && text[end] != ' ' && text[end] < '\u2E80') end++;
                float word = 0;
                for (int k = i; k < end; k++) word += Advance(text[k], size);
                if (text[i] == ' ') { x += word; i = end; continue; } // spaces may hang past the edge
                if (x > 0 && x + word > width) { lines++; x = 0; }
                if (word <= width || x > 0) { x += word; i = end; continue; }
                // A word wider than the line breaks by character.
                for (int k = i; k < end; k++)
                {
                    float w = Advance(text[k], size);
                    if (x > 0 && x + w > width) { lines++; x = 0; }
                    x += w;
                }
                i = end;
            }
            return lines;
        }
    }
}
