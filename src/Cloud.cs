/*
 * Drifting decorative cloud: it moves by a fixed velocity on each update and is drawn half
 * transparent. It removes itself when a room is entered, or once it has lived more than 180
 * updates and is over 640 pixels outside the map, whose size is the stage's tile count times 64.
 */
using umw;

namespace FENNOVEL
{
    class Cloud: BaseActor2D
    {
        Vector2D vel;
        Vector2D MapSize;

        public Cloud(Vector2D InitPos, Vector2D Vel,bool IsBig)
        {
            vel = Vel;

            SetInitData(Common.DrawingPriority.Effect_Front, Common.ActorType.Gimmick, "Cloud");

            InitPosition = InitPos;
            Position = InitPos;
            CenterPosition = CenterPosition.Center;

            if (IsBig)
            {
                Texture = umw.GraphicsManager.CreateTexture("gfx/Objects/CloudBig.dds");
            }
            else
            {
                Texture = umw.GraphicsManager.CreateTexture("gfx/Objects/Cloud.dds");
            }
            Color.A = 0.5f;
        }
        public override void OnStart()
        {
            MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
        }
        public override void EnterRoom()
        {
            BeVanished();
        }
        public override void OnUpdate()
        {
            Position += vel;

            // Because of the 180-update grace period, a cloud that starts beyond the margin is not
            // removed at once.
            if (Time > 180)
            {
                float PosX = Position.X;
                float PosY = Position.Y;

                float d = 640;
                if (PosX < -d || PosX > MapSize.X + d || PosY < -d || PosY > MapSize.Y + d)
                {
                    BeVanished();
                    return;
                }
            }

            Expand.ToInteger(Position);
        }
    }
}
