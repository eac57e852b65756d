/*
 * Free-look camera target. While the scene's camera mode is on, it moves 5 pixels per frame for
 * each held arrow key and is then clamped so the view stays inside the map. It starts hidden at
 * the player's position and vanishes as soon as camera mode ends.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class CameraTargetActor : Actor2DSprite
    {
        private EntityStageScene ESS;
        public CameraTargetActor(EntityStageScene ESS)
        {
            this.ESS = ESS;
            IsShown = false;
            Position = ESS.player.Position;

        }

        public override void OnUpdate()
        {
            if (!ESS.IsCameraMode)
            {
                BeVanished();
                return;
            }
            float Speed = 5;
            if (IO.GetArrowUp() == KeyState.PRESSED)
            {
                Position += new Vector2D(0, -Speed);
            }
            if (IO.GetArrowDown() == KeyState.PRESSED)
            {
                Position += new Vector2D(0, Speed);
            }
            if (IO.GetArrowRight() == KeyState.PRESSED)
            {
                Position += new Vector2D(Speed, 0);
            }
            if (IO.GetArrowLeft() == KeyState.PRESSED)
            {
                Position += new Vector2D(-Speed, 0);
            }

            // Map size is the tile count times 64. Example: a 20x15 map is 1280x960, so at a
            // 640x480 resolution X is clamped to 320..960 and Y to 176..656, with the Y limits
            // shifted up by 64.
            Vector2D MapSize = ESS.GetMapSizeCount() * 64;
            Point2D GReso = new Point2D((int)Common.GameResolution.X, (int)Common.GameResolution.Y);
            if (MapSize.X - GReso.X / 2 < Position.X)
            {
                Position.X = MapSize.X - GReso.X / 2;
            }
            if (Position.X < GReso.X / 2)
            {
                Position.X = GReso.X / 2;
            }
            if (MapSize.Y - GReso.Y / 2 - 64 < Position.Y)
            {
                Position.Y = MapSize.Y - GReso.Y / 2 - 64;
            }
            if (Position.Y < GReso.Y / 2 - 64)
            {
                Position.Y = GReso.Y / 2 - 64;
            }
        }
    }
}
