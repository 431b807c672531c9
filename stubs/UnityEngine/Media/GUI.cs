// Engine stand-in: immediate-mode GUI (keeps its skin and colour, lays out and draws nothing; a button is pressed and a text field typed into by the Player, by the label or text they show).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { MiddleLeft = 3, MiddleCenter = 4 }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
    }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public RectOffset margin { get; set; } = new RectOffset();
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle textField { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public GUIStyle horizontalSlider { get; set; } = new GUIStyle();
        public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle();
        public GUIStyle verticalSlider { get; set; } = new GUIStyle();
        public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle();
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal readonly string m_kind;
        internal readonly float m_value;
        internal GUILayoutOption(string kind, float value) { m_kind = kind; m_value = value; }
    }

    public static class GUI
    {
        static GUISkin s_skin;
        public static GUISkin skin
        {
            get { if (s_skin == null) s_skin = new GUISkin(); return s_skin; }
            set { s_skin = value; }
        }
        public static Color color { get; set; } = Color.white;
        public static bool changed { get; set; }

        // What the last OnGUI pass drew: the buttons' labels (and the colour each was drawn in), the text fields' texts and the labels, in order.
        internal static readonly List<string> s_buttons = new List<string>(), s_fields = new List<string>(), s_labels = new List<string>();
        internal static readonly List<Color> s_buttonColors = new List<Color>();
        static readonly List<string> s_drawingButtons = new List<string>(), s_drawingFields = new List<string>(), s_drawingLabels = new List<string>();
        static readonly List<Color> s_drawingColors = new List<Color>();
        // The Player's tap on a button by its label, and the text typed into the focused field (by its place in the pass).
        internal static string s_tapped;
        internal static int s_focusedField;
        internal static string s_typed;

        internal static void BeginPass()
        {
            s_buttons.Clear(); s_buttons.AddRange(s_drawingButtons); s_drawingButtons.Clear();
            s_fields.Clear(); s_fields.AddRange(s_drawingFields); s_drawingFields.Clear();
            s_labels.Clear(); s_labels.AddRange(s_drawingLabels); s_drawingLabels.Clear();
            s_buttonColors.Clear(); s_buttonColors.AddRange(s_drawingColors); s_drawingColors.Clear();
        }

        internal static void Label(string text) { s_drawingLabels.Add(text); }

        internal static bool Button(string text)
        {
            s_drawingButtons.Add(text);
            s_drawingColors.Add(color);
            if (s_tapped == null || s_tapped != text) return false;
            s_tapped = null;
            changed = true;
            return true;
        }

        internal static string TextField(string text)
        {
            int index = s_drawingFields.Count;
            s_drawingFields.Add(text);
            if (s_typed == null || index != s_focusedField) return text;
            string typed = s_typed;
            s_typed = null;
            changed = true;
            return typed;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption("MinHeight", minHeight); }
        public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption("ExpandHeight", expand ? 1f : 0f); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The position comes back as it was given, since nothing scrolls here, while Unity returns
        /// the position after the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void FlexibleSpace() { }
        public static void Space(float pixels) { }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
        /// <summary>
        /// This is true only on the pass that takes a tap, as with Button, while Unity's
        /// RepeatButton is true on every pass while the button is held down.
        /// </summary>
        public static bool RepeatButton(string text, params GUILayoutOption[] options) { return GUI.Button(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.TextField(text); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
