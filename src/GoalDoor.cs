/*
 * Shows a goal door that opens once the stage's goal-key flag is set and the player comes within
 * 20 units. It then animates through three sprite cells over 10 updates. When fully open, pressing
 * up (CLICKED) within 20 units, outside camera mode, calls StageGoal. ExitRoom saves the open
 * state in OldOpen and EnterRoom restores it, showing the fully open frame at once when the door
 * was already open.
 */
using umw;

namespace FENNOVEL
{
    class GoalDoor : BaseActor2D
    {
        bool IsOpen;
        bool OldOpen;
        int OpenTime;
        StaticSound OpenSE;
        public GoalDoor(Vector2D Pos)
        {
            InitPosition = Pos;
            Position = Pos;
            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "GoalDoor");
            IsOpen = false;
            OldOpen = false;
            OpenTime = 0;
        }
        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/GoalDoor.dds");
            Src = Common.CutTexture(0, 0, 64, 84);
            // The sprite cell is 84 pixels tall, and the draw origin is shifted 8 pixels down.
            CenterOffset = new Vector2D(0, 8);
            OpenSE = SoundManager.CreateStaticSound("se/gimmick/GoalDoorOpen.wav", 1, Option.MaxSEVolume);
        }
        public override void EnterRoom()
        {
            IsOpen = OldOpen;
            if(IsOpen)
            {
                OpenTime = 10;
                Src = Common.CutTexture(2, 0, 64, 84);
            }
            else
            {
                OpenTime = 0;
                Src = Common.CutTexture(0, 0, 64, 84);
            }
        }
        public override void ExitRoom()
        {
            OldOpen = IsOpen;
        }
        public override void OnUpdate()
        {
            if(IsOpen==false&&((EntityStageScene)Scene).GetStageparams().GetGoalKeyFlag()==true)
            {
                Vector2D Distance = ((EntityStageScene)Scene).player.Position - Position;
                if (Distance.Length()<20)
                {
                    IsOpen = true;
                    OpenTime = 0;
                    OpenSE.Play();
                }
            }
            if(IsOpen)
            {
                if(OpenTime<10)
                {
                    OpenTime++;
                }
                // The half-open cell appears at OpenTime 5 and the fully open cell at 10, where
                // OpenTime stops counting.
                if (OpenTime==5)
                {
                    Src = Common.CutTexture(1, 0, 64, 84);
                }
                if (OpenTime==10)
                {
                    Src = Common.CutTexture(2, 0, 64, 84);
                    //プレイヤーが近くにいる&ゴール
                    Vector2D Distance = ((EntityStageScene)Scene).player.Position - Position;
                    if (Distance.Length() < 20 && IO.GetArrowUp()==KeyState.CLICKED && ((EntityStageScene)Scene).IsCameraMode==false)
                    {
                        ((EntityStageScene)Scene).StageGoal();
                    }
                }
            }
            Expand.ToInteger(Position);
        }
    }
}
