/*
 * Moves a platform back and forth between InitPosition and TargetPosition at MaxSpeed, pausing
 * Wait frames at each end. SwitchBackFlag true means heading for TargetPosition. WaitingTime of -1
 * means moving, and any value of 0 or more counts down a pause. CheckStop halts the platform when
 * its switch, StageParams.SwitchFlag[SwitchID], is in the stop state (on, or off when Reverse is
 * true), or when a player, enemy or rigid object blocks the direction of travel. OnUpdate drives
 * the state machine and copies the body position into Position.
 */
using System;
using umw;
using Collision2D;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace FENNOVEL
{
    class EngineFloor : BodyActor2D
    {
        Vector2D TargetPosition;
        float CurrentSpeed;
        float MaxSpeed;
        int Wait;
        Vector2D Velocity;
        int SwitchID;
        bool Reverse;
        bool SwitchBackFlag = true;
        int WaitingTime = -1;
        public EngineFloor(Vector2D InitPosition, Vector2D TargetPosition, float Speed,int Wait,int SwitchID,bool Reverse)
        {
            this.Reverse = Reverse;
            this.SwitchID = SwitchID;
            this.TargetPosition = TargetPosition;
            this.InitPosition = InitPosition;
            Position = InitPosition;
            actorType = Common.ActorType.MovingFloor;
            // OnMovingFloor marks this actor as a moving platform for actors standing on it, as
            // EnemyKedamaFlying's floor probe reads it.
            OnMovingFloor = true;
            MaxSpeed = Speed;
            this.Wait = Wait;
            // Negative waits are clamped to 0, so the -1 "moving" marker can only come from the
            // countdown, never from Wait itself.
            if (this.Wait<0)
            {
                this.Wait = 0;
            }
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/EngineMovingFloor.dds");
            Src = Common.CutTexture(0, 0, 64, 32);
            ActorName = "MovingFloor";
        }
        public override void OnStart()
        {
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(64, 24, (ushort)Common.CollisionBits.RigidObject,
                (ushort)(Common.CollisionBits.Player | Common.CollisionBits.Enemy | Common.CollisionBits.RigidObject | Common.CollisionBits.Wind | Common.CollisionBits.MagicStream));
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            CenterOffset = new Vector2D(0, 0);
            rect.IsHit = true;
            body = new Body(rect, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            SetStartPoint();
        }
        /// <summary>
        /// Resets to the outbound leg. Velocity is kept as a unit direction toward the target, and
        /// the sign of CurrentSpeed selects the leg.
        /// </summary>
        public void SetStartPoint()
        {
            SwitchBackFlag = true;
            WaitingTime = -1;
            body.SetPosition(InitPosition);
            CurrentSpeed = MaxSpeed;
            Velocity = TargetPosition - InitPosition;
            Velocity.Normalize();
            
        }
        public override void EnterRoom()
        {
            SetStartPoint();
            // Clearing CollisionObjectList on room entry drops any contacts recorded before the
            // room change.
            CollisionObjectList = new CollisionObject[0];
        }
        protected bool GetSwitchState()
        {
            return ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
        }
        /// <summary>
        /// The switch test also picks the sprite: cell 1 while switched off, cell 0 otherwise.
        /// Obstacle probes follow the current motion, including the sign of CurrentSpeed. They
        /// check 10 by 20 boxes at the ±32 side edges and a 58 by 10 box under the platform; upward
        /// motion is never probed.
        /// </summary>
        public bool CheckStop()
        {
            if(Reverse==true && GetSwitchState()==false)
            {
                Src = Common.CutTexture(1, 0, 64, 32);
                return true;
            }
            else if(Reverse == false && GetSwitchState()==true)
            {
                Src = Common.CutTexture(1, 0, 64, 32);
                return true;
            }
            else
            {
                Src = Common.CutTexture(0, 0, 64, 32);
            }

            bool IsRight = false,IsLeft = false, IsDown = false;
            Vector2D Distance = Velocity* CurrentSpeed;
            if(Distance.X>0)
            {
                IsRight = true;
            }
            if(Distance.X<0)
            {
                IsLeft = true;
            }
            if(Distance.Y>0)
            {
                IsDown = true;
            }
            ObjectAttribute att = new ObjectAttribute(
                body.GetShape().GetAttribute().TypeGroup,
                (ushort)(Common.CollisionBits.Player | Common.CollisionBits.Enemy | Common.CollisionBits.RigidObject), Team.LevelGimic,
                Team.LevelGimic, body.GetShape().Group);

            CollisionObject[] coll;
            if (IsRight)
            {
                coll = GetHitRectangleObjects(body.GetPosition() + new Vector2D(32, 0), new Vector2D(10, 20), att, body.GetShape(), true);
                if(coll.Length>0)
                {
                    return true;
                }
            }
            if (IsLeft)
            {
                coll = GetHitRectangleObjects(body.GetPosition() + new Vector2D(-32, 0), new Vector2D(10, 20), att, body.GetShape(), true);
                if (coll.Length > 0)
                {
                    return true;
                }
            }
            if (IsDown)
            {
                coll = GetHitRectangleObjects(body.GetPosition() + new Vector2D(0, 21), new Vector2D(58, 10), att, body.GetShape(), true);
                if (coll.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }
        public override void OnUpdate()
        {


            if (InitPosition== TargetPosition)
            {
                Position = body.GetPosition();
                return;
            }
            // Each stopped frame resets WaitingTime to Wait, so the countdown only runs once the
            // blockage or switch clears. When it ends, the else branch flips SwitchBackFlag, so
            // every stop reverses the platform's direction.
            if(CheckStop())
            {
                WaitingTime = Wait;
                CurrentSpeed = 0;
            }

            if (SwitchBackFlag)
            {
                if (WaitingTime==-1)
                {
                    Vector2D Distance = body.GetPosition() - TargetPosition;
                    // Arriving within 2 units snaps the body to the end point and starts the
                    // pause. With Wait 60, it holds still for 60 further frames and then reverses.
                    if (Distance.Length() < 2)
                    {
                        body.SetPosition(TargetPosition);
                        WaitingTime = Wait;
                        CurrentSpeed = 0;
                    }
                    body.SetVelocity(Velocity * CurrentSpeed);

                }
                else
                {
                    // The pre-decrement sets the length of the pause: with Wait 0 the value goes
                    // straight to -1 and the platform reverses on the next frame.
                    if((WaitingTime-=1)>-1)
                    {
                        CurrentSpeed = 0;
                        body.SetVelocity(Velocity * CurrentSpeed);
                    }
                    else
                    {
                        SwitchBackFlag = false;
                        CurrentSpeed = -MaxSpeed;
                    }
                }
                
            }
            else
            {
                if(WaitingTime==-1)
                {
                    Vector2D Distance1 = body.GetPosition() - InitPosition;
                    if (Distance1.Length() < 2)
                    {
                        body.SetPosition(InitPosition);
                        WaitingTime = Wait;
                        CurrentSpeed = 0;
                    }
                    body.SetVelocity(Velocity * CurrentSpeed);
                }
                else
                {
                    if ((WaitingTime -= 1) > -1)
                    {
                        CurrentSpeed = 0;
                        body.SetVelocity(Velocity * CurrentSpeed);
                    }
                    else
                    {
                        SwitchBackFlag = true;
                        CurrentSpeed = MaxSpeed;
                    }
                }
            }
            Position = body.GetPosition();
            Expand.ToInteger(Position);
        }
    }
}
