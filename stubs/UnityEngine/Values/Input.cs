// Stand-in for the Unity engine (UnityEngine): Input (state set by the host or a test), Touch, KeyCode, Screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    [Serializable]
    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    // The host or a test sets the state; one-frame states (key/button down and up, axes) last
    // until EndFrame, which the frame loop calls at the end of every frame.
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] buttonsDown = new bool[3];
        private static readonly bool[] buttonsUp = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
        public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

        /// <summary>
        /// An axis with no value set this frame gives 0 in this stub, while Unity throws an
        /// ArgumentException for an axis name not set up in its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static void SetKeyDown(KeyCode key) { keysDown.Add(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetTouches(params Touch[] current) { touches = current ?? new Touch[0]; }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (buttons[button] == pressed)
            {
                return;
            }
            buttons[button] = pressed;
            (pressed ? buttonsDown : buttonsUp)[button] = true;
        }

        public static void EndFrame()
        {
            keysDown.Clear();
            axes.Clear();
            Array.Clear(buttonsDown, 0, buttonsDown.Length);
            Array.Clear(buttonsUp, 0, buttonsUp.Length);
        }
    }

    public static class Screen
    {
        private static int screenWidth = 1080;
        private static int screenHeight = 1920;

        public static int width { get { return screenWidth; } }
        public static int height { get { return screenHeight; } }

        /// <summary>
        /// The new size takes effect at once and the fullscreen flag is ignored, unlike Unity,
        /// which applies the fullscreen mode and changes the size at the end of the frame.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            screenWidth = width;
            screenHeight = height;
        }
    }
}
