/*
 * A collision-bodied bullet in four colors that the player can catch, carry, throw or step on.
 * Each update takes one path. If it touches a rigid object, it damages that object and vanishes
 * with an effect and a sound. While flying after a throw or step, it damages the first overlapping
 * enemy that is not a Bullet. While held, it stays 48 pixels above the player. Otherwise it speeds
 * up toward its initial velocity and damages the player within 20 pixels. The body is created in
 * OnStart, so methods that use body need OnStart to have run, and the bullet also vanishes once it
 * is more than 64 pixels outside the map.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class SquamaBullet : BodyActor2D
    {
        public enum BulletColor { Red = 0, Blue = 1, Green = 2, Yellow = 3 };
        /// <summary>
        /// The velocity that the free-flying bullet speeds up toward.
        /// </summary>
        Vector2D InitVelocity;
        StaticSound SE_Vanish;
        EffectActor vanishEffect;
        /// <summary>
        /// When false, the rigid-object check is skipped in every update.
        /// </summary>
        bool IsCollisionToRigidObject;
        public SquamaBullet(Vector2D InitPos, Vector2D InitVelocity, bool CanTake, BulletColor BC, bool isCollisionToRigidObject = true)
        {
            IsCollisionToRigidObject = isCollisionToRigidObject;
            this.InitVelocity = InitVelocity;
            InitPosition = InitPos;
            this.CanTake = CanTake;
            // Hidden until the first update on the free-flight path shows it.
            IsShown = false;
            IsFlying = false;
            SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "SquamaBullet");
            Texture = umw.GraphicsManager.CreateTexture("gfx/char/Kusabi.dds");
            Src = Common.CutTexture((int)BC, 0, 48, 48);
            switch (BC)
            {
                case BulletColor.Red:
                    vanishEffect = new EffectActor("effect/RedBulletVanish.efk");
                    break;
                case BulletColor.Green:
                    vanishEffect = new EffectActor("effect/GreenBulletVanish.efk");
                    break;
                case BulletColor.Blue:
                    vanishEffect = new EffectActor("effect/BlueBulletVanish.efk");
                    break;
                case BulletColor.Yellow:
                    vanishEffect = new EffectActor("effect/YellowBulletVanish.efk");
                    break;
            }
            // The vanish sound plays at 30% of the SE limit, so the default 0.4 gives 0.12.
            SE_Vanish = SoundManager.CreateStaticSound("se/Boss/BulletVanished.wav", 60, Option.MaxSEVolume * 0.3f, false);
        }
        public override void EnterRoom() { BeVanished(); }
        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            Collision2D.ObjectRectangle rect = world.manager.CreateRectangle(10, 10, 2, 210);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.SetActor(this);
            // Gravity is off, so only impulses and set velocities move the bullet.
            body.EnableGravityEffect(false);
            // Built the same way as the attribute in CheckAttachToRigidObject, with the
            // RigidObject collision bit.
            HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Collision2D.Team)255, (Collision2D.Team)255, body.GetShape().Group);
            // The effect joins the scene now so it can later play at the bullet's position.
            Scene.AddActor(vanishEffect);
        }
        public bool CheckAttachToRigidObject()
        {

            Collision2D.ObjectAttribute Attribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Collision2D.Team)255, (Collision2D.Team)255, body.GetShape().Group);
            // Probes a 5×5 area at the position the bullet reaches after one step of its current
            // velocity.
            Collision2D.CollisionObject[] c = GetHitRectangleObjects(this.Position + body.GetVelocity(), new Vector2D(5, 5), Attribute, body.GetShape(), true);
            foreach (Collision2D.CollisionObject ct in c)
            {
                if (ct != null)
                {
                    // Only the first non-null hit is damaged before the method returns true.
                    ct.GetBodyActor2D().Damage(this);
                    return true;
                }
            }
            return false;
        }
        public override void OnUpdate()
        {
            // The rigid-object check runs before the mode checks, so it applies while flying, held
            // or free.
            if (IsCollisionToRigidObject && CheckAttachToRigidObject())
            {
                vanishEffect.Play(Position, true);
                SE_Vanish.Play();
                BeVanished();
                return;
            }
            else if (IsFlying)
            {
                SetAngleByVelocity();
                if (CollisionObjectList.Length > 0)
                    foreach (Collision2D.CollisionObject col in CollisionObjectList)
                    {
                        // The type test is on the exact type, so only objects whose type is
                        // exactly Bullet are skipped.
                        if (col.GetBodyActor2D().actorType == Common.ActorType.Enemy && col.GetBodyActor2D().GetType() != typeof(Bullet))
                        {
                            col.GetBodyActor2D().Damage(this);
                            vanishEffect.Play(Position, true);
                            BeVanished();
                            return;
                        }
                    }
            }
            else if (IsTaking)
            {
                body.EnableGravityEffect(false);
                // The bullet is pinned 48 pixels above the player every frame while held.
                Vector2D pos = ((EntityStageScene)Scene).player.Position;
                body.SetPosition(pos + new Vector2D(0, -48));
                IsFlying = false;
            }
            else
            {
                SetAngleByVelocity();

                IsShown = true;
                // Each frame adds an impulse of 0.05 along the initial direction until the speed
                // reaches InitVelocity's length. For example, an initial velocity of (3,4) adds
                // (0.03, 0.04) while the speed is below 5.
                if (InitVelocity.Length() > body.GetVelocity().Length())
                {
                    Vector2D ve = InitVelocity;
                    ve.Normalize();
                    body.ApplyImpulseForce(ve * 0.05f);
                }
                if (CheckPlayerHit())
                {
                    BeVanished();
                    return;
                }
            }
            Position = body.GetPosition();
            // The map size count times 64 gives the bounds; the bullet vanishes once it is more
            // than 64 pixels outside them on any side.
            Vector2D MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            if (Position.X > MapSize.X + 64 || Position.X < -64 || Position.Y > MapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
                return;
            }
            SetPositionToInt();
        }
        private void SetAngleByVelocity()
        {
            Vector2D Vec = body.GetVelocity();
            // At zero velocity the previous angle is kept, since no direction can be derived.
            if (Vec.Length() > 0)
            {
                float f = (Vec.GetRadAngle()).Rad2Deg();
                // Velocity (7, 0) gives 0 + 90 = 90, and (0, 7) gives 90 + 90 = 180.
                Angle = f + 90;
            }
        }
        public override BodyActor2D CatchActor()
        {
            IsTaking = true;
            // Velocity is cleared so the held bullet keeps no leftover motion.
            body.SetVelocityZero();
            return this;
        }
        public override bool Throw()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
            // The bullet appears 42 pixels ahead of and 10 above the player, moving 7 per step in
            // the facing direction. If the player faces neither way, position and velocity stay as
            // they were.
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(42, -10));
                body.SetVelocity(new Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(-42, -10));
                body.SetVelocity(new Vector2D(-7, 0));
            }
            return true;
        }
        public override bool Step()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
            // Stepping sends the bullet downward, starting 32 pixels below the player at 7 per
            // step along +Y.
            body.SetPosition(GetPlayer().Position + new Vector2D(0, 32));
            body.SetVelocity(new Vector2D(0, 7));
            return true;
        }
        public bool CheckPlayerHit()
        {
            // A distance under 20 pixels between the centers damages the player, compared through
            // squared lengths in LengthLessThanValue.
            if (Expand.LengthLessThanValue(((EntityStageScene)Scene).player.GetBody().GetPosition(), body.GetPosition(), 20))
            {
                ((EntityStageScene)Scene).player.Damage(this);
                return true;
            }
            return false;
        }
        public void Erase() { BeVanished(); }
        public override void Damage()
        {
            BeVanished();
        }
    }
}
