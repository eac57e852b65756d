/*
 * Turns a small, gravity-free trigger into an area exit. It is invisible unless a texture path is
 * given. After 30 updates, a player within 48 units makes the stage manager switch to the stored
 * area, placing the player at the stored position with the chosen facing, and the wait then starts
 * again.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class MoveArea : BodyActor2D
    {
        Vector2D NewPlayerPosition;
        int NextSceneIndexNumber;
        int WaitTimer;
        /// <summary>
        /// A value of 0 makes the player face left after the switch; any other value makes the
        /// player face right.
        /// </summary>
        int Direction;
        string texturePath;
        public MoveArea(Vector2D Position, int nextSceneIndexNumber, Vector2D NewPlayerPosition, int Direction, string texturepath = null)
        {
            this.texturePath = texturepath;
            this.NewPlayerPosition = NewPlayerPosition;
            this.NextSceneIndexNumber = nextSceneIndexNumber;
            this.Position = Position;
            this.actorType = Common.ActorType.MoveArea;
            this.ActorName = "AreaMove";
            this.Direction = Direction;
        }

        public override void OnStart()
        {
            CanTake = false;

            if (texturePath != null)
                Texture = GraphicsManager.CreateTexture(texturePath);
            else
                IsShown = false;

            Color.A = 1;
            this.DrawingPriority = (int)Common.DrawingPriority.Gimmick;
            this.world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle sh = world.manager.CreateRectangle(10, 10,
                (ushort)(Common.CollisionBits.RigidObject), (ushort)18);
            sh.PosX = this.Position.X;
            sh.PosY = this.Position.Y;
            sh.IsHit = true;
            this.body = new Body(sh, this.world);
            body.EnableGravityEffect(false);

            body.SetActor(this);
            WaitTimer = 0;
        }

        public override void OnUpdate()
        {
            // The counter stops at 30 and is reset to 0 on each switch, so a new switch needs
            // another 30 updates.
            if (WaitTimer < 30)
                WaitTimer++;
            if (WaitTimer >= 30)
            {
                var p = this.GetPlayer();
                if ((p.Position - this.Position).Length() < 48)
                {
                    var dr = Common.Direction.Right;
                    if (this.Direction == 0)
                        dr = Common.Direction.Left;
                    else
                        dr = Common.Direction.Right;

                    ((EntityStageScene)Scene).ParentStageManager.ChangeCurrentArea(this.NextSceneIndexNumber, this.NewPlayerPosition, dr);
                    WaitTimer = 0;
                }
            }
        }
    }


}
