/*
 * Stationary 42×42 block that, in OnStart, registers a hittable rigid collision rectangle at its
 * Position in the stage's world, binds it to this actor through a Body and loads its grass
 * texture. As a mirror it never turns anything: GetNextDirection returns the direction it is
 * given.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class GrassBox : Block, MirrorInterface
    {
        public enum MS_Direct
        {
            UP,
            RIGHT,
            DOWN,
            LEFT
        }



        public GrassBox(Vector2D pos)
            : base(pos)
        {
            SetInitData(Common.DrawingPriority.MagicStreamObject, Common.ActorType.Gimmick, "GrassBox");
        }


        public override void OnStart()
        {
            world = ((EntityStageScene)Scene).GetWorld();
            // OnStart needs Scene to be an EntityStageScene; the rectangle is positioned and made
            // hittable before the Body wraps it.
            ObjectRectangle rectangle = world.manager.CreateRectangle(42, 42,
                    (ushort)Common.CollisionBits.RigidObject, 467);
            rectangle.PosX = Position.X;
            rectangle.PosY = Position.Y;
            rectangle.IsHit = true;
            body = new Body(rectangle, world);
            body.SetActor(this);
            HitAttribute = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Team)255, (Team)255, body.GetShape().Group);


            Texture = umw.GraphicsManager.CreateTexture("gfx/gimmick/GrassBlock.dds");

        }

        public MagicStream.MS_Direct GetNextDirection(Vector2D Pos, MagicStream.MS_Direct Current)
        {
            return Current;
        }
    }
}
