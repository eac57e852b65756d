/*
 * Moving platform that shuttles between a start point and a target point, both raised 16 pixels,
 * and pauses at each end. OnStart builds a 64x32 gravity-free rigid body and calls SetStartPoint;
 * each room entry calls it too, resetting the platform to the start and heading it toward the
 * target. On every update OnUpdate asks CheckStop whether something blocks the way, drives the
 * body by velocity and copies the body position back into Position. SwitchBackFlag chooses the leg
 * (true heads toward the target), and WaitingTime is -1 while moving or the number of pause frames
 * left otherwise.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    internal class MetalMesh : BodyActor2D
    {
        private Vector2D TargetPosition;
        private float CurrentSpeed;
        private float MaxSpeed;
        private int Wait;
        private Vector2D Velocity;
        private bool SwitchBackFlag = true;
        private int WaitingTime = -1;
        public MetalMesh(Vector2D InitPosition, Vector2D TargetPosition, float Speed, int Wait)
        {
            this.TargetPosition = TargetPosition + new Vector2D(0, -16);
            this.InitPosition = InitPosition + new Vector2D(0, -16);
            Position = InitPosition;

            actorType = Common.ActorType.MovingFloor;
            OnMovingFloor = true;

            MaxSpeed = Speed;
            this.Wait = Wait;
            // Clamping to 0 keeps WaitingTime from landing below the -1 sentinel, which the moving
            // branches test with ==.
            if (this.Wait < 0)
            {
                this.Wait = 0;
            }

            Texture = GraphicsManager.CreateTexture("gfx/gimmick/MetalMesh.dds");

            ActorName = "MetalMesh";
        }

        /// <summary>
        /// 実行時に実行される関数.bodyの定義などはここに.
        /// </summary>
        public override void OnStart()
        {
            DrawingPriority =(int)Common.DrawingPriority.Gimmick;
            world = GetScene().GetWorld();

            ObjectRectangle rect = world.manager.CreateRectangle(64, 32, (ushort)Common.CollisionBits.RigidObject, 19);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            SetStartPoint();
        }

        public void SetStartPoint()
        {
            SwitchBackFlag = true;
            WaitingTime = -1;
            body.SetPosition(InitPosition);
            CurrentSpeed = MaxSpeed;
            // Velocity is only a unit direction from start to target. Speed is applied separately,
            // and a negative CurrentSpeed reverses the direction for the return leg.
            Velocity = TargetPosition - InitPosition;
            Velocity.Normalize();
        }


        public override void EnterRoom()
        {
            SetStartPoint();
            CollisionObjectList = new CollisionObject[0];//以前乗っていた動く床だと別のですぐバグるのでリセットさせる
        }

        /// <summary>
        /// Reports whether the next step is blocked, probing only in the directions the current
        /// velocity points: a 10x20 box at either 32-pixel side edge and a 58x10 box 21 pixels
        /// below the centre. Upward motion is never probed. During a pause CurrentSpeed is 0, so no
        /// probe runs and the result is false.
        /// </summary>
        public bool CheckStop()
        {
            bool right = false;
            bool left = false;
            bool down = false;
            Vector2D Vel = Velocity * CurrentSpeed;
            if (Vel.X > 0)
            {
                right = true;
            }
            if (Vel.X < 0)
            {
                left = true;
            }
            if (Vel.Y > 0)
            {
                down = true;
            }
            // The probe attribute uses mask 19, the same value given to the body's rectangle in
            // OnStart.
            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, 19, Team.NULL, Team.NULL, body.GetShape().Group);
            CollisionObject[] OtherCol;
            if (right)
            {
                OtherCol = GetHitRectangleObjects(body.GetPosition() + new Vector2D( 32, 0), new Vector2D(10, 20), attribute, body.GetShape());
                if (OtherCol.Length > 0)
                {
                    return true;
                }
            }
            if (left)
            {
                OtherCol = GetHitRectangleObjects(body.GetPosition() + new Vector2D(-32, 0), new Vector2D(10, 20), attribute, body.GetShape());
                if (OtherCol.Length > 0)
                {
                    return true;
                }
            }
            if (down)
            {
                OtherCol = GetHitRectangleObjects(body.GetPosition() +new Vector2D(0, 21), new Vector2D(58, 10), attribute, body.GetShape());
                if (OtherCol.Length > 0)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// フレームごとに実行される関数.
        /// </summary>
        public override void OnUpdate()
        {
            
            // A platform whose endpoints coincide never moves, so the zero direction is never used
            // for motion.
            if (InitPosition == TargetPosition)
            {
                Position = body.GetPosition();//動かないので自分のPositionを動かして反映させる
                return;
            }
            // A block anywhere on the path starts a pause in place. When the pause ends the leg
            // flips, so an obstacle sends the platform back the way it came.
            if (CheckStop())
            {
                WaitingTime = Wait;
                CurrentSpeed = 0;
            }
            if (SwitchBackFlag)//戻る
            {

                if (WaitingTime == -1)
                {
                    // Arriving within 2 pixels snaps the body exactly onto the endpoint and starts
                    // the pause, so float drift does not build up from leg to leg.
                    if ((body.GetPosition() - TargetPosition).Length() < 2)
                    {
                        body.SetPosition(TargetPosition);
                        WaitingTime = Wait;
                        CurrentSpeed = 0;
                    }
                    body.SetVelocity(Velocity *  CurrentSpeed);
                }
                else//今止まってる
                {
                    // Countdown example: Wait 3 sets WaitingTime to 3 on arrival. The next frames
                    // leave 2, 1 and 0 and stay stopped. The frame that reaches -1 sets no
                    // velocity but flips the leg, so motion resumes on the frame after.
                    if ((WaitingTime -= 1) > -1)
                    {
                        CurrentSpeed = 0;//0にする為だけの処理
                        body.SetVelocity(Velocity * CurrentSpeed);
                    }
                    else
                    {
                        SwitchBackFlag = false;//戻ってから逆に行く処理に切り替える
                        // A negative speed runs the unit direction backwards, toward InitPosition.
                        CurrentSpeed = -MaxSpeed;

                    }
                }
            }
            else//行く
            {

                if (WaitingTime == -1)
                {
                    if ((body.GetPosition() - InitPosition).Length() < 2)
                    {
                        body.SetPosition(InitPosition);
                        WaitingTime = Wait;
                        CurrentSpeed = 0;
                    }
                    body.SetVelocity(Velocity * CurrentSpeed);
                }
                else//今止まってる
                {
                    if ((WaitingTime -= 1) > -1)
                    {
                        CurrentSpeed = 0;//0にする為だけの処理
                        body.SetVelocity(Velocity * CurrentSpeed);
                    }
                    else
                    {
                        SwitchBackFlag = true;//戻ってから逆に行く処理に切り替える
                        CurrentSpeed = MaxSpeed;

                    }
                } 
            }
            Position = body.GetPosition();//BodyActorの移動はVelocityなのでPositionは即時反映されない為、反映させる
            Position.ToInteger();//位置のズレを直す
        }
    }
}
