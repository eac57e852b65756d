/*
 * Ladder gimmick that stays fixed. It is a textured sprite with a thin, gravity-free collision
 * rectangle in the stage world, linked back to this actor.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class Ladder : BodyActor2D
    {
        public Ladder(Vector2D Pos)
        {
            Position = Pos;
            actorType = Common.ActorType.Gimmick;
            ActorName = "Ladder";
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;
        }
        public override void OnStart()
        {
            CanTake = false;

            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Ladder.dds");
            world = ((EntityStageScene)Scene).GetWorld();

            // The shape is 1 by 64 and is created with the Gimmick bits and the Player bits as its
            // two collision arguments.
            ObjectRectangle shape = world.manager.CreateRectangle(1.0f, 64.0f,
                (ushort)Common.CollisionBits.Gimmick, (ushort)Common.CollisionBits.Player);
            shape.PosX = Position.X; shape.PosY = Position.Y;
            shape.IsHit = true;  
            body = new Body(shape, world);
            // Gravity is off, so the body does not fall from where it was placed.
            body.EnableGravityEffect(false);
            body.SetActor(this);
        }

        public override void OnUpdate()
        {
            Expand.ToInteger(this.Position);
        }
    }
}
