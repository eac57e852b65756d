/*
 * A magic circle that follows the player horizontally. It locks on after the player stays close
 * for 60 frames, fires a vertical laser, then resumes the chase. LockTimer, Ang and Count drive
 * the phases in OnUpdate: tilt the circle, charge and fire, damage along a vertical strip, tilt
 * back, then reset LockTimer so tracking starts again. Its body is a 1-by-1 rectangle with hits
 * and gravity off, used only for position and velocity. It also puts a UI_Arrow, built with this
 * actor, on the stage UI scene.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class LaserCircleHoming : BodyActor2D
    {

        EffectActor Effect_Circle;
        EffectActor Effect_Laser;
        EffectActor Effect_Charge;
        Player player;
        UI_Arrow YAJI;

        StaticSound SE_Laser;
        int LockTimer;
        int Ang;
        readonly float Accel;
        int Count;
        /// <summary>
        /// acc is the top horizontal speed used by Move, and SE_First plays once at construction.
        /// </summary>
        public LaserCircleHoming(Vector2D setpos,float acc)
        {
            this.InitPosition = setpos;
            
            Position = InitPosition;

            Accel = acc;

            Effect_Circle = new EffectActor("effect/MagicCircleY.efk");

            Effect_Laser = new EffectActor("effect/Marisa_Laser2.efk");

            Effect_Charge = new EffectActor("effect/Charge_Yellow.efk");

            IsShown = false;

            SE_Laser = SoundManager.CreateStaticSound("se/Boss/laser.wav", 10,Option.MaxSEVolume, false);

            StaticSound SE_First =  SoundManager.CreateStaticSound("se/Boss/kin.wav", 1, Option.MaxSEVolume, false);

            SE_First.Play(false);
        }
        /// <summary>
        /// Leaving the room removes every effect, the arrow and the actor itself; YAJI is created
        /// in OnStart, so this needs OnStart to have run.
        /// </summary>
        public override void EnterRoom()
        {
            Effect_Circle.BeVanished();
            Effect_Laser.BeVanished();
            Effect_Charge.BeVanished();
            YAJI.BeVanished();
            BeVanished();

        }
        public override void OnStart()
        {

            Scene.AddActor(Effect_Circle);
            Effect_Circle.SetSize(new Vector2D(2, 2));
            Effect_Circle.Play(Position, false);

            

            Scene.AddActor(Effect_Laser);
            Effect_Laser.SetRotation(0, 0, 90);
            Effect_Laser.SetSize(new Vector2D(6, 6));

            Scene.AddActor(Effect_Charge);
            Effect_Charge.SetSize(new Vector2D(2, 2));
            Effect_Charge.SetRotation(80, 0,0);

            this.Position = InitPosition;

            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle rec = world.manager.CreateRectangle(1, 1,
                                                     (ushort)2,
                                                     (ushort)241);

            rec.PosX = Position.X;
            rec.PosY = Position.Y;
            rec.IsHit = false;

            body = new Body(rec, world);

            body.SetActor(this);

           

            this.body.EnableGravityEffect(false);

            player = ((EntityStageScene)this.Scene).player;

            YAJI = new UI_Arrow(this, null, false);

            ((EntityStageScene)Scene).ParentStageManager.GetStageUIScene().AddActor(YAJI);

            YAJI.IsEnable = true;
        }

        /// <summary>
        /// LockTimer counts frames in a row with the player within 64 units horizontally, and drops
        /// to 0 as soon as the player is farther. The horizontal velocity is Accel times the sine
        /// of the angle between circle and player, shifted by a quarter turn, so it never exceeds
        /// Accel.
        /// </summary>
        void Move()
        {

           
                float distanceX = (body.GetPosition() - player.Position).X;

                if (Expand.abs(distanceX) < 64)
                {
                    LockTimer++;
                }else
                {
                    LockTimer = 0;
                }
                float Rad = Expand.GetRadAngle(body.GetPosition() - player.Position) - (float)(Math.PI / 2);

                float SinRad = (float)Math.Sin(Rad);

                body.SetVelocity(new Vector2D(Accel * SinRad, 0));
       

           
                
        }
        public override void OnUpdate()
        {
            if (LockTimer < 60)
            {
                Move();
                Count = 0;
                YAJI.IsEnable = true;
            }
            else
            {
                // Once locked on, horizontal drift shrinks by 2 percent per frame.
                body.SetVelocity(new Vector2D(body.GetVelocity().X * 0.98f,0));
                // Ang climbs by 4 per frame from 0 to 80, which takes 20 frames, before Count
                // starts to advance.
                if (Ang < 80&&Count == 0)
                {
                    Ang += 4;

                }else
                {
                    // At Count 10 the laser and charge effects start. Counts 41 to 69 call Attack
                    // every frame, for 29 frames. From 70, Ang falls by 4 per frame, and at 0
                    // LockTimer resets, so the next frame goes back to Move, which also sets Count
                    // to 0.
                    if (Count == 10)
                    {
                        SE_Laser.Play(false);
                        Effect_Laser.Play(Position, false);
                        Effect_Charge.Play(Position, false);
                    }else{
                 
                    if (Count > 40 && Count < 70)
                    {
                        
                        Attack();
                    }else if (Count >= 70)
                    {
                        Ang -= 4;

                        if (Ang <= 0)
                        {
                            Ang = 0;
                            LockTimer = 0;
                        }
                    }
            }
                    Count++;
                }
            }

            Position = body.GetPosition();
       

            Effect_Circle.SetRotation(Ang, 0, 0);
        Effect_Circle.SetBasePosition(Position);

               


        }

        /// <summary>
        /// Checks a 2-by-1000 strip offset 500 units up from the circle against the player
        /// collision bit, and damages the first non-null hit at most once per call.
        /// </summary>
        void Attack()
        {
            DebugDrawing = true;

            ObjectAttribute oc = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.Player,
                      Team.ALL, Team.ALL, body.GetShape().Group);

            CollisionObject[] Hits = GetHitRectangleObjects(Position + new Vector2D(0, -500), new Vector2D(2, 1000), oc, body.GetShape(), true);

            foreach (CollisionObject item in Hits)
            {
                if (item!=null)
                {

                    item.GetBodyActor2D().Damage(this);
                    break;
                }  
            }
        }

        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            base.OnVanish(reason);
            Effect_Circle.BeVanished();
        }

    }
}
