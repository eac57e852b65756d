/*
 * A standing enemy that fires carrot bullets horizontally toward the player on a timed cycle, and
 * that the player can pick up, throw or step on. Each update runs one of two branches. The normal
 * branch handles being carried, thrown or standing, runs the sensor, enemy and player hit checks,
 * the shoot cycle and the sprite choice. Once VanishFlag is set, the other branch runs a fall-away
 * sequence that ends in BeVanished. Collision checks, Damage and impacts while flying set the
 * flag, and OnUpdate acts on it from the next update. OnStart must run before OnUpdate, because it
 * creates the body and HitAttribute that every check uses.
 */
namespace FENNOVEL
{
    using umw;
    using Collision2D;

    class EnemyInaba : BodyActor2D
    {
        /// <summary>
        /// Side length of the square collision box and of each sprite cell, so sprite columns and
        /// rows are offset in steps of 42.
        /// </summary>
        const int EnemySize = 42;
        /// <summary>
        /// ChangeAnimation sets this every update so the enemy faces the player; it selects the
        /// sprite row and the sign of both the bullet velocity and the CheckHallToMyWay probe
        /// offset.
        /// </summary>
        Common.Direction EnemyDirect;

        /// <summary>
        /// Holds the requested count plus one; Attack explains why.
        /// </summary>
        readonly int ShootCount;
        readonly int WaitCount;

        StaticSound HasshaSE;
        bool IsShooting;
        /// <summary>
        /// Counts Attack calls in the current phase; divided by 60 it gives the elapsed slot, and
        /// shots can only fall on multiples of 60.
        /// </summary>
        int WaitingCount;
        /// <summary>
        /// Updates left to show the firing sprite; Attack sets it to 30 on each shot and counts it
        /// down.
        /// </summary>
        int HasshaAnime;
        /// <summary>
        /// Once set, OnUpdate runs only the fall-away branch; nothing in this class clears it
        /// again.
        /// </summary>
        bool VanishFlag;

        /// <summary>
        /// Counts updates since the fall-away began; at 180 the enemy is removed.
        /// </summary>
        int VanishTimer;
        EffectActor VanishEffect;
        StaticSound vanishSE;

        public EnemyInaba(Vector2D InitPos, int ShootCount, int WaitCount)
        {
            this.WaitCount = WaitCount;
            // Each shoot phase begins with WaitingCount at 1, so the slot at 0 never fires. With
            // ShootCount 2 the stored 3 keeps slots 60 and 120 open before 180 ends the phase,
            // which gives two shot slots.
            this.ShootCount = ShootCount + 1;
            this.InitPosition = InitPos;
            this.Position = InitPosition;
            this.actorType = Common.ActorType.Enemy;
            this.CanTake = true;
            this.IsFlying = false;
            this.EnemyDirect = Common.Direction.Left;
            this.DrawingPriority = (int)Common.DrawingPriority.Enemy;
            this.ActorName = "EnemyInaba";
            this.Texture = GraphicsManager.CreateTexture("gfx/enemy/Inaba/Inaba.dds");
          
            VanishEffect = new EffectActor("effect/BreakUnit.efk");
            vanishSE = SoundManager.CreateStaticSound("se/enemy/EnemyRefrect.wav", 10, Option.MaxSEVolume, false);
            HasshaSE = SoundManager.CreateStaticSound("se/enemy/Ninjin.wav", 10, Option.MaxSEVolume * 0.5f, false);
            new CarrotBullet(this.Position, new Vector2D());
        }

        public override void OnStart()
        {
            // Resets to the spawn point each time the actor starts.
            this.Position = InitPosition;
            this.world = ((EntityStageScene)this.Scene).GetWorld();

            // Builds the 42x42 box through the world's collision manager, with the Enemy bit and a
            // bit mask that combines player, enemy, rigid, sensor, arm and explosion categories.
            Collision2D.ObjectRectangle NewRect = this.world.manager.CreateRectangle(
                                           EnemySize, EnemySize,
                                             (ushort)Common.CollisionBits.Enemy,
                                             (ushort)Common.CollisionBits.Player
                                                                        | (ushort)Common.CollisionBits.Enemy
                                                                        | (ushort)Common.CollisionBits.RigidObject
                                                                        | (ushort)Common.CollisionBits.Sensor
                                                                        | (ushort)Common.CollisionBits.Arm
                                                                        | (ushort)Common.CollisionBits.Explosion);
            // The box must be placed at the spawn point before the Body wraps it.
            NewRect.PosX = Position.X;
            NewRect.PosY = Position.Y;
            NewRect.IsHit = true;

            body = new Body(NewRect, world);
            this.body.SetActor(this);
            // Copies the shape's type group and group but uses only the RigidObject bit, so
            // CollisionControl's wall, floor and roof probes see rigid objects alone; it must
            // follow the Body creation because it reads body.GetShape().
            HitAttribute = new Collision2D.ObjectAttribute(
                                              body.GetShape().GetAttribute().TypeGroup,
                                              (ushort)Common.CollisionBits.RigidObject,
                                              (Collision2D.Team)255, (Collision2D.Team)255,
                                              body.GetShape().Group);
            
            this.Scene.AddActor(VanishEffect);
            // Chooses a sprite before the first update so the enemy never draws with an unset
            // source rectangle.
            ChangeAnimation();
        }

        public override void EnterRoom()
        {
            // Entering a room removes this enemy at once.
            BeVanished();
        }

        public override void ExitRoom()
        {
            // Leaving a room removes it as well.
            BeVanished();
        }

        public override void OnUpdate()
        {
            if (VanishFlag)
            {
                ChangeAnimation();
                // On the first fall-away update the enemy plays its sound, turns gravity back on,
                // sets IsHit false on its shape and is knocked opposite to its horizontal motion.
                // For example, an X velocity of 3 gives (-2,-5), while standing still or moving
                // left gives (2,-5).
                if (VanishTimer == 0)
                {
                    this.vanishSE.Play();
                    this.body.EnableGravityEffect(true);
                    this.body.GetShape().IsHit = false;
                    if (body.GetVelocity().X > 0)
                    {
                        this.body.SetVelocity(new Vector2D(-2, -5));
                    }
                    else
                    {
                        this.body.SetVelocity(new Vector2D(2, -5));
                    }
                }
                // For up to 180 updates the drawn position follows the falling body, and leaving
                // the map bounds ends the sequence early.
                if (VanishTimer < 180)
                {
                    Vector2D Diff = this.Position - this.body.GetPosition();

                    // Position copies the body only when the two differ by more than one unit.
                    if (Diff.Length() > 1)
                    {
                        this.Position = this.body.GetPosition();
                        // The bounds are the map size count times 64, plus a 64-unit margin on
                        // every side. A count of (20,10) gives 1280x640, so the enemy is removed
                        // once X passes 1344 or drops below -64, or Y passes 704 or drops below
                        // -64.
                        Vector2D MapSize = ((EntityStageScene)this.Scene).GetMapSizeCount() * 64;
                        if (Position.X > MapSize.X + 64 ||
                            Position.X < -64 ||
                            Position.Y > MapSize.Y + 64 ||
                            Position.Y < -64)
                        {
                            BeVanished();
                            return;
                        }
                    }
                }
                else
                {
                    // After 180 updates the enemy is removed regardless of where it is.
                    BeVanished();
                    return;
                }

                // The counter advances only after the checks, so the knock-away step runs only
                // when the timer is 0.
                VanishTimer++;
            }
            else
            {
                // While carried, gravity is off and the body is pinned at a fixed (0,-64) offset
                // from the player on every update. CollisionControl is skipped, so walls do not
                // push it.
                if (IsTaking)
                {
                    this.body.EnableGravityEffect(false);
                    Vector2D pPos = ((EntityStageScene)this.Scene).player.Position;
                    this.body.SetPosition(pPos + new Vector2D(0, -64));
                    this.IsFlying = false;
                }
                else
                {
                    // When thrown, gravity stays off, so the body keeps the velocity Throw or Step
                    // gave it. FlyingTimer counts flight updates for CheckHitSensor.
                    if (IsFlying)
                    {
                        this.body.EnableGravityEffect(false);
                        this.FlyingTimer++;
                    }
                    else
                    {
                        // When standing, the flight timer resets and gravity applies again.
                        this.FlyingTimer = 0;
                        this.body.EnableGravityEffect(true);
                    }
                    // This may set VanishFlag when a thrown enemy meets geometry. The checks below
                    // still run in this update, and the fall-away starts on the next one.
                    CollisionControl();
                }

                // The order matters: the hit checks read IsFlying and IsTaking, Attack skips while
                // carried or flying, and ChangeAnimation uses the HasshaAnime value Attack has
                // just set.
                CheckHitSensor();
                CheckPlayerHit();
                CheckHitAnotherEnemy();
                Attack();
                ChangeAnimation();
                if ((this.Position - this.body.GetPosition()).Length() > 1)
                {
                    this.Position = this.body.GetPosition();
                }
                // Same bounds as the fall-away branch. Here BeVanished does not return early, so
                // SetPositionToInt still runs afterwards.
                Vector2D MapSize = ((EntityStageScene)this.Scene).GetMapSizeCount() * 64;

                if (Position.X > MapSize.X + 64 ||
                       Position.X < -64 ||
                       Position.Y > MapSize.Y + 64 ||
                       Position.Y < -64)
                {
                    BeVanished();
                }
            }

            SetPositionToInt();
        }

        /// <summary>
        /// Probes a 42x42 box one velocity step ahead against sensor objects. Because OnUpdate
        /// increments FlyingTimer before this call, the earliest trigger is the second flight
        /// update. The first non-null hit receives SensorTouch with this enemy, the enemy starts
        /// vanishing, and the break ignores any further hits.
        /// </summary>
        public void CheckHitSensor()
        {
            ObjectAttribute HitSense = new ObjectAttribute(
                                              body.GetShape().GetAttribute().TypeGroup,
                                              (ushort)Common.CollisionBits.Sensor,
                                              (Collision2D.Team)255, (Collision2D.Team)255,
                                              body.GetShape().Group);
            Collision2D.CollisionObject[] co = GetHitRectangleObjects(Position + body.GetVelocity(),
                                                            new Vector2D(EnemySize, EnemySize),
                                                            HitSense, body.GetShape());
            foreach (Collision2D.CollisionObject Other in co)
            {
                if (Other != null && IsFlying && FlyingTimer > 1)
                {
                    Other.GetBodyActor2D().SensorTouch(this);
                    VanishFlag = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the same probe one step ahead against enemy objects. Only a thrown or carried enemy
        /// damages the first enemy it overlaps and then vanishes itself; while standing, contact
        /// with other enemies has no effect.
        /// </summary>
        public void CheckHitAnotherEnemy()
        {
            ObjectAttribute HitEnemy = new ObjectAttribute(
                                                body.GetShape().GetAttribute().TypeGroup,
                                                (ushort)Common.CollisionBits.Enemy,
                                                (Collision2D.Team)255, (Collision2D.Team)255,
                                                body.GetShape().Group);
            Collision2D.CollisionObject[] co = GetHitRectangleObjects(Position + body.GetVelocity(),
                                                             new Vector2D(EnemySize, EnemySize),
                                                             HitEnemy, body.GetShape());
            foreach (Collision2D.CollisionObject Other in co)
            {
                if (Other != null)
                {
                    if (IsFlying || IsTaking)
                    {
                        Other.GetBodyActor2D().Damage();
                        VanishFlag = true;
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// A 5x5 probe at the centre, one step ahead, against the player. The first non-null hit
        /// calls Damage(this) on the player's actor. It runs in every state except fall-away,
        /// including carried and thrown.
        /// </summary>
        public void CheckPlayerHit()
        {
            ObjectAttribute HitPlayer = new ObjectAttribute(
                                body.GetShape().GetAttribute().TypeGroup,
                                (ushort)Common.CollisionBits.Player,
                                (Collision2D.Team)255, (Collision2D.Team)255,
                                body.GetShape().Group);
            Collision2D.CollisionObject[] co = GetHitRectangleObjects(Position + body.GetVelocity(),
                                                             new Vector2D(5, 5),
                                                             HitPlayer, body.GetShape());
            foreach (Collision2D.CollisionObject Other in co)
            {
                if (Other != null)
                {
                    Other.GetBodyActor2D().Damage(this);
                    break;
                }
            }
        }

        /// <summary>
        /// Resolves overlap with rigid objects, first horizontally and then vertically, using thin
        /// probe strips, and writes the corrected position into the body. The floor, roof and
        /// moving-floor flags are cleared first, so they describe only this update's contacts.
        /// </summary>
        public override void CollisionControl()
        {
            Collision2D.ObjectRectangle ShapeRect = (Collision2D.ObjectRectangle)this.body.GetShape();

            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;

            bool GetHit = false;
            Vector2D AdvancePosition;
            Collision2D.CollisionObject[] HitWallR;
            Collision2D.CollisionObject[] HitFloor;
            Collision2D.CollisionObject[] HitRoof;
            Collision2D.CollisionObject[] HitWallL;
            Vector2D ObjectPos = body.GetPosition();

            //Wall
            HitWallR = GetHitRectangleObjects(ObjectPos + new Vector2D(19, 0),
                                                                    new Vector2D(4, 30), HitAttribute, body.GetShape());
            // The side probes are 4x30 strips centred 19 units either side, just inside the
            // 21-unit half-width, so they catch walls that overlap the box edges.
            HitWallL = GetHitRectangleObjects(ObjectPos + new Vector2D(-19, 0),
                                                                     new Vector2D(4, 30), HitAttribute, body.GetShape());


            AdvancePosition = ObjectPos;
            // X is pushed out only when exactly one side touches; with walls on both sides the
            // horizontal position stays as it is.
            if (HitWallR.Length > 0 && HitWallL.Length == 0)
            {
                foreach (Collision2D.CollisionObject Other in HitWallR)
                {
                    if (Other != null && Other.GetType() == typeof(Collision2D.ObjectRectangle))
                    {
                        Collision2D.ObjectRectangle ho = (Collision2D.ObjectRectangle)Other;
                        // This is the gap between the enemy's right edge and the wall's left edge;
                        // a negative value means overlap. Example: a wall at PosX 100 with width
                        // 64 and the enemy at X 70 give 100-70-(32+21) = -23, so X becomes 70-23-1
                        // = 46. That leaves the right edge at 67, one unit clear of the wall edge
                        // at 68.
                        float position = ho.PosX - ObjectPos.X - ((ho.Width / 2) + (ShapeRect.Width / 2));
                        if (!OnFloor)
                        {
                            if (AdvancePosition.X > ObjectPos.X + position)
                            {
                                AdvancePosition.X = ObjectPos.X + position - 1;
                            }
                        }
                        FixRightLeftPosition = true;
                    }
                }
                // A thrown enemy hitting a wall vanishes and returns before the corrected X is
                // written.
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
            }
            else if (HitWallR.Length == 0 && HitWallL.Length > 0)
            {
                foreach (Collision2D.CollisionObject Other in HitWallL)
                {
                    if (Other != null && Other.GetType() == typeof(Collision2D.ObjectRectangle))
                    {
                        Collision2D.ObjectRectangle ho = (Collision2D.ObjectRectangle)Other;
                        // Mirrors the right-wall case: this is the gap between the wall's right
                        // edge and the enemy's left edge, and X moves right by the overlap plus
                        // one.
                        float position = ObjectPos.X - ho.PosX - ((ho.Width / 2) + (ShapeRect.Width / 2));
                        if (!OnFloor)
                        {
                            if (AdvancePosition.X < ObjectPos.X - position)
                            {
                                AdvancePosition.X = ObjectPos.X - position + 1;
                            }
                        }
                        FixRightLeftPosition = true;
                    }
                }

                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
            }
            else if (HitWallR.Length > 0 && HitWallL.Length > 0)
            {
                // With walls on both sides, only a flying enemy reacts, and it vanishes.
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
            }
            // The horizontal correction is applied first, so the floor and roof probes use the
            // corrected X.
            ObjectPos.X = AdvancePosition.X;
            body.SetPosition(ObjectPos);

            //    Floor                                  
            HitFloor = GetHitRectangleObjects(ObjectPos + new Vector2D(0, 20),
                                                                    new Vector2D(24, 2), HitAttribute, body.GetShape());
            // The floor and roof probes are 24x2 strips at +20 and -20 Y, narrower than the
            // 42-unit box.
            HitRoof = GetHitRectangleObjects(ObjectPos + new Vector2D(0, -20),
                                                                   new Vector2D(24, 2), HitAttribute, body.GetShape());

            AdvancePosition = ObjectPos;

            // Contact on all four sides vanishes the enemy whether or not it is flying.
            if (HitWallR.Length > 0 && HitWallL.Length > 0 &&
                 HitFloor.Length > 0 && HitRoof.Length > 0)
            {
                VanishFlag = true;
                return;
            }

            if (HitRoof.Length == 0 && HitFloor.Length > 0)
            {
                foreach (Collision2D.CollisionObject Other in HitFloor)
                {
                    if (Other != null && Other.GetType() == typeof(Collision2D.ObjectRectangle))
                    {
                        Collision2D.ObjectRectangle ho = (Collision2D.ObjectRectangle)Other;
                        // This is the vertical gap to the floor top. When it is negative, Y is
                        // pulled back by exactly that amount, with no extra unit as in the wall
                        // case, so the box rests on the floor.
                        float position = ho.PosY - ObjectPos.Y - ((ho.Height / 2) + (ShapeRect.Height / 2));
                        if (AdvancePosition.Y > ObjectPos.Y + position)
                        {
                            AdvancePosition.Y = ObjectPos.Y + position;
                            GetHit = true;
                        }
                        OnFloor = true;
                        // On a moving floor the platform's velocity is added and GetHit is set
                        // even without overlap, so the enemy is carried along; the break skips the
                        // remaining floor objects.
                        bool MoveCheck = Other.GetBodyActor2D().OnMovingFloor;
                        if (MoveCheck)
                        {
                            OnMovingFloor = true;
                            AdvancePosition += Other.GetBodyActor2D().GetVelocityForMovingFloor();
                            GetHit = true;
                            break;
                        }
                        else
                        {
                            // A thrown enemy landing on a fixed floor damages that floor's actor
                            // and vanishes.
                            if (IsFlying)
                            {
                                Other.GetBodyActor2D().Damage();
                                VanishFlag = true;
                                return;
                            }
                            FixRightLeftPosition = true;
                        }
                    }
                }
                // The body snaps to the floor and only its Y velocity is zeroed, so horizontal
                // motion carries on.
                if (GetHit)
                {
                    ObjectPos.X = AdvancePosition.X;
                    ObjectPos.Y = AdvancePosition.Y;
                    body.SetPosition(new Vector2D(ObjectPos.X, ObjectPos.Y));
                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                    return;
                }
            }
            else if (HitRoof.Length > 0 && HitFloor.Length == 0)
            {
                FixRightLeftPosition = true;
                foreach (Collision2D.CollisionObject Other in HitRoof)
                {
                    if (Other != null && Other.GetType() == typeof(Collision2D.ObjectRectangle))
                    {
                        Collision2D.ObjectRectangle ho = (Collision2D.ObjectRectangle)Other;
                        // A roof overlap pushes Y the other way by the overlap plus one, and here
                        // the whole velocity is zeroed.
                        float position = ObjectPos.Y - ho.PosY - ((ho.Height / 2) + (ShapeRect.Height / 2));
                        if (AdvancePosition.Y < ObjectPos.Y - position)
                        {
                            AdvancePosition.Y = ObjectPos.Y - position + 1;
                            GetHit = true;
                        }

                        if (IsFlying)
                        {
                            Other.GetBodyActor2D().Damage();
                            VanishFlag = true;
                            return;
                        }
                    }
                }

                if (GetHit)
                {
                    ObjectPos.Y = AdvancePosition.Y;
                    body.SetPosition(ObjectPos);
                    body.SetVelocityZero();
                    return;
                }
            }
            else if (HitRoof.Length > 0 && HitFloor.Length > 0)
            {
                // With floor and roof both touching, only the floor is resolved.
                // FixRightLeftPosition is set for any non-null floor object, even one that is not
                // a rectangle.
                foreach (Collision2D.CollisionObject Other in HitFloor)
                {
                    if (Other != null)
                    {
                        if (Other.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle ho = (Collision2D.ObjectRectangle)Other;
                            float position = ho.PosY - ObjectPos.Y - ((ho.Height / 2) + (ShapeRect.Height / 2));
                            if (AdvancePosition.Y > ObjectPos.Y + position)
                            {
                                AdvancePosition.Y = ObjectPos.Y + position;
                                GetHit = true;
                            }
                            OnFloor = true;

                            if (IsFlying)
                            {
                                Other.GetBodyActor2D().Damage();
                                VanishFlag = true;
                                return;
                            }
                        }
                        FixRightLeftPosition = true;
                    }
                }
                if (GetHit)
                {
                    ObjectPos.Y = AdvancePosition.Y;
                    body.SetPosition(ObjectPos);
                    body.SetVelocityZero();
                }
            }
        }

        public override BodyActor2D CatchActor()
        {
            // Only flags the enemy as held; OnUpdate pins it to the player from the next update.
            this.IsTaking = true;
            return this;
        }

        /// <summary>
        /// The probe is shifted 5 units toward the chosen side. The result is true whenever the
        /// query returns entries, null ones included, since only Length is tested.
        /// </summary>
        public bool CheckHitAnotherEnemyFromSide(bool Right)
        {
            ObjectAttribute HitEnemy = new ObjectAttribute(
                                             body.GetShape().GetAttribute().TypeGroup,
                                             (ushort)Common.CollisionBits.Enemy,
                                             (Collision2D.Team)255, (Collision2D.Team)255,
                                             body.GetShape().Group);
            Vector2D Margin = new Vector2D(5, 0);
            if (!Right)
            {
                Margin.X = -Margin.X;
            }
            Collision2D.CollisionObject[] co = GetHitRectangleObjects(Position +body.GetVelocity() + Margin,
                                                              new Vector2D(EnemySize, EnemySize),
                                                              HitEnemy, body.GetShape());
            if (co.Length > 0)
            {
                 return true;
            }
            return false;
        }

        /// <summary>
        /// Probes a 30x20 area offset 18 units in the facing direction and 31 in +Y. It returns
        /// true when no rigid object is found there.
        /// </summary>
        public bool CheckHallToMyWay()
        {
            ObjectAttribute HallCheck = new ObjectAttribute(
                                body.GetShape().GetAttribute().TypeGroup,
                                (ushort)Common.CollisionBits.RigidObject,
                                (Collision2D.Team)255, (Collision2D.Team)255,
                                body.GetShape().Group);
            Vector2D Margin = new Vector2D(18, 31);
            if (EnemyDirect == Common.Direction.Left)
            {
                Margin.X = -Margin.X;
            }

            Collision2D.CollisionObject[] co = GetHitRectangleObjects(Position + body.GetVelocity() + Margin,
                                                             new Vector2D(30, 20),
                                                             HallCheck, body.GetShape());
            if (co.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the body position, not Position, with the player's position. Attack skips a
        /// shot slot when the player is 1200 or more away.
        /// </summary>
        public bool IsPlayerNearAround()
        {
            if ((this.body.GetPosition() - this.GetPlayer().Position).Length() < 1200)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in two phases on WaitingCount. While waiting, it switches once WaitingCount/60
        /// reaches WaitCount-1: WaitCount 3 switches at 120, and WaitCount 0 or 1 switches at once.
        /// While shooting, it fires on multiples of 60 while the slot is below ShootCount, then
        /// goes back to waiting. Each reset to 0 is followed by the increment, so every phase
        /// starts at 1.
        /// </summary>
        void Attack()
        {
            if (this.IsTaking || this.IsFlying)
            {
                return;
            }
            if (IsShooting)
            {
                if (WaitingCount / 60 < ShootCount)
                {
                    if (WaitingCount % 60 == 0 && IsPlayerNearAround())
                    {
                        HasshaAnime = 30;
                        // The bullet spawns at the enemy's centre and travels at speed 3 toward
                        // the facing side.
                        Vector2D Velocity = new Vector2D(3, 0);
                        if (EnemyDirect == Common.Direction.Left)
                        {
                            Velocity.X = -Velocity.X;
                        }
                        CarrotBullet NewCarrot = new CarrotBullet(Position, Velocity);
                        this.Scene.AddActor(NewCarrot);
                        HasshaSE.Play();
                    }
                }
                else
                {
                    IsShooting = false;
                    WaitingCount = 0;
                }
            }
            else
            {
                if (WaitingCount / 60 >= WaitCount - 1)
                {
                    IsShooting = true;
                    WaitingCount = 0;
                }
            }
            WaitingCount++;

            if (HasshaAnime > 0)
            {
                HasshaAnime--;
            }

        }

        public void ChangeAnimation()
        {
            // A player exactly level in X counts as being on the left.
            if (GetPlayer().Position.X - Position.X > 0)
            {
                EnemyDirect = Common.Direction.Right;
            }
            else
            {
                EnemyDirect = Common.Direction.Left;
            }

            // Carried, thrown and falling states all use the single cell (0,2).
            if (IsTaking || IsFlying || VanishFlag)
            {
                Src = Common.CutTexture(0, 2, EnemySize, EnemySize);
            }
            else
            {
                if (EnemyDirect == Common.Direction.Left)
                {
                    if (HasshaAnime > 0)
                    {
                        Src = Common.CutTexture(2, 0, EnemySize, EnemySize);
                    }
                    else
                    {
                        // The idle frame alternates every 20 Time ticks. Time 25 gives 25/20 = 1,
                        // and 1%2 = 1, so x is 42; Time 45 gives 2%2 = 0, so x is 0. Row 0 is used
                        // when facing left and row 42 when facing right.
                        Src = new RectF(EnemySize * (Time / 20 % 2), 0, EnemySize, EnemySize);
                    }
                }
                else
                {
                    if (HasshaAnime > 0)
                    {
                        Src = Common.CutTexture(2, 1, EnemySize, EnemySize);
                    }
                    else
                    {
                        Src = new RectF(EnemySize * (Time / 20 % 2), EnemySize, EnemySize, EnemySize);
                    }
                }

            }
        }

        public override bool Throw()
        {
            // The enemy becomes flying, so OnUpdate keeps gravity off and it travels straight at 7
            // units per update until it hits something. If the player faces neither side, position
            // and velocity stay unchanged.
            this.IsFlying = true;
            this.IsTaking = false;
            this.FixRightLeftPosition = false;
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                this.body.SetPosition(GetPlayer().Position + new Vector2D(42, -10));
                this.body.SetVelocity(new Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                this.body.SetPosition(GetPlayer().Position + new Vector2D(-42, -10));
                this.body.SetVelocity(new Vector2D(-7, 0));
            }

            return true;
        }

        public override bool Step()
        {
            // Places the enemy 32 units along +Y from the player and sends it along +Y at 7 units
            // per update, in the flying state.
            this.IsFlying = true;
            this.IsTaking = false;
            this.FixRightLeftPosition = false;

            this.body.SetPosition(GetPlayer().Position + new Vector2D(0, 32));
            this.body.SetVelocity(new Vector2D(0, 7));
            return true;
        }

        public override void Damage()
        {
            // Only sets the flag; removal happens through the fall-away sequence in OnUpdate.
            this.VanishFlag = true;
        }
    }
}
