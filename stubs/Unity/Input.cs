// Stand-in for the Unity engine's Input: no keyboard or mouse is read; everything is false or zero
// unless the host scripts it (SetMousePosition, SetKey, SetMouseButton, SetScroll), and a key or
// button changed between frames counts as pressed or released during the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Delete = 127,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        private static readonly Dictionary<KeyCode, int> DownFrame = new Dictionary<KeyCode, int>();
        private static readonly Dictionary<KeyCode, int> UpFrame = new Dictionary<KeyCode, int>();
        private static Vector2 _scroll;
        private static int _scrollFrame = -1;

        public static Vector3 mousePosition { get; private set; }
        public static bool mousePresent { get; private set; }
        public static Vector2 mouseScrollDelta => _scrollFrame == Time.frameCount ? _scroll : Vector2.zero;

        public static bool GetKey(KeyCode key) => Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetKeyUp(KeyCode key) => UpFrame.TryGetValue(key, out var f) && f == Time.frameCount;
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

        /// <summary>Host: places the mouse (screen pixels, origin bottom-left); from then on the mouse is present.</summary>
        public static void SetMousePosition(Vector2 position)
        {
            mousePosition = position;
            mousePresent = true;
        }

        /// <summary>Host: presses or releases a key; GetKeyDown/GetKeyUp see it during the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down == Held.Contains(key)) return;
            var frame = Engine.FrameCount + 1;
            if (down)
            {
                Held.Add(key);
                DownFrame[key] = frame;
            }
            else
            {
                Held.Remove(key);
                UpFrame[key] = frame;
            }
        }

        public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

        /// <summary>Host: a wheel turn that mouseScrollDelta reports during the next frame.</summary>
        public static void SetScroll(Vector2 delta)
        {
            _scroll = delta;
            _scrollFrame = Engine.FrameCount + 1;
        }

        /// <summary>The mouse at a point until disposed, for a simulated click.</summary>
        internal static IDisposable PointerAt(Vector2 position)
        {
            var restore = new Restore(mousePosition, mousePresent);
            mousePosition = position;
            mousePresent = true;
            return restore;
        }

        private sealed class Restore : IDisposable
        {
            private readonly Vector3 _position;
            private readonly bool _present;
            public Restore(Vector3 position, bool present) { _position = position; _present = present; }

            public void Dispose()
            {
                mousePosition = _position;
                mousePresent = _present;
            }
        }
    }
}
