/*
 * Walking enemy doll that the player can carry, throw or step on, and that explodes when defeated.
 * OnUpdate first handles a pending VanishFlag by spawning a defeat actor and a large explosion.
 * Otherwise it either pins the doll above a carrying player, or applies gravity, resolves walls
 * and floors in CollisionControl and walks in EnemyMove. Then come the sensor, player and enemy
 * hit checks, the sprite frame, a Position sync and removal once off the map. Most defeats only
 * set VanishFlag, so the explosion appears on the next update. Catching the doll swaps it for a
 * Bomb handed to its generator.
 */
using System;
using umw;
using Collision2D;

namespace FENNOVEL
{
    internal class ShanghaiDoll : BodyActor2D
    {
        private Common.Direction EnemyDirect;

        private bool TouchToRightWall;
        private bool TouchToLeftWall;
        private bool VanishFlag;
        /// <summary>
        /// When true, the doll turns at ledges instead of walking off them.
        /// </summary>
        private readonly bool StopByCliff;
        private EffectActor VanishEffect;
        private StaticSound vanishSE;
        /// <summary>
        /// Passed to the Bomb that is created when the doll is caught.
        /// </summary>
        private int BombCount;
        /// <summary>
        /// Generator that is told, through ChildOverride, to track the bomb that replaces this
        /// doll.
        /// </summary>
        private ShanghaiDollGenerator Parent;
        private ExplosionBig exp;
        public ShanghaiDoll(Vector2D InitPos, int BombCount, ShanghaiDollGenerator Parent, bool stopByCliff = false)
        {
            StopByCliff = stopByCliff;
            this.Parent = Parent;
            this.BombCount = BombCount;
            InitPosition = InitPos;
            Position = InitPosition;
            actorType = Common.ActorType.Enemy;
            CanTake = true;
            IsFlying = false;
            EnemyDirect = Common.Direction.Left;
            ActorName = "EnemyKedama1";
            Texture = GraphicsManager.CreateTexture("gfx/enemy/ShanghaiDoll/doll42.dds");
            DrawingPriority =(int)Common.DrawingPriority.Enemy;
            // Built once at the initial position. OnUpdate moves it to the doll's current position
            // before adding it to the scene.
            exp = new ExplosionBig(Position);
            VanishEffect = new EffectActor("effect/BreakUnit.efk");
            vanishSE = SoundManager.CreateStaticSound("se/enemy/EnemyVanish.wav", 10, Option.MaxSEVolume);

            Bomb b = new Bomb(new Vector2D(),0);
        }

        /// <summary>
        /// 実行時に実行される関数.bodyの定義などはここに.
        /// </summary>
        public override void OnStart()
        {
            Position = InitPosition;
            world = GetScene().GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(42, 42, 2, 243);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;//当たり判定を行うなら必須
            body = new Body(rect, world);
            body.SetActor(this);
            // The wall and floor probes in CollisionControl use this attribute, so only
            // RigidObject-group shapes count as terrain.
            HitAttribute =
            new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Team.NULL, Team.NULL, body.GetShape().Group);
            Scene.AddActor(VanishEffect);
            ChangeAnimation();
        }

        /// <summary>
        /// The doll never survives a room change: both entering and leaving a room remove it.
        /// </summary>
        public override void EnterRoom()
        {
            BeVanished();
        }

        public override void ExitRoom()
        {
            BeVanished();
        }

        /// <summary>
        /// フレームごとに実行される関数.
        /// </summary>
        public override void OnUpdate()
        {
            // VanishFlag is set by the hit checks, CollisionControl and Damage. Acting on it here,
            // before any movement, defers the explosion to the update after its cause.
            if (VanishFlag)
            {
                ShanghaiDoll_yarare yarare = new ShanghaiDoll_yarare(Position, EnemyDirect);
                Scene.AddActor(yarare);
                exp.Position = Position;
                Scene.AddActor(exp);
                BeVanished();
                return;
            }
            // While the doll is carried, gravity is off and the body is locked 64 pixels above the
            // player. Collision and walking are skipped, and IsFlying is cleared so the doll is
            // not treated as thrown while held.
            if (IsTaking)
            {
                body.EnableGravityEffect(false);
                Vector2D playerPos = GetScene().player.Position;
                body.SetPosition(playerPos + new Vector2D(0, -64));
                IsFlying = false;
            }
            else
            {
                if (IsFlying)
                {
                    body.EnableGravityEffect(false);
                }
                else
                {
                    body.EnableGravityEffect(true);
                }
                CollisionControl();
                EnemyMove();
            }

            CheckHitSensor();
            CheckPlayerHit();
            CheckHitAnotherEnemy();
            ChangeAnimation();

            if ((Position - body.GetPosition()).Length() > 1)
            {
                Position = body.GetPosition();
            }

            // Map size is the tile count times 64. The doll is removed once its centre is more
            // than 64 pixels beyond any map edge; for example, X above 1344 on a map 20 tiles
            // wide.
            Vector2D MapSize = GetScene().GetMapSizeCount() * 64;
            if (Position.X > MapSize.X + 64 || Position.X < -64 ||
                Position.Y > MapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
            }

            SetPositionToInt();
           
        }
        /// <summary>
        /// Uses the position the body will reach next (Position plus velocity) and a box the size
        /// of the body. Only a thrown doll triggers a sensor: it calls SensorTouch on the first one
        /// found and marks itself for explosion.
        /// </summary>
        public void CheckHitSensor()
        {

            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Sensor, Team.NULL, Team.NULL, body.GetShape().Group);
            CollisionObject[] OtherCol = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), attribute, body.GetShape());
            foreach (var obj in OtherCol)
            {
                if (obj != null)
                {
                    if (IsFlying)//投げてる時だけ処理を行う
                    {
                        Expand.GetBodyActor2D(obj).SensorTouch(this);
                        VanishFlag = true;
                        break;
                    }
                }
            }
            
        }

        /// <summary>
        /// A carried or thrown doll damages the first enemy it overlaps at its next position and
        /// then marks itself for explosion. A walking doll leaves other enemies unharmed here.
        /// </summary>
        public void CheckHitAnotherEnemy()
        {

            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Enemy, Team.NULL, Team.NULL, body.GetShape().Group);
            CollisionObject[] OtherCol = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(42, 42), attribute, body.GetShape());
            foreach (var obj in OtherCol)
            {
                if (obj != null)
                {
                    if (IsFlying || IsTaking)//持ってる or 投げてる時だけ処理を行う
                    {
                        Expand.GetBodyActor2D(obj).Damage();
                        VanishFlag = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The 5x5 probe at the doll's centre means the player is hurt only on deep overlap, and
        /// only the first player object found is damaged. This check runs whether the doll is
        /// walking, carried or thrown.
        /// </summary>
        public void CheckPlayerHit()
        {

            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.NULL, Team.NULL, body.GetShape().Group);
            CollisionObject[] OtherCol = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5, 5), attribute, body.GetShape());
            foreach (var obj in OtherCol)
            {
                if (obj != null)
                {
                    Expand.GetBodyActor2D(obj).Damage(this);
                    break;
                }
            }

        }
        /// <summary>
        /// Resolves the doll against RigidObject terrain in two passes. A horizontal pass with thin
        /// side probes pushes it out of walls. A vertical pass with strips above and below then
        /// snaps it onto floors or under ceilings. The contact flags are cleared first and rebuilt
        /// here for EnemyMove. A thrown doll that meets terrain damages the terrain's actor or
        /// vanishes instead of being pushed.
        /// </summary>
        public override void CollisionControl()
        {
            ObjectRectangle rec = (ObjectRectangle)body.GetShape();
            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;

            TouchToLeftWall = false;
            TouchToRightWall = false;

            Vector2D Original = body.GetPosition();
            Vector2D CheckPos = Original;
            var Right = GetHitRectangleObjects(Original + new Vector2D( 19,0), new Vector2D(4, 20), HitAttribute, body.GetShape());
                        var Left = GetHitRectangleObjects(Original + new Vector2D(-19,0), new Vector2D(4, 20), HitAttribute, body.GetShape());
                        var Down = GetHitRectangleObjects(Original + new Vector2D(0,19), new Vector2D(24, 4), HitAttribute, body.GetShape());
                        var Up = GetHitRectangleObjects(Original +new Vector2D(0, -20), new Vector2D(24, 2), HitAttribute, body.GetShape());

                        bool MoveFlag = false;
                        CheckPos = Original;
                        // Blocked on all four sides means the doll is crushed, so it is marked for
                        // explosion.
                        if(Up.Length > 0 && Down.Length > 0 && Right.Length > 0 && Left.Length > 0)
                        {
                            VanishFlag = true;
                            return;
                        }
                        if (Right.Length > 0 && Left.Length == 0)
                        {
                            foreach (var RightObj in Right)
                            {
                                if (RightObj != null)
                                {
                                    if (RightObj.GetType() == typeof(ObjectRectangle))
                                    {
      
                                        ObjectRectangle Object = (ObjectRectangle)RightObj;
                                        // This is the gap between the facing edges, negative when
                                        // they overlap. Example: a wall at X 200 that is 64 wide
                                        // and a doll of width 42 at X 150 give 200-150-(32+21) =
                                        // -3, so CheckPos.X becomes 146, 1 pixel clear of the
                                        // wall.
                                        float FixPosXDif = Object.PosX - Original.X - (Object.Width / 2.0f + rec.Width / 2.0f);

                                        // OnFloor is still false here, since it was cleared above
                                        // and is set only in the vertical pass, so this test
                                        // reduces to the position comparison.
                                        if (!OnFloor && CheckPos.X > Original.X + FixPosXDif)
                                        {
                                            CheckPos.X = Original.X + FixPosXDif - 1;
                                            MoveFlag = true;

                                            TouchToRightWall = true;
                                        }
                                        FixRightLeftPosition = true;
                                    }
                                }
                            }
                            // A thrown doll that reaches a wall is destroyed rather than pushed
                            // back.
                            if (IsFlying)//投げてる時
                            {
                                VanishFlag = true;
                                return;
                            }
                            if (MoveFlag)
                            {
                                Original.X = CheckPos.X;
                                body.SetPosition(Original);
                                // Only horizontal speed is cleared, so falling continues along the
                                // wall.
                                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));
                                
                            }

                        }
                        else if (Right.Length == 0 && Left.Length > 0)
                        {
                            foreach (var LeftObj in Left)
                            {
                                if (LeftObj != null)
                                {
                                    if (LeftObj.GetType() == typeof(ObjectRectangle))
                                    {
                                        ObjectRectangle Object = (ObjectRectangle)LeftObj;
                                        // Mirror of the right-wall case: the gap is measured from
                                        // the wall's right edge, and the doll ends 1 pixel to the
                                        // wall's right.
                                        float FixPosXDif = Original.X - Object.PosX - (Object.Width / 2.0f + rec.Width / 2.0f);

                                        if (!OnFloor && CheckPos.X < Original.X - FixPosXDif)
                                        {
                                            CheckPos.X =Original.X  - FixPosXDif + 1;
                                            MoveFlag = true;
                                            TouchToLeftWall = true;
                                        }
                                        FixRightLeftPosition = true;
                                    }
                                }
                            }
                            if (IsFlying)//投げてる時
                            {
                            VanishFlag = true;
                            return;
                            }
                            if (MoveFlag)
                            {
                                Original.X = CheckPos.X;
                                body.SetPosition(Original);
                                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));
                                
                            }
                        }
                        else if (Right.Length > 0 && Left.Length > 0)
                        {
                            // Between two walls no push is applied; only a thrown doll reacts, by
                            // vanishing.
                            if (IsFlying)//投げてる時
                            {
                            VanishFlag = true;
                            return;
                            }
                        }


                        // The names are reused for the vertical pass: Right now holds hits in a
                        // 24x2 strip just below the body, and Left holds hits in one just above
                        // it.
                        Right = GetHitRectangleObjects(Original + new Vector2D(0, 20), new Vector2D(24, 2), HitAttribute, body.GetShape());
                        Left = GetHitRectangleObjects(Original + new Vector2D(0, -20), new Vector2D(24, 2), HitAttribute, body.GetShape());
                        MoveFlag = false;
                        CheckPos = Original;
                        if (Left.Length == 0 && Right.Length > 0)
                        {
                            foreach (var RightObj in Right)
                            {
                                if (RightObj != null)
                                {
                                    if (RightObj.GetType() == typeof(ObjectRectangle))
                                    {
                                        ObjectRectangle Object = (ObjectRectangle)RightObj;
                                        // Floor snap example: with a 64-tall tile centred at Y
                                        // 300, a doll at Y 255 gives 300-255-(32+21) = -8, so the
                                        // doll is lifted to 247 and rests exactly on top of the
                                        // tile.
                                        float FixPosXDif = Object.PosY - Original.Y - (Object.Height / 2.0f + rec.Height / 2.0f);
                                        if(CheckPos.Y > Original.Y + FixPosXDif)
                                        {
                                            CheckPos.Y = Original.Y + FixPosXDif ;
                                            MoveFlag = true;
                                        }
                                        OnFloor = true;
                                        
                                        // On a moving floor, the floor's per-frame velocity is
                                        // added to the target position so the doll rides along.
                                        // The loop stops there, so no landing damage is dealt to a
                                        // moving floor.
                                        bool OnMoving = ((Body)RightObj.UserData).GetActor().OnMovingFloor;
                                        if (OnMoving)
                                        {
                                            OnMovingFloor = true;
                                            CheckPos += Expand.GetBodyActor2D(RightObj).GetVelocityForMovingFloor();
                                            MoveFlag = true;
                                            break;
                                        }
                                        // A thrown doll that lands on a floor damages the object
                                        // below and explodes.
                                        if (IsFlying)
                                        {
                                            Expand.GetBodyActor2D(RightObj).Damage();
                                            VanishFlag = true;
                                            return;
                                        }
                                        FixRightLeftPosition = true;
                                    }
                                }
                            }
                            if (MoveFlag)
                            {
                                Original.X = CheckPos.X;
                                Original.Y = CheckPos.Y;
                                body.SetPosition(new Vector2D(Original.X,Original.Y));
                                // Vertical speed is zeroed on landing while walking speed is kept.
                                body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                            }
                        }
                        else if (Left.Length > 0 && Right.Length == 0)
                        {
                            // Touching a ceiling ends the thrown state before the loop runs. The
                            // doll is then pushed down to 1 pixel below the ceiling and all its
                            // motion stops.
                            FixRightLeftPosition = true;
                            IsFlying = false;//地面に当たったのでもう投げるモーションは無し.
                            foreach (var LeftObj in Left)
                            {
                                if (LeftObj != null)
                                {
                                    if (LeftObj.GetType() == typeof(ObjectRectangle))
                                    {
                                        ObjectRectangle Object = (ObjectRectangle)LeftObj;
                                        float FixPosXDif = Original.Y - Object.PosY - (Object.Height / 2.0f + rec.Height / 2.0f);
                                        if (CheckPos.Y < Original.Y - FixPosXDif)
                                        {
                                            CheckPos.Y = Original.Y - FixPosXDif + 1;
                                            MoveFlag = true;
                                        }
                                        if (IsFlying)
                                        {
                                            Expand.GetBodyActor2D(LeftObj).Damage();
                                            VanishFlag = true;
                                            return;
                                        }
                                        
                                    }
                                }
                            }
                            if (MoveFlag)
                            {
                                Original.Y= CheckPos.Y;
                                body.SetPosition(Original);
                                
                                body.SetVelocityZero();
                            }
                        }
                        
                        else if (Right.Length > 0 && Left.Length > 0)
                        {
                            // With floor and ceiling both touched, the doll is snapped onto the
                            // floor as in the floor-only case, but all velocity is cleared and
                            // moving floors are not followed.
                            foreach (var RightObj in Right)
                            {
                                if (RightObj != null)
                                {
                                    if (RightObj.GetType() == typeof(ObjectRectangle))
                                    {
                                        
                                        ObjectRectangle Object = (ObjectRectangle)RightObj;
                                        float FixPosXDif = Object.PosY - Original.Y - (Object.Height / 2.0f + rec.Height / 2.0f);
                                        if (CheckPos.Y > Original.Y + FixPosXDif)
                                        {
                                            CheckPos.Y = Original.Y + FixPosXDif ;
                                            MoveFlag = true;
                                        }
                                        OnFloor = true;
                                        if (IsFlying)
                                        {
                                            Expand.GetBodyActor2D(RightObj).Damage();
                                            VanishFlag = true;
                                                return;
                                        }
                                    }
                                    FixRightLeftPosition = true;
                                }
                            }
                            if (MoveFlag)
                            {
                                Original.Y = CheckPos.Y;
                                body.SetPosition(Original);
                                body.SetVelocityZero();
                            }
                        }


        }
        //ShanghaiDollでキャッチすると爆弾が出てきて、爆弾から取る処理をする
        public override BodyActor2D CatchActor()
        {
            
            // Catching replaces the doll. A Bomb carrying BombCount is spawned at the doll's
            // position, the generator is pointed at the bomb and a defeat actor is added. The
            // bomb's own CatchActor result is returned, so the catcher ends up holding the bomb.
            VanishFlag = true;
            Bomb bomb = new Bomb( Position, BombCount);
            Scene.AddActor(bomb);//シャンハイドールの後ろで爆弾を作り出す
            Parent.ChildOverride(bomb);//オーバーライド
            ShanghaiDoll_yarare yarare = new ShanghaiDoll_yarare(Position, EnemyDirect);
            Scene.AddActor(yarare);
            BeVanished();
            return bomb.CatchActor();
        }

        /// <summary>
        /// Returns true when another enemy lies 5 pixels to the given side of the doll's next
        /// position; returns false while the doll is thrown.
        /// </summary>
        public bool CheckHitAnotherEnemyFromSide(bool Right)
        {
            if (IsFlying)
            {
                return false;
            }
            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Enemy, Team.NULL, Team.NULL, body.GetShape().Group);
            Vector2D Pos = new Vector2D(5,0);
            if (!Right)
            {
                Pos.X = -Pos.X;
            }

            CollisionObject[] OtherCol = GetHitRectangleObjects(Position + body.GetVelocity() + Pos, new Vector2D(42, 42), attribute, body.GetShape());
            if (OtherCol.Length > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Ledge test: looks for ground 18 pixels ahead in the facing direction and 31 pixels below
        /// the centre, past the doll's 21-pixel half-height. An empty box means there is a drop
        /// ahead.
        /// </summary>
        public bool CheckHallToMyWay()
        {
            ObjectAttribute attribute =
                new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Team.NULL,
                    Team.NULL, body.GetShape().Group);
            Vector2D Pos = new Vector2D(18, 31);
            if (EnemyDirect == Common.Direction.Left)
            {
                Pos.X = -Pos.X;
            }
            CollisionObject[] OtherCol = GetHitRectangleObjects(Position + body.GetVelocity() + Pos,
                new Vector2D(30, 20), attribute, body.GetShape());
            if (OtherCol.Length == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Flips the facing and clears horizontal speed, so the doll re-accelerates from rest the
        /// other way.
        /// </summary>
        public void Turn()
        {
            if (EnemyDirect == Common.Direction.Right)
            {
                EnemyDirect = Common.Direction.Left;
                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));
            }
            else
            {
                EnemyDirect = Common.Direction.Right;
                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));
            }
        }

        public void EnemyMove()
        {
            bool AnotherLeft = CheckHitAnotherEnemyFromSide(false);
            bool AnotherRight = CheckHitAnotherEnemyFromSide(true);
            // Turning happens only if at least one side is free. When walls or enemies block both
            // sides, the doll keeps its facing rather than flipping on every frame.
            if (!TouchToLeftWall && !AnotherLeft || !TouchToRightWall && !AnotherRight)
            {
                if (EnemyDirect == Common.Direction.Left)
                {
                    if (TouchToLeftWall || AnotherLeft)
                    {
                        Turn();
                    }
                }
                else if (EnemyDirect == Common.Direction.Right)
                {
                    if (TouchToRightWall || AnotherRight)
                    {
                        Turn();
                    }
                }
            }

            

            bool CheckHall = CheckHallToMyWay();
            if (CheckHall && OnFloor && StopByCliff)
            {
                Turn();
            }
            // Walking speed rises by 0.25 per frame up to a cap of 1 pixel per frame, so from rest
            // it reaches the cap after 4 frames.
            if (!IsFlying)//自分が投げられていない時だけ
            {
                if (EnemyDirect == Common.Direction.Left)
                {
                    Vector2D Vel = body.GetVelocity() + new Vector2D(-0.25f, 0);
                    if (Vel.X < -1.0f)
                    {
                        Vel.X = -1.0f;
                    }
                    body.SetVelocity(Vel);
                }
                else
                {
                    Vector2D Vel = body.GetVelocity() + new Vector2D(0.25f, 0);
                    if (Vel.X > 1.0f)
                    {
                        Vel.X = 1.0f;
                    }
                    body.SetVelocity(Vel);
                }
            }
            
        }

        public void ChangeAnimation()
        {
            // Ten updates per frame over a cycle of four, with index 3 mapped to 1, gives the
            // sequence 0,1,2,1; for example, Time 35 gives index 3, shown as frame 1. Row 0 of the
            // 42x42 sheet is used when facing left and row 1 when facing right.
            int AnimeIndex = (Time / 10) % 4;
            if(AnimeIndex == 3)
            {
                AnimeIndex = 1;
            }
            if(EnemyDirect == Common.Direction.Left)
            {
                Src = Common.CutTexture(AnimeIndex, 0,42,42);
            }
            else
            {
                Src = Common.CutTexture(AnimeIndex, 1, 42, 42);
            }
        }
        /// <summary>
        /// Launches the doll as a projectile: it appears 42 pixels in front of and 10 above the
        /// player and moves at 7 pixels per frame, with gravity off while IsFlying is set. If the
        /// player faces neither way, position and speed are left unchanged. The method always
        /// returns true.
        /// </summary>
        public override bool Throw()
        {
            
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;

            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)//プレイヤー右向いてる場合
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(42, -10));
                body.SetVelocity(new Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)//プレイヤー左向いてる場合
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(-42, -10));
                body.SetVelocity(new Vector2D(-7, 0));
            }

            return true;
        }
        /// <summary>
        /// Stepping on the doll drives it straight down from 32 pixels below the player at 7 pixels
        /// per frame as a projectile, so a floor hit damages the object below and explodes the
        /// doll.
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
        /// Only marks the doll; the defeat actor and the explosion are spawned on its next update.
        /// </summary>
        public override void Damage()
        {
            VanishFlag = true;
        }

    }
}
