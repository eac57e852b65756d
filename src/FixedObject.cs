/*
 * Static rigid block. The constructor stores the size and start position. OnStart creates a fixed
 * rectangle body of BodySize at that position in the scene's physics world and links the body back
 * to this actor. Each update copies the body's position back and snaps it to integers.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class FixedObject : BodyActor2D
    {
        protected Vector2D BodySize;

        public FixedObject(Vector2D pos,Vector2D BodySize)
        {
            this.BodySize = BodySize;
            this.InitPosition = pos;
            this.Position = pos;
            this.actorType = Common.ActorType.Fixed;
            this.ReflectTouchToPlayerRoof = true;

        }

        /// <summary>
        /// The actor must live in an EntityStageScene, because the cast throws otherwise.
        /// </summary>
        public override void OnStart()
        {
            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle rec = world.manager.CreateRectangle(BodySize.X,BodySize.Y,
                                                      (ushort)Common.CollisionBits.RigidObject,
                                                       (ushort)787);

            rec.PosX = Position.X;
            rec.PosY = Position.Y;
            rec.IsHit = true;

            body = new Body(rec, world);

            body.IsFixed = true;

            body.SetActor(this);
        }
        public override void OnUpdate()
        {
            Position = body.GetPosition();

            SetPositionToInt();
        }


    }
}
