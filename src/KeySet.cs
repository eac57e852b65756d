/*
 * Joypad button numbers for each action plus the joystick index, defaulting to joystick 0 and
 * buttons 0 to 3.
 */
namespace FENNOVEL
{
    public class KeySet
    {
        public int JumpKey;
        public int AttackKey;
        public int PauseKey;
        public int CameraKey;
        public int JoyStickID;

        public KeySet() {
            JoyStickID = 0;
            JumpKey = 0;
            AttackKey = 1;
            PauseKey = 2;
            CameraKey = 3;
        }
    }
}
