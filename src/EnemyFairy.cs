/*
 * Runs an enemy that patrols between its spawn point and a target, hurts the player on contact,
 * and can be caught so that the player hangs below it and steers it with the arrow keys. Each
 * update, OnUpdate takes either the free path (player hit, collision, patrol) or the carried path
 * (rising, steering, flight countdown). It then checks sensors and other enemies, picks the sprite
 * frame, and removes the fairy if VanishFlag was raised. CatchActor starts the carried state, and
 * PlayerControl keeps the player under the body while it lasts. OnStart must run before any
 * update, because it builds the collision body that the other methods read.
 */
using System;
using Collision2D;
using umw;

namespace FENNOVEL
{
    internal class EnemyFairy : BodyActor2D
    {
        /// <summary>
        /// Chooses the sprite row; while carried, it copies the player's facing.
        /// </summary>
        private Common.Direction EnemyDirect;
        /// <summary>
        /// Raised by many checks during an update, but acted on only once all checks have run, so
        /// the effect and sound play a single time before removal.
        /// </summary>
        private bool VanishFlag;
        private EffectActor VanishEffect;
        /// <summary>
        /// Set only when CollisionControl pushes the fairy off a side wall, and cleared at the
        /// start of each CollisionControl. EnemyMoveIsCatched reads them to ignore arrow input
        /// toward that wall.
        /// </summary>
        private bool TouchToRightWall;
        private bool TouchToLeftWall;

        /// <summary>
        /// Other end of the patrol; if it equals InitPosition, the fairy stays in place.
        /// </summary>
        private Vector2D TargetPosition;
        /// <summary>
        /// Number of PlayerControl calls since the last catch.
        /// </summary>
        private int CatchedTime;
        /// <summary>
        /// True while the patrol leg heads toward TargetPosition, false while it heads back toward
        /// InitPosition.
        /// </summary>
        private bool GoToTarget;
        /// <summary>
        /// Budget of carried updates, counted down in OnUpdate.
        /// </summary>
        private int FlyingTime;
        private StaticSound vanishSE;
        private StaticSound FloatingSE;

        public EnemyFairy(Vector2D InitPos, Vector2D TargetPosition, bool IsMaidFairy, int FlyingTime = 150)
        {
            InitPosition = InitPos;
            Position = InitPosition;
            actorType = Common.ActorType.Enemy;
            CanTake = true;
            IsFlying = false;
            this.TargetPosition = TargetPosition;
            EnemyDirect = Common.Direction.Left;
            this.FlyingTime = FlyingTime;
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            ActorName = "EnemyFairy";
            vanishSE = SoundManager.CreateStaticSound("se/enemy/EnemyVanish.wav", 10, Option.MaxSEVolume);
            FloatingSE = SoundManager.CreateStaticSound("se/enemy/fairy/FairyFloating.wav", 3, Option.MaxSEVolume);
            // IsMaidFairy only chooses the sprite sheet; behavior is the same for both.
            if (!IsMaidFairy)
            {
                Texture = GraphicsManager.CreateTexture("gfx/enemy/Fairy/Fairy.dds");
            }
            else
            {
                Texture = GraphicsManager.CreateTexture("gfx/enemy/Fairy/MaidFairy.dds");
            }
            VanishEffect = new EffectActor("effect/BreakUnit.efk");
            // Starts on the left-facing frame to match the initial EnemyDirect.
            Src = Common.CutTexture(Time / 20 % 2, 1, 64, 64);
        }

        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle r = world.manager.CreateRectangle(64, 64, 2, 243);
            r.PosX = Position.X;
            r.PosY = Position.Y;
            r.IsHit = true;
            body = new Body(r, world);
            body.SetActor(this);
            // Gravity is off, so all motion comes from EnemyMove, EnemyMoveIsCatched,
            // PlayerControl and the collision snapping.
            body.EnableGravityEffect(false);
            GoToTarget = false;
            // HitAttribute limits the floor, roof and wall probes in CollisionControl to rigid
            // objects.
            HitAttribute =
                new ObjectAttribute(r.GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Team.Team2, Team.Team2, body.GetShape().Group);
            // The effect is added to the scene once here and replayed at the vanish position when
            // the fairy is removed.
            Scene.AddActor(VanishEffect);
            CanPlayerControlThisActor = false;
        }

        public override void EnterRoom()
        {
            // Any room change removes the fairy, whether it is entering or leaving.
            BeVanished();
        }

        public override void ExitRoom()
        {
            BeVanished();
        }

        public override void OnUpdate()
        {
            if (!IsTaking)
            {
                CheckPlayerHit();
                CollisionControl();
                EnemyMove();
            }
            else
            {
                EnemyMoveIsCatched();
                CollisionControl();
                // This is a post-decrement. With the default 150 the test fails for 150 down to 0
                // and passes when it reads -1, so the fairy breaks on its 152nd carried update, or
                // at once on touching a roof.
                if (FlyingTime-- < 0 || OnRoof)
                {
                    VanishFlag = true;
                    GetPlayer().DropObject();
                }
            }
            CheckHitSensor();
            CheckHitAnotherEnemy();
            ChangeAnimation();
            // Position follows the body only once they differ by more than one unit; smaller
            // drifts leave Position unchanged.
            if ((Position - body.GetPosition()).Length() > 1)
                Position = body.GetPosition();

            // Handling the flag after every check lets a flag raised anywhere this update remove
            // the fairy in the same update; the return also skips the bounds check and
            // SetPositionToInt.
            if (VanishFlag)
            {
                VanishEffect.Play(Position, true);
                vanishSE.Play();
                BeVanished();
                return;
            }

            Vector2D mapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            // Allows a one-tile (64-unit) margin beyond the map on each side. For example, on a
            // 20-tile-wide map X must stay within -64 to 1344.
            if (Position.X > mapSize.X + 64 || Position.X < -64 || Position.Y > mapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
            }
            SetPositionToInt();
        }

        /// <summary>
        /// Probes a 42x42 box at the position expected next frame (Position plus velocity) for
        /// sensor objects. Only while IsFlying does it notify the first sensor found and destroy
        /// the fairy.
        /// </summary>
        public void CheckHitSensor()
        {
            var Attribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Sensor, Team.Team2, Team.Team2,body.GetShape().Group);
            CollisionObject[] rs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), Attribute,body.GetShape());
            foreach (CollisionObject r in rs)
            {
                if (r == null)
                    continue;

                if (IsFlying)
                {
                    r.GetBodyActor2D().SensorTouch(this);
                    VanishFlag = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same probe for enemies. While flying or carried, the first other enemy hit
        /// takes Damage and this fairy is destroyed with it.
        /// </summary>
        public void CheckHitAnotherEnemy()
        {
            var Attribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Enemy, Team.Team2, Team.Team2,body.GetShape().Group);
            CollisionObject[] rs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), Attribute,body.GetShape());
            foreach (CollisionObject r in rs)
            {
                if (r == null)
                    continue;

                if (IsFlying||IsTaking)
                {
                    r.GetBodyActor2D().Damage();
                    VanishFlag = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Uses a smaller 10x10 box, so only near-center contact hurts the player; only the first
        /// player object found is damaged. It runs only while the fairy is not carried.
        /// </summary>
        public void CheckPlayerHit()
        {
            var Attribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.Team2, Team.Team2,body.GetShape().Group);
            CollisionObject[] rs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(10, 10), Attribute,body.GetShape());
            foreach (CollisionObject r in rs)
            {
                if (r == null)
                    continue;
                r.GetBodyActor2D().Damage(this);
                break;
            }
        }

        /// <summary>
        /// Resolves overlaps with rigid objects by probing thin strips just inside each edge of the
        /// 64x64 body: 24x2 strips 31 above and below, and 4x30 strips 30 to the left and right.
        /// The vertical pass runs first and updates V, so the side probes use the corrected
        /// position. When only one side of a pair touches, the body is moved out of that side; when
        /// both touch, position is left unchanged. Any touch while IsFlying raises VanishFlag
        /// instead.
        /// </summary>
        public override void CollisionControl()
        {
            var Shape = (ObjectRectangle) body.GetShape();
            Vector2D V = Position;
            bool FixPos = false;
            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;
            TouchToLeftWall = false;
            TouchToRightWall = false;
            CollisionObject[] floors =
                GetHitRectangleObjects(V + new Vector2D(0, 31), new Vector2D(24, 2), HitAttribute,
                                       body.GetShape());
            CollisionObject[] roofs =
                GetHitRectangleObjects(V + new Vector2D(0, -31), new Vector2D(24, 2), HitAttribute,
                                       body.GetShape());

            // velocity holds a candidate position, not a speed. It starts at the current position
            // and moves to the largest correction found among the hits.
            var velocity = V;
            if (roofs.Length == 0 && floors.Length > 0)
            {
                foreach (CollisionObject floor in floors)
                {
                    if (floor == null || floor.GetType() != typeof (ObjectRectangle))
                        continue;
                    var r = (ObjectRectangle) floor;
                    // Gives the distance that puts the fairy's bottom on the floor's top. Example:
                    // floor PosY 100, height 64, fairy Y 40 gives 100-40-(32+32) = -4, so the
                    // fairy is lifted to Y 36.
                    var move = r.PosY - V.Y - (r.Height / 2 + Shape.Height / 2);
                    if (velocity.Y > V.Y + move)
                    {
                        velocity.Y = V.Y + move;
                        FixPos = true;
                    }
                    OnFloor = true;
                    bool IsMovingFloor = ((Body) floor.UserData).GetActor().OnMovingFloor;
                    FixRightLeftPosition = true;

                    // On a moving floor, the floor's velocity is added to the candidate and the
                    // loop stops, so any later floors in the list are not checked.
                    if (IsMovingFloor)
                    {
                        OnMovingFloor = true;
                        velocity += floor.GetBodyActor2D().GetVelocityForMovingFloor();
                        break;
                    }
                }
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (FixPos)
                {
                    V.Y = velocity.Y;
                    body.SetPosition(new Vector2D(body.GetPosition().X, V.Y));
                    // Only vertical speed is cleared, so horizontal patrol or steering continues
                    // along the floor.
                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                }
            }
            else if (roofs.Length > 0 && floors.Length == 0)
            {
                OnRoof = true;
                FixRightLeftPosition = true;
                // Touching a roof ends flight.
                IsFlying = false;
                foreach (CollisionObject roof in roofs)
                {
                    if (roof == null || roof.GetType() != typeof (ObjectRectangle))
                        continue;
                    var r = (ObjectRectangle) roof;
                    // Pushes the fairy below the roof with one extra unit of gap. Example: roof
                    // PosY 0, height 64, fairy Y 60 gives move -4, so the fairy goes to Y 65.
                    float move = V.Y - r.PosY - (r.Height / 2 + Shape.Height / 2);
                    if (velocity.Y < V.Y - move)
                    {
                        velocity.Y = V.Y - move + 1;
                        FixPos = true;
                    }
                }
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (FixPos)
                {
                    V.Y = velocity.Y;
                    body.SetPosition(V);
                    body.SetVelocityZero();
                }
            }
            else if (roofs.Length > 0 && floors.Length > 0)
            {
                // When pressed between a roof and a floor, only the floors are resolved.
                foreach (CollisionObject floor in floors)
                {
                    if (floor == null) continue;

                    if (floor.GetType() == typeof (ObjectRectangle))
                    {
                        var r = (ObjectRectangle) floor;
                        float move = r.PosY - V.Y - (r.Height / 2 + Shape.Height / 2);
                        if (velocity.Y > V.Y + move)
                        {
                            velocity.Y = V.Y + move;
                            FixPos = true;
                        }
                        OnFloor = true;
                    }
                    if (IsFlying)
                    {
                        VanishFlag = true;
                        return;
                    }
                    FixRightLeftPosition = true;
                }
                if (FixPos)
                {
                    V.Y = velocity.Y;
                    body.SetPosition(V);
                    body.SetVelocityZero();
                }
            }
            CollisionObject[] rights =
                GetHitRectangleObjects(V + new Vector2D(30, 0), new Vector2D(4, 30), HitAttribute,
                                       body.GetShape());
            CollisionObject[] lefts =
                GetHitRectangleObjects(V + new Vector2D(-30, 0), new Vector2D(4, 30),
                                       HitAttribute, body.GetShape());
            bool FixPos2 = false;
            // The candidate restarts from the vertically corrected position before the side
            // checks.
            velocity = V;
            if (rights.Length > 0 && lefts.Length == 0)
            {
                foreach (CollisionObject right in rights)
                {
                    if (right == null || right.GetType() != typeof (ObjectRectangle))
                        continue;
                    var r = (ObjectRectangle) right;
                    float move = r.PosX - V.X - (r.Width / 2 + Shape.Width / 2);
                    // Side pushes happen only while the fairy is not on a floor, leave a one-unit
                    // gap, and are the only way the wall flags get set.
                    if (!OnFloor && velocity.X > V.X + move)
                    {
                        velocity.X = V.X + move - 1;
                        FixPos2 = true;
                        TouchToRightWall = true;
                    }
                    FixRightLeftPosition = true;
                }
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (FixPos2)
                {
                    V.X = velocity.X;
                    body.SetPosition(V);
                    body.SetVelocityZero();
                }
            }
            else if (rights.Length == 0 && lefts.Length > 0)
            {
                foreach (CollisionObject left in lefts)
                {
                    if (left == null || left.GetType() != typeof (ObjectRectangle))
                        continue;
                    var r = (ObjectRectangle) left;
                    float move = V.X - r.PosX - (r.Width / 2 + Shape.Width / 2);
                    if (!OnFloor && velocity.X < V.X - move)
                    {
                        velocity.X = V.X - move + 1;
                        FixPos2 = true;
                        TouchToLeftWall = true;
                    }
                    FixRightLeftPosition = true;
                }
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                if (FixPos2)
                {
                    V.X = velocity.X;
                    body.SetPosition(V);
                    body.SetVelocityZero();
                }
            }
            else if (rights.Length > 0 && lefts.Length > 0)
            {
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Runs when the player grabs the fairy. It clears the vertical speed of both, places the
        /// fairy 48 above the player, resets CatchedTime and starts the floating sound. Setting
        /// IsTaking switches OnUpdate to the carried path.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            var jumpPower = GetPlayer().GetBody().GetVelocity();
            jumpPower.Y = 0;
            GetPlayer().GetPlayer().GetBody().SetVelocity(jumpPower);
            body.SetVelocity(jumpPower);
            IsTaking = true;
            CatchedTime = 0;
            body.SetPosition(GetPlayer().Position + new Vector2D(0, -48));
            FloatingSE.Play();
            return this;
        }

        /// <summary>
        /// Patrols at unit speed along the InitPosition–TargetPosition line. Each leg uses a fixed
        /// direction rather than aiming from the current position, and a leg ends within 10 of its
        /// end point. Because GoToTarget starts false at the spawn point, the first update switches
        /// straight to the target leg. Example: Init (0,0), Target (100,0) gives velocity (1,0);
        /// the fairy turns back near X 90 and vanishes if it gets more than 100 from the target.
        /// </summary>
        public void EnemyMove()
        {
            // A stationary fairy vanishes once it is knocked more than 10 from its spawn point.
            if (TargetPosition == InitPosition)
            {
                Vector2D Diff = Position - InitPosition;
                if (Diff.Length() > 10)
                    VanishFlag = true;
                return;
            }

            if (GoToTarget)
            {
                Vector2D Direction = TargetPosition - InitPosition;
                Direction.Normalize();
                body.SetVelocity(Direction);
                Vector2D Diff = TargetPosition - InitPosition;
                if (Diff.Length() < (Position - TargetPosition).Length())
                {
                    VanishFlag = true;
                    return;
                }
                Vector2D Diff2 = TargetPosition - Position;
                if (Diff2.Length() < 10)
                {
                    GoToTarget = false;
                }
                return;
            }

            Vector2D Direction2 = InitPosition - TargetPosition;
            Direction2.Normalize();
            body.SetVelocity(Direction2);
            Vector2D DirectionL = TargetPosition - InitPosition;
            if (DirectionL.Length() < (Position - InitPosition).Length())
            {
                VanishFlag = true;
                return;
            }
            if ((InitPosition - Position).Length() < 10)
                GoToTarget = true;
            return;
        }

        /// <summary>
        /// Applies an upward impulse of 0.3 while vertical speed is above -2, so the rise settles
        /// near -2. In the carried path this runs before CollisionControl, so the wall flags it
        /// reads come from the previous update.
        /// </summary>
        public void EnemyMoveIsCatched()
        {
            if (body.GetVelocity().Y > -2)
                body.ApplyImpulseForce(new Vector2D(0, -0.3f));
            int velocity = 3;
            // A single held arrow adds 0.5 per update toward that side, capped at 3, unless the
            // fairy touched a wall on that side or the player has lost control.
            if (IO.GetArrowRight() == KeyState.CLICKED && IO.GetArrowLeft() == KeyState.NONE && TouchToRightWall == false&&((EntityStageScene)Scene).player.CanPlayerControll)
            {
                var vel = body.GetVelocity() + new Vector2D(0.5f, 0);
                if (vel.X > velocity)
                    vel.X = velocity;
                body.SetVelocity(vel);
            }
            if (IO.GetArrowLeft() == KeyState.CLICKED && IO.GetArrowRight() == KeyState.NONE && TouchToLeftWall == false && ((EntityStageScene)Scene).player.CanPlayerControll)
            {
                var vel = body.GetVelocity() - new Vector2D(0.5f, 0);
                if (vel.X < -velocity)
                    vel.X = -velocity;
                body.SetVelocity(vel);
            }
            // Releasing both arrows, or holding both, stops horizontal motion at once.
            if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE) ||
                (IO.GetArrowRight() == KeyState.CLICKED && IO.GetArrowLeft() == KeyState.CLICKED))
            {
                var vel = body.GetVelocity();
                vel.X = 0;
                body.SetVelocity(vel);
            }
            EnemyDirect = GetPlayer().GetPlayerDirection();
        }

        /// <summary>
        /// Frames are 64x64: row 1 faces left and row 0 faces right. The column alternates every 20
        /// Time ticks between 0 and 1 while free, and between 2 and 3 while carried.
        /// </summary>
        public void ChangeAnimation()
        {
            if (!IsTaking)
            {
                // A free fairy faces its horizontal movement, or faces toward the player when
                // standing still.
                if (body.GetVelocity().X > 0)
                    EnemyDirect = Common.Direction.Right;
                else if(body.GetVelocity().X < 0)
                    EnemyDirect = Common.Direction.Left;
                else if (GetPlayer().Position.X - Position.X > 0)
                    EnemyDirect = Common.Direction.Right;
                else
                    EnemyDirect = Common.Direction.Left;
                
                CenterOffset = new Vector2D();
                if (EnemyDirect == Common.Direction.Left)
                {
                    Src = Common.CutTexture(Time / 20 % 2, 1, 64, 64);
                    return;
                }
                Src = Common.CutTexture(Time / 20 % 2, 0, 64, 64);
                return;
            }
            
            // Carried frames are drawn with a CenterOffset of 20 sideways, mirrored by facing, and
            // 10 vertically.
            if (EnemyDirect == Common.Direction.Left)
            {
                CenterOffset = new Vector2D(-20, 10);
                Src = Common.CutTexture((Time / 20 % 2) + 2, 1, 64, 64);
                return;
            }
            CenterOffset = new Vector2D(20, 10);
            Src = Common.CutTexture((Time / 20 % 2) + 2, 0, 64, 64);
        }

        /// <summary>
        /// Throwing uses up the fairy: it is released and vanishes.
        /// </summary>
        public override bool Throw()
        {
            VanishFlag = true;
            GetPlayer().DropObject();
            return true;
        }

        public override bool Step()
        {
            return false;
        }

        public override void Damage()
        {
            VanishFlag = true;
        }

        /// <summary>
        /// Pulls the player toward the point 48 below the fairy's body. Beyond 5 units the player
        /// moves toward it at speed 10; within 5 the player snaps there and stops. CatchedTime
        /// increases on every call, and after 30 calls a gap over 5 releases the player and
        /// destroys the fairy.
        /// </summary>
        public override void PlayerControl(Player player)
        {
            Vector2D R = GetBody().GetPosition() + new Vector2D(0, 48) - player.GetBody().GetPosition();
            float V = R.Length();
            R.Normalize();
            CatchedTime++;
            if (V > 5)
            {
                if (CatchedTime > 30)
                {
                    player.DropObject();
                    VanishFlag = true;
                    return;
                }
                player.GetBody().SetVelocity(R*10);
            }
            else
            {
                player.GetBody().SetPosition(body.GetPosition() + new Vector2D(0, 48));
                player.GetBody().SetVelocityZero();
            }
        }
    }
}
