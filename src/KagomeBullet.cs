/*
 * Runs a colored bullet that drifts, can be picked up and carried by the player, and can then be
 * thrown or dropped as a projectile. The constructor picks a random drift velocity of length 2, a
 * start delay, a sprite cell and a vanish effect; OnStart then builds a 32x32 physics body at the
 * start position with gravity off. OnUpdate handles three states: drifting (damages the player on
 * contact and, once the delay runs out, pushes toward the drift velocity), held (pinned above the
 * player), and flying after Throw or Step (damages and vanishes on hitting a rigid object, an
 * enemy or a fixed actor). Going more than 64 units past the map edge removes the bullet.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class KagomeBullet : BodyActor2D
    {
        public enum BulletColor
        {
            Red = 0,
            Blue = 1,
            Green = 2,
            Yellow = 3
        }

        /// <summary>
        /// Created in the constructor to match the color, added to the scene in OnStart and played
        /// whenever a hit ends the bullet.
        /// </summary>
        EffectActor vanishEffect;

        /// <summary>
        /// Number of updates the bullet waits before it starts to drift; held bullets reset it to
        /// 0.
        /// </summary>
        int CountTimer;
        /// <summary>
        /// Target drift velocity; its length, always 2, is both the speed cap and the push
        /// direction.
        /// </summary>
        Vector2D Vel;
        public KagomeBullet(Vector2D InitPos,BulletColor bc,int count)
        {
            Vel = new Vector2D();
            // NextDouble is in [0,1), so Angle is in [0,2π); for example 0.25 gives π/2 and Vel is
            // about (0, 2).
            double Angle = Math.PI * 2.0 * Common.random.NextDouble();
            Vel.X = 2.0f * (float)Math.Cos(Angle);
            Vel.Y = 2.0f * (float)Math.Sin(Angle);
            CountTimer = count;
            InitPosition = InitPos;
            CanTake = true;
            IsFlying = false;

            SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "KgomeBullet");
            Texture = GraphicsManager.CreateTexture("gfx/char/MaruDan.dds");
            // The color value selects the column of a 48x48 cell in row 0 of the sheet.
            Src = Common.CutTexture((int)bc, 0, 48, 48);

            switch (bc)
            {
                case BulletColor.Red: vanishEffect = new EffectActor("effect/RedBulletVanish.efk"); break;
                case BulletColor.Green: vanishEffect = new EffectActor("effect/GreenBulletVanish.efk"); break;
                case BulletColor.Blue: vanishEffect = new EffectActor("effect/BlueBulletVanish.efk"); break;
                case BulletColor.Yellow: vanishEffect = new EffectActor("effect/YellowBulletVanish.efk"); break;
            }
        }

        public override void EnterRoom() { BeVanished(); }

        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(32.0f, 32.0f, 2, 210);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.SetActor(this);
            body.EnableGravityEffect(false);
            body.SetVelocityZero();
            ObjectAttribute atr = body.GetShape().GetAttribute();
            // Uses the body's own type group and shape group with the RigidObject collision bits,
            // matching the probe used in CheckAttachToRigidObject.
            HitAttribute = new ObjectAttribute(atr.TypeGroup, (ushort)Common.CollisionBits.RigidObject, Collision2D.Team.NULL, Collision2D.Team.NULL, body.GetShape().Group);

            Scene.AddActor(vanishEffect);
        }

        public override BodyActor2D CatchActor()
        {
            // Copies the physics position first, so the held state starts from where the bullet
            // actually is.
            Position = body.GetPosition();
            IsTaking = true;
            body.SetVelocityZero();
            return this;
        }

        public override bool Throw()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
            // A bullet facing Right is placed 42 right and 10 up from the player and moves right
            // at 7. If the direction is neither Right nor Left, only the flags change.
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(42.0f, -10.0f));
                body.SetVelocity(new Vector2D(7.0f, 0.0f));
            }

            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(-42.0f, -10.0f));
                body.SetVelocity(new Vector2D(-7.0f, 0.0f));
            }

            return true;
        }

        public override bool Step()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;

            // Dropped straight down: placed 32 below the player and moving down at 7.
            body.SetPosition(GetPlayer().Position + new Vector2D(0.0f, 32.0f));
            body.SetVelocity(new Vector2D(0.0f, 7.0f));
            return true;
        }

        public override void OnUpdate()
        {
            if (IsFlying)
            {
                //ぶつかったらエフェクトを再生して消滅させる
                if (CheckAttachToRigidObject())
                {
                    vanishEffect.Play(Position, true);
                    BeVanished();
                    return;
                }
                // Only the first enemy or fixed actor found is damaged before the bullet vanishes.
                foreach (var col in CollisionObjectList)
                {
                    if (col.GetBodyActor2D().actorType == Common.ActorType.Enemy || col.GetBodyActor2D().actorType == Common.ActorType.Fixed)
                    {
                        col.GetBodyActor2D().Damage(this);
                        vanishEffect.Play(Position, true);
                        BeVanished();
                        return;
                    }
                }
            }
            else
            {
                if (IsTaking)
                {
                    // Gravity stays off and velocity is cleared each update so the body sits 48
                    // above the player. Zeroing CountTimer means a bullet let go without flying
                    // drifts at once.
                    body.EnableGravityEffect(false);
                    Vector2D PlayerPos = ((EntityStageScene)Scene).player.Position;
                    body.SetPosition(PlayerPos + new Vector2D(0.0f, -48));
                    body.SetVelocityZero();
                    IsFlying = false;
                    CountTimer = 0;
                }
                else
                {
                    if (CheckPlayerHit())
                    {
                        BeVanished();
                        return;
                    }
                    if (CountTimer <= 0)
                    {
                        // A push of length 0.02 along Vel is applied only while the speed is below
                        // 2, so the bullet speeds up toward 2 and is not pushed past it.
                        if (body.GetVelocity().Length() < Vel.Length())
                        {
                            Vector2D force = new Vector2D();
                            force.X = Vel.X;
                            force.Y = Vel.Y;
                            force.Normalize();
                            force *= 0.02f;
                            body.ApplyImpulseForce(force);
                        }
                    }
                    else
                    {
                        CountTimer--;
                    }
                }
            }
            Position = body.GetPosition();
            // The tile count times 64 gives the map size; with 20x10 tiles that is 1280x640, so
            // the bullet is removed past x 1344, x -64, y 704 or y -64.
            Vector2D MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64.0f;
            if (Position.X > MapSize.X + 64.0f || Position.X < -64.0f || Position.Y > MapSize.Y + 64.0f || Position.Y < -64.0f)
            {
                BeVanished();
                return;
            }

            // Runs only for bullets still in bounds, after Position has been taken from the body.
            SetPositionToInt();
        }

        public bool CheckPlayerHit()
        {
            // Compares the player's body position and the bullet's body position against 15; on a
            // hit the player takes damage and the caller removes the bullet.
            if (Expand.LengthLessThanValue(((EntityStageScene)Scene).player.GetBody().GetPosition(), body.GetPosition(), 15.0f))
            {
                ((EntityStageScene)Scene).player.Damage(this);
                return true;
            }
            return false;
        }

        public void Erase() { BeVanished(); }

        public override void Damage() { BeVanished(); }

        public bool CheckAttachToRigidObject()
        {
            ObjectAttribute atr = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Collision2D.Team.NULL, Collision2D.Team.NULL, body.GetShape().Group);
            // Probes a 5x5 box one frame of velocity ahead of Position, so contact is found in the
            // direction of travel.
            CollisionObject[] hit_list = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5.0f, 5.0f), atr, body.GetShape(), true);
            foreach (var hit_r in hit_list)
            {
                // The first non-null entry is damaged and ends the search with true.
                if (hit_r != null)
                {
                    hit_r.GetBodyActor2D().Damage(this);
                    return true;
                }
            }
            return false;
        }
    }
}
