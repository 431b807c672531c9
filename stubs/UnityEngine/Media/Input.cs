// Engine stand-in: input and screen (one finger, pressed, moved and lifted by the Player's typed touches and drags, reported as a touch and as mouse button 0; the screen keeps the size set on it).
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        Escape = 27, Space = 32,
        Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54
    }

    public static class Input
    {
        static readonly Touch[] s_noTouches = new Touch[0];
        // The finger as this frame reports it: null when nothing touches the screen.
        static TouchPhase? s_phase;
        static Vector2 s_position, s_delta;
        // What the Player has done since the last frame began, reported from the next one.
        static TouchPhase? s_nextPhase;
        static Vector2 s_nextPosition;

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return s_position; } }
        public static int touchCount { get { return s_phase.HasValue ? 1 : 0; } }
        public static Touch[] touches { get { return s_phase.HasValue ? new[] { GetTouch(0) } : s_noTouches; } }
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !s_phase.HasValue) throw new ArgumentException("Index out of bounds.");
            return new Touch { phase = s_phase.Value, deltaPosition = s_delta };
        }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return button == 0 && s_phase.HasValue && s_phase != TouchPhase.Ended; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_phase == TouchPhase.Ended; }

        // The Player's finger: down at a screen point, moved, lifted; each shows from the next frame on.
        internal static void Press(Vector2 position) { s_nextPhase = TouchPhase.Began; s_nextPosition = position; }
        internal static void MoveTo(Vector2 position) { if (s_nextPhase != TouchPhase.Began) s_nextPhase = TouchPhase.Moved; s_nextPosition = position; }
        internal static void Release() { s_nextPhase = TouchPhase.Ended; }

        // At the start of a frame: what the finger did since the last one, or a finger held still, or none after a lift.
        internal static void BeginFrame()
        {
            if (s_nextPhase.HasValue)
            {
                s_delta = s_nextPhase == TouchPhase.Began ? Vector2.zero : new Vector2(s_nextPosition.x - s_position.x, s_nextPosition.y - s_position.y);
                s_phase = s_nextPhase;
                s_position = s_nextPosition;
                s_nextPhase = null;
            }
            else if (s_phase == TouchPhase.Ended) s_phase = null;
            else if (s_phase.HasValue) { s_phase = TouchPhase.Stationary; s_delta = Vector2.zero; }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // A landscape phone screen.
        const int NativeWidth = 1920, NativeHeight = 1080;
        static int s_width = NativeWidth, s_height = NativeHeight;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static float dpi { get { return 420f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0) { s_width = width; s_height = height; }
        }

        internal static void ResetState() { s_width = NativeWidth; s_height = NativeHeight; }
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    // The on-screen keyboard: opened with its text, it stays open until the Player types into it, which gives it its text and then reports it done.
    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard s_open;

        TouchScreenKeyboard(string text) { this.text = text; }
        public string text { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return s_open = new TouchScreenKeyboard(text); }
    }
}
