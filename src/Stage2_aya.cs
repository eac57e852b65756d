/*
 * Boss enemy driven by a per-update state machine: NewOnUpdate runs the handler for CurrentState,
 * then picks the sprite for that state. Handlers change state by assigning CurrentState and
 * replacing cTimer; most do one-time setup on a fresh counter's first update and act when it
 * terminates. The normal loop is Wait, repeated Homing dashes and occasional ring-bullet bursts,
 * which grow denser as HP falls. At HP 1 a Gensou sequence crosses the map twelve times dropping
 * leaf bullets, returns to the centre, then fires bursts before repeating. Damage, ignored while
 * invincible, interrupts with knockback and clears the ring bullets.
 */
using umw;
using System;
using System.Collections.Generic;
using Collision2D;

namespace FENNOVEL
{
    class Stage2_aya : BossBase
    {

        /// <summary>
        /// CurrentState selects both the handler run in NewOnUpdate and the sprite logic in
        /// ChangeAnimation.
        /// </summary>
        enum ActionState
        {
            Wait,
            Homing,
            Damage,
            GensouReady,
            GensouAttack,
            GensouBack,
            Dead,
            BulletSpread,
        }

        /// <summary>
        /// Indexes animationsTextures; SetTexture sizes that array from this enum's member count,
        /// so a new member grows the array without further changes.
        /// </summary>
        enum animations
        {
            StandLeft,
            StandRight,
            FlyingRight,
            FlyingLeft,
            DamageRight,
            DamageLeft,
            AttackReadyRight,
            AttackReadyLeft,
            AttackRight,
            AttackLeft,
        }

        /// <summary>
        /// rnd only picks the near-death homing distance; every other random choice uses
        /// Common.random.
        /// </summary>
        private System.Random rnd;

        /// <summary>
        /// Map extent set in Init from the cell count times 64; the Gensou targets sit 200 beyond
        /// its left or right edge and at fractions of its height.
        /// </summary>
        private Vector2D MapSize;

        private ActionState CurrentState;
        private ActionState Stack;


        //移動のときに使う
        private Vector2D CenterPosition;

        /// <summary>
        /// Holds bullets made by SpreadBullet and PondeRing so Damage can erase the live ones; leaf
        /// bullets from SpreadKonoha are never added and survive a hit.
        /// </summary>
        List<Bullet> BulletList;
        Player player;

        StaticSound SE_Bullet;

        /// <summary>
        /// Knockback velocity fixed at the start of the Damage state and decayed each update; its X
        /// sign also chooses the right or left hurt frame in Damage and Dead.
        /// </summary>
        Vector2D AvoidPlayerVelocity;

        /// <summary>
        /// HomingTarget is the dash destination; HomingDistance is the distance to it when the dash
        /// began and scales the speed curve in Homing.
        /// </summary>
        Vector2D HomingTarget;
        float HomingDistance;
        /// <summary>
        /// Bursts left in the HP 1 cycle: ActionGensoBack sets it to 4, each HP 1 burst decrements
        /// it, and the burst that finds it at 0 leads to GensouReady.
        /// </summary>
        int N;
        /// <summary>
        /// Set on the first update a dash gets within 128 of its target, so the hover anchor is
        /// taken once per dash.
        /// </summary>
        bool IsArrived;
        Vector2D GensoTarget;
        /// <summary>
        /// Crossings left in the Gensou attack; ActionGensouReady sets it to 12 and each arrival in
        /// ActionGensoAttack decrements it.
        /// </summary>
        int GensoCount;

        public Stage2_aya(Vector2D Pos) : base(Pos, 4)
        {
            rnd = new System.Random();
            // Hover anchor starts at the spawn point; EnterRoom later resets it to InitPosition.
            CenterPosition = Pos;
            MAXNejiTimer = 4;

            SE_Bullet = umw.SoundManager.CreateStaticSound("se/enemy/Bullet.wav",60,Option.MaxSEVolume,false);
        }

        protected override void SetTexture()
        {
            Texture = umw.GraphicsManager.CreateTexture("gfx/char/aya/aya.dds");
            animationsTextures = new RectF[Enum.GetValues(typeof(animations)).Length][];

            animationsTextures[(int)animations.StandRight] = new RectF[]
            {
                Common.CutTexture(0,1,42,64),
                Common.CutTexture(1,1,42,64),
                Common.CutTexture(2,1,42,64),
            };
            animationsTextures[(int)animations.StandLeft] = new RectF[]
            {
                Common.CutTexture(0,0,42,64),
                Common.CutTexture(1,0,42,64),
                Common.CutTexture(2,0,42,64),
            };
            animationsTextures[(int)animations.DamageRight] = new RectF[]
            {
                Common.CutTexture(4,1,42,64),
            };
            animationsTextures[(int)animations.DamageLeft] = new RectF[]
            {
                Common.CutTexture(4,0,42,64),
            };
            // Standing and hurt frames are 42×64 cells from CutTexture, while the flying frames
            // are explicit 64×42 rectangles, so the sprite is wider than tall while dashing.
            animationsTextures[(int)animations.FlyingRight] = new RectF[]
            {
                new RectF(0,170,64,42),
                new RectF(64,170,64,42),
            };
            animationsTextures[(int)animations.FlyingLeft] = new RectF[]
            {
                new RectF(0,128,64,42),
                new RectF(64,128,64,42),
            };
            animationsTextures[(int)animations.AttackReadyLeft] = new RectF[]
            {
                Common.CutTexture(3,2,64,64),
            };
            animationsTextures[(int)animations.AttackReadyRight] = new RectF[]
            {
                Common.CutTexture(4,3,64,64),
            };
            animationsTextures[(int)animations.AttackLeft] = new RectF[]
            {
                Common.CutTexture(4,2,64,64),
            };
            animationsTextures[(int)animations.AttackRight] = new RectF[]
            {
                Common.CutTexture(3,3,64,64),
            };

            Src = animationsTextures[(int)animations.StandLeft][0];

        }

        /// <summary>
        /// Resets the fight each time the room is entered: full HP, a 3000 Wait, gravity off so
        /// motion comes only from SetPosition, velocities and impulses, an empty bullet list and N
        /// at 0.
        /// </summary>
        public override void EnterRoom()
        {
            EnemyDirection = Common.Direction.Left;
            HP = BossMAXHP;
            CurrentState = ActionState.Wait;
            IsFlying = false;
            cTimer = new TimeCounter(3000);
            IsInvincible = false;
            player = ((EntityStageScene)Scene).player;
            // Starts offset by (0, −5) from InitPosition with zero velocity, and Position is read
            // back so the sprite matches the body before the first update.
            body.SetPosition(InitPosition - new Vector2D(0, 5));
            body.SetVelocityZero();
            N = 0;

            Position = body.GetPosition();
            CenterPosition = InitPosition;
            
            body.EnableGravityEffect(false);
            IsHitToPlayer = true;
            BulletList = new List<Bullet>();
        }

        protected override void Init()
        {
            // Runs before the Gensou states need MapSize, which they use for every off-map target.
            MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
        }

        /// <summary>
        /// Only affects drawing: from the current state, the body's velocity and the player's side
        /// it sets Src, Angle, EnemyDirection and alpha, and it runs after the state handler each
        /// update.
        /// </summary>
        protected override void ChangeAnimation()
        {
            switch (CurrentState)
            {
                case ActionState.Wait:
                    Color.A = 1.0f;
                    float ang;
                    if (IsFlying)
                    {
                        // Heading in degrees is folded so a value above 180 becomes 360 minus it;
                        // under 90 means right-facing with tilt ang, otherwise left-facing with
                        // tilt ang − 180. E.g. 300° folds to 60°, right, tilt 60; 150° gives left,
                        // tilt −30.
                        ang = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()));
                        if (ang > 180.0f)
                        {
                            ang = -(ang - 360.0f);
                        }
                        if (Expand.abs(ang) < (90.0f))
                        {
                            //右向き
                            EnemyDirection = Common.Direction.Right;
                            Angle = ang;
                        }
                        else
                        {
                            EnemyDirection = Common.Direction.Left;
                            Angle = ang - 90.0f - 90.0f;
                        }

                        // Flying has two frames that change every 10 updates (Time / 10 % 2);
                        // standing frames below cycle through three (Time / 10 % 3).
                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingRight][Time / 10 % 2];
                                break;
                            case Common.Direction.Left:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingLeft][Time / 10 % 2];
                                break;
                        }
                    }
                    else
                    {
                        Angle = 0;
                        EnemyDirection = Common.Direction.Left;
                        // When not flying the boss faces the player, defaulting to left when their
                        // X positions are equal.
                        if (player.Position.X > Position.X)
                        {
                            EnemyDirection = Common.Direction.Right;
                        }
                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                                break;
                            case Common.Direction.Left:
                                Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];
                                break;
                        }
                    }

                    break;

                case ActionState.Homing:
                    Color.A = 1.0f;
                    float ang2;
                    if (IsFlying)
                    {
                        ang2 = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()));
                        if (ang2 > 180)
                        {
                            ang2 = -(ang2 - 360.0f);
                        }
                        if (Expand.abs(ang2) < (90.0f))
                        {
                            //右向き
                            EnemyDirection = Common.Direction.Right;
                            Angle = ang2;
                        }
                        else
                        {
                            EnemyDirection = Common.Direction.Left;
                            Angle = ang2 - 90.0f - 90.0f;

                        }

                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingRight][Time / 10 % 2];
                                break;
                            case Common.Direction.Left:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingLeft][Time / 10 % 2];
                                break;
                        }
                    }
                    else
                    {
                        //停止した場合は、プレイヤーの方向へ体を向ける
                        Angle = 0;
                        EnemyDirection = Common.Direction.Left;
                        if (player.Position.X > Position.X)
                        {
                            EnemyDirection = Common.Direction.Right;
                        }
                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                                break;
                            case Common.Direction.Left:
                                Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];
                                break;
                        }
                    }

                    break;

                case ActionState.Damage:
                    Angle = 0;
                    // Blinks between half and full opacity every 10 updates while hurt.
                    if ((Time / 10) % 2 == 0)
                    {
                        Color.A = 0.5f;
                    }
                    else
                    {
                        Color.A = 1;
                    }

                    // Faces the knockback direction: positive X shows the right-facing hurt frame.
                    if (AvoidPlayerVelocity.X > 0)
                    {
                        Src = animationsTextures[(int)animations.DamageRight][0];
                    }
                    else
                    {
                        Src = animationsTextures[(int)animations.DamageLeft][0];
                    }
                    
                    break;

                case ActionState.GensouReady:

                    // While the charge counter runs the boss stands facing the player; once it
                    // ends the boss is being pushed toward GensoTarget and takes the velocity
                    // pose.
                    if (!cTimer.TerminalCount())
                    {
                        Angle = 0;
                        EnemyDirection = Common.Direction.Left;
                        if (player.Position.X > Position.X)
                        {
                            EnemyDirection = Common.Direction.Right;
                        }
                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                                break;
                            case Common.Direction.Left:
                                Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];
                                break;
                        }

                    }
                    else
                    {
                        Color.A = 1.0f;

                        ang = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()));
                        if (ang > 180.0f)
                        {
                            ang = -(ang - 360.0f);
                        }
                        if (Expand.abs(ang) < 90.0f)
                        {
                            //右向き
                            EnemyDirection = Common.Direction.Right;
                            Angle = ang;
                        }
                        else
                        {
                            EnemyDirection = Common.Direction.Left;
                            Angle = ang - 90.0f - 90.0f;
                        }

                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingRight][Time / 10 % 2];
                                break;
                            case Common.Direction.Left:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingLeft][Time / 10 % 2];
                                break;
                        }
                    }

                    break;

                case ActionState.GensouBack:
                    // Speed above 1 counts as still travelling back; anything slower is treated as
                    // parked and faces the player.
                    if (body.GetVelocity().Length() > 1.0f)
                    {
                        Color.A = 1.0f;

                        ang = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()));
                        if (ang > 180.0f)
                        {
                            ang = -(ang - 360.0f);
                        }
                        if (Expand.abs(ang) < 90.0f)
                        {
                            //右向き
                            EnemyDirection = Common.Direction.Right;
                            Angle = ang;
                        }
                        else
                        {
                            EnemyDirection = Common.Direction.Left;
                            Angle = ang - 90.0f - 90.0f;
                        }

                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingRight][Time / 10 % 2];
                                break;
                            case Common.Direction.Left:
                                //フライングする
                                Src = animationsTextures[(int)animations.FlyingLeft][Time / 10 % 2];
                                break;
                        }
                    }
                    else
                    {
                        //停止した場合は、プレイヤーの方向へ体を向ける
                        Angle = 0;
                        EnemyDirection = Common.Direction.Left;
                        if (player.Position.X > Position.X)
                        {
                            EnemyDirection = Common.Direction.Right;
                        }
                        switch (EnemyDirection)
                        {
                            case Common.Direction.Right:
                                Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                                break;
                            case Common.Direction.Left:
                                Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];
                                break;
                        }
                    }
                    break;

                // Always uses the velocity pose, because ActionGensoAttack pushes the body on
                // every update.
                case ActionState.GensouAttack:
                    Color.A = 1.0f;

                    float ang_tmp;

                    ang_tmp = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()));
                    if (ang_tmp > 180.0f)
                    {
                        ang_tmp = -(ang_tmp - 360.0f);
                    }
                    if (Expand.abs(ang_tmp) < 90.0f)
                    {
                        //右向き
                        EnemyDirection = Common.Direction.Right;
                        Angle = ang_tmp;
                    }
                    else
                    {
                        EnemyDirection = Common.Direction.Left;
                        Angle = ang_tmp - 90.0f - 90.0f;
                    }

                    switch (EnemyDirection)
                    {
                        case Common.Direction.Right:
                            //フライングする
                            Src = animationsTextures[(int)animations.FlyingRight][Time / 10 % 2];
                            break;
                        case Common.Direction.Left:
                            //フライングする
                            Src = animationsTextures[(int)animations.FlyingLeft][Time / 10 % 2];
                            break;
                    }
                    break;

                // Keeps whichever EnemyDirection the previous state left, so the attack frame
                // faces that way.
                case ActionState.BulletSpread:
                    Angle = 0;
                    Color.A = 1.0f;
                    switch (EnemyDirection)
                    {
                        case Common.Direction.Right:
                            Src = animationsTextures[(int)animations.AttackRight][0];
                            break;

                        case Common.Direction.Left:
                            Src = animationsTextures[(int)animations.AttackLeft][0];

                            break;
                    }
                    break;

                case ActionState.Dead:
                    if (AvoidPlayerVelocity.X > 0)
                    {
                        Src = animationsTextures[(int)animations.DamageRight][0];
                    }
                    else
                    {
                        Src = animationsTextures[(int)animations.DamageLeft][0];
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The handler runs first so any state or velocity change it makes is already reflected
        /// when ChangeAnimation picks the sprite in the same update; SetPositionToInt is called
        /// last.
        /// </summary>
        public override void NewOnUpdate()
        {
            switch (CurrentState)
            {
                case ActionState.Wait:
                    Wait();
                    break;

                case ActionState.Homing:
                    Homing();
                    break;        

                case ActionState.Damage:
                    ActionDamage();
                    break;

                case ActionState.BulletSpread:
                    ActionSpreadBullet();
                    break;

                case ActionState.GensouReady:
                    ActionGensouReady();
                    break;

                case ActionState.GensouAttack:
                    ActionGensoAttack();
                    break;

                case ActionState.GensouBack:
                    ActionGensoBack();
                    break;

                case ActionState.Dead:
                    ActionDead();
                    break;

                default:
                    break;
            }

            ChangeAnimation();
            SetPositionToInt();
        }


        /// <summary>
        /// Probes a 2×2 area at Position plus the current velocity, filtered to the player's
        /// collision bits, and damages only the first non-null hit.
        /// </summary>
        public override void CheckPlayerHit()
        {
            ObjectAttribute hitAttribute = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.Player, (Team)255, (Team)255, body.GetShape().Group);
            CollisionObject[] HitObjects = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(2f, 2f), hitAttribute, body.GetShape(), true);
            foreach (var v in HitObjects)
            {
                if (v != null)
                {
                    v.GetBodyActor2D().Damage(this);
                    break;
                }
            }
        }

        /// <summary>
        /// ActionDamage keeps IsInvincible on through the whole knockback, so a hit during it is
        /// ignored. Each accepted hit removes one HP and erases every live ring bullet; reaching 0
        /// moves to Dead with a 2000 counter, otherwise to Damage with 1000.
        /// </summary>
        public override void Damage()
        {
            if (IsInvincible) return;
            Stack = CurrentState;
            HP--;
            if (HP <= 0)
            {
                CurrentState = ActionState.Dead;
                cTimer = new TimeCounter(2000);
                SE_Dead.Play(false);
                foreach(var v in BulletList)
                {
                    if(v != null && v.IsAlive)
                    {
                        v.Erase();
                    }
                }
            }
            else
            {
                Effect_Damage.Play(Position, false);
                SE_Damage.Play(false);
                IsHitToPlayer = true;
                CurrentState = ActionState.Damage;
                cTimer = new TimeCounter(1000);
                foreach (var v in BulletList)
                {
                    if (v != null && v.IsAlive)
                    {
                        v.Erase();
                    }
                }
            }
        }

        /// <summary>
        /// Hovers on a sine of amplitude 5 around CenterPosition, one cycle per 60 updates; e.g.
        /// Time = 15 gives +5 and Time = 45 gives −5.
        /// </summary>
        void Wait()
        {
            IsFlying = false;
            //正弦波で振幅させる
            Angle = 0;
            Vector2D tmp = CenterPosition;
            tmp.Y += 5 * (float)Math.Sin((2.0f * Math.PI) * (((double)Time / 60)));
            IsHitToPlayer = true;
            body.SetPosition(tmp);
            if (body.GetPosition().X > player.Position.X)
            {
                EnemyDirection = Common.Direction.Left;
            }
            else
            {
                EnemyDirection = Common.Direction.Right;
            }

            // At HP 1 the boss skips dashing and starts the Gensou charge (1500); otherwise it
            // starts a 500 Homing dash.
            if (cTimer.TerminalCount())
            {
                if (HP == 1)
                {
                    CurrentState = ActionState.GensouReady;
                    cTimer = new TimeCounter(1500);
                }
                else
                {
                    CurrentState = ActionState.Homing;
                    cTimer = new TimeCounter(500);
                }

            }
        }

        /// <summary>
        /// Knockback: the first update of the Damage state takes a speed-10 vector pointing from
        /// the player to the boss.
        /// </summary>
        void ActionDamage()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                AvoidPlayerVelocity = 10 * Expand.GetVectorToTarget(player.Position,Position,true);
            }

            IsInvincible = true;
            // While GetCurrentState() is below 0.5 that velocity is applied and shrunk by 0.9 each
            // update (10, 9, 8.1, …); afterwards the body is held still.
            if(cTimer.GetCurrentState() < 0.5f)
            {
                body.SetVelocity(AvoidPlayerVelocity);
                AvoidPlayerVelocity *= 0.9f;
            }
            else
            {
                body.SetVelocityZero();
            }
            if (cTimer.TerminalCount())
            {
                IsInvincible = false;
                cTimer = new TimeCounter(3000);
                CurrentState = ActionState.Wait;
                // Hover resumes where the knockback left the boss instead of snapping back to the
                // old anchor.
                CenterPosition = Position;
            }

        }

        void Homing()
        {
            if (cTimer.InitFlag)
            {
                IsArrived = false;
                cTimer.InitFlag = false;

                if(HP == 1)
                {
                    //瀕死のときは、プレイヤーの位置のかなり近くにいく
                    HomingTarget = Expand.GetAround(player.Position, rnd.Next(200, 500));
                    HomingDistance = (Position - HomingTarget).Length();
                }
                else
                {
                    // Above HP 1: already within 300 of the player, aim at a point 300 around
                    // them; farther away, aim straight at the player.
                    Vector2D tmp = Position - player.Position;
                    if (tmp.Length() < 300)
                    {
                        HomingTarget = Expand.GetAround(player.Position, 300);
                        HomingDistance = (Position - HomingTarget).Length();
                    }
                    else
                    {
                        HomingTarget = player.Position;
                        HomingDistance = (Position - player.Position).Length();
                    }
                }
                IsFlying = true;
            }
            // Until within 128 of the target the boss is harmless to touch and flies at
            // 20·sin(π·d/D) + 1, D being the starting distance: speed 1 at the start, 21 halfway,
            // falling back toward 1 on approach. E.g. D = 600, d = 500 gives 20·0.5 + 1 = 11.
            float Distance = (Position - HomingTarget).Length();
            if (Distance > 128)
            {
                IsHitToPlayer = false;
                float tmp = 20 * (float)Math.Sin(Math.PI * Distance / HomingDistance) + 1;
                body.SetVelocity(Expand.GetVectorToTarget(Position, HomingTarget, true) * tmp);
                // Motion-blur trail is red at HP 1 and white otherwise.
                if(HP > 1)
                {
                    MotionBlur mb = new MotionBlur(Position,
                    Texture, Src, Angle, DrawingPriority - 1, Color.White, 3);
                    Scene.AddActor(mb);
                }
                else
                {
                    MotionBlur mb = new MotionBlur(Position,
                    Texture, Src, Angle, DrawingPriority - 1, Color.Red, 3);
                    Scene.AddActor(mb);
                }

            }
            else
            {
                // Within 128 it stops, becomes harmful to touch again and, on first arrival only,
                // anchors the hover at its current position.
                IsHitToPlayer = true;
                IsFlying = false;
                body.SetVelocityZero();
                if (!IsArrived)
                {
                    IsArrived = true;
                    CenterPosition = Position;
                }
                
            }

            //正弦波で振幅させる
            if (IsArrived)
            {

                Vector2D tmp = CenterPosition;
                tmp.Y += 5 * (float)Math.Sin((2.0f * Math.PI) * (((double)Time / 60)));
                body.SetPosition(tmp);
            }

            // When the dash counter ends: a burst needs the boss on screen (margin 64), 200 to 400
            // from the player and a 60% roll (Next(0, 100) < 60); otherwise another dash whose
            // counter shortens as HP falls: 1200, 900, 700, 500.
            if (cTimer.TerminalCount())
            {
                //停止し、終了時間を決める
                if (!OutScreen(Position, GetMapSize(), 64)
                    && !body.GetPosition().LengthLessThanValue(player.Position, 200)
                    && body.GetPosition().LengthLessThanValue(player.Position, 400)
                    && Common.random.Next(0, 100) < 60)
                {
                    CurrentState = ActionState.BulletSpread;
                    cTimer = new TimeCounter(1500);

                }
                else
                {
                    switch (HP)
                    {
                        case 4:
                            CurrentState = ActionState.Homing;
                            cTimer = new TimeCounter(1200);
                            break;

                        case 3:
                            CurrentState = ActionState.Homing;
                            cTimer = new TimeCounter(900);
                            break;
                        case 2:
                            CurrentState = ActionState.Homing;
                            cTimer = new TimeCounter(700);
                            break;
                        case 1:
                            CurrentState = ActionState.Homing;
                            cTimer = new TimeCounter(500);
                            break;
                    }
                }
                // Sets the init flag on the counter just created, so the next state's first update
                // runs its setup; for a repeat Homing that recomputes the target.
                cTimer.InitFlag = true;
            }
        }

        void ActionSpreadBullet()
        {
            //拡散した弾をばらまく

            //弾幕発射前にエフェクト


            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                SE_Charge.Play(false);
                ChargeG.Play(Position, false);
                body.SetVelocityZero();
            }
            // Fires once when the 1500 charge ends; every pattern is aimed at the player, with
            // extra ring groups offset by 90° at HP 3 or by 120° at HP 2 and 1.
            if (cTimer.TerminalCount())
            {
                
                SE_Pan.Play(false);
                switch (HP)
                {
                    case 4:
                        // HP 4: six rings of eight blue bullets at speed 3, 48 bullets in all.
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)), 6, 8, 3, Bullet.BulletColor.Blue, false);
                        
                        break;
                    case 3:
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)), 6, 8, 3, Bullet.BulletColor.Blue, false);
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)) + (float)Math.PI * 0.5f, 6, 8, 4, Bullet.BulletColor.Green, false);

                        break;
                    case 2:

                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)), 4, 8, 4, Bullet.BulletColor.Green, false);
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)) + (float)Math.PI * 2.0f / 3.0f, 4, 8, 5, Bullet.BulletColor.Red, false);
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)) + (float)Math.PI * 4.0f / 3.0f, 4, 8, 3, Bullet.BulletColor.Blue, false);

                        break;
                    case 1:
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)), 4, 8, 4, Bullet.BulletColor.Green, false);
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)) + (float)Math.PI * 2.0f / 3.0f, 4, 8, 5, Bullet.BulletColor.Red, false);
                        SpreadPondeRing(Position, Expand.GetRadAngle(Expand.GetVectorToTarget(Position, player.Position, true)) + (float)Math.PI * 4.0f / 3.0f, 4, 8, 3, Bullet.BulletColor.Blue, false);

                        // At HP 1, N counts the bursts left; the burst that finds N at 0 moves to
                        // GensouReady instead of Homing.
                        if (N == 0)
                        {
                            //弾幕モードへ
                            CurrentState = ActionState.GensouReady;
                            cTimer = new TimeCounter(1000);
                            return;
                        }
                        else
                        {
                            N--;
                        }
                        break;
                }
                // Every other case dashes again with a 1000 counter.
                CurrentState = ActionState.Homing;
                cTimer = new TimeCounter(1000);
            }
        }

        void ActionGensouReady()
        {
            IsHitToPlayer = true;
            // Setup picks, with even odds, a point 200 outside the left or right edge at 30% of
            // the map height, stops the body and plays the charge effects.
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                //ゲーム場外へ行く
                if (Common.random.Next() % 2 == 0)
                {
                    GensoTarget = new Vector2D(-200, MapSize.Y * 0.3f);
                }
                else
                {
                    GensoTarget = new Vector2D(MapSize.X + 200, MapSize.Y * 0.3f);
                }
                body.SetVelocityZero();
                ChargeR.Play(Position, false);
                SE_Charge3.Play(false);
            }

            // After the charge, each update adds a unit impulse toward the target, so speed
            // builds; GensoCount is reset to 12 on each such update, and the attack starts once
            // within 150 of the target.
            if (cTimer.TerminalCount())
            {
                Vector2D a = Expand.GetVectorToTarget(Position, GensoTarget, true);
                body.ApplyImpulseForce(a);
                MotionBlur mb = new MotionBlur(Position,
                        Texture, Src, Angle, DrawingPriority - 1, Color.Red, 10);
                Scene.AddActor(mb);
                GensoCount = 12;
                if (body.GetPosition().LengthLessThanValue(GensoTarget, 150))
                {
                    CurrentState = ActionState.GensouAttack;
                    cTimer = new TimeCounter(1000);
                }
            }
        }

        void ActionGensoAttack()
        {
            // Setup targets off the left edge when GetPositionRate().X is above 0.5 and off the
            // right edge otherwise, at a random height of 5% to 25% of the map.
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                float LRHeight = (float)Common.random.NextDouble() * 0.2f + 0.05f;
                if (GetPositionRate().X > 0.5)
                {
                    GensoTarget = new Vector2D(-200, MapSize.Y * LRHeight);
                }
                else
                {
                    GensoTarget = new Vector2D(MapSize.X + 200, MapSize.Y * LRHeight);
                }
                body.SetVelocityZero();
            }
            Vector2D a = Expand.GetVectorToTarget(Position, GensoTarget, true);
            body.ApplyImpulseForce(a);
            MotionBlur mb = new MotionBlur(Position,
                        Texture, Src, Angle, DrawingPriority - 1, Color.Red, 10);
            Scene.AddActor(mb);

            // Every fifth update, and only while OutScreen with margin −64 is false, drops eight
            // leaf bullets.
            if ((Time % 5 == 0) && (!OutScreen(Position, MapSize, -64)))
            {
                SE_Pan.Play(false);
                SpreadKonoha(Position, 8);
            }

            // Each arrival within 150 uses up one crossing; the replacement counter's setup then
            // picks the other edge. When none remain the boss returns with a 6000 counter.
            if (body.GetPosition().LengthLessThanValue(GensoTarget, 150))
            {
                GensoCount--;
                if (GensoCount <= 0)
                {
                    CurrentState = ActionState.GensouBack;
                    cTimer = new TimeCounter(6000);
                }
                else
                {
                    CurrentState = ActionState.GensouAttack;
                    cTimer = new TimeCounter(1000);
                }
            }
        }

        void ActionGensoBack()
        {
            // Setup targets the point 50% across and 40% down the map.
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                GensoTarget = new Vector2D(GetMapSize().X*0.5f, GetMapSize().Y * 0.4f);
                body.SetVelocityZero();
            }
            // Within 150 it stops; outside, it accelerates gently with a tenth of the unit
            // impulse. The next burst cycle starts only when the 6000 counter ends, with N set to
            // 4.
            if (body.GetPosition().LengthLessThanValue(GensoTarget, 150))
            {
                body.SetVelocityZero();
            }
            else
            {
                Vector2D a = Expand.GetVectorToTarget(Position, GensoTarget, true);
                body.ApplyImpulseForce(a * 0.1f);
                MotionBlur mb = new MotionBlur(Position,
                            Texture, Src, Angle, DrawingPriority - 1, Color.Red, 10);
                Scene.AddActor(mb);
            }
            if (cTimer.TerminalCount())
            {
                N = 4;
                CurrentState = ActionState.BulletSpread;
                cTimer = new TimeCounter(1500);
            }
        }

        /// <summary>
        /// Checks a 64×64 area at Position plus velocity against rigid-object collision bits and
        /// reports whether the query returned any entries.
        /// </summary>
        bool BodyInRigidObject()
        {
            ObjectAttribute hitAttribute = new ObjectAttribute(
                Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, 
                (ushort)Common.CollisionBits.RigidObject, 
                (Team)255, 
                (Team)255, 
                body.GetShape().Group);
            CollisionObject[] HitObjects = GetHitRectangleObjects(
                Position + body.GetVelocity(), 
                new Vector2D(64, 64), 
                hitAttribute, 
                body.GetShape(), 
                true);

            if (HitObjects.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a target point to a negated angle in degrees; the other overload negates it
        /// back, so the middle of the fan travels along TargetDirection − StartPosition.
        /// </summary>
        void SpreadBullet(Vector2D StartPosition, Vector2D TargetDirection, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletType BT, Bullet.BulletColor BulletColor)
        {
            Vector2D Direction = TargetDirection - StartPosition;
            float CenterAngle = (float)(-Math.Atan2(Direction.Y, Direction.X));
            SpreadBullet(StartPosition, Expand.Rad2Deg(CenterAngle), BulletCount, EachAngle, BulletSpeed, BT, BulletColor);
        }
        /// <summary>
        /// Fans BulletCount bullets EachAngle degrees apart around CenterAngle, adding each to the
        /// scene and BulletList; a count below 1 fires nothing.
        /// </summary>
        void SpreadBullet(Vector2D StartPosition, float CenterAngle, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletType BT, Bullet.BulletColor BulletColor)
        {
            if (BulletCount < 1)
            {
                return;
            }
            // Odd counts put one bullet on the centre line: 5 bullets at 10° head at −20, −10, 0,
            // 10 and 20 degrees from it.
            if (BulletCount % 2 == 1)
            {
                for (int i = 0; i < BulletCount; i++)
                {
                    int index = i - BulletCount / 2;
                    Vector2D BulletVelocity = new Vector2D();
                    BulletVelocity.X = (float)Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * index);
                    BulletVelocity.Y = (float)Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * index);

                    BulletVelocity = BulletSpeed * BulletVelocity;

                    Bullet bullet = new Bullet(StartPosition, BulletVelocity, 1, true, BT, BulletColor);
                    Scene.AddActor(bullet);
                    BulletList.Add(bullet);

                }
            }
            else
            {
                // Even counts straddle the centre by half a step: 4 bullets at 10° give an offset
                // of 15 and head at −15, −5, 5 and 15 degrees.
                float offset_angle = Expand.Deg2Rad(EachAngle * ((BulletCount - 1) / 2.0f));
                for (int i = 0; i < BulletCount; i++)
                {
                    Vector2D BulletVelocity = new Vector2D();
                    BulletVelocity.X = (float)Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * i - offset_angle);
                    BulletVelocity.Y = (float)Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * i - offset_angle);

                    BulletVelocity = BulletSpeed * BulletVelocity;

                    Bullet bullet = new Bullet(StartPosition, BulletVelocity, 1, true, BT, BulletColor);
                    Scene.AddActor(bullet);
                    BulletList.Add(bullet);
                }
            }
        }

        /// <summary>
        /// Places BulletCount bullets evenly on a circle of the given radius (8 bullets are 45°
        /// apart) and gives them all the same velocity, so the ring moves as one shape; a count of
        /// 0 adds nothing.
        /// </summary>
        void PondeRing(Vector2D CenterPos, int BulletCount, float radius, Vector2D Vel, Bullet.BulletColor color, bool IsHitToRigid)
        {
            for (int i = 0; i < BulletCount; i++)
            {
                Vector2D offset = new Vector2D();
                offset.X = radius * (float)Math.Cos(2.0f * Math.PI * (float)i / (float)BulletCount);
                offset.Y = radius * (float)Math.Sin(2.0f * Math.PI * (float)i / (float)BulletCount);

                Bullet bullet = new Bullet(CenterPos + offset, Vel, 0, true, Bullet.BulletType.Maru, color, IsHitToRigid);

                Scene.AddActor(bullet);
                BulletList.Add(bullet);

            }
        }

        /// <summary>
        /// Sends RingCount rings of radius 20 outward at Speed, spaced 360/RingCount degrees apart
        /// with the first along CenterAngleRadian; e.g. 4 rings of 8 give 32 bullets heading 0°,
        /// 90°, 180° and 270° from that angle.
        /// </summary>
        void SpreadPondeRing(Vector2D CenterPos, float CenterAngleRadian, int RingCount, int BulletCountOfOneRing, float Speed, Bullet.BulletColor color
            , bool IsHitToRigid)
        {
            for (int i = 0; i < RingCount; i++)
            {
                Vector2D Vel = new Vector2D();
                Vel.X = Speed * (float)Math.Cos(2.0f * Math.PI * (float)i / (float)RingCount + CenterAngleRadian);
                Vel.Y = Speed * (float)Math.Sin(2.0f * Math.PI * (float)i / (float)RingCount + CenterAngleRadian);
                PondeRing(CenterPos, BulletCountOfOneRing, 20, Vel, color, IsHitToRigid);
            }
        }

        /// <summary>
        /// Drops Count leaf bullets with horizontal speed random in [−3, 3), vertical speed −2 and
        /// one of four colours (Next(4) gives 0 to 3); they go only to the scene.
        /// </summary>
        void SpreadKonoha(Vector2D CenterPos,int Count)
        {
            for(int i = 0; i < Count; i++)
            {
                float VelX = 3 * (float)(2 * (Common.random.NextDouble() - 0.5));
                KonohaBullet b = new KonohaBullet(CenterPos, new Vector2D(VelX, -2), false, 
                    (KonohaBullet.BulletColor)Common.random.Next(4),
                    false);
                Scene.AddActor(b);
            }
        }

    }
}
