// Engine stand-in: input and screen (no device: nothing is pressed or touched; the screen keeps the size set on it).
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

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return s_noTouches; } }
        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // A landscape phone screen.
        static int s_width = 1920, s_height = 1080;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        public static float dpi { get { return 420f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0 && height > 0) { s_width = width; s_height = height; }
        }
    }

    public enum TouchScreenKeyboardType { Default = 0 }

    // The on-screen keyboard: opened with its text, it stays open until the code closes it.
    public class TouchScreenKeyboard
    {
        TouchScreenKeyboard(string text) { this.text = text; }
        public string text { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline) { return new TouchScreenKeyboard(text); }
    }
}
