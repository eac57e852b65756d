/*
 * Timed laser hazard: a magic-circle effect eases from its start point to a target, spins up, then
 * plays a laser and a charge effect and damages what lies in a tall strip before removing itself.
 * OnStart starts the move and builds a gravity-free 1 by 1 body with IsHit off, which supplies the
 * collision attributes for the strip query. OnUpdate steps through the phases using IsArrived,
 * Ang, Count and IsLaser, and OnVanish tears down all three effects.
 */
using Collision2D;
using umw;

namespace FENNOVEL
{
    /// <summary>
    /// イージングで出現
    /// </summary>
    class LaserCircle : BodyActor2D
    {
        Vector2D Target;
        bool IsArrived;
        EffectActor Effect_Circle;
        EffectActor Effect_Laser;
        EffectActor Effect_Charge;

        int Ang;
        int Count;

        bool IsLaser;

        public LaserCircle(Vector2D setpos, Vector2D tar)
        {
            InitPosition = setpos;
            Position = InitPosition;
            Target = tar;
            IsArrived = false;

            Effect_Circle = new EffectActor("effect/MagicCircleY.efk");
            Effect_Laser = new EffectActor("effect/Marisa_Laser2.efk");
            Effect_Charge = new EffectActor("effect/Charge_Yellow.efk");
            IsShown = false;
        }

        /// <summary>
        /// Entering a room removes the circle outright, so a laser never survives a room change.
        /// </summary>
        public override void EnterRoom()
        {
            Effect_Circle.Stop();
            this.BeVanished();
            return;
        }

        public override void OnStart()
        {
            Ang = 0;
            Scene.AddActor(Effect_Circle);
            Effect_Circle.SetSize(new Vector2D(2, 2));
            Effect_Circle.Play(Position, false);
            this.AddMover(Actor2DMover.EasePositionTo(Target,EasingStart.BACK,EasingEnd.ELASTIC), 0, 90,
                (a) =>
                {
                    IsArrived = true;
                });
            Scene.AddActor(Effect_Laser);
            Effect_Laser.SetRotation(0, 0, 90);
            Effect_Laser.SetSize(new Vector2D(6f, 6f));

            Scene.AddActor(Effect_Charge);
            Effect_Charge.SetSize(new Vector2D(2f, 2f));
            Effect_Charge.SetRotation(80, 0, 0);
            Position = InitPosition;

            world = ((EntityStageScene)Scene).GetWorld();
            Collision2D.ObjectRectangle shape = world.manager.CreateRectangle(1, 1,
                (ushort)2,
                (ushort)241
                );

            shape.PosX = Position.X;
            shape.PosY = Position.Y;
            shape.IsHit = false;
            body = new Body(shape, world);
            body.SetActor(this);
            body.EnableGravityEffect(false);
        }



        public override void OnUpdate()// Updateメソッド 毎フレーム実行
        {
            Effect_Circle.SetBasePosition(Position);
            if(!IsArrived)
            {
                return;
            }
            // Ang climbs 0, 4, ... 80, so the circle tilts over 20 frames before Count starts.
            if (Ang < 80)
            {
                Ang += 4;
                Effect_Circle.SetRotation(-Ang, 0, 0);
                return;
            }
            Count++;
            // Count starts at 1 here, so attacks run on frames 31 through 59 and the actor
            // vanishes on frame 60.
            if(Count > 30 && Count<60)
            {
                this.Attack();

            }
            else if(Count >= 60)
            {
                BeVanished();
                return;
            }
            // IsLaser keeps the looping laser and charge effects from being restarted; they start
            // on the first counted frame, before any attack.
            if(!Effect_Laser.IsPlaying()&&!IsLaser)
            {
                Effect_Laser.Play(Position, true);
                Effect_Circle.Stop();
                Effect_Charge.Play(Position, true);
                IsLaser = true;
            }

        }

        void Attack()
        {

            DebugDrawing = true;
            Collision2D.ObjectAttribute attr = new Collision2D.ObjectAttribute(
                Extension_Collision.GetAttribute(body.GetShape()).TypeGroup,
                (ushort)3,
                Collision2D.Team.ALL,
                Collision2D.Team.ALL,
                body.GetShape().Group
                );

            // The query rectangle is 10 wide and 1000 tall, anchored 500 toward negative Y from
            // Position, with attributes built from the body's own shape group.
            Collision2D.CollisionObject[] cols = GetHitRectangleObjects(
                Position + new Vector2D(0,-500), new Vector2D(10,1000), attr, body.GetShape(), true);
            foreach(CollisionObject obj in cols)
            {
                if(obj!=null)
                {
                    Expand.GetBodyActor2D(obj).Damage(this);
                    // Only the first non-null hit takes damage each frame.
                    break;
                }
            }
        }

        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            base.OnVanish(reason);
            Effect_Circle.BeVanished();
            Effect_Laser.BeVanished();
            Effect_Charge.BeVanished();
        }


    }
}
