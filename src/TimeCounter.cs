/*
 * Frame-based countdown. Milliseconds become ticks at 60 per second, Update advances one tick, and
 * callers poll TerminalCount or the completed fraction. InitFlag gives one-shot entry logic.
 */
namespace FENNOVEL
{
    class TimeCounter
    {
        int MAX =30;
        int Now =0;
        public bool EndFlag = false;
        public bool InitFlag = true;
        public TimeCounter(int SetMillSec)
        {
            Now = 0;
            // 1000 ms gives 60 ticks. Below 17 ms MAX becomes 0, so TerminalCount is immediately
            // true and GetCurrentState returns 0/0 as a float.
            MAX = (int)(SetMillSec*0.06);
            EndFlag = false;
            InitFlag = true;
        }
        public void Update()
        {
            Now++;
            if (Now >= MAX) EndFlag = true;

        }
        public bool TerminalCount()
        {
            if (Now >= MAX) return true;
            return false;
        }
        public float GetCurrentState()
        {
            // Fraction elapsed, from 0 up to 1. It keeps rising past 1 if Update is called after
            // the end.
            return (float)Now / MAX;
        }
        public bool GetInitFlagStateAndSetFlagFalse()
        {
            if (InitFlag)
            {
                InitFlag = false;
                return true;
            }
            return false;
        }
    }
}
