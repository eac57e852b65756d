/*
 * Maps each game action to a KeyState by combining the keyboard with the joypad set in
 * Option.JoyPadKeySet. Jump, attack, camera and pause try a keyboard key first and fall back to a
 * joystick button's held-frame count from JoystickEX. The arrows try the joystick first and fall
 * back to the keyboard. The joystick counts stay current only while JoystickEX.Update runs once
 * per frame.
 */
using umw;

namespace FENNOVEL
{
    static class IO
    {
        public static KeyState GetJumpKeyState()
        {
            // Any keyboard state other than NONE wins, so the pad button is read only while Z is
            // idle.
            KeyState state=Keyborad.GetState(KeyCode.KEY_Z);
            if (state==KeyState.NONE)
            {
                // The count is the number of consecutive updates the button has been down: 0 maps
                // to NONE, 1 (the first frame) to CLICKED, and 2 or more to PRESSED.
                uint jky=JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, Option.JoyPadKeySet.JumpKey);
                if (jky == 0)
                    return KeyState.NONE;
                if (jky == 1)
                    return KeyState.CLICKED;
                if (jky > 1)
                    return KeyState.PRESSED;
            }
            else
                return state;
            return KeyState.NONE;
        }
        public static KeyState GetAttackKeyState()
        {
            // Same pattern as jump, with X and the configured attack button.
            KeyState state = Keyborad.GetState(KeyCode.KEY_X);
            if (state == KeyState.NONE)
            {
                uint jky=JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, Option.JoyPadKeySet.AttackKey);
                if (jky == 0)
                    return KeyState.NONE;
                if (jky == 1)
                    return KeyState.CLICKED;
                if (jky > 1)
                    return KeyState.PRESSED;
            }
            else
                return state;
            return KeyState.NONE;
        }
        public static KeyState GetCameraState()
        {
            // Same pattern, with C and the configured camera button.
            KeyState state = Keyborad.GetState(KeyCode.KEY_C);
            if (state == KeyState.NONE)
            {
                uint jky=JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, Option.JoyPadKeySet.CameraKey);
                if (jky == 0)
                    return KeyState.NONE;
                if (jky == 1)
                    return KeyState.CLICKED;
                if (jky > 1)
                    return KeyState.PRESSED;
            }
            else
                return state;
            return KeyState.NONE;
        }
        public static KeyState GetPauseKeyState()
        {
            // Same pattern, with A and the configured pause button.
            KeyState state = Keyborad.GetState(KeyCode.KEY_A);
            if (state == KeyState.NONE)
            {
                uint jky=JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, Option.JoyPadKeySet.PauseKey);
                if (jky == 0)
                    return KeyState.NONE;
                if (jky == 1)
                    return KeyState.CLICKED;
                if (jky > 1)
                    return KeyState.PRESSED;
            }
            else
                return state;
            return KeyState.NONE;
        }
        public static KeyState GetArrowUp()
        {
            // A nonzero joystick count decides the result; at 0 the keyboard arrow decides, so an
            // idle pad never hides keyboard input.
            uint jky = JoystickEX.GetArrowUp(Option.JoyPadKeySet.JoyStickID);
            if (jky == 1)
                return KeyState.CLICKED;
            if (jky > 1)
                return KeyState.PRESSED;
            return Keyborad.GetState(KeyCode.KEY_UP);
        }

        public static KeyState GetArrowDown()
        {
            // Same pattern, with the stick's down counter and the down arrow key.
            uint jky = JoystickEX.GetArrowDown(Option.JoyPadKeySet.JoyStickID);
            if (jky == 1)
                return KeyState.CLICKED;
            if (jky > 1)
                return KeyState.PRESSED;
            return Keyborad.GetState(KeyCode.KEY_DOWN);
        }
        public static KeyState GetArrowLeft()
        {
            // Same pattern, with the stick's left counter and the left arrow key.
            uint jky = JoystickEX.GetArrowLeft(Option.JoyPadKeySet.JoyStickID);
            if (jky == 1)
                return KeyState.CLICKED;
            if (jky > 1)
                return KeyState.PRESSED;
            return Keyborad.GetState(KeyCode.KEY_LEFT);
        }
        public static KeyState GetArrowRight()
        {
            // Same pattern, with the stick's right counter and the right arrow key.
            uint jky = JoystickEX.GetArrowRight(Option.JoyPadKeySet.JoyStickID);
            if (jky == 1)
                return KeyState.CLICKED;
            if (jky > 1)
                return KeyState.PRESSED;
            return Keyborad.GetState(KeyCode.KEY_RIGHT);
        }
    }
}
