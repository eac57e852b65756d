/*
 * A projectile with no sprite of its own; a fire effect follows its body. The body starts at the
 * given position and velocity, with gravity on or off as chosen. On its first frame with any
 * collision it stops the effect, adds an Explosion at its position and removes itself. A room
 * change also stops the effect and removes it.
 */
using umw;
using FENNOVEL;
using Collision2D;

namespace FENNOVEL
{
    class MarisaGranade : BodyActor2D
    {
        Vector2D InitVel;

        EffectActor effect;

        bool grav;
        public MarisaGranade(Vector2D SetPos,Vector2D Vel,bool EnableGravity)
        {
           
            InitPosition = SetPos;
            InitVel = Vel;
            this.grav = EnableGravity;
            this.SetInitData(Common.DrawingPriority.Enemy,Common.ActorType.Enemy,"MarisaG");
            // Hidden because the effect is its only visible part.
            IsShown = false;
        }
        public override void OnStart()
        {
            

            this.effect = new EffectActor("effect/Flan_Fire.efk");
            this.effect.SetSize(new Vector2D(1, 1));
            Scene.AddActor(this.effect);

            this.Position = InitPosition;

            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle rec = world.manager.CreateRectangle(10,10,
                                                     (ushort)2,
                                                     (ushort)81);

            rec.PosX = Position.X;
            rec.PosY = Position.Y;
            rec.IsHit = true;

            body = new Body(rec, world);

            body.SetActor(this);

            body.EnableGravityEffect(this.grav);

            body.SetVelocityZero();

            this.HitAttribute = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.RigidObject,
                Team.ALL, Team.ALL, body.GetShape().Group);

            body.SetVelocity(InitVel);

            // The effect starts here and is moved onto the body each update through
            // SetBasePosition.
            this.effect.Play(body.GetPosition(), false);
        }

        public override void EnterRoom()
        {
            this.effect.Stop();
            this.BeVanished();
        }
        public override void OnUpdate()
        {
            this.Position = body.GetPosition();

            this.effect.SetBasePosition(Position);

            // Any entry in CollisionObjectList triggers the explosion, whatever was hit.
            if (this.CollisionObjectList.Length > 0)
            {
                effect.Stop();
                Explosion e = new Explosion(Position,true);

               Scene.AddActor(e);
               
                BeVanished();
            }
        }

    }
}
