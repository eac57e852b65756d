/*
 * Sprite that jumps straight to its target position: SetTarget only stores the point, and the next
 * OnUpdate copies it into Position with no easing.
 */
using umw;

namespace FENNOVEL
{
    class MenuBarActor : Actor2DSprite
    {
        Vector2D TargetPosition;
        public MenuBarActor(Vector2D pos,Texture texture)
            : base()
        {
            Position = pos;
            Texture = texture;
            DrawingPriority = 15;
            TargetPosition = Position;
        }

        public void SetTarget(Vector2D Pos)
        {
            TargetPosition = Pos;
        }

        public override void OnUpdate()
        {
            Position = TargetPosition;
        }
    }
}
