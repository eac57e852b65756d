/*
 * Spike gimmick: a static 64 by 10 solid body, shifted 28 units down from the given point, that
 * damages every object listed as touching it on each update.
 */
using System;

using umw;

namespace FENNOVEL
{
    class Toge : BodyActor2D
    {
        public Toge(Vector2D pos)
        {
            pos += new Vector2D(0, 28);
            Position = pos;
            InitPosition = Position;

            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "Toge");
        }

        public override void OnStart()
        {
            // This overrides the Gimmick priority set in the constructor, so the spikes draw in
            // the back gimmick layer.
            DrawingPriority = (int)Common.DrawingPriority.Gimmick_Back;
            CanPlayerControlThisActor = false;
            IsFlying = false;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Toge.dds");
            Position = InitPosition;

            world = ((EntityStageScene)Scene).GetWorld();
            Collision2D.ObjectRectangle shape = world.manager.CreateRectangle(64, 10,
                (ushort)Common.CollisionBits.RigidObject,
                (ushort)19
                );
            shape.PosX = Position.X;
            shape.PosY = Position.Y;
            shape.IsHit = true;
            body = new Body(shape, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            Position = body.GetPosition();

            Src = Common.CutTexture(0, 0, 64, 16);
        }

        /// <summary>
        /// Empty override: nothing is reset on room entry.
        /// </summary>
        override public void EnterRoom()
        {
        }


        public override void OnUpdate()// Updateメソッド 毎フレーム実行
        {
            foreach (Collision2D.CollisionObject obj in CollisionObjectList)
            {
                if (obj != null)
                {
                    // There is no cooldown here, so contact deals damage on every frame it lasts.
                    Expand.GetBodyActor2D(obj).Damage();
                }
            }
        }
    }
}
