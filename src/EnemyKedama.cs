/*
 * Runs a walking enemy that the player can pick up, carry and throw, built on a 42x42 collision
 * body. OnStart creates the body and its collision attribute. Each OnUpdate probes sensors, the
 * player and other enemies, then either pins the body above the player while held or runs
 * CollisionControl and EnemyMove, and finally resyncs Position from the body. Most hits only raise
 * VanishFlag; the vanish sound, effect and removal happen together later in the same update, so
 * any check that raises it must run before that point. While thrown (IsFlying) gravity is off, and
 * touching a wall, floor, roof, other enemy or sensor destroys it, often damaging what it struck.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    /// <summary>
    /// 綿毛
    /// </summary>
    class EnemyKedama : BodyActor2D
    {
        /// <summary>
        /// The constructor sets this to Left. EnemyMove, CheckHallToMyWay and ChangeAnimation read
        /// it, and only Turn changes it.
        /// </summary>
        Common.Direction EnemyDirect = Common.Direction.Right;//どっち向いてるか
        /// <summary>
        /// Both wall flags are cleared and set again by each CollisionControl call and read by
        /// EnemyMove in the same update.
        /// </summary>
        bool TouchToRightWall;//右壁に接しているか
        bool TouchToLeftWall;//左壁に接しているか
        /// <summary>
        /// When true the enemy turns back at a ledge instead of walking off it.
        /// </summary>
        readonly bool StopByCliff;
        /// <summary>
        /// Raised by the hit checks and by Damage, and consumed at the end of OnUpdate; once it is
        /// raised the enemy is removed rather than reset.
        /// </summary>
        bool VanishFlag;//消えるか
        EffectActor VanishEffect;
        StaticSound vanishSE;

        /// <summary>
        /// Updates left before CheckHitAnotherEnemy runs: it starts at 30, CatchActor clears it,
        /// ThrowByMarisa sets it to 120, and it counts down by one per update.
        /// </summary>
        int IgnoreTimer = 30; //おいしょで飛ばして数秒、おばけちゃんにぶつからないように

        public EnemyKedama(Vector2D InitPos, bool stopByCliff = false)
        {
            this.StopByCliff = stopByCliff;
            // InitPosition is kept because OnStart places the body there again.
            InitPosition = InitPos;
            //各基礎データ
            Position = InitPosition;
            actorType = Common.ActorType.Enemy; //アクターのタイプ、当たり判定で使用
            CanTake = true; //持ち上げ可能
            IsFlying = false; //飛んでるか
            EnemyDirect = Common.Direction.Left;//どっち向いてるか
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            ActorName = "EnemyKedama1";

            //体
            Texture = GraphicsManager.CreateTexture("gfx/enemy/Kedama/Kedama.dds");
            // Created here but added to the scene in OnStart, so it is ready to play when the
            // enemy vanishes.
            VanishEffect = new EffectActor("effect/BreakUnit.efk");

            //音声
            vanishSE = SoundManager.CreateStaticSound("se/enemy/EnemyVanish.wav", 10, Option.MaxSEVolume, false);
        }
        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            // The 42x42 rectangle matches the 42 px sprite cell and the 42x42 probe boxes used by
            // the hit checks.
            Collision2D.ObjectRectangle tRectangle = world.manager.CreateRectangle(42, 42, 2, 0x80 | 0x40 | 0x20 | 0x10 | 0x2 | 0x1);
            tRectangle.PosX = Position.X;
            tRectangle.PosY = Position.Y;
            tRectangle.IsHit = true;
            body = new Body(tRectangle, world);
            body.SetActor(this); //自身入れとる
            // Rigid-object query across all eight teams, used by CollisionControl for its wall,
            // floor and roof probes.
            HitAttribute = new Collision2D.ObjectAttribute
            (
                body.GetShape().GetAttribute().TypeGroup,
                (ushort)Common.CollisionBits.RigidObject,
                Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                body.GetShape().Group);
            // Adding the effect now lets VanishEffect.Play run in the update that removes the
            // enemy.
            Scene.AddActor(VanishEffect);
            // Sets the sprite cell once so the first frame shows the correct row before any
            // update.
            ChangeAnimation();
        }
        public override void EnterRoom()
        {
            // Entering or leaving a room removes the enemy outright, with no sound or effect.
            BeVanished();
        }
        public override void ExitRoom()
        {
            BeVanished();
        }
        public override void OnUpdate()
        {
            //エフェクト消えるかどうかのフラグに接触してるか？
            CheckHitSensor();
            //プレイヤーに接触してないか？
            CheckPlayerHit();
            //他の敵に接触してないか?
            if (IgnoreTimer > 0)
            {
                // Enemy contact is skipped while the timer runs, so a newly spawned enemy, or one
                // thrown by ThrowByMarisa, does not strike others at once.
                IgnoreTimer--;
            }
            else
            {
                CheckHitAnotherEnemy();
            }

            if (IsTaking)
            {
                //持たれている場合
                body.EnableGravityEffect(false);
                // While held, gravity is off and the body is pinned 64 px above the player each
                // update; CollisionControl and EnemyMove are skipped.
                Vector2D v = ((EntityStageScene)Scene).player.Position;
                body.SetPosition(v + new Vector2D(0, -64));
                IsFlying = false;
            }
            else
            {
                if (IsFlying)
                {
                    body.EnableGravityEffect(false);
                    // Counts updates spent flying; CheckHitSensor needs it above 1.
                    FlyingTimer++;
                }
                else
                {
                    // The counter is reset on normal physics, so the next flight counts from zero.
                    FlyingTimer = 0;
                    body.EnableGravityEffect(true);
                }
                // Collision runs first because EnemyMove reads the wall and floor flags it sets.
                CollisionControl();
                EnemyMove();
            }
            ChangeAnimation(); //アニメ更新

            //なんか勝手にずれる事があるので監視
            if ((this.Position - body.GetPosition()).Length() > 1)
            {
                // Position is pulled back to the body only when the two differ by more than 1 px.
                this.Position = body.GetPosition();
            }

            //位置更新
            #region 消えるフラグ
            if (VanishFlag)
            {
                // Handled after collision, so a flag raised by any check this update takes effect
                // now; the return skips the off-map and rounding steps.
                vanishSE.Play(false);
                VanishEffect.Play(Position, true);
                BeVanished();
                return;
            }
            #endregion
            #region 画面外処理
            {
                Vector2D mapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64f;
                // Anything more than one tile (64 px) past any map edge is removed without sound
                // or effect.
                if (Position.X > mapSize.X + 64f || Position.X < -64f || Position.Y > mapSize.Y + 64f || Position.Y < -64f) { BeVanished(); }//画面外に行ったら削除
            }
            #endregion
            #region 位置整数化
            SetPositionToInt();
            #endregion
        }
        /// <summary>
        /// エフェクトに触れているかどうか
        /// ここでは消えるフラグが立つ
        /// </summary>
        public void CheckHitSensor()
        {
            // Sensor query across all teams; the box is placed at Position plus velocity, so it
            // tests where the body is about to be.
            ObjectAttribute att = new Collision2D.ObjectAttribute
                (
                    body.GetShape().GetAttribute().TypeGroup,
                    (ushort)Common.CollisionBits.Sensor,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    body.GetShape().Group);
            Collision2D.CollisionObject[] objs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), att, body.GetShape(), AllowableDip: true);
            foreach (Collision2D.CollisionObject coll in objs)
            {
                // Sensors react only to a thrown enemy after its first updates. FlyingTimer is
                // raised after this check, so counting from 0 the third flying update is the first
                // that can trigger. Only the first object found is handled.
                if (coll != null && IsFlying && FlyingTimer > 1)
                {
                    Expand.GetBodyActor2D(coll).SensorTouch(this);
                    VanishFlag = true;
                    break;
                }
            }
        }
        public void CheckHitAnotherEnemy()
        {
            ObjectAttribute att = new Collision2D.ObjectAttribute
                (
                    body.GetShape().GetAttribute().TypeGroup,
                    (ushort)Common.CollisionBits.Enemy,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    body.GetShape().Group);
            Collision2D.CollisionObject[] objs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), att, body.GetShape(), AllowableDip: true);
            foreach (Collision2D.CollisionObject coll in objs)
            {
                if (coll != null)
                {
                    // Contact with another enemy counts only while this one is thrown or held: the
                    // other takes Damage and this one vanishes. Side contact while walking is
                    // handled by EnemyMove instead.
                    if (IsFlying || IsTaking)
                    {
                        Expand.GetBodyActor2D(coll).Damage();
                        VanishFlag = true;
                        break;
                    }
                }
            }
        }
        public void CheckPlayerHit()
        {
            ObjectAttribute att = new Collision2D.ObjectAttribute
                (
                    body.GetShape().GetAttribute().TypeGroup,
                    (ushort)Common.CollisionBits.Player,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    body.GetShape().Group);
            // A 5x5 box at the centre, so the player is hurt only by a near-centre overlap; it
            // runs in every state and passes this enemy as the damage source.
            Collision2D.CollisionObject[] objs = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5, 5), att, body.GetShape(), AllowableDip: true);
            foreach (Collision2D.CollisionObject coll in objs)
            {
                if (coll != null)
                {
                    Expand.GetBodyActor2D(coll).Damage(this);
                    break;
                }
            }
        }
        /// <summary>
        /// 床に接しているか 頭が壁代や床に接しているか 右左いっぺんに値が変わると8方向くるっちゃうから注意
        /// </summary>
        public override void CollisionControl()
        {
            Collision2D.ObjectRectangle tRectangle = (Collision2D.ObjectRectangle)body.GetShape();
            // All contact flags are rebuilt from scratch on each call.
            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;

            TouchToLeftWall = false;
            TouchToRightWall = false;

            Collision2D.CollisionObject[] BottomGuardObjs, TopGuardObjs, RightGuardObj, LeftGuardObj;
            Vector2D BodyPos = body.GetPosition();
            bool FlagTuuka = false;//床や天井はすり抜けないが
            // Side probes are 4x30 boxes 19 px from the centre. The one stored as LeftGuardObj
            // sits at +19 and sets TouchToRightWall; RightGuardObj sits at -19 and sets
            // TouchToLeftWall.
            LeftGuardObj = GetHitRectangleObjects(BodyPos + new Vector2D(19, 0), new Vector2D(4, 30), HitAttribute, body.GetShape(), AllowableDip: true);
            RightGuardObj = GetHitRectangleObjects(BodyPos + new Vector2D(-19, 0), new Vector2D(4, 30), HitAttribute, body.GetShape(), AllowableDip: true);
            bool Touch = false;

            Vector2D CorrectPos = BodyPos;
            // Only a single touching side is pushed out; with both sides touching, nothing is
            // moved.
            if (LeftGuardObj.Length > 0 && RightGuardObj.Length == 0)
            {//左にのみ接している場合
                foreach (Collision2D.CollisionObject coll in LeftGuardObj)
                {
                    if (coll != null)
                    {
                        if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;
                            // GapX is the distance between the facing edges, negative when they
                            // overlap. Example: body at X 100 and 42 wide, wall centre at 150 and
                            // 64 wide: GapX = 150-100-(32+21) = -3, so the body moves to 96, 1 px
                            // clear.
                            float GapX = TouchRectangle.PosX - BodyPos.X - (TouchRectangle.Width / 2 + tRectangle.Width / 2);
                            if (!OnFloor && CorrectPos.X > BodyPos.X + GapX)
                            {
                                CorrectPos.X = BodyPos.X + GapX - 1;
                                Touch = true;
                                TouchToRightWall = true;
                            }
                            FixRightLeftPosition = true;
                        }
                    }
                }
                // A thrown enemy touching a wall is destroyed and the floor and roof checks are
                // skipped; a walking one is pushed out and stopped.
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                else
                    if (Touch)
                    {
                        BodyPos.X = CorrectPos.X;
                        body.SetPosition(BodyPos);
                        body.SetVelocityZero();
                    }
            }
            else if (LeftGuardObj.Length == 0 && RightGuardObj.Length > 0)
            {//右にのみ接している場合
                foreach (Collision2D.CollisionObject coll in RightGuardObj)
                {
                    if (coll != null)
                    {
                        if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;
                            float GapX = BodyPos.X - ((Collision2D.ObjectRectangle)coll).PosX - (TouchRectangle.Width / 2 + tRectangle.Width / 2);
                            if (!OnFloor && CorrectPos.X < BodyPos.X - GapX)
                            {
                                CorrectPos.X = BodyPos.X - GapX + 1;
                                Touch = true;
                                TouchToLeftWall = true;
                            }
                            FixRightLeftPosition = true;
                        }
                    }

                }
                if (IsFlying)
                {
                    VanishFlag = true;
                    return;
                }
                else
                    if (Touch)
                    {
                        BodyPos.X = CorrectPos.X;
                        body.SetPosition(BodyPos);
                        body.SetVelocityZero();
                    }
            }
            else if (LeftGuardObj.Length > 0 && RightGuardObj.Length > 0 && IsFlying)
            {
                VanishFlag = true;
                return;
            }
            //床や地面
            BottomGuardObjs = GetHitRectangleObjects(BodyPos + new Vector2D(0, 20), new Vector2D(24, 2), HitAttribute, body.GetShape(), AllowableDip: true);
            TopGuardObjs = GetHitRectangleObjects(BodyPos + new Vector2D(0, -20), new Vector2D(24, 2), HitAttribute, body.GetShape(), AllowableDip: true);
            CorrectPos = BodyPos;
            // Touching all four sides means being boxed in, which removes the enemy even when it
            // is not thrown.
            if (BottomGuardObjs.Length > 0 && TopGuardObjs.Length > 0 && LeftGuardObj.Length > 0 && RightGuardObj.Length > 0)
            {
                //蓋され注意
                VanishFlag = true;
                return;
            }
            else if (TopGuardObjs.Length == 0 && BottomGuardObjs.Length > 0)
            {
                foreach (Collision2D.CollisionObject coll in BottomGuardObjs)
                {//床にのみ触れている場合
                    if (coll != null)
                    {
                        if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;
                            // GapY is the gap between the body's bottom and the floor's top.
                            // Example: body at Y 100 and 42 high, floor centre at 152 and 64 high:
                            // GapY = -1, so the body is lifted to 99.
                            float GapY = TouchRectangle.PosY - BodyPos.Y - (TouchRectangle.Height / 2 + tRectangle.Height / 2);
                            if (CorrectPos.Y > BodyPos.Y + GapY)
                            {
                                CorrectPos.Y = BodyPos.Y + GapY;
                                FlagTuuka = true;
                            }
                            OnFloor = true;
                            // A moving floor carries the enemy by adding that floor's velocity,
                            // and the scan stops at that floor.
                            bool MovingFloor = ((Body)coll.UserData).GetActor().OnMovingFloor;
                            if (MovingFloor)
                            {//床の上にいる場合ベロシティがおんなじじゃないといけない
                                OnMovingFloor = true;
                                CorrectPos += Expand.GetBodyActor2D(coll).GetVelocityForMovingFloor();
                                FlagTuuka = true;
                                break;
                            }
                            else
                            {
                                // Landing while thrown damages the floor's actor and destroys this
                                // enemy.
                                if (IsFlying)
                                {
                                    Expand.GetBodyActor2D(coll).Damage();
                                    VanishFlag = true;
                                    return;
                                }
                                FixRightLeftPosition = true;
                            }
                        }
                    }
                }
                if (FlagTuuka)
                {
                    BodyPos.X = CorrectPos.X;
                    BodyPos.Y = CorrectPos.Y;
                    body.SetPosition(new Vector2D(BodyPos.X, BodyPos.Y));
                    // Only the vertical speed is cleared, so walking speed survives the landing.
                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                }
            }
            else if (TopGuardObjs.Length > 0 && BottomGuardObjs.Length == 0)
            {
                FixRightLeftPosition = true;
                foreach (Collision2D.CollisionObject coll in TopGuardObjs)
                {//天井にのみ触れている場合
                    if (coll != null)
                    {
                        if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;
                            // Here GapY is the gap between the roof's bottom and the body's top;
                            // the body is placed 1 px below the roof and fully stopped.
                            float GapY = BodyPos.Y - ((Collision2D.ObjectRectangle)coll).PosY - (TouchRectangle.Height / 2 + tRectangle.Height / 2);
                            if (CorrectPos.Y < BodyPos.Y - GapY)
                            {
                                CorrectPos.Y = BodyPos.Y - GapY + 1;
                                FlagTuuka = true;
                            }
                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(coll).Damage();
                                VanishFlag = true;
                                return;
                            }
                        }
                    }
                }
                if (FlagTuuka)
                {
                    BodyPos.Y = CorrectPos.Y;
                    body.SetPosition(BodyPos);
                    body.SetVelocityZero();
                }
            }
            else if (TopGuardObjs.Length > 0 && BottomGuardObjs.Length > 0)
            {//床と天井の両方に触れている場合
                // With floor and roof both touching, only the floor strip is resolved.
                foreach (Collision2D.CollisionObject coll in BottomGuardObjs)
                {
                    if (coll != null)
                    {
                        if (coll.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle TouchRectangle = (Collision2D.ObjectRectangle)coll;
                            float GapY = TouchRectangle.PosY - BodyPos.Y - (TouchRectangle.Height / 2 + tRectangle.Height / 2);
                            if (CorrectPos.Y > BodyPos.Y + GapY)
                            {
                                CorrectPos.Y = BodyPos.Y + GapY;
                                FlagTuuka = true;
                            }
                            OnFloor = true;
                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(coll).Damage();
                                VanishFlag = true;
                                return;
                            }
                        }
                        FixRightLeftPosition = true;
                    }
                }
                if (FlagTuuka)
                {
                    BodyPos.Y = CorrectPos.Y;
                    body.SetPosition(BodyPos);
                    body.SetVelocityZero();
                }
            }
        }

        //持たれたとき
        public override BodyActor2D CatchActor()
        {
            // Clearing the timer lets a held enemy hit other enemies at once.
            IgnoreTimer = 0;
            IsTaking = true;
            return this;
        }

        /// <summary>
        /// 左右の何かに当たっているか
        /// </summary>
        public bool CheckHitAnotherEnemyFromSide(bool Right)
        {
            if (IsFlying)//掴まれて運ばれてるときは勘定しない
            {
                return false;
            }
            ObjectAttribute att = new Collision2D.ObjectAttribute
                (
                    body.GetShape().GetAttribute().TypeGroup,
                    (ushort)Common.CollisionBits.Enemy,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    body.GetShape().Group);
            // The 42x42 box is moved 5 px toward the asked side of the predicted position; any
            // object found returns true.
            Vector2D v = new Vector2D(5, 0);
            if (!Right)
            {
                v.X = -v.X;
            }
            Collision2D.CollisionObject[] objs = GetHitRectangleObjects(Position + body.GetVelocity() + v, new Vector2D(42, 42), att, body.GetShape(), AllowableDip: true);
            if (objs.Length > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 右横か左横か床がなければ断崖があれば
        /// </summary>
        /// <returns></returns>
        public bool CheckHallToMyWay()
        {
            ObjectAttribute att = new Collision2D.ObjectAttribute
                (
                    body.GetShape().GetAttribute().TypeGroup,
                    (ushort)Common.CollisionBits.RigidObject,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    Collision2D.Team.Team1 | Collision2D.Team.Team2 | Collision2D.Team.Team3 | Collision2D.Team.Team4 | Collision2D.Team.Team5 | Collision2D.Team.Team6 | Collision2D.Team.Team7 | Collision2D.Team.Team8,
                    body.GetShape().Group);
            // The probe is a 30x20 box 18 px ahead in the facing direction and 31 px below the
            // centre, under the leading edge. Finding no rigid object there means a drop ahead, so
            // the method returns true.
            Vector2D o = new Vector2D(18, 31);
            if (EnemyDirect == Common.Direction.Left)
            {
                o.X = -o.X;
            }
            Collision2D.CollisionObject[] objs = GetHitRectangleObjects(Position + body.GetVelocity() + o, new Vector2D(30, 20), att, body.GetShape(), AllowableDip: true);
            if (objs.Length == 0)
            {
                return true;
            }
            return false;
        }

        public void Turn()
        {
            // Each turn zeroes both velocity axes, so walking restarts from rest.
            if (EnemyDirect == Common.Direction.Left)
            {
                EnemyDirect = Common.Direction.Right;
                body.SetVelocityZero();
            }
            else
            {
                EnemyDirect = Common.Direction.Left;
                body.SetVelocityZero();
            }
        }

        public void ThrowByMarisa(Vector2D pos, Common.Direction dir)
        {
            // Gravity is turned off and IgnoreTimer is set to 120, so this throw travels at 6 px
            // per update and skips enemy contact for 120 updates. A direction other than Right or
            // Left changes only the flags.
            IsFlying = true;
            body.EnableGravityEffect(false);
            IsTaking = false;
            IgnoreTimer = 120;
            FixRightLeftPosition = false;
            if (dir == Common.Direction.Right)
            {
                body.SetPosition(pos + new Vector2D(0, 0));
                body.SetVelocity(new Vector2D(6, 0));
            }
            if (dir == Common.Direction.Left)
            {
                body.SetPosition(pos + new Vector2D(0, 0));
                body.SetVelocity(new Vector2D(-6, 0));
            }
        }

        /// <summary>
        /// 行動 左右に障害物とか断崖とかあったらひっくり返る
        /// </summary>
        public void EnemyMove()
        {
            bool LeftHit = CheckHitAnotherEnemyFromSide(false);
            bool RightHit = CheckHitAnotherEnemyFromSide(true);
            // The negated test is true only when both sides are blocked by a wall or an enemy;
            // then the enemy keeps its direction. Otherwise it turns if the side it faces is
            // blocked.
            if (!(!TouchToLeftWall && !LeftHit || !TouchToRightWall && !RightHit))
            {
                //何もしない
            }
            else if (EnemyDirect == Common.Direction.Left)
            {
                if (TouchToLeftWall || LeftHit)
                {
                    Turn();
                }
            }
            else if (EnemyDirect == Common.Direction.Right)
            {
                if (TouchToRightWall || RightHit)
                {
                    Turn();
                }
            }
            bool KakuganCheck = CheckHallToMyWay();
            // The ledge turn needs floor contact, so an enemy in the air does not turn, and only
            // enemies built with stopByCliff use it.
            if (KakuganCheck && OnFloor && StopByCliff)
            {
                Turn();
            }

            if (!IsFlying)
            {
                if (EnemyDirect == Common.Direction.Left)
                {
                    // Walking adds 0.25 per update up to a cap of 1, so from rest it takes 4
                    // updates to reach full speed. While thrown, the throw speed is left
                    // untouched.
                    Vector2D sp = body.GetVelocity() + new Vector2D(-0.25f, 0);
                    if (sp.X < -1) sp.X = -1;
                    body.SetVelocity(sp);
                }
                else
                {
                    Vector2D sp = body.GetVelocity() + new Vector2D(0.25f, 0);
                    if (sp.X > 1) sp.X = 1;
                    body.SetVelocity(sp);
                }
            }
        }
        /// <summary>
        /// アニメーション(固有メソッド)
        /// </summary>
        public void ChangeAnimation()
        {
            if (EnemyDirect == Common.Direction.Left)
            {
                // The frame column alternates every 10 ticks: Time 13 gives 13/10%2 = 1 and x 42,
                // Time 25 gives 0 and x 0. Row 0 faces left and row 1 faces right.
                Src = new RectF(42 * (Time / 10 % 2), 0 * 42, 42, 42);
            }
            else
            {
                Src = new RectF(42 * (Time / 10 % 2), 1 * 42, 42, 42);
            }
        }

        public override bool Throw()
        {
            // Unlike ThrowByMarisa, this leaves gravity to OnUpdate, which turns it off while
            // flying, and leaves IgnoreTimer as CatchActor cleared it, so enemy contact counts at
            // once. The enemy starts 42 px ahead of and 10 px above the player, moving at 7 px per
            // update.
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
        public override bool Step()
        {
            // Sends the enemy 32 px below the player, moving down at 7 per update as a thrown
            // enemy.
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;
            body.SetPosition(GetPlayer().Position + new Vector2D(0, 32));
            body.SetVelocity(new Vector2D(0, 7));
            return true;
        }
        public override void Damage()
        {
            // Removal waits for this enemy's next OnUpdate, which plays the vanish sound and
            // effect.
            VanishFlag = true;
        }
    }
}
