// NOT Unity API. The door into the engine stand-in (stubs/UnityEngine) for the start (host/):
// it runs frames, feeds input, and tells whether Application.Quit was called. In Unity the engine itself
// does this; here the start calls it.
namespace UnityEngine
{
    /// <summary>
    /// Runs the engine stand-in: frames, input, pause, quit.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Runs one frame of the given length: Start where due, FixedUpdate steps, Update,
        /// coroutines, LateUpdate, end-of-frame coroutines, then the destroys of the frame.
        /// </summary>
        public static void RunFrame(float seconds)
        {
            Engine.RunFrame(seconds);
        }

        /// <summary>
        /// True once Application.Quit has been called: the start should stop running frames.
        /// </summary>
        public static bool QuitRequested
        {
            get { return Engine.sQuitRequested; }
        }

        /// <summary>
        /// A key goes down: Input.GetKeyDown is true in the next frame, GetKey until KeyUp.
        /// </summary>
        public static void KeyDown(KeyCode key)
        {
            Input.Feed(Input.EventKind.KeyDown, (int)key, Vector2.zero, null);
        }

        public static void KeyUp(KeyCode key)
        {
            Input.Feed(Input.EventKind.KeyUp, (int)key, Vector2.zero, null);
        }

        /// <summary>
        /// Moves the mouse to the screen pixel (origin bottom left).
        /// </summary>
        public static void MouseMove(float x, float y)
        {
            Input.Feed(Input.EventKind.MouseMove, 0, new Vector2(x, y), null);
        }

        /// <summary>
        /// A mouse button (0 left, 1 right, 2 middle) goes down.
        /// </summary>
        public static void MouseButtonDown(int button)
        {
            Input.Feed(Input.EventKind.KeyDown, (int)KeyCode.Mouse0 + button, Vector2.zero, null);
        }

        public static void MouseButtonUp(int button)
        {
            Input.Feed(Input.EventKind.KeyUp, (int)KeyCode.Mouse0 + button, Vector2.zero, null);
        }

        /// <summary>
        /// A finger touches the screen at the pixel (origin bottom left).
        /// </summary>
        public static void TouchBegin(int fingerId, float x, float y)
        {
            Input.Feed(Input.EventKind.TouchBegin, fingerId, new Vector2(x, y), null);
        }

        public static void TouchEnd(int fingerId, float x, float y)
        {
            Input.Feed(Input.EventKind.TouchEnd, fingerId, new Vector2(x, y), null);
        }

        /// <summary>
        /// Typed text: Input.inputString in the next frame ('\b' is a backspace, '\n' is Return).
        /// </summary>
        public static void TypeText(string text)
        {
            Input.Feed(Input.EventKind.Text, 0, Vector2.zero, text);
        }

        /// <summary>
        /// The program goes to the background (true) or comes back (false): OnApplicationPause and
        /// OnApplicationFocus are sent to every running script.
        /// </summary>
        public static void SetPaused(bool paused)
        {
            Engine.Broadcast("OnApplicationPause", paused);
            Engine.Broadcast("OnApplicationFocus", !paused);
        }
    }
}
