using umw;

namespace FENNOVEL
{
    class MenuBarActor : Actor2DSprite
    {
        Vector2D Targetpositon;
        public MenuBarActor(Vector2D pos,Texture texture)
            : base()
        {
            Position = pos;
            Texture = texture;
            DrawingPriority = 15;
            Targetpositon = Position;
        }

        public void SetTarget(Vector2D Pos)
        {
            Targetpositon = Pos;
        }

        public override void OnUpdate()
        {
            Position = Targetpositon;
        }
    }
}
