// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Input, fed by the start through
// EngineHost (keys, mouse, touches, typed text), and the on-screen keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The keys the game and the start name; the mouse buttons come last, from Mouse0 on.
    /// </summary>
    public enum KeyCode
    {
        None,
        Backspace,
        Tab,
        Return,
        Escape,
        KeypadPeriod,
        KeypadEnter,
        F10,
        F11,
        RightShift,
        LeftShift,
        RightControl,
        LeftControl,
        RightAlt,
        LeftAlt,
        RightCommand,
        LeftCommand,
        Mouse0
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    /// <summary>
    /// One finger on the screen.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// What the player does, as the start fed it in. A key or button pressed shows as down for the one
    /// frame that follows; a second change of the same key waits for the frame after.
    /// </summary>
    public static class Input
    {
        internal enum EventKind
        {
            KeyDown,
            KeyUp,
            MouseMove,
            TouchBegin,
            TouchEnd,
            Text
        }

        private struct InputEvent
        {
            public EventKind Kind;
            public int Code;
            public Vector2 Position;
            public string Text;
        }

        private static readonly List<InputEvent> sQueue = new List<InputEvent>();
        private static readonly HashSet<int> sHeld = new HashSet<int>();
        private static readonly HashSet<int> sDown = new HashSet<int>();
        private static readonly HashSet<int> sUp = new HashSet<int>();
        private static readonly List<Touch> sTouches = new List<Touch>();
        private static Vector3 sMousePosition;
        private static string sInputString = string.Empty;

        public static bool mousePresent { get { return true; } }
        public static Vector3 mousePosition { get { return sMousePosition; } }
        public static string inputString { get { return sInputString; } }
        public static int touchCount { get { return sTouches.Count; } }
        public static Touch[] touches { get { return sTouches.ToArray(); } }

        public static bool GetKey(KeyCode key) { return sHeld.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return sUp.Contains((int)key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// The start feeds in no wheel or stick, so every axis (the game asks for "Mouse ScrollWheel") is 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return 0f;
        }

        internal static void Feed(EventKind kind, int code, Vector2 position, string text)
        {
            InputEvent e;
            e.Kind = kind;
            e.Code = code;
            e.Position = position;
            e.Text = text;
            sQueue.Add(e);
        }

        /// <summary>
        /// Applies the events fed since the last frame, up to the first that changes again something this
        /// frame already changed (that one and the rest wait for the next frame).
        /// </summary>
        internal static void BeginFrame()
        {
            HashSet<long> changed = new HashSet<long>();
            int applied = 0;
            foreach (InputEvent e in sQueue)
            {
                long id = KeyOf(e);
                if (id != 0 && changed.Contains(id))
                {
                    break;
                }
                if (id != 0)
                {
                    changed.Add(id);
                }
                Apply(e);
                applied++;
            }
            sQueue.RemoveRange(0, applied);
            if (TouchScreenKeyboard.TypeIntoOpen())
            {
                sInputString = string.Empty;
                sDown.RemoveWhere(code => code < (int)KeyCode.Mouse0);
                sUp.RemoveWhere(code => code < (int)KeyCode.Mouse0);
            }
        }

        private static long KeyOf(InputEvent e)
        {
            switch (e.Kind)
            {
                case EventKind.KeyDown:
                case EventKind.KeyUp:
                    return 1000000L + e.Code;
                case EventKind.TouchBegin:
                case EventKind.TouchEnd:
                    return 2000000L + e.Code;
                default:
                    return 0;
            }
        }

        private static void Apply(InputEvent e)
        {
            switch (e.Kind)
            {
                case EventKind.KeyDown:
                    if (sHeld.Add(e.Code))
                    {
                        sDown.Add(e.Code);
                    }
                    if (e.Code == (int)KeyCode.Return || e.Code == (int)KeyCode.KeypadEnter)
                    {
                        sInputString += "\n";
                    }
                    else if (e.Code == (int)KeyCode.Backspace)
                    {
                        sInputString += "\b";
                    }
                    break;
                case EventKind.KeyUp:
                    if (sHeld.Remove(e.Code))
                    {
                        sUp.Add(e.Code);
                    }
                    break;
                case EventKind.MouseMove:
                    sMousePosition = new Vector3(e.Position.x, e.Position.y, 0f);
                    break;
                case EventKind.Text:
                    sInputString += e.Text;
                    break;
                case EventKind.TouchBegin:
                    Touch began = new Touch();
                    began.fingerId = e.Code;
                    began.position = e.Position;
                    began.phase = TouchPhase.Began;
                    sTouches.RemoveAll(t => t.fingerId == e.Code);
                    sTouches.Add(began);
                    break;
                case EventKind.TouchEnd:
                    for (int i = 0; i < sTouches.Count; i++)
                    {
                        Touch t = sTouches[i];
                        if (t.fingerId != e.Code)
                        {
                            continue;
                        }
                        t.position = e.Position;
                        t.phase = TouchPhase.Ended;
                        sTouches[i] = t;
                    }
                    break;
            }
        }

        /// <summary>
        /// After a frame: downs and ups are over, ended touches leave, the others stand still.
        /// </summary>
        internal static void EndFrame()
        {
            sDown.Clear();
            sUp.Clear();
            sInputString = string.Empty;
            sTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < sTouches.Count; i++)
            {
                Touch t = sTouches[i];
                t.phase = TouchPhase.Stationary;
                sTouches[i] = t;
            }
        }
    }

    /// <summary>
    /// The kind of on-screen keyboard; the game names none.
    /// </summary>
    public enum TouchScreenKeyboardType
    {
    }

    /// <summary>
    /// The on-screen keyboard of a phone, here fed by the typed text: while one is open the typed text
    /// and the keys go to it, not to Input ('\b' removes a letter), Return ends it done, Escape ends it
    /// cancelled.
    /// </summary>
    public class TouchScreenKeyboard
    {
        private static readonly List<TouchScreenKeyboard> sOpen = new List<TouchScreenKeyboard>();

        private bool mDone;
        private bool mCanceled;

        public static bool isSupported { get { return true; } }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
        {
            TouchScreenKeyboard k = new TouchScreenKeyboard();
            k.text = text ?? string.Empty;
            k.active = true;
            sOpen.Add(k);
            return k;
        }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get { return mDone; } }
        public bool wasCanceled { get { return mCanceled; } }

        /// <summary>
        /// Types this frame's text into the open keyboards; true when one was open (it took the text).
        /// </summary>
        internal static bool TypeIntoOpen()
        {
            sOpen.RemoveAll(k => !k.active || k.mDone || k.mCanceled);
            bool anyOpen = sOpen.Count > 0;
            foreach (TouchScreenKeyboard k in sOpen)
            {
                foreach (char c in Input.inputString)
                {
                    if (c == '\b')
                    {
                        k.text = k.text.Length > 0 ? k.text.Substring(0, k.text.Length - 1) : k.text;
                    }
                    else if (c == '\n' || c == '\r')
                    {
                        k.mDone = true;
                    }
                    else if (!k.mDone)
                    {
                        k.text += c;
                    }
                }
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    k.mCanceled = true;
                }
            }
            return anyOpen;
        }
    }
}
