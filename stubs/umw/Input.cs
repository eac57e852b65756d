// Stand-in for the maker's engine "umw" (absent from this repository): keyboard and pad input.
// The keyboard is read from the game window's key events (Core's form calls SetKey); no pad is connected
// unless a test attaches one.
using System.Collections.Generic;
using System.Linq;

namespace umw
{
    public enum KeyState
    {
        NONE,
        // the first frame down (IO.cs returns it for a pad button's first frame)
        CLICKED,
        // held after the first frame
        PRESSED,
        // the frame it comes up (EntityStageScene leaves camera mode on it)
        Released,
    }

    public enum KeyCode
    {
        KEY_Z, KEY_X, KEY_C, KEY_A, KEY_UP, KEY_DOWN, KEY_LEFT, KEY_RIGHT, F7, NumPad1, KeySpace,
    }

    public static class Keyborad
    {
        static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> DownThisFrame = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, KeyState> States = new Dictionary<KeyCode, KeyState>();

        /// <summary>A key event of the window (or of a test): down or up.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                Held.Add(key);
                DownThisFrame.Add(key);
            }
            else
            {
                Held.Remove(key);
            }
        }

        /// <summary>Once a frame: a key pressed and let go within one frame still counts as down for that frame.</summary>
        internal static void NextFrame()
        {
            foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)).Cast<KeyCode>().Distinct())
            {
                bool down = Held.Contains(key) || DownThisFrame.Contains(key);
                KeyState before;
                States.TryGetValue(key, out before);
                bool wasDown = before == KeyState.CLICKED || before == KeyState.PRESSED;
                States[key] = down ? (wasDown ? KeyState.PRESSED : KeyState.CLICKED) : (wasDown ? KeyState.Released : KeyState.NONE);
            }
            DownThisFrame.Clear();
        }

        public static KeyState GetState(KeyCode key)
        {
            KeyState s;
            States.TryGetValue(key, out s);
            return s;
        }
    }

    public static class Joystick
    {
        static readonly List<bool[]> Buttons = new List<bool[]>();
        static readonly List<float[]> Axes = new List<float[]>();

        public static int JoystickCount
        {
            get { return Buttons.Count; }
        }

        /// <summary>Connects a pad (only a test does this: no pad is connected here); Detach takes them away.</summary>
        public static void Attach()
        {
            Buttons.Add(new bool[32]);
            Axes.Add(new float[8]);
        }

        public static void Detach()
        {
            Buttons.Clear();
            Axes.Clear();
        }

        public static void SetButton(int joy, int button, bool down)
        {
            Buttons[joy][button] = down;
        }

        public static bool GetButtonDirect(int joy, int button)
        {
            return joy >= 0 && joy < Buttons.Count && button >= 0 && button < 32 && Buttons[joy][button];
        }

        public static float GetAxisDirect(int joy, int axis)
        {
            return joy >= 0 && joy < Axes.Count && axis >= 0 && axis < 8 ? Axes[joy][axis] : 0;
        }
    }
}
