/*
 * Background pattern that drifts by Dir each update and wraps inside a fixed region, giving an
 * endless scroll with a top-left anchored sprite.
 */
using umw;


namespace FENNOVEL
{
    class MoyoActorGen : Actor2DSprite
    {
        Vector2D Dir;

        public MoyoActorGen(Vector2D Dir)
        {
            this.Dir = Dir;
            CenterPosition = CenterPosition.LeftTop;
        }
        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/title/Moyo.dds");
            Color = new Color(0.3f, 1, 1, 1);
            Color.A = 0.2f;


        }

        public override void OnUpdate()
        {
            // Position is kept within [-555, 0] on X and [-569, 0] on Y; leaving one edge jumps to
            // the other, for example X passing 0 goes to -555.
            Vector2D pos = Position + Dir;
            if (pos.X > 0)
            {
                pos.X = -555f;
            }
            if (pos.Y > 0)
            {
                pos.Y = -569f;
            }
            if (pos.X < -555f)
            {
                pos.X = 0;
            }
            if (pos.Y < -569f)
            {
                pos.Y = 0;
            }
            Position = pos;
        }
    }
}
