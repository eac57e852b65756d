/*
 * A carriable platform that shuttles between InitPosition and TargetPosition, pausing for WaitTime
 * frames at each end. A player holding it is pulled to hang 48 pixels below it. The one-argument
 * constructor makes both ends equal and sets speed to zero, so that platform never moves.
 * CatchActor marks it as taken, PlayerControl steers the player each frame while it is held, and
 * Step releases the player. SBFlag selects the current leg of the trip, and EnterRoom resets it to
 * the leg that starts from InitPosition.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class Gumi : BodyActor2D
    {
        Vector2D TargetPosition;
        float Speed;
        /// <summary>
        /// WaitTime is the configured pause at each end, and Wait counts that pause down frame by
        /// frame.
        /// </summary>
        int WaitTime, Wait;
        Vector2D DistanceVector;
        bool FixedPlayer;
        /// <summary>
        /// True while heading toward TargetPosition, false while returning to InitPosition.
        /// </summary>
        bool SBFlag = true;
        public Gumi(Vector2D InitPosition , Vector2D TargetPosition , float Speed = 2, int Wait = 60)
        {
            this.InitPosition = InitPosition;
            this.TargetPosition = TargetPosition;
            this.Speed = Speed;
            this.WaitTime = Wait;
            actorType = Common.ActorType.Gimmick;
            ActorName = "Gumi";
        }
        public Gumi(Vector2D InitPosition)
        {
            this.Speed = 0;
            this.WaitTime = 0;
            this.InitPosition = InitPosition;
            this.TargetPosition = this.InitPosition;
            actorType = Common.ActorType.Gimmick;
            ActorName = "Gumi";

        }
        public override void OnStart()
        {
            base.DrawingPriority = (int)Common.DrawingPriority.Object;
            CanPlayerControlThisActor = false;
            IsFlying = false;
            CanTake = true;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Gumi.dds");
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.Sensor, (ushort)Common.CollisionBits.Arm);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            Src = Common.CutTexture(0, 0, 64, 64);
        }
        public override BodyActor2D CatchActor()
        {
            FixedPlayer = false;
            IsTaking = true;
            return this;
        }
        /// <summary>
        /// Returning false means the platform cannot be thrown.
        /// </summary>
        public override bool Throw()
        {
            return false;
        }
        public override bool Step()
        {
            // Holding down releases the player with zero velocity. Otherwise the player leaves
            // with a vertical velocity of -10 and is allowed to float.
            if (IO.GetArrowDown() == KeyState.PRESSED)
            {
                GetPlayer().GetBody().SetVelocity(new Vector2D(0, 0));
            }
            else
            {
                GetPlayer().GetBody().SetVelocity(new Vector2D(0, -10));

            }
            IsTaking = false;
            GetPlayer().SetPlayerCanFloating();
            GetPlayer().DropObject();
            FixedPlayer = false;
            return false;
        }

        public override void EnterRoom()
        {
            SBFlag = true;
            IsTaking = false;
            body.SetPosition(InitPosition);
            Position = InitPosition;
            // DistanceVector is the unit vector from target to start, so the outbound leg uses
            // -Speed. For example, with start (0,0), target (100,0) and speed 2, the vector is
            // (-1,0) and the velocity is (2,0).
            DistanceVector = InitPosition - TargetPosition;
            DistanceVector.Normalize();
            CollisionObjectList = new CollisionObject[0];
        }

        public override void ExitRoom()
        {

        }
        public override void OnUpdate()
        {
            Src = Common.CutTexture((base.Time / 4) % 4, 0, 64, 64);
            // Ends less than 2 pixels apart leave the body where it is.
            if ((InitPosition - TargetPosition).Length() > 2)
            {
                float TempSpeed = Speed;
                // While pausing, TempSpeed is 0, so the velocity is zero. The arrival test below
                // also cannot fire again during the pause, because a length is never below 0.
                if (Wait > 0)
                {
                    Wait--;
                    TempSpeed = 0;
                }
                if (SBFlag)
                {
                    body.SetVelocity(DistanceVector * -TempSpeed);
                    // Arrival means the body is less than one step from the end. The body is
                    // snapped to the end, the leg is flipped and the pause starts.
                    if ((body.GetPosition() - TargetPosition).Length() < Expand.abs(TempSpeed))
                    {
                        body.SetPosition(TargetPosition);
                        SBFlag = false;
                        Wait = WaitTime;
                    }
                }
                else
                {
                    body.SetVelocity(DistanceVector * TempSpeed);
                    if ((body.GetPosition() - InitPosition).Length() < Expand.abs(TempSpeed))
                    {
                        body.SetPosition(InitPosition);
                        Wait = WaitTime;
                        SBFlag = true;
                    }
                }
            }
            Position = body.GetPosition();
            Expand.ToInteger(Position);

        }
        public override void PlayerControl(Player player)
        {
            // tempPos points from the player to the hanging point 48 pixels below the platform.
            Vector2D tempPos = GetBody().GetPosition() + new Vector2D(0, 48) - player.GetBody().GetPosition();
            float TempPosLength = tempPos.Length();
            tempPos.Normalize();
            // A player standing on a floor lets go of the platform.
            if (player.GetOnFloor())
            {
                player.DropObject();
                return;
            }
            // A player farther than 5 pixels is pulled at 10 pixels per frame. A closer player is
            // pinned to the hanging point and marked fixed.
            if (TempPosLength > 5)
            {
                player.GetBody().SetVelocity(tempPos * 10f);
            }
            else
            {
                FixedPlayer = true;
                player.GetBody().SetPosition(body.GetPosition() + new Vector2D(0, 48));
                player.GetBody().SetVelocityZero();
            }
            if (FixedPlayer)
            {
                // Once the player is fixed, a gap of more than 10 pixels (measured before this
                // frame's pull) drops the platform.
                if (TempPosLength > 10)
                {
                    player.DropObject();
                }
            }
        }
    }
}
