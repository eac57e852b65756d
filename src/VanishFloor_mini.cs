/*
 * Small platform that fades away after a character stands on it and comes back later. VanishTimer
 * drives the cycle: 0 means solid and watching for a rider. Once triggered, it counts down from
 * 150: the floor fades out, stays passable, then fades back in before the next zero frame makes it
 * solid again.
 */
using System;



using System.Drawing;

using umw;

namespace FENNOVEL
{
    class VanishFloor_mini : BodyActor2D
    {
        int VanishTimer;


        public VanishFloor_mini(Vector2D InitPosition)
        {
            this.InitPosition = InitPosition;
            Position = InitPosition;
            actorType = Common.ActorType.Gimmick;
            OnMovingFloor = false;
            ActorName = "VanishFloor mini";
        }

        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/VanishFloorMini.dds");
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;

            world = ((EntityStageScene)Scene).GetWorld();
            Collision2D.ObjectRectangle shape = world.manager.CreateRectangle(42, 20,
                (ushort)Common.CollisionBits.RigidObject, (ushort)531
                );

            shape.PosX = Position.X;
            shape.PosY = Position.Y;
            shape.IsHit = true;
            body = new Body(shape, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
        }

        override public void EnterRoom()
        {
            VanishTimer = 0;
            CollisionObjectList = new Collision2D.CollisionObject[0];
        }


        public override void OnUpdate()// Updateメソッド 毎フレーム実行
        {
            //出現中
            if (VanishTimer == 0)
            {
                this.Color.A = 1.0f;
                body.GetShape().IsHit = true;

                
                // Setting 150 here lets the block below run in the same frame, so the countdown
                // actually starts at 149.
                if (CharacterOnThis())
                {
                    VanishTimer = 150;
                }
                
                
            }
            //消えてます
            if (VanishTimer > 0)
            {
                VanishTimer--;
                if (VanishTimer > 150 - 30)
                {
                    // For timer values 149 down to 121, alpha falls from 29/30 to 1/30 while IsHit
                    // stays on, so the floor still holds during the fade-out.
                    float influence = (VanishTimer - (150 - 30)) / (float)30;

                    this.Color.A = influence;
                }
                else if (VanishTimer <= 30)
                {
                    // For timer values 30 down to 0, alpha rises from 0 to 1, but IsHit stays off
                    // until the next frame's zero branch.
                    float influence = (VanishTimer) / (float)30;

                    this.Color.A = 1.0f - influence;

                    body.GetShape().IsHit = false;
                }
                else
                {
                    body.GetShape().IsHit = false;
                }
            }

        }

        bool CharacterOnThis()
        {
            Collision2D.ObjectAttribute attr = new Collision2D.ObjectAttribute();
            attr.Team = Collision2D.Team.ALL;
            attr.TeamMask = Collision2D.Team.ALL;
            attr.TypeGroup = (ushort)Common.CollisionBits.Sensor;
            attr.TypeMask = 19;

            // Probes a 30 by 3 strip offset 10 toward negative Y from Position for sensor-type
            // objects; any hit counts.
            Collision2D.CollisionObject[] cols = GetHitRectangleObjects(
                        Position - new Vector2D(0, 10), new Vector2D(30, 3), attr, body.GetShape(), true);
            if (cols.Length > 0)
            {
                return true;
            }
            return false;
        }
    }
}
