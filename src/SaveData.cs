/*
 * Serializable progress for one save: clear flags, collected item counts and time-attack times for
 * 6 worlds of 12 stage slots each, plus PlayerRest and the save time. The int accessors take
 * 1-based world and stage numbers, while the enum accessors cast the enum values straight to
 * indexes. Init must run before any accessor, because the arrays start as null.
 */
using System;

namespace FENNOVEL
{
    [Serializable]
    class SaveData
    {
        /// <summary>
        /// All three arrays are indexed [world][stage]. Their jagged types are the ones
        /// SaveDataBinder accepts.
        /// </summary>
        bool[][] ClearFlags;
        int[][] CollectItems;
        uint[][] TimeAttackTime;
        public DateTime SaveTime;
        public int PlayerRest;

        /// <summary>
        /// w and s are 1-based, so (1, 1) reads ClearFlags[0][0].
        /// </summary>
        public bool IsStageCleared(int w, int s) { return ClearFlags[w - 1][s - 1]; }
        /// <summary>
        /// The enum values are used as indexes without an offset.
        /// </summary>
        public bool IsStageCleared(Common.WorldList world, Common.StageList stage) { return ClearFlags[(int)world][(int)stage]; }
        public int GetStageCollectedItems(int w, int s) { return CollectItems[w - 1][s - 1]; }
        public int GetStageCollectedItems(Common.WorldList world, Common.StageList stage) { return CollectItems[(int)world][(int)stage]; }
        public uint GetTimeAttackTime(Common.WorldList world, Common.StageList stage) { return TimeAttackTime[(int)world][(int)stage]; }

        public void SetStageClearFlag(int w, int s, bool flag) { ClearFlags[w - 1][s - 1] = flag; }
        public void SetStageCollectItems(int w, int s, int n) { CollectItems[w - 1][s - 1] = n; }
        public void SetTimeAttackTime(Common.WorldList world, Common.StageList stage, uint Time) { TimeAttackTime[(int)world][(int)stage] = Time; }

        /// <summary>
        /// Sums the collected counts over every world and stage; a freshly initialized save gives
        /// 0.
        /// </summary>
        public int GetAllNejiCount()
        {
            int sum = 0;
            foreach (int[] row in CollectItems)
            {
                foreach (int nextInt in row)
                {
                    sum += nextInt;
                }
            }
            return sum;
        }


        /// <summary>
        /// クラスの内での初期化を行う
        /// </summary>
        public void Init()
        {
            // Allocates 6 rows of 12 slots for each array.
            ClearFlags = new bool[6][];
            CollectItems = new int[6][];
            TimeAttackTime = new uint[6][];
            for (int i = 0; i < 6; ++i)
            {
                ClearFlags[i] = new bool[12];
                CollectItems[i] = new int[12];
                TimeAttackTime[i] = new uint[12];
            }
            for (int i = 0; i < 6; ++i)
            {
                for (int j = 0; j < 12; ++j)
                {
                    // New arrays already hold zeros and false; this loop sets the same values
                    // again.
                    TimeAttackTime[i][j] = 0;
                    ClearFlags[i][j] = false;
                    CollectItems[i][j] = 0;
                }
            }
            // PlayerRest starts at 3 and SaveTime at the moment of creation.
            PlayerRest = 3;
            SaveTime = DateTime.Now;
        }

        public void DebugOutPut()
        {
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 12; j++)
                {
                }
            }
        }
    }
}
