/*
 * Positions a background layer for parallax: each update it follows the camera, shifted opposite
 * to how far the camera has moved across the map.
 */
using umw;

namespace FENNOVEL
{
    internal class Background_Front : BaseActor2D
    {
        private Camera cam;
        private readonly MapData MD;

        public Background_Front(Camera cam, Texture texture, MapData MD)
        {
            this.cam = cam;
            Texture = texture;
            DrawingPriority = 0;
            CenterPosition = CenterPosition.Center;
            Scale = new Vector2D(1, 1);
            this.MD = MD;
        }

        public override void EnterRoom()
        {
            Position = cam.Position;
        }

        public override void OnUpdate()
        {
            Vector2D p = new Vector2D();
            p.X = cam.Position.X / (MD.Width * 64);
            p.Y = cam.Position.Y / (MD.Height * 64);
            p -= new Vector2D(0.5f, 0.5f);
            // p runs from -0.5 at the map's first edge to 0.5 at the far edge, so X shifts between
            // +100 and -100; for example, camera X 0 gives X 100. Every position is also 50 lower.
            Position = cam.Position - p * 200 + new Vector2D(0, 50);
        }
    }
}
