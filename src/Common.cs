/*
 * Holds program-wide shared state and helpers for the stage actors. Static fields hold the
 * resolution, random source, fonts, BGM, scene manager and current save. Beside them sit a
 * sprite-sheet cell cutter and 2D segment-intersection math, plus enums that tag actors, scene and
 * drawing layers, object IDs and collision bits. Two small data classes, PlayerData and
 * StageParams, carry per-player and per-stage state and implement ICloneable. StageParams is read
 * by actors such as EngineFloor (switch flags) and GoalDoor (goal-key flag). CollisionBits values
 * are OR'ed into the ushort category and mask values that actors pass when creating collision
 * rectangles.
 */
using System;
using umw;

namespace FENNOVEL
{
    static class Common
    {
        /// <summary>
        /// These static fields are shared by every scene and actor; nothing in this class assigns
        /// them except CurrentSaveData, which starts as null.
        /// </summary>
        public static Vector2D GameResolution;
        public static Random random;
        public static Font UzuraFont;
        public static Font UzuraFont_mini;
        public static Font UzuraFont_Black;
        public static Font Uzura_Big;
        public static BGMManager BGM;
        public static SceneManager sceneManager;
        public static SaveData CurrentSaveData = null;
        public static string CurrentSaveFileName;
        /// <summary>
        /// Returns the source rectangle of one cell in a sprite sheet laid out as a grid of equal
        /// cells, with XPosition and YPosition counted in cells, not pixels. For example,
        /// CutTexture(2, 0, 64, 84) gives RectF(128, 0, 64, 84), the third cell of the top row.
        /// </summary>
        public static RectF CutTexture(int XPosition, int YPosition, int Width, int Height)
        {
            return new RectF(Width * XPosition, Height * YPosition, Width, Height);
        }
        /// <summary>
        /// Extension method giving the z part of the 2D cross product. Its sign tells on which side
        /// of a the vector b lies: (1,0).Cross(0,1) is 1, and swapping the arguments gives -1.
        /// </summary>
        public static float Cross(this Vector2D a, Vector2D b)
        {
            return a.X * b.Y - a.Y * b.X;
        }
        /// <summary>
        /// Straddle test: segment a crosses segment b when b1 and b2 lie on opposite sides of line
        /// a and a1 and a2 lie on opposite sides of line b, so each product of two cross values
        /// must be non-positive. Because the test uses &lt;= 0, an endpoint lying exactly on the
        /// other segment's line also counts as crossing.
        /// </summary>
        public static bool IsLineCrossed(Vector2D a1, Vector2D a2, Vector2D b1, Vector2D b2)
        {
            return (a1 - a2).Cross(b1 - a1) * (a1 - a2).Cross(b2 - a1) <= 0 &&
                 (b1 - b2).Cross(a1 - b1) * (b1 - b2).Cross(a2 - b1) <= 0;
        }
        /// <summary>
        /// Finds where segment a meets line b by comparing the distances of a1 and a2 from line b.
        /// Each distance is measured as the area of the parallelogram spanned with b's direction
        /// vector.
        /// </summary>
        public static Vector2D GetCrossPoint(Vector2D a1, Vector2D a2, Vector2D b1, Vector2D b2)
        {
            Vector2D bvv = b2 - b1;
            float tri1 = Expand.abs(bvv.Cross(a1 - b1));
            float tri2 = Expand.abs(bvv.Cross(a2 - b1));
            // rate is the fraction of the way from a1 to a2. For example, if tri1 is 1 and tri2 is
            // 3, rate is 0.25 and the result lies a quarter of the way along a. When both a1 and
            // a2 lie on line b, this is 0/0.
            float rate = tri1 / (tri1 + tri2);
            return a1 + (a2 - a1) * rate;
        }
        public enum ActorType
        {
            Player,
            Enemy,
            BOX,
            Fixed,
            MovingFloor,
            Explosion,
            Gimmick,
            Item,
            Switch,
            MoveArea,
            MagicStream,
            Mirror,
        }
        public enum ScenePriority
        {
            EntityStage = 5,
            StageUI = 6,
            StageManager = 7,
            Pause = 8,
            YesNo = 9,
            GameOver = 10,
            SceneChanger = 12,
        }

        public enum ArrowBOXDirection
        {
            UP,
            RIGHT,
            DOWN,
            LEFT
        }
        public enum Direction
        {
            Right,
            Left,
        }
        public enum DrawingPriority
        {
            BackGround_1 = 0,
            BackGround_2 = 1,
            Gimmick_Back = 2,
            Mapchip_Back = 3,
            Gimmick = 4,
            Object = 5,
            Effect_Back = 6,
            MagicStream = 7,
            MagicStreamObject = 8,
            Enemy = 9,
            Player=10,
            Item = 11,
            Darkness=12,
            Mapchip_Front=13,
            Effect_Front=14,
            UI_Back = 15,
            UI_Middle = 16,
            UI_Front = 17,
            YesNo = 18,
            All_Front = 19
        }
        public enum UpdatePriority
        {
            AdditionalObject = 1,
            /// <summary>
            /// Shares its numeric value with ScenePriority.Pause, 8.
            /// </summary>
            Effect = (int)ScenePriority.Pause,
        }
        /// <summary>
        /// Per-player values. HP is held between 0 and 3 by Kaihuku and Damage, while SetHP writes
        /// any value unchecked. Clone is a MemberwiseClone, and every field is a value type, so the
        /// copy does not share state with the original.
        /// </summary>
        public class PlayerData:ICloneable
        {
            int HP;
            bool isPlayerDead;
            public Direction playerDirection;
            public int PlayerRest;
            public void SetHP(int n)
            {
                HP = n;
            }
            public int GetHP()
            {
                return HP;
            }
            /// <summary>
            /// Adds one HP, capped at 3, the same value the constructor starts with.
            /// </summary>
            public void Kaihuku()
            {
                HP++;
                if(HP>3)
                {
                    HP = 3;
                }
            }
            public PlayerData()
            {
                PlayerRest = 5;
                HP = 3;
            }
            /// <summary>
            /// Removes one HP, floored at 0, so repeated hits at 0 HP leave HP at 0.
            /// </summary>
            public void Damage()
            {
                HP--;
                if (HP < 0)
                {
                    HP = 0;
                }
            }
            /// <summary>
            /// Reports dead only when HP is exactly 0, and caches that result in isPlayerDead on
            /// every call.
            /// </summary>
            public bool IsPlayerDead()
            {
                if(HP==0)
                {
                    isPlayerDead = true;
                }
                else
                {
                    isPlayerDead = false;
                }
                return isPlayerDead;
            }
            public object Clone()
            {
                return this.MemberwiseClone();
            }
        }
        /// <summary>
        /// Every member has an explicit value, grouped by hundreds, so reordering the members does
        /// not change any number; Neji_mini (502) is listed before Neji_Big (501). The _Turn
        /// variants sit ten above their base enemy, as in 101 and 111 or 103 and 113.
        /// </summary>
        public enum ObjectID
        {
            //ブロック
            NormalBoX = 1,
            ArrowBOX_UP = 2,
            ArrowBOX_RIGHT = 3,
            ArrowBOX_DOWN = 4,
            ArrowBOX_LEFT = 5,
            WeightBOX = 6,
            WeightBOX_Big = 7,

            //エネミー
            Marisa1st = 90,
            Aya = 91,
            Tenko = 92,
            Flan = 93,
            Marisa5th = 94,
            FlanSensor = 95,
            Player = 100,
            EnemyKedamaNormal = 101,
            EnemyKedamaNormal_Turn = 111,
            EnemyFairyNormal = 102,
            ShanghaiDoll = 103,
            ShanghaiDoll_Turn = 113,
            EnemyKedamaFlying = 104,
            Inaba = 105,
            Mystia = 106,

            //ギミック
            AirBlower = 200,
            MovingFloor = 201,
            VanishFloor_mini = 202,
            VanishFloor_big = 203,
            GoalDoor = 204,
            Gumi = 205,
            Ladder = 206,
            Rope = 207,
            Sign = 208,
            Toge = 209,
            JumpDai = 210,
            MetalMesh = 211,
            JumpDaiOnMF = 212,
            YajirushiUp=213,
            YajirushiRight=214,
            YajirushiDown=215,
            YajirushiLeft=216,

            TogleSwitch = 300,
            OneTimeSwitch = 301,
            TimerSwitch = 302,
            PushSwitch = 303,
            WindmillSwitch = 304,
            WeightSwitch=305,
            MagicOrbSwitch=306,

            TogleBlock = 350,
            TogleBlock_mini = 351,
            Shutter = 352,
            EngineFloorOff = 353,
            EngineFloorOn = 354,
            Conver = 355,
            YAMIbySwitch = 356,

            ColorKeyRed = 400,
            ColorKeyGreen = 401,
            ColorKeyBlue = 402,
            ColorKeyYellow = 403,
            ColorDoor_R = 410,
            ColorDoor_G = 411,
            ColorDoor_B = 412,
            ColorDoor_Y = 413,

            IWA = 414,
            LifeItem = 415,

            GoalKeyItem = 500,
            Neji_mini = 502,
            Neji_Big = 501,

            //ギミック（魔法の光）
            MS_R_U = 600,
            MS_R_R = 601,
            MS_R_D = 602,
            MS_R_L = 603,
            MS_G_U = 604,
            MS_G_R = 605,
            MS_G_D = 606,
            MS_G_L = 607,
            MS_B_U = 608,
            MS_B_R = 609,
            MS_B_D = 610,
            MS_B_L = 611,

            //ギミック（隙間）
            MirrorBlockTypeA_RightDown = 620,
            MirrorBlockTypeA_RightUp = 621,
            GrassBlock = 622,
            MirrorBlockTypeB_UP = 623,
            MirrorBlockTypeB_RIGHT = 624,
            MirrorBlockTypeB_DOWN = 625,
            MirrorBlockTypeB_LEFT = 626,

            MagicFilter_RED = 627,
            MagicFilter_GREEN = 628,
            MagicFilter_BLUE = 629,

            //特殊ギミック
            YAMI = 800,
            FlanGoal = 801,

            AreaChange = 900,
            AreaChangeLadder = 901,

            WarpDoor = 902
        }
        public enum WorldList
        {
            World1,
            World2,
            World3,
            World4,
            World5,
            EX,
            Debug,
        }
        public enum StageList
        {
            Stage1,
            Stage2,
            Stage3,
            Stage4,
            Stage5,
            StageBoss,
            StageEX1,
            StageEX2,
        }
        /// <summary>
        /// Each member is a distinct power of two inside a ushort, so members combine with | into
        /// one mask. Ten of the sixteen bits are used, and None (0) matches nothing.
        /// </summary>
        [Flags]
        public enum CollisionBits : ushort
        {
            None=0,
            Player = 1,
            Enemy = 2,
            EnemyAttack = 4,
            Gimmick = 8,
            RigidObject = 16,
            Explosion = 32,
            Sensor = 64,
            Arm = 128,
            Wind = 256,
            MagicStream=512,
        }
        /// <summary>
        /// Per-stage progress flags and counters. An EntityStageScene hands these out through
        /// GetStageparams, where EngineFloor reads SwitchFlag and GoalDoor reads the goal-key flag.
        /// </summary>
        public class StageParams:ICloneable
        {
            /// <summary>
            /// SwitchFlag has 30 slots, indexed by an actor's SwitchID, so valid IDs are 0 to 29.
            /// KeyItems has 3 slots and ColorKey has 4, all starting false.
            /// </summary>
            public bool[] SwitchFlag;
            public bool[] KeyItems;
            public bool[] ColorKey;
            public bool GoalKeyFlag;
            public int CollectItems;
            public StageParams()
            {
                KeyItems = new bool[3];
                for (int a = 0; a < KeyItems.Length; a++)
                {
                    KeyItems[a] = false;
                }
                SwitchFlag = new bool[30];
                for (int a = 0; a < SwitchFlag.Length; a++)
                {
                    SwitchFlag[a] = false;
                }
                ColorKey = new bool[4];
                for (int a = 0; a < ColorKey.Length; a++)
                {
                    ColorKey[a] = false;
                }
            }
            /// <summary>
            /// Marks the first unset key slot, then sets GoalKeyFlag once all three slots are true.
            /// For example, the third call fills index 2 and raises the flag. A fourth call finds
            /// no free slot and only sets the flag again.
            /// </summary>
            public void GetKeyItem()
            {
                for(int a=0;a<KeyItems.Length;a++)
                {
                    if (KeyItems[a]==false)
                    {
                        KeyItems[a] = true;
                        break;
                    }
                }
                foreach(bool b in KeyItems)
                {
                    if(b==false)
                    {
                        return;
                    }
                }
                SetGoalKeyFlag();
            }
            public void SetGoalKeyFlag()
            {
                GoalKeyFlag = true;
            }
            public bool GetGoalKeyFlag()
            {
                return GoalKeyFlag;
            }
            public void AddCollectItems(int N)
            {
                CollectItems += N;
            }
            public int GetCollectItemCount()
            {
                return CollectItems;
            }
            /// <summary>
            /// MemberwiseClone alone would leave the clone sharing the three arrays with the
            /// original. Each array is therefore cloned, so changing a switch or key in one copy
            /// does not change the other.
            /// </summary>
            public object Clone()
            {
                StageParams A = (StageParams)this.MemberwiseClone();
                A.SwitchFlag = (bool[])this.SwitchFlag.Clone();
                A.KeyItems = (bool[])this.KeyItems.Clone();
                A.ColorKey = (bool[])this.ColorKey.Clone();
                return A;
            }
        }
    }
}
