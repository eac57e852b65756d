/*
 * Drives an enemy that patrols a straight line between InitPosition and TargetPosition with
 * gravity off, and that the player can pick up, carry and throw. Each OnUpdate first runs the
 * sensor, player and other-enemy hit checks, then acts on VanishFlag, then either glues the body
 * above the player (while carried) or runs CollisionControl followed by EnemyMove (while walking).
 * CatchActor sets IsTaking, and Throw or Step set IsFlying and launch the body. While flying,
 * touching a sensor, another enemy or a solid rectangle sets VanishFlag, and the enemy is removed
 * on the next flag check. Damage from outside also only sets VanishFlag, so every removal goes
 * through the same sound, effect and BeVanished path.
 */
using System;
using umw;
using Collision2D;
namespace FENNOVEL
{
    class EnemyKedamaFlying : BodyActor2D
    {
        Common.Direction EnemyDirect;
        bool VanishFlag;
        EffectActor VanishEffect;
        StaticSound vanishSE;
        Vector2D TargetPosition;
        bool GoToTarget;
        public EnemyKedamaFlying(Vector2D InitPos, Vector2D TargetPos)
        {
            TargetPosition = TargetPos;
            InitPosition = InitPos;
            Position = InitPosition;
            actorType = Common.ActorType.Enemy;
            CanTake = true;
            IsFlying = false;
            EnemyDirect = Common.Direction.Left;
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            ActorName = "EnemyKedamaFlying1";
            Texture = GraphicsManager.CreateTexture("gfx/enemy/Kedama/Kedama.dds");
            VanishEffect = new EffectActor("effect/BreakUnit.efk");
            // The vanish sound and BreakUnit effect are created once here and replayed at the
            // current position each time the enemy vanishes.
            vanishSE = SoundManager.CreateStaticSound("se/enemy/EnemyVanish.wav", 10, Option.MaxSEVolume);
        }
        /// <summary>
        /// The body is built here rather than in the constructor because it needs the scene's
        /// world. The 42 by 42 rectangle matches the 42-pixel sprite cells used in ChangeAnimation.
        /// </summary>
        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.Enemy,
                (ushort)(Common.CollisionBits.Player | Common.CollisionBits.Enemy | Common.CollisionBits.RigidObject | Common.CollisionBits.Explosion | Common.CollisionBits.Sensor | Common.CollisionBits.Arm));
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.SetActor(this);
            body.EnableGravityEffect(false);
            // HitAttribute limits the floor and wall probes in CollisionControl to RigidObject
            // shapes, so other enemies, the player and sensors never stop its movement there.
            HitAttribute = new ObjectAttribute(
                body.GetShape().GetAttribute().TypeGroup,
                (int)(Common.CollisionBits.RigidObject), Team.LevelGimic,
                Team.LevelGimic, body.GetShape().Group);
            Scene.AddActor(VanishEffect);
            // Called here so Src holds a valid frame before the first update runs.
            ChangeAnimation();
        }

        /// <summary>
        /// The enemy calls BeVanished when a room is entered and when one is left, the same call it
        /// makes when destroyed in OnUpdate.
        /// </summary>
        public override void EnterRoom()
        {
            BeVanished();
        }
        public override void ExitRoom()
        {
            BeVanished();
        }
        public override void OnUpdate()
        {
            // The hit checks run before the VanishFlag test, so a collision found this frame
            // removes the enemy in the same frame. The return then skips movement for the removed
            // enemy.
            CheckHitSensor();
            CheckPlayerHit();
            CheckHitAnotherEnemy();
            if (VanishFlag)
            {
                vanishSE.Play();
                VanishEffect.Play(Position, true);
                BeVanished();
                return;
            }
            if (IsTaking == true)
            {
                // While carried, gravity stays off and the body is placed 64 pixels above the
                // player every frame, so the physics step never moves it on its own.
                body.EnableGravityEffect(false);
                Vector2D PlayerPosition = ((EntityStageScene)Scene).player.Position;
                body.SetPosition(PlayerPosition + new Vector2D(0, -64));
            }
            else
            {
                CollisionControl();
                if (IsFlying==false)
                {
                    EnemyMove();
                    // FlyingTimer stays at 0 while walking and counts frames only while flying,
                    // which is what the FlyingTimer > 1 gate in CheckHitSensor reads.
                    FlyingTimer = 0;
                }
                else
                {
                    FlyingTimer++;
                }
            }
            ChangeAnimation();
            // Position is copied from the body only when it differs by more than one unit, so
            // smaller differences leave the drawn position unchanged.
            if ((Position - body.GetPosition()).Length() > 1)
            {
                Position = body.GetPosition();
            }
            // The map size is counted in 64-pixel cells. The enemy vanishes once more than one
            // cell outside the map on any side; for a 20 by 10 map that means X > 1344, X < -64, Y
            // > 704 or Y < -64.
            Vector2D MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            if (Position.X > MapSize.X + 64 || Position.X < -64 || Position.Y > MapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
            }
            SetPositionToInt();
        }
        /// <summary>
        /// Probes a 42 by 42 box at the next position (Position plus velocity) for Sensor shapes.
        /// Only a flying enemy with FlyingTimer above 1 acts on a hit. Since FlyingTimer is 0 after
        /// walking, sensor contact first counts on the third update after a throw. The first
        /// non-null hit gets SensorTouch and the enemy is marked to vanish.
        /// </summary>
        public void CheckHitSensor()
        {
            ObjectAttribute att = new ObjectAttribute(
                body.GetShape().GetAttribute().TypeGroup,
                (int)(Common.CollisionBits.Sensor), Team.LevelGimic,
                Team.LevelGimic, body.GetShape().Group);
            CollisionObject[] collobj = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), att, body.GetShape(), true);
            foreach (CollisionObject a in collobj)
            {
                if (a != null)
                {
                    if (IsFlying&&FlyingTimer>1)
                    {
                        Expand.GetBodyActor2D(a).SensorTouch(this);
                        VanishFlag = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Only while flying or carried, the first other enemy found at the next position takes
        /// Damage() and this enemy is marked to vanish. The two enemies are removed together, one
        /// through its own Damage and one through VanishFlag.
        /// </summary>
        public void CheckHitAnotherEnemy()
        {
            ObjectAttribute att = new ObjectAttribute(
                body.GetShape().GetAttribute().TypeGroup,
                (int)(Common.CollisionBits.Enemy), Team.LevelGimic,
                Team.LevelGimic, body.GetShape().Group);
            CollisionObject[] collobj = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), att, body.GetShape(), true);
            foreach (CollisionObject a in collobj)
            {
                if (a != null)
                {
                    if (IsFlying || IsTaking)
                    {
                        Expand.GetBodyActor2D(a).Damage();
                        VanishFlag = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Uses a 5 by 5 probe at the next position, so the player's shape must overlap the enemy's
        /// center area rather than its edge. The first hit calls Damage(this) on the player,
        /// whatever the carried or flying state.
        /// </summary>
        public void CheckPlayerHit()
        {
            ObjectAttribute att = new ObjectAttribute(
                body.GetShape().GetAttribute().TypeGroup,
                (int)(Common.CollisionBits.Player), Team.LevelGimic,
                Team.LevelGimic, body.GetShape().Group);
            CollisionObject[] collobj = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5, 5), att, body.GetShape(), true);
            foreach (CollisionObject a in collobj)
            {
                if (a != null)
                {
                    Expand.GetBodyActor2D(a).Damage(this);
                    break;
                }
            }
        }
        /// <summary>
        /// Resolves contact with RigidObject shapes by hand. Thin probe boxes sit just inside each
        /// edge of the 42-pixel body: 24 by 2 at ±20 vertically and 4 by 30 at ±19 horizontally.
        /// The vertical pass runs first and updates pos, so the side probes use the corrected
        /// height. When flying, any floor or ceiling hit damages that object and returns at once,
        /// skipping the side pass.
        /// </summary>
        public override void CollisionControl()
        {
            ObjectRectangle rect = (ObjectRectangle)body.GetShape();
            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;
            CollisionObject[] right, left, up, down;
            Vector2D NewPosition, TmpPosition;
            Vector2D pos = body.GetPosition();
            bool IsChange = false;
            down = GetHitRectangleObjects(pos + new Vector2D(0, 20), new Vector2D(24, 2), HitAttribute, body.GetShape(),true);
            up = GetHitRectangleObjects(pos + new Vector2D(0, -20), new Vector2D(24, 2), HitAttribute, body.GetShape(), true);
            TmpPosition = pos;
            if (up.Length == 0 && down.Length > 0)
            {
                foreach (CollisionObject a in down)
                {
                    if (a != null)
                    {
                        if (a.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle Rect = (ObjectRectangle)a;
                            // OffsetY moves the body so its bottom rests on the floor's top. For
                            // example, with floor center Y 100 and height 64 and the enemy at Y
                            // 70, OffsetY is 100 - 70 - (32 + 21) = -23, so Y becomes 47 and the
                            // bottom is at 68, the floor's top. With several floors, the highest
                            // one (the smallest Y) wins.
                            float OffsetY = Rect.PosY - pos.Y - (Rect.Height / 2 + rect.Height / 2);
                            if (TmpPosition.Y > pos.Y + OffsetY)
                            {
                                TmpPosition.Y = pos.Y + OffsetY;
                                IsChange = true;
                            }
                            OnFloor = true;
                            // The probe hit's UserData is cast to the Body owning the shape, and
                            // that body's actor's OnMovingFloor marks moving platforms such as
                            // EngineFloor.
                            bool FloorFlag = ((Body)a.UserData).GetActor().OnMovingFloor;
                            if (FloorFlag)
                            {
                                OnMovingFloor = true;
                                TmpPosition += Expand.GetBodyActor2D(a).GetVelocityForMovingFloor();
                            }

                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(a).Damage();
                                VanishFlag = true;
                                return;
                            }
                            FixRightLeftPosition = true;
                        }
                    }
                }
                if (IsChange)
                {
                    pos.Y = TmpPosition.Y;
                    // Only the Y position and Y velocity are replaced, so horizontal movement
                    // along the floor continues.
                    body.SetPosition(new Vector2D(body.GetPosition().X, pos.Y));
                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                }
            }
            else if (up.Length > 0 && down.Length == 0)
            {
                FixRightLeftPosition = true;
                foreach (CollisionObject a in up)
                {
                    if (a != null)
                    {
                        if (a.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle Rect = (ObjectRectangle)a;
                            // Pushes the body down to one unit below the ceiling. For example,
                            // with ceiling center 0 and height 64 and the enemy at Y 50, OffsetY
                            // is -3, so Y becomes 54 and the top is at 33, just below the
                            // ceiling's bottom at 32. All velocity is zeroed here, unlike the
                            // floor case.
                            float OffsetY = pos.Y - Rect.PosY - (Rect.Height / 2 + rect.Height / 2);
                            if (TmpPosition.Y < pos.Y - OffsetY)
                            {
                                TmpPosition.Y = pos.Y - OffsetY + 1;
                                IsChange = true;
                            }
                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(a).Damage();
                                VanishFlag = true;
                                return;
                            }
                        }
                    }
                }
                if (IsChange)
                {
                    pos.Y = TmpPosition.Y;
                    body.SetPosition(pos);
                    body.SetVelocityZero();
                }
            }
            else if (down.Length > 0 && up.Length > 0)
            {
                foreach (CollisionObject a in down)
                {
                    if (a != null)
                    {
                        if (a.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle Rect = (ObjectRectangle)a;
                            float OffsetY = Rect.PosY - pos.Y - (Rect.Height / 2 + rect.Height / 2);
                            if (TmpPosition.Y > pos.Y + OffsetY)
                            {
                                TmpPosition.Y = pos.Y + OffsetY;
                                IsChange = true;
                            }
                            OnFloor = true;
                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(a).Damage();
                                VanishFlag = true;
                                return;
                            }
                        }
                        FixRightLeftPosition = true;
                    }
                }
                if (IsChange)
                {
                    pos.Y = TmpPosition.Y;
                    body.SetPosition(pos);
                    body.SetVelocityZero();
                }
            }


            right = GetHitRectangleObjects(pos + new Vector2D(19, 0), new Vector2D(4, 30), HitAttribute, body.GetShape(),true);
            left = GetHitRectangleObjects(pos + new Vector2D(-19, 0), new Vector2D(4, 30), HitAttribute, body.GetShape(), true);
            bool IsRLChange = false;
            TmpPosition = pos;
            if (right.Length > 0 && left.Length == 0)
            {
                foreach (CollisionObject a in right)
                {
                    if (a != null)
                    {
                        if (a.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle Rect = (ObjectRectangle)a;
                            // Walls push the body back only while it is off the floor (OnFloor
                            // false), so a walking enemy is not shifted sideways by a wall it is
                            // standing beside.
                            float OffsetX = Rect.PosX - pos.X - (Rect.Width / 2 + rect.Width / 2);
                            if (OnFloor==false)
                            {
                                if (TmpPosition.X > pos.X + OffsetX)
                                {
                                    TmpPosition.X = pos.X + OffsetX - 1;
                                    IsRLChange = true;
                                }
                            }

                            FixRightLeftPosition = true;
                        }

                    }
                }
                // A flying enemy that meets a wall vanishes after the loop without damaging the
                // wall, unlike floors and ceilings, which take Damage().
                if(IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (IsRLChange)
                {
                    pos.X = TmpPosition.X;
                    body.SetPosition(pos);
                    body.SetVelocityZero();
                }
            }
            else if (right.Length == 0 && left.Length > 0)
            {
                foreach (CollisionObject a in left)
                {
                    if (a != null)
                    {
                        if (a.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle Rect = (ObjectRectangle)a;
                            float OffsetX = pos.X - Rect.PosX - (Rect.Width / 2 + rect.Width / 2);
                            if (OnFloor==false)
                            {
                                if (TmpPosition.X < pos.X - OffsetX)
                                {
                                    TmpPosition.X = pos.X - OffsetX + 1;
                                    IsRLChange = true;
                                }
                            }

                            FixRightLeftPosition = true;
                        }

                    }
                }
                if(IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (IsRLChange)
                {
                    pos.X = TmpPosition.X;
                    body.SetPosition(pos);
                    body.SetVelocityZero();
                }

            }
            else if (right.Length > 0 && left.Length > 0)
            {
                if(IsFlying)
                {
                    VanishFlag = true;
                }
            }
        }
        /// <summary>
        /// Returns itself so the caller holds the carried actor. The carry itself happens in
        /// OnUpdate while IsTaking is true.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            IsTaking = true;
            return this;
        }
        /// <summary>
        /// Shuttles between the two points at a velocity of length 1, switching direction within 10
        /// units of each end. For example, with Init (0,0) and Target (100,0), it turns back once
        /// past x = 90. It vanishes when its distance from the end it is heading for exceeds the
        /// whole path length, 100, meaning it was pushed off its course.
        /// </summary>
        public void EnemyMove()
        {
            // With equal points the enemy stays put, and it vanishes once pushed more than 10
            // units from home.
            if(TargetPosition==InitPosition)
            {
                Vector2D HomeDistance = Position - InitPosition;
                if(HomeDistance.Length()>10)
                {
                    VanishFlag = true;
                }
                return;
            }
            if (GoToTarget)
            {
                Vector2D Velocity = TargetPosition - InitPosition;
                Velocity.Normalize();
                body.SetVelocity(Velocity);

                Vector2D Distance = TargetPosition - InitPosition;
                if (Distance.Length() < (Position- TargetPosition).Length())
                {
                    VanishFlag = true;
                    return;
                }
                Distance = TargetPosition - Position;
                if(Distance.Length()<10)
                {
                    GoToTarget = false;
                }
            }
            else
            {
                Vector2D Velocity = InitPosition - TargetPosition;
                Velocity.Normalize();
                body.SetVelocity(Velocity);

                Vector2D Distance = TargetPosition - InitPosition;
                if (Distance.Length() < (Position - InitPosition).Length())
                {
                    VanishFlag = true;
                    return;
                }
                if((InitPosition - Position).Length()<10)
                {
                    GoToTarget = true;
                }
            }
        }
        /// <summary>
        /// A walking enemy faces its horizontal velocity, or the player when that velocity is 0. A
        /// carried enemy copies the player's facing. Frames alternate every 10 ticks: with Time 25,
        /// (25 / 10) % 2 is 0, so x is 0; with Time 35 it is 1, so x is 42. Row 0 holds the
        /// left-facing frames and row 42 the right-facing ones.
        /// </summary>
        public void ChangeAnimation()
        {
            if (IsTaking == false)
            {
                if (body.GetVelocity().X == 0)
                {
                    if (GetPlayer().Position.X > Position.X)
                    {
                        EnemyDirect = Common.Direction.Right;
                    }
                    else
                    {
                        EnemyDirect = Common.Direction.Left;
                    }
                }
                else if (body.GetVelocity().X > 0)
                {
                    EnemyDirect = Common.Direction.Right;
                }
                else
                {
                    EnemyDirect = Common.Direction.Left;
                }

            }
            else
            {
                EnemyDirect = GetPlayer().GetPlayerDirection();
            }
            if (EnemyDirect == Common.Direction.Left)
            {
                Src = new RectF(42 * ((Time / 10) % 2), 0, 42, 42);
            }
            else
            {
                Src = new RectF(42 * ((Time / 10) % 2), 42, 42, 42);
            }
        }
        /// <summary>
        /// Launches the enemy 42 units ahead of the player and 10 up, at speed 7 horizontally.
        /// Nothing here turns gravity back on, and CollisionControl or the hit checks end the
        /// flight by setting VanishFlag.
        /// </summary>
        public override bool Throw()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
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
        /// <summary>
        /// Launches the enemy 32 units below the player, moving down at speed 7, so the floor probe
        /// in CollisionControl damages what it lands on.
        /// </summary>
        public override bool Step()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
            body.SetPosition(GetPlayer().Position + new Vector2D(0, 32));
            body.SetVelocity(new Vector2D(0, 7));
            return true;
        }
        /// <summary>
        /// Only sets the flag. Sound, effect and removal happen at the next VanishFlag check in
        /// OnUpdate.
        /// </summary>
        public override void Damage()
        {
            VanishFlag = true;
        }
    }
}
