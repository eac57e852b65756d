/*
 * Counts, for each joystick, how many consecutive Update calls each of 32 buttons and each of four
 * stick directions has been active. init must run once before Update or any getter, because it
 * sizes the arrays from the joystick count at that moment. Update must then run once per frame so
 * the counts become frame counts, which IO turns into clicked or held states.
 */
using umw;

namespace FENNOVEL
{
    static class JoystickEX
    {
        /// <summary>
        /// Gives the index of each direction inside a JoyArrow row.
        /// </summary>
        enum dir { R,L,U,D};

        static uint[][] JoyPush;
        static uint[][] JoyArrow;
        //一度だけ呼び出すとよい初期化メソッド
        public static void init()
        {
            // One row per joystick, with 32 button counters each.
            JoyPush = new uint[Joystick.JoystickCount][];
            for (int i = 0; i < Joystick.JoystickCount; ++i)
                JoyPush[i] = new uint[32];
            JoyArrow = new uint[Joystick.JoystickCount][];
            for (int i = 0; i < Joystick.JoystickCount; ++i)
                JoyArrow[i] = new uint[4];
        }
        //入力情報を更新するときによぶ
        public static void Update()
        {
            for (int i = 0; i < Joystick.JoystickCount; i++)
                for (int j = 0; j < 32; j++)
                {
                    // A held button adds one each frame and any frame without it resets the count
                    // to 0, so 1 marks the frame of the press.
                    if (Joystick.GetButtonDirect(i, j))
                        JoyPush[i][j]++;
                    else
                        JoyPush[i][j] = 0;
                }

            for (int i = 0; i < Joystick.JoystickCount; i++)
            {
                // Axes 0 and 2 drive right and left, while axes 1, 3 and 4 drive down and up. A
                // value beyond 0.5 of either sign counts as that direction.
                if (Joystick.GetAxisDirect(i, 0) > 0.5f || Joystick.GetAxisDirect(i, 2) > 0.5f)
                    JoyArrow[i][(int)dir.R]++;
                else
                    JoyArrow[i][(int)dir.R] = 0;

                if (Joystick.GetAxisDirect(i, 0) < -0.5f || Joystick.GetAxisDirect(i, 2) < -0.5f)
                    JoyArrow[i][(int)dir.L]++;
                else
                    JoyArrow[i][(int)dir.L] = 0;

                if (Joystick.GetAxisDirect(i, 1) > 0.5f || Joystick.GetAxisDirect(i, 3) > 0.5f || Joystick.GetAxisDirect(i, 4) > 0.5f)
                    JoyArrow[i][(int)dir.D]++;
                else
                    JoyArrow[i][(int)dir.D] = 0;

                if (Joystick.GetAxisDirect(i, 1) < -0.5f || Joystick.GetAxisDirect(i, 3) < -0.5f || Joystick.GetAxisDirect(i, 4) < -0.5f)
                    JoyArrow[i][(int)dir.U]++;
                else
                    JoyArrow[i][(int)dir.U] = 0;
            }
        }
        //入力情報を取得するメソッド
        public static uint GetJoyStickCount(int JoyID, int num)
        {
            // IDs out of range, such as -1, read as 0, so IO falls back to the keyboard. num must
            // lie in 0 to 31.
            if (JoyID > -1 && JoyID < Joystick.JoystickCount)
                return JoyPush[JoyID][num];
            return 0;
        }
        //上記同様に入力情報を取得するメソッド
        public static uint GetArrowLeft(int JoyID)
        {
            // -1, or an ID at or past the joystick count, gives 0.
            if (JoyID == -1 || JoyID >= Joystick.JoystickCount)
                return 0;
            return JoyArrow[JoyID][(int)dir.L];
        }


        public static uint GetArrowRight(int JoyID)
        {
            if (JoyID == -1 || JoyID >= Joystick.JoystickCount)
                return 0;
            return JoyArrow[JoyID][(int)dir.R];
        }

        public static uint GetArrowUp(int JoyID)
        {
            if (JoyID == -1 || JoyID >= Joystick.JoystickCount)
                return 0;
            return JoyArrow[JoyID][(int)dir.U];
        }

        public static uint GetArrowDown(int JoyID)
        {
            if (JoyID == -1 || JoyID >= Joystick.JoystickCount)
                return 0;
            return JoyArrow[JoyID][(int)dir.D];
        }
    }
}
