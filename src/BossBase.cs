/*
 * Provides the shared base for boss enemies. The constructor fixes the hit points and the 42x64
 * body size and loads the sound effects. OnStart then runs the SetTexture, SetBody and Init hooks,
 * adds a UI arrow to the stage UI scene and adds the damage, death and charge effects to the
 * scene. Every frame, OnUpdate calls the NewOnUpdate hook, checks contact with the player, copies
 * the physics body position into Position and advances cTimer. CollisionControl pushes the body
 * out of walls, floors and ceilings using thin probe rectangles at its edges. ActionDead drives
 * the defeat sequence on cTimer until the stage goal is triggered.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{ 
    /// <summary>
    /// Subclasses fill in behaviour through the virtual hooks: SetTexture, SetBody, Init,
    /// NewOnUpdate, ChangeAnimation and ActionDead.
    /// </summary>
    internal class BossBase:BodyActor2D
    {
        /// <summary>
        /// Starting hit points; the constructor also copies them into HP, so both hold the same
        /// value at spawn.
        /// </summary>
        protected readonly int BossMAXHP;
        protected int HP = 0;
        protected Point2D BodySize = new Point2D();

        /// <summary>
        /// Stays null until a subclass assigns it. OnUpdate skips it while null, but ActionDead
        /// reads it without a null check.
        /// </summary>
        protected TimeCounter cTimer;
        protected Common.Direction EnemyDirection;

        /// <summary>
        /// Gates CheckPlayerHit in OnUpdate, so a subclass can clear it to stop contact damage, for
        /// example during a defeat sequence.
        /// </summary>
        protected bool IsHitToPlayer = true;

        /// <summary>
        /// Both flags are reset at the start of every CollisionControl call and set again only when
        /// that call pushes the body back from a wall.
        /// </summary>
        protected bool TouchToRightWall;
        protected bool TouchToLeftWall;
        protected StaticSound SE_Damage;
        protected StaticSound SE_Shoot1;
        protected StaticSound SE_Shoot2;
        protected StaticSound SE_Shoot3;
        protected StaticSound SE_Dead;
        protected StaticSound SE_Charge;
        protected StaticSound SE_Charge2;
        protected StaticSound SE_Charge3;
        protected StaticSound SE_Pan;
        protected EffectActor Effect_Damage;
        protected EffectActor Effect_Dead;

        protected EffectActor ChargeR;
        protected EffectActor ChargeG;
        protected EffectActor ChargeB;
        protected EffectActor ChargeY;
        
        protected UI_Arrow YAJIR;
        protected RectF[][] animationsTextures;

        protected bool IsInvincible;
        /// <summary>
        /// Countdown between helper spawns in CanTakeOut; 0 means a spawn is allowed on the next
        /// call.
        /// </summary>
        protected int NejiTimer;
        protected int MAXNejiTimer=5;

        /// <summary>
        /// Only stores data and loads sounds here; the physics body and the effects need the scene,
        /// so they are created later in OnStart.
        /// </summary>
        public BossBase(Vector2D Pos,int MAXHP):base()
        {
            BossMAXHP = MAXHP;
            HP = MAXHP;
            // Registers the boss as an Enemy-type actor drawn at the player's drawing priority,
            // under the name "BOSS".
            SetInitData(Common.DrawingPriority.Player, Common.ActorType.Enemy, "BOSS");
            this.InitPosition = Pos;
            this.BodySize = new Point2D(42, 64);
            this.CanTake = false;
            this.IsFlying = false;
            this.SE_Damage = SoundManager.CreateStaticSound("se/Boss/BossDamaged.wav", 1, Option.MaxSEVolume, false);
            this.SE_Charge = SoundManager.CreateStaticSound("se/Boss/charge1.wav", 5, Option.MaxSEVolume, false);
            this.SE_Charge2 = SoundManager.CreateStaticSound("se/Boss/charge2.wav", 5, Option.MaxSEVolume, false);
            this.SE_Charge3 = SoundManager.CreateStaticSound("se/Boss/charge3.wav", 5, Option.MaxSEVolume, false);
            this.SE_Dead = SoundManager.CreateStaticSound("se/Boss/BossComplete.wav", 1, Option.MaxSEVolume, false);
            this.SE_Shoot1 = SoundManager.CreateStaticSound("se/Boss/Shoot1.wav", 50, Option.MaxSEVolume, false);
            this.SE_Shoot2 = SoundManager.CreateStaticSound("se/Boss/Shoot2.wav", 50, Option.MaxSEVolume, false);
            this.SE_Shoot3 = SoundManager.CreateStaticSound("se/Boss/Shoot3.wav", 50, Option.MaxSEVolume, false);
            this.SE_Pan = SoundManager.CreateStaticSound("se/Boss/pan.wav", 50, Option.MaxSEVolume, false);
        }
        /// <summary>
        /// The order matters: SetBody reads BodySize and InitPosition set in the constructor, and
        /// Init runs after the body exists, so a subclass Init can already use it.
        /// </summary>
        public override void OnStart()
        {
            this.SetTexture();
            this.SetBody();
            Init();
            // The arrow is given this boss as its first argument and is placed in the separate
            // stage UI scene rather than the entity scene.
            this.YAJIR = new UI_Arrow(this, null, true);
            
            var scene = (EntityStageScene)this.Scene;
            scene.ParentStageManager.GetStageUIScene().AddActor(this.YAJIR);
            this.YAJIR.IsEnable = true;
            // Each effect actor is added to the scene once here and then reused, so later calls
            // only play or stop it.
            this.Effect_Damage = new EffectActor("effect/Damage.efk");
            this.Effect_Damage.SetSize(new Vector2D(3, 3));
            this.Scene.AddActor(this.Effect_Damage);

            this.Effect_Dead = new EffectActor("effect/Boss_Death.efk");
            this.Effect_Dead.SetSize(new Vector2D(5, 5));
            this.Scene.AddActor(this.Effect_Dead);

            this.ChargeR = new EffectActor("effect/Charge_Red.efk");
            this.Scene.AddActor(this.ChargeR);
            this.ChargeG = new EffectActor("effect/Charge_Green.efk");
            this.Scene.AddActor(this.ChargeG);
            this.ChargeB = new EffectActor("effect/Charge_Blue.efk");
            this.Scene.AddActor(this.ChargeB);
            this.ChargeY = new EffectActor("effect/Charge_Yellow.efk");
            this.Scene.AddActor(this.ChargeY);
            this.ChargeR.SetSize(new Vector2D(4, 4));
            this.ChargeG.SetSize(new Vector2D(4, 4));
            this.ChargeB.SetSize(new Vector2D(4, 4));
            this.ChargeY.SetSize(new Vector2D(4, 4));

        }

        /// <summary>
        /// Stops a damage effect that may still be running, then builds a Neji_Mini at the player's
        /// current position.
        /// </summary>
        public override void EnterRoom()
        {
            base.EnterRoom();
            this.Effect_Damage.Stop();
            EntityStageScene scene = (EntityStageScene)this.Scene;
            var nejiMini = new Neji_Mini(scene.player.Position, scene, true);
        }
        protected virtual void Init() { }
        protected virtual void SetTexture() { }
        /// <summary>
        /// Builds a rectangle sized from BodySize at InitPosition. HitAttribute is set to the
        /// RigidObject collision bits, so the probes in CollisionControl only find rigid objects.
        /// </summary>
        protected virtual void SetBody()
        {
            Position = this.InitPosition;
            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle field = world.manager.CreateRectangle(BodySize.X, BodySize.Y, 2, (ushort)243);
            field.PosX = Position.X;
            field.PosY = Position.Y;
            field.IsHit = true;
            body = new Body(field, world);
            body.SetActor(this);
            this.HitAttribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Team.ALL, Team.ALL, body.GetShape().Group);

        }
        


        /// <summary>
        /// Each probe result is used only when exactly one side of a pair hits, right or left and
        /// floor or ceiling. When both sides of a pair hit, that axis is left uncorrected.
        /// </summary>
        public override void CollisionControl()
        {
            ObjectRectangle bodyShape = (ObjectRectangle)body.GetShape();

            #region 接地判定
            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;
            TouchToLeftWall = false;
            TouchToRightWall = false;
            #endregion

            #region　左右の処理			
            ObjectRectangle wallShape;
            ObjectRectangle rObject;
            CollisionObject[] colT;
            CollisionObject[] colR;
            CollisionObject[] colL;
            CollisionObject[] colN;
            float distance = 0.0f;
            Vector2D exPosition;
            Vector2D position = body.GetPosition();
            bool fixeFlag = false;

            #region 右と左の当り判定

            // With the default 42x64 body, the right probe sits at position plus (19, 0) with a
            // size of (4, 28), and the left probe at position minus 19 on X. Both are shorter than
            // the body, so they leave out the corner areas.
            colR = GetHitRectangleObjects(position + new Vector2D(BodySize.X / 2 - 2, 0), new Vector2D(4, BodySize.Y / 2 - 4), HitAttribute, body.GetShape());
            colL = GetHitRectangleObjects(position + new Vector2D(-BodySize.X / 2 + 2, 0), new Vector2D(4, BodySize.Y / 2 - 4), HitAttribute, body.GetShape());
            bool wallHitFlag = false;


            exPosition = position;

            if (colR.Length > 0 && colL.Length == 0)
            {
                foreach (var x in colR)
                {
                    if (x != null)
                    {
                        if (x.GetType() ==typeof(ObjectRectangle))
                        {
                            wallShape = (ObjectRectangle)x;
                            //壁座標＋（壁の大きさ分プレイヤー座標が引かれる）
                            distance = wallShape.PosX - position.X - (wallShape.Width / 2 + bodyShape.Width / 2);
                            // distance is the gap between the edges of the body and the wall, and
                            // it turns negative once they overlap. Example: wall PosX 80 and width
                            // 20, body X 50 and width 42, gives 80-50-(10+21) = -1. Because 50 >
                            // 49, exPosition.X becomes 48, moving the body one unit clear of the
                            // wall.
                            if (!OnFloor && exPosition.X > position.X + distance)
                            {
                                exPosition.X = position.X + distance - 1;
                                wallHitFlag = true;
                                TouchToRightWall = true;
                            }
                            FixRightLeftPosition = true;
                        }
                    }
                }
                if (wallHitFlag)
                {
                    position.X = exPosition.X;
                    body.SetPosition(position);
                    body.SetVelocityZero();
                }
            }
            else if (colR.Length == 0 && colL.Length > 0)
            {
                foreach (var x in colL)
                {
                    if (x != null)
                    {
                        if (x.GetType()==typeof(ObjectRectangle))
                        {
                            rObject = (ObjectRectangle)x;
                            // This mirrors the right-wall case. A negative distance means overlap,
                            // and the body is moved right by the overlap plus one unit.
                            distance = position.X- rObject.PosX  -(rObject.Width / 2 + bodyShape.Width / 2);

                        
                            if (!OnFloor && exPosition.X < position.X - distance)
                            {
                                    exPosition.X = position.X - distance + 1;
                                    wallHitFlag = true;
                                    TouchToLeftWall = true;
                                
                            }

                            FixRightLeftPosition = true;
                        }
                    }
                }
                if (wallHitFlag)
                {
                    position.X = exPosition.X;
                    body.SetPosition(position);
                    body.SetVelocityZero();
                }
            }
            #endregion
            #endregion

            #region 　床と天井

            // The floor probe is the strip at +Y and the ceiling probe the strip at -Y. For a
            // 42x64 body they are centred 31 units from the middle, with a size of (32, 2).
            colT = GetHitRectangleObjects(position + new Vector2D(0, BodySize.Y / 2 - 1), new Vector2D(BodySize.X-10, 2), HitAttribute,body.GetShape());
            colN = GetHitRectangleObjects(position + new Vector2D(0, -BodySize.Y / 2 + 1), new Vector2D(BodySize.X-10, 2), HitAttribute,body.GetShape());

            #region 床と天井の判定

            // exPosition restarts from the position after the wall correction, so the floor result
            // builds on any horizontal push already applied.
            exPosition = position;

            //床
            if (colN.Length == 0 && colT.Length > 0)
            {
                foreach (var x in colT)
                {
                    if (x != null)
                    {
                        if (x.GetType() == typeof(ObjectRectangle))
                        {
                            Collision2D.ObjectRectangle objectBlock = (Collision2D.ObjectRectangle)x;

                            // The same edge-gap rule as for walls, along Y. Example: block PosY
                            // 100 and height 20, body Y 60 and height 64, gives 100-60-(10+32) =
                            // -2, so the body is lifted by 2 onto the block.
                            distance = objectBlock.PosY - position.Y - (objectBlock.Height / 2 + bodyShape.Height / 2);
                            if (exPosition.Y > position.Y + distance)
                            {
                                exPosition.Y = position.Y + distance;
                                fixeFlag = true;
                            }
                            OnFloor = true;
                            // The floor's owning actor is reached through the shape's UserData as
                            // a Body. A moving floor adds its velocity to the boss position and
                            // ends the scan, so later floor pieces are ignored.
                            bool isMovingFloor = ((Body)x.UserData).GetActor().OnMovingFloor;
                            if (isMovingFloor)
                            {
                                OnMovingFloor = true;
                                exPosition += Expand.GetBodyActor2D(x).GetVelocityForMovingFloor();
                                fixeFlag = true;
                                break;
                            }
                            // A flying boss damages the floor's actor and returns at once, so no
                            // floor snap or velocity change happens in that frame.
                            if (IsFlying)
                            {
                                Expand.GetBodyActor2D(x).Damage();
                                return;
                            }
                            else
                            {
                                FixRightLeftPosition = true;
                            }
                        }
                    }
                }


                // Only the vertical velocity is zeroed, so the boss keeps its horizontal motion
                // while it stands on the floor.
                if (fixeFlag)
                {
                    position.X = exPosition.X;
                    position.Y = exPosition.Y;
                    body.SetPosition(new Vector2D(position.X, position.Y));
                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                }
            }
            //天井
            else if (colN.Length > 0 && colT.Length == 0)
            {
                FixRightLeftPosition = true;
                foreach (var x in colN)
                {
                    if (x != null)
                    {
                        if (x.GetType() == typeof(ObjectRectangle))
                        {
                            OnRoof = true;
                            Collision2D.ObjectRectangle objectBlock = (Collision2D.ObjectRectangle)x;

                            // Unlike the floor case, the ceiling pushes the body down by the
                            // overlap plus one unit and then zeroes both velocity components.
                            distance = position.Y - objectBlock.PosY - (objectBlock.Height / 2 + bodyShape.Height / 2);
                            if (exPosition.Y < position.Y - distance)
                            {
                                exPosition.Y = position.Y - distance + 1;
                                fixeFlag = true;
                            }
                        }
                    }
                }
                if (fixeFlag)
                {
                    position.Y = exPosition.Y;
                    body.SetPosition(position);
                    body.SetVelocityZero();
                }
            }

            #endregion

            #endregion



        }
        /// <summary>
        /// Looks a little ahead by probing a 5x5 area at Position plus the current velocity, and
        /// matches only the Player collision bits.
        /// </summary>
        public virtual void CheckPlayerHit()
        {
            ObjectAttribute hitAttribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup,
                                                               (ushort)Common.CollisionBits.Player,
                                                               Team.ALL, Team.ALL, body.GetShape().Group);
            CollisionObject[] cols;
            cols = GetHitRectangleObjects(this.Position + this.body.GetVelocity(), new Vector2D(5, 5), hitAttribute, body.GetShape());

            // Only the first non-null hit takes damage, with this boss passed as the source, so at
            // most one actor is hurt per call.
            foreach (var x in cols)
            {
                if (x != null)
                {
                    Expand.GetBodyActor2D(x).Damage(this);
                    break;
                }
            }

        }

        public virtual void NewOnUpdate() { 
            
        
        }

        /// <summary>
        /// Always returns false, so the boss itself is never taken. Outside time-attack mode, while
        /// the collected-item count is below 30, each call also works the spawn countdown.
        /// </summary>
        public override bool CanTakeOut()
        {
            EntityStageScene scene = (EntityStageScene)this.Scene;
            if (scene.ParentStageManager.TimeAttackMode)
            {
                return false;
            }
            // Trace with MAXNejiTimer 5: the first call spawns a Neji_Mini at the player and sets
            // the timer to 5, and the decrement below makes it 4. The next four calls count it
            // down to 0, and the sixth call spawns again, giving one spawn every five calls.
            if (scene.GetStageparams().CollectItems < 30&&NejiTimer==0)
            {
                NejiTimer = MAXNejiTimer;
                var nejiMini = new Neji_Mini(scene.player.Position, scene,true);
                this.Scene.AddActor(nejiMini);
            }
            if (NejiTimer > 0)
            {
                NejiTimer--;
            }

            return false;
        }
        public override BodyActor2D CatchActor() { return null; }
        /// <summary>
        /// Position is copied from the body after the hooks run, so NewOnUpdate and CheckPlayerHit
        /// see the previous frame's Position.
        /// </summary>
        public override void OnUpdate() {
            NewOnUpdate();
            if (IsHitToPlayer)
            {
                CheckPlayerHit();
            }
            this.Position = this.body.GetPosition();
            if (cTimer != null)
            {
                cTimer.Update();
            }
            var key = Keyborad.GetState(KeyCode.KeySpace);
        }
        protected virtual void ChangeAnimation() { }
        /// <summary>
        /// Requires cTimer to be set before the first call. The player is made invincible on every
        /// call for the whole sequence.
        /// </summary>
        protected virtual void ActionDead() {
            EntityStageScene es = (EntityStageScene)this.Scene;
            es.player.IsInvincible = true;
            // InitFlag makes this block run once: the body is frozen in place without gravity, and
            // the camera is handed to a temporary target actor at the boss position.
            if (this.cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
                this.DeadEffect = false;
                CameraTargetTimerActor nejiCam = new CameraTargetTimerActor(Position, 1000);
                es.AddActor(nejiCam);
                es.GetCamera().SetTarget(nejiCam);

            }
            // DeadEffect makes the death effect play once, the first time the timer state passes
            // 0.3.
            if (cTimer.GetCurrentState() > 0.3f && !DeadEffect)
            {
                DeadEffect = true;
                Effect_Dead.Play(Position);
            }

            // When the timer ends, the stage goal is triggered and cTimer is replaced by a new
            // 10*1000 counter, so later calls run against that fresh counter.
            if (cTimer.TerminalCount())
            {
                es = (EntityStageScene)this.Scene;
                es.ParentStageManager.StageGoal();
                this.cTimer = new TimeCounter(10 * 1000);
            }
        }
        /// <summary>
        /// Set to false when the defeat sequence starts and to true once the death effect has
        /// played.
        /// </summary>
        private bool DeadEffect;
    }
}
