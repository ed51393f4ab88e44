// Stands in for the Unity engine (UnityEngine), which is not rebuilt here: Input, fed by the start through
// EngineHost (keys, mouse, touches, typed text), and the on-screen keyboard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keys, with Unity's numbers.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Exclaim = 33,
        DoubleQuote = 34,
        Hash = 35,
        Dollar = 36,
        Ampersand = 38,
        Quote = 39,
        LeftParen = 40,
        RightParen = 41,
        Asterisk = 42,
        Plus = 43,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        Colon = 58,
        Semicolon = 59,
        Less = 60,
        Equals = 61,
        Greater = 62,
        Question = 63,
        At = 64,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        Caret = 94,
        Underscore = 95,
        BackQuote = 96,
        A = 97,
        B = 98,
        C = 99,
        D = 100,
        E = 101,
        F = 102,
        G = 103,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Q = 113,
        R = 114,
        S = 115,
        T = 116,
        U = 117,
        V = 118,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        Delete = 127,
        Keypad0 = 256,
        Keypad1 = 257,
        Keypad2 = 258,
        Keypad3 = 259,
        Keypad4 = 260,
        Keypad5 = 261,
        Keypad6 = 262,
        Keypad7 = 263,
        Keypad8 = 264,
        Keypad9 = 265,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282,
        F2 = 283,
        F3 = 284,
        F4 = 285,
        F5 = 286,
        F6 = 287,
        F7 = 288,
        F8 = 289,
        F9 = 290,
        F10 = 291,
        F11 = 292,
        F12 = 293,
        F13 = 294,
        F14 = 295,
        F15 = 296,
        Numlock = 300,
        CapsLock = 301,
        ScrollLock = 302,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        RightCommand = 309,
        RightApple = 309,
        LeftCommand = 310,
        LeftApple = 310,
        LeftWindows = 311,
        RightWindows = 312,
        AltGr = 313,
        Help = 315,
        Print = 316,
        SysReq = 317,
        Break = 318,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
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
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// What the player does, as the start fed it in. A key or button pressed shows as down for the one
    /// frame that follows; a second change of the same key waits for the frame after.
    /// </summary>
    public static class Input
    {
        private enum EventKind
        {
            KeyDown,
            KeyUp,
            MouseMove,
            TouchBegin,
            TouchMove,
            TouchEnd,
            Text,
            Scroll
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
        private static Vector2 sScroll;
        private static string sInputString = string.Empty;

        public static bool mousePresent { get { return true; } }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 mousePosition { get { return sMousePosition; } }
        public static Vector2 mouseScrollDelta { get { return sScroll; } }
        public static string inputString { get { return sInputString; } }
        public static bool anyKey { get { return sHeld.Count > 0; } }
        public static bool anyKeyDown { get { return sDown.Count > 0; } }
        public static int touchCount { get { return sTouches.Count; } }
        public static Touch[] touches { get { return sTouches.ToArray(); } }

        public static Touch GetTouch(int index)
        {
            return sTouches[index];
        }

        public static bool GetKey(KeyCode key) { return sHeld.Contains((int)key); }
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains((int)key); }
        public static bool GetKeyUp(KeyCode key) { return sUp.Contains((int)key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// "Mouse ScrollWheel" is the wheel fed in; "Horizontal" and "Vertical" come from the arrow and
        /// WASD keys; any other axis is 0.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Mouse ScrollWheel":
                    return sScroll.y;
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default:
                    return 0f;
            }
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        internal static void Feed(int kind, int code, Vector2 position, string text)
        {
            InputEvent e;
            e.Kind = (EventKind)kind;
            e.Code = code;
            e.Position = position;
            e.Text = text;
            sQueue.Add(e);
        }

        internal const int KeyDownEvent = 0;
        internal const int KeyUpEvent = 1;
        internal const int MouseMoveEvent = 2;
        internal const int TouchBeginEvent = 3;
        internal const int TouchMoveEvent = 4;
        internal const int TouchEndEvent = 5;
        internal const int TextEvent = 6;
        internal const int ScrollEvent = 7;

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
                case EventKind.TouchMove:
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
                case EventKind.Scroll:
                    sScroll += e.Position;
                    break;
                case EventKind.TouchBegin:
                    Touch began = new Touch();
                    began.fingerId = e.Code;
                    began.position = e.Position;
                    began.rawPosition = e.Position;
                    began.tapCount = 1;
                    began.phase = TouchPhase.Began;
                    sTouches.RemoveAll(t => t.fingerId == e.Code);
                    sTouches.Add(began);
                    break;
                case EventKind.TouchMove:
                case EventKind.TouchEnd:
                    for (int i = 0; i < sTouches.Count; i++)
                    {
                        Touch t = sTouches[i];
                        if (t.fingerId != e.Code)
                        {
                            continue;
                        }
                        t.deltaPosition = e.Position - t.position;
                        t.position = e.Position;
                        t.deltaTime = Time.unscaledDeltaTime;
                        t.phase = e.Kind == EventKind.TouchEnd ? TouchPhase.Ended : TouchPhase.Moved;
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
            sScroll = Vector2.zero;
            sTouches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < sTouches.Count; i++)
            {
                Touch t = sTouches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                sTouches[i] = t;
            }
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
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

        public static TouchScreenKeyboard Open(string text)
        {
            return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, string.Empty);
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
