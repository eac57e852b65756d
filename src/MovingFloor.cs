/*
 * A platform that moves back and forth between InitPosition and TargetPosition, pausing Wait
 * frames at each end. Two fields set the direction: SwitchBackFlag, true while heading to the
 * target, and the sign of CurrentSpeed. That speed scales Velocity, the unit vector from start to
 * target. WaitingTime is -1 while moving and counts down during a pause. A blocking object found
 * by CheckStop causes the same pause and turn-around as reaching an end.
 */
using System;
using umw;
using umw.Math;
using Collision2D;

namespace FENNOVEL
{
    class MovingFloor : BodyActor2D
    {
        Vector2D TargetPosition;
        /// <summary>
        /// Signed along Velocity: +MaxSpeed toward the target, -MaxSpeed on the way back, 0 while
        /// paused.
        /// </summary>
        float CurrentSpeed;
        float MaxSpeed;
        int Wait;

        Vector2D Velocity;

        bool SwitchBackFlag = true;
        /// <summary>
        /// -1 means moving; any value of 0 or more is a pause counter.
        /// </summary>
        int WaitingTime = -1;

        public MovingFloor(Vector2D InitPosition,Vector2D TargetPosition,float Speed,int Wait,Texture texture)
        {
            this.TargetPosition = TargetPosition;
              this.InitPosition = InitPosition;

              Position = InitPosition;
              
              this.actorType = Common.ActorType.MovingFloor;
              this.OnMovingFloor = true;

              this.MaxSpeed = Speed;
              this.Wait = Wait;
              // Negative waits are raised to 0, which still holds the floor still for the arrival
              // frame plus one more.
              if (this.Wait < 0)
              {
                  this.Wait = 0;
              }
              this.Texture = texture;
              this.ActorName = "MovingFloor";


        }
        public override void OnStart()
        {
            this.DrawingPriority = (int)Common.DrawingPriority.Gimmick;

            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle rec = world.manager.CreateRectangle(64, 32,
                                                     (ushort)Common.CollisionBits.RigidObject,
                                                      (ushort)787);

            rec.PosX = this.Position.X;
            rec.PosY = this.Position.Y;

            this.CenterOffset = new Vector2D(0,10);

            rec.IsHit = true;

            body = new Body(rec, world);

            body.EnableGravityEffect(false);

            body.SetActor(this);

            this.SetStartPoint();
        }

        /// <summary>
        /// Puts the floor back at InitPosition, heading to the target at full speed; it runs on
        /// start and on every room entry, so the floor always restarts from the same point.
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
            this.CollisionObjectList = new CollisionObject[0];
        }

        /// <summary>
        /// Probes only in the current direction of travel, taken from Velocity times the signed
        /// speed. Moving right or left checks a 10-by-20 box 32 units to that side, and moving down
        /// checks a 58-by-10 box 21 units below; moving up is never probed. With Init (0,0) and
        /// Target (0,100), the outward trip has a positive vp.Y and is probed below, but the return
        /// is not. While paused the speed is 0, so no probe runs and the pause is not restarted.
        /// </summary>
        public bool CheckStop()
        {
            bool flg = false;

            bool right = false;
            bool left = false;
            bool down = false;

            Vector2D vp = Velocity*CurrentSpeed;

             if (vp.X > 0f)
             {
                 right = true;
             }
             if (vp.X < 0f)
             {
                 left = true;
             }
             if (vp.Y > 0f)
             {
                 down = true;
             }

            ObjectAttribute oc;
            
            CollisionObject[] Hits;
            if (right)
            {
                oc = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)19,
                        Team.ALL, Team.ALL, body.GetShape().Group);

                Hits = GetHitRectangleObjects(body.GetPosition() + new Vector2D(32, 0), new Vector2D(10, 20),
                 oc, body.GetShape(), true);

                if (Hits.Length > 0)
                {
                    return true;
                }
            }

            if (left)
            {
                oc = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)19,
                        Team.ALL, Team.ALL, body.GetShape().Group);

                Hits = GetHitRectangleObjects(body.GetPosition() + new Vector2D(-32, 0), new Vector2D(10, 20),
                 oc, body.GetShape(), true);

                if (Hits.Length > 0)
                {
                    return true;
                }
            }


            if (down)
            {
                oc = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)19,
                        Team.ALL, Team.ALL, body.GetShape().Group);

                Hits = GetHitRectangleObjects(body.GetPosition() + new Vector2D(0, 21), new Vector2D(58, 10),
                 oc, body.GetShape(), true);

                if (Hits.Length > 0)
                {
                    return true;
                }
            }


            return flg;
        }
        public override void OnUpdate()
        {
            // If both endpoints are the same, the floor stays put and only syncs Position.
            if (InitPosition == TargetPosition)
            {
               Position = body.GetPosition();

               return;
            }
           

            // A blocking object sets the same pause as arriving; when the pause ends the direction
            // flips, so the floor turns back from where it stopped.
            if(CheckStop())
            {
                WaitingTime = Wait;
                CurrentSpeed = 0;
            }

            if (SwitchBackFlag)
            {
                if (WaitingTime == -1)
                {
                    Vector2D Distance = body.GetPosition() - TargetPosition;

                    // Arrival uses a 2-unit tolerance, then snaps exactly onto the endpoint.
                    if (Distance.Length() < 2.0f)
                    {
                        body.SetPosition(TargetPosition);
                        WaitingTime = Wait;
                        CurrentSpeed = 0;
                    }

                    body.SetVelocity(Velocity * CurrentSpeed);
                   

                }
                else
                {
                    // Countdown with Wait 2: arrival sets 2, and the next two frames count down to
                    // 1 and then 0 while the floor holds still. The third frame reaches -1, which
                    // flips the direction and restores the speed. The new velocity is applied on
                    // the following frame, in the other branch.
                    if ((WaitingTime-=1) > -1)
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
                if (WaitingTime == -1)
                {
                    // Same arrival test and snap as the outward trip, but against InitPosition.
                    if ((body.GetPosition() - InitPosition).Length() < 2)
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
                        // Back at the start after the pause, the floor heads to the target again
                        // at +MaxSpeed.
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
