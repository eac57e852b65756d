/*
 * Drives a boss that floats near its start point and runs a timed state machine: it waits, dashes
 * at the player, then picks one of three attacks, and each attack returns it to waiting. OnUpdate
 * calls NewOnUpdate, which runs the handler for CurrentState and then ChangeAnimation, and only
 * after that checks contact and ticks the shared cTimer. Every handler reads cTimer. Every state
 * change replaces cTimer with a new TimeCounter, whose length sets how long the next state lasts.
 * Damage only plays a sound and a guard effect, while contact during the dash sets the player's HP
 * to 0.
 */
using System;
using System.Collections.Generic;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class Flan : BossBase
    {
        /// <summary>
        /// Each value is an index into animationsTextures, so the order here must match the slots
        /// filled in SetTexture.
        /// </summary>
        enum animations
        {
            NormalRight,
            NormalLeft,
            HandUpRight,
            HandUpLeft,
            KamaeRight,
            KamaeLeft,
            ThrowRight,
            ThrowLeft,
            DamageRight,
            DamageLeft
        }

        /// <summary>
        /// プレーヤーを探す状態、プレイヤーに接近する状態、攻撃してる状態
        /// </summary>
        enum ActionState
        {
            WaitToCloseToPlayer,
            WaitToAttack,
            CloseToPlayer,
            Kagome,
            ThrowLaevatein_Ready,
            ThrowLaevatein_Throw,
            Danmaku1
        }

        //擬似乱数生成器
        System.Random rnd;

        Vector2D MapSize;

        bool IsFloating;

        StaticSound SE_Bullet;

        StaticSound SE_Muteki;
        StaticSound SE_Leavatein;

        ActionState CurrentState;
        Vector2D CenterPosition;
        List<Bullet> BulletList;//フランはこのリストで弾を管理

        Player player;
        EffectActor Effect_flan;//突進中のエフェクト
        EffectActor Effect_Guard;//防御されたよ　のエフェクト

        /// <summary>
        /// D1Count counts the shots fired in the current Danmaku1 pass, and SwitchBack marks the
        /// second, reversed pass.
        /// </summary>
        int D1Count;
        bool SwitchBack;

        /// <summary>
        /// Colour indices from 0 to 3, drawn once per Danmaku1 pass and cast to Bullet.BulletColor.
        /// </summary>
        int C1, C2;

        public Flan(Vector2D Pos):base(Pos, -1)
        {
            rnd = new System.Random();
            CenterPosition = Pos;
            // InitPosition is where EnterRoom puts the body back each time the room is entered.
            InitPosition = Pos;

            SE_Bullet = SoundManager.CreateStaticSound("se/enemy/Bullet.wav", 60, Option.MaxSEVolume, false);
            SE_Leavatein = SoundManager.CreateStaticSound("se/Boss/Leavatein.wav", 2, Option.MaxSEVolume, false);
            new Leavatein(Position, Common.Direction.Right);
            SE_Muteki = SoundManager.CreateStaticSound("se/Boss/Muteki.wav", 10, Option.MaxSEVolume, false);
            // After a Neji_Mini spawn, CanTakeOut waits this many calls before the next one.
            MAXNejiTimer = 10;
            new EffectActor("effect/Flan_Fire.efk");
        }

        protected override void SetTexture()
        {
            Texture = GraphicsManager.CreateTexture("gfx/char/flan/Flan.dds");
            // Frame counts must cover the indices ChangeAnimation computes: three frames for
            // Normal and Kamae, two for HandUp and one for Throw.
            animationsTextures = new RectF[Enum.GetValues(typeof(animations)).Length][];
            animationsTextures[(int)animations.NormalRight] = new RectF[] {
                Common.CutTexture(0,0,84,64),Common.CutTexture(1,0,84,64),Common.CutTexture(2,0,84,64)
            };
            animationsTextures[(int)animations.NormalLeft] = new RectF[] {
                Common.CutTexture(0,1,84,64),Common.CutTexture(1,1,84,64),Common.CutTexture(2,1,84,64)
            };

            animationsTextures[(int)animations.HandUpRight] = new RectF[] {
                Common.CutTexture(0,2,84,64),Common.CutTexture(1,2,84,64)
            };
            animationsTextures[(int)animations.HandUpLeft] = new RectF[] {
                Common.CutTexture(0,3,84,64),Common.CutTexture(1,3,84,64)
            };
            animationsTextures[(int)animations.KamaeRight] = new RectF[] {
                Common.CutTexture(0,4,84,64),Common.CutTexture(1,4,84,64),Common.CutTexture(2,4,84,64)
            };
            animationsTextures[(int)animations.KamaeLeft] = new RectF[] {
                Common.CutTexture(0,5,84,64),Common.CutTexture(1,5,84,64),Common.CutTexture(2,5,84,64)
            };
            animationsTextures[(int)animations.ThrowRight] = new RectF[] {
                Common.CutTexture(0,6,84,64),
            };
            animationsTextures[(int)animations.ThrowLeft] = new RectF[] {
                Common.CutTexture(0,7,84,64),
            };
            // Starts on the first right-facing idle frame until an update picks one.
            Src = animationsTextures[(int)animations.NormalRight][0];
        }

        /// <summary>
        /// State logic and movement run first and contact is tested against the new velocity.
        /// cTimer is advanced only after the handlers have read it.
        /// </summary>
        public override void OnUpdate()
        {
            NewOnUpdate();
            if (IsHitToPlayer)
            {
                CheckPlayerHit();
            }
            if (cTimer != null)
            {
                cTimer.Update();
            }
        }


        public override void EnterRoom()
        {
            // YAJIR stays off until the first NewOnUpdate turns it back on.
            YAJIR.IsEnable = false;
            EnemyDirection = Common.Direction.Right;
            HP = -1;
            // Every entry restarts the cycle: the boss floats at InitPosition with gravity off and
            // waits 3000 before its first dash.
            CurrentState = ActionState.WaitToCloseToPlayer;
            IsFloating = true;
            body.SetPosition(InitPosition);
            cTimer = new TimeCounter(3000);
            IsInvincible = false;
            player = ((EntityStageScene)Scene).player;
            body.SetVelocityZero();
            Position = body.GetPosition();
            body.EnableGravityEffect(false);
            // Effect_flan is created in Init, so this expects Init to have run before the room is
            // entered.
            Effect_flan.Stop();
            BulletList=new List<Bullet>();
        }

        protected override void Init()
        {
            // The map size in cells, multiplied by 64.
            MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;

            Effect_flan = new EffectActor("effect/RemiliaFlash.efk");
            Effect_flan.SetSize(new Vector2D(2f,2f));
            Scene.AddActor(Effect_flan);
            Effect_Guard=new EffectActor("effect/DashWhite.efk");
            Effect_Guard.SetSize(new Vector2D(5f,5f));
            Scene.AddActor(Effect_Guard);
        }

        /// <summary>
        /// Faces the player by comparing X positions. An equal X counts as left.
        /// </summary>
        protected override void ChangeAnimation()
        {
            //プレイヤーの方を向きに設定
            if (player.GetBody().GetPosition().X > body.GetPosition().X)
                EnemyDirection = Common.Direction.Right;
            else
                EnemyDirection = Common.Direction.Left;

            switch (CurrentState)
            {
                case ActionState.WaitToCloseToPlayer:
                case ActionState.WaitToAttack:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        CenterOffset = new Vector2D(10, 0);
                        // The idle loop has three frames and advances every 15 ticks of Time. At
                        // Time 40, 40 / 15 = 2 and 2 % 3 = 2, which picks the third frame.
                        Src = animationsTextures[(int)animations.NormalRight][Time / 15 % 3];
                    }
                    else
                    {
                        CenterOffset = new Vector2D(-10, 0);
                        Src = animationsTextures[(int)animations.NormalLeft][Time / 15 % 3];
                    }
                    break;
                case ActionState.CloseToPlayer:
                case ActionState.Kagome:
                case ActionState.Danmaku1:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        CenterOffset = new Vector2D(10, 0);
                        // Two frames, switching every 10 ticks.
                        Src = animationsTextures[(int)animations.HandUpRight][Time / 10 % 2];
                    }
                    else
                    {
                        CenterOffset = new Vector2D(-10, 0);
                        Src = animationsTextures[(int)animations.HandUpLeft][Time / 10 % 2];
                    }
                    break;
                case ActionState.ThrowLaevatein_Ready:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        CenterOffset = new Vector2D(0, 0);
                        // A fast three-frame loop that shows a new frame every 3 ticks.
                        Src = animationsTextures[(int)animations.KamaeRight][Time / 3 % 3];
                    }
                    else
                    {
                        CenterOffset = new Vector2D(0, 0);
                        Src = animationsTextures[(int)animations.KamaeLeft][Time / 3 % 3];
                    }
                    break;
                case ActionState.ThrowLaevatein_Throw:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        CenterOffset = new Vector2D(0, 0);
                        Src = animationsTextures[(int)animations.ThrowRight][0];
                    }
                    else
                    {
                        CenterOffset = new Vector2D(0, 0);
                        Src = animationsTextures[(int)animations.ThrowLeft][0];
                    }
                    break;
            }

            // The bob is only visual: Position is offset from the body while the body stays put.
            // The period is 120 ticks. Time 30 gives sin = 1 and an offset of (10, -5), and Time
            // 90 gives (-10, -5), so the sprite sways 10 to each side and rises at most 5.
            if (IsFloating)
            {
                //振動
                Position = body.GetPosition() + new Vector2D(10f * (float)Math.Sin(Math.PI * 2 * (Time / 120.0)), (float)-5*Expand.abs((float)Math.Sin(Math.PI * 2 * (Time / 120.0))));
            }
            else
                Position = body.GetPosition();
        }

        public override void NewOnUpdate()
        {
            // Turned back on every frame, which undoes the switch-off in EnterRoom.
            YAJIR.IsEnable = true;

            // The dash effect starts, and then follows the boss, only during CloseToPlayer. It is
            // stopped in every other state.
            if (CurrentState == ActionState.CloseToPlayer)
            {
                if (Effect_flan.IsPlaying())
                {
                    Effect_flan.SetBasePosition(Position);
                }
                else
                {
                    Effect_flan.Play(Position,false);
                }
            }
            else
            {
                Effect_flan.Stop();
            }

            switch (CurrentState)
            {
                case ActionState.WaitToCloseToPlayer:
                    ActionWaitToCloseToPlayer();
                    break;
                case ActionState.WaitToAttack:
                    ActionWaitToAttack();
                    break;
                case ActionState.CloseToPlayer:
                    ActionCloseToPlayer();
                    break;
                case ActionState.ThrowLaevatein_Ready:
                    ThrowLaevatein_Ready();
                    break;
                case ActionState.ThrowLaevatein_Throw:
                    ThrowLaevatein_Throw();
                    break;
                case ActionState.Kagome:
                    ActionKagome();
                    break;
                case ActionState.Danmaku1:
                    Danmaku1();
                    break;
            }
            // Runs after the handlers so that facing and sprite match the state chosen this frame.
            // It also sets Position from the body.
            ChangeAnimation();
            SetPositionToInt();
        }

        //プレイヤーに接近する
        private void ActionCloseToPlayer()
        {
            // The dash continues until the timer runs out or the player is within 64.
            if (!cTimer.TerminalCount() && !Expand.LengthLessThanValue(player.GetBody().GetPosition(), body.GetPosition(), 64))
            {
                Vector2D v = new Vector2D();
                v = Expand.GetVectorToTarget(body.GetPosition(), player.GetBody().GetPosition(),true);

                // The direction vector is scaled by 5.2 when the two are more than 1000 apart and
                // by 2.6 otherwise, so a distant boss closes in at twice the speed.
                if ((player.GetBody().GetPosition() - body.GetPosition()).Length() > 1000)
                    v *= 5.2f;
                else
                    v *= 2.6f;

                body.SetVelocity(v);
                // A red trail copy is dropped on every second tick.
                if (Time % 2 == 0)
                {
                    Scene.AddActor(new MotionBlur(Position - CenterOffset, Texture, Src, 0, DrawingPriority-1, Color.Red, 30));
                }
            }
            else
            {
                // Either ending stops the boss and moves to WaitToAttack with a 2000 timer.
                body.SetVelocityZero();
                CurrentState = ActionState.WaitToAttack;
                cTimer = new TimeCounter(2000);
            }
        }

        //NOt近接攻撃待機状態に移行する時
        private void ActionWaitToCloseToPlayer()
        {
            if (cTimer.TerminalCount())
            {
                // Once the first wait has run out, the dash lasts at most 5000.
                CurrentState = ActionState.CloseToPlayer;
                cTimer = new TimeCounter(5000);
            }
        }

        private void ActionWaitToAttack()
        {
            if (cTimer.TerminalCount())
            {
                // The checks run in priority order. When the vertical gap is under 100, Next(0,
                // 100) <= 30 passes for 31 of its 100 values, so the throw is chosen about 31% of
                // the time. Otherwise, closer than 100 fires Danmaku1 and farther than 800 starts
                // Kagome. The middle band rolls Next(10): 3 in 10 go back to dashing, 5 in 10 fire
                // Danmaku1 and 2 in 10 start Kagome.
                float diffY = body.GetPosition().Y - player.GetBody().GetPosition().Y;

                if (Expand.abs(diffY) < 100 && Common.random.Next(0, 100) <= 30)
                {
                    CurrentState = ActionState.ThrowLaevatein_Ready;
                    cTimer = new TimeCounter(1500);
                }
                else if (Expand.LengthLessThanValue(body.GetPosition(), player.GetBody().GetPosition(), 100))
                {
                    CurrentState = ActionState.Danmaku1;
                    // A false SwitchBack makes Danmaku1 begin with its forward pass.
                    SwitchBack = false;
                    cTimer = new TimeCounter(500);
                }
                else if (!Expand.LengthLessThanValue(body.GetPosition(), player.GetBody().GetPosition(), 800))
                {
                    CurrentState = ActionState.Kagome;
                    cTimer = new TimeCounter(1000);
                }
                else
                {
                    switch (Common.random.Next(10))
                    {
                        case 0:
                        case 1:
                        case 2:
                            CurrentState = ActionState.WaitToCloseToPlayer;
                            cTimer = new TimeCounter(1000);
                            break;
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            CurrentState = ActionState.Danmaku1;
                            SwitchBack = false;
                            cTimer = new TimeCounter(500);
                            break;
                        case 8:
                        case 9:
                            CurrentState = ActionState.Kagome;
                            cTimer = new TimeCounter(1000);
                            break;
                    }
                }
            }
        }

        private void ActionKagome()
        {
            // InitFlag guards the one-time entry work. Clearing it keeps the charge sound from
            // replaying every frame.
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                SE_Charge2.Play();
            }

            if (cTimer.TerminalCount())
            {
                // Six iterations, i from -3 to 2, each add one generator above the player and one
                // to its left, 12 in all. The offset range * i + range / 2 spreads them 250 apart
                // and centred on the player: i = -3 gives -625 and i = 2 gives 625. They start 750
                // out and move at 8 per step, down or right.
                for (int i = -3; i < 3; i++)
                {
                    int range = 250;
                    int speed=50;
                    KagomeBulletGenerator kb = new KagomeBulletGenerator(player.Position
                                                                   + new Vector2D(range * i + range / 2,-range*3),
                                                                   KagomeBullet.BulletColor.Red, new Vector2D(0, 8),speed,210);
                    Scene.AddActor(kb);
                    kb = new KagomeBulletGenerator(player.Position
                                                                   + new Vector2D(-range*3, range * i+ range / 2),
                                                                   KagomeBullet.BulletColor.Red, new Vector2D(8, 0), speed, 210);
                    Scene.AddActor(kb);
                    
                }

                // Returns to waiting with a 10000 timer, the longest wait after any attack.
                CurrentState = ActionState.WaitToCloseToPlayer;
                cTimer = new TimeCounter(10000);
            }
        }

        //レーヴァテイン構え
        private void ThrowLaevatein_Ready()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                SE_Charge3.Play();
            }
            if (cTimer.TerminalCount())
            {
                // After the 1500 wind-up the boss switches to the throw, which lasts 100.
                CurrentState = ActionState.ThrowLaevatein_Throw;
                cTimer = new TimeCounter(100);
            }
        }

        //レーヴァテイン投擲
        private void ThrowLaevatein_Throw()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                // The weapon is spawned once, at the sprite Position, in the facing that
                // ChangeAnimation last set.
                Leavatein l = new Leavatein(Position, EnemyDirection);
                Scene.AddActor(l);
                SE_Leavatein.Play(false);
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.WaitToCloseToPlayer;
                cTimer = new TimeCounter(2000);
            }
        }

      

        private void Danmaku1()
        {
            int BulletCount = 15;
            // This is integer division: 360 / 15 is 24, so the shots step 24 apart.
            float BulletRadian = 360 / BulletCount;
            float DirNum = SwitchBack ? -1 : 1;

            if (cTimer.InitFlag)
            {
                // New colours are rolled at the start of each pass, including the reversed one.
                C1 = Common.random.Next(0, 4);
                C2 = Common.random.Next(0, 4);
                D1Count = 0;
                cTimer.InitFlag = false;

                //もし切り替え用で使うなら上と下から放つ
                if (SwitchBack)
                {
                    DirNum = -1;
                    
                }
                else
                {
                    // Only the forward pass plays the charge sound.
                    SE_Charge.Play();
                    DirNum = 1;
                }
            }
            if (cTimer.TerminalCount())
            {

                // After the 500 delay, a pair of shots is fired on every even Time.
                if (Time % 2 == 0)
                {
                    // Star shots turn according to DirNum. At D1Count 3 the forward pass gives 360
                    // + 72 = 432 and the reversed pass gives 360 - 72 = 288. Round shots always
                    // use D1Count * 24 + 12, so they fall halfway between forward star angles and
                    // fly faster, at 4 against 3.
                    Vector2D dir = Expand.ConvertToVector2D(360+DirNum*D1Count * BulletRadian);
                    Bullet b = new Bullet(Position, dir * 3, 1f, true, Bullet.BulletType.Star, (Bullet.BulletColor)C1,false);
                    Scene.AddActor(b);
                    dir = Expand.ConvertToVector2D(D1Count * BulletRadian + BulletRadian / 2);
                    b = new Bullet(Position, dir * 4, 1f, true, Bullet.BulletType.Maru, (Bullet.BulletColor)C2,false);
                    Scene.AddActor(b);
                    D1Count++;
                    SE_Shoot1.Play();
                }
                // D1Count goes from 0 to 15 before this test passes, so each pass fires 16 pairs.
                // The first pass chains into a reversed pass with a new 500 timer, and that new
                // timer's InitFlag resets D1Count. The second pass returns to waiting with 1000.
                if (D1Count > BulletCount)
                {
                    if (!SwitchBack)
                    {
                        SwitchBack = true;
                        CurrentState = ActionState.Danmaku1;
                        cTimer = new TimeCounter(500);
                    }
                    else
                    {
                        CurrentState = ActionState.WaitToCloseToPlayer;
                        cTimer = new TimeCounter(1000);
                    }
                }
            }
        }

        public override void CheckPlayerHit()
        {
            // The contact box is 15 by 30 normally and 64 by 64 during the dash. It is tested at
            // Position plus velocity, one step ahead.
            Vector2D s = new Vector2D(15, 30);
            if (CurrentState == ActionState.CloseToPlayer)
            {
                s = new Vector2D(64, 64);
            }

            ObjectAttribute oa = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.ALL, Team.ALL, body.GetShape().Group);
            CollisionObject[] colObj = this.GetHitRectangleObjects(Position + body.GetVelocity(), s, oa, body.GetShape(), true);

            // Only the first non-null hit is handled. During the dash a player who is not
            // invincible has HP set to 0, and in every state the hit actor's Damage is called with
            // the boss as the reason.
            foreach (CollisionObject co in colObj)
            {
                if (co != null)
                {
                    //ゆかりんをHPを0にしてゆかりんのDirectionとこのクラスに移せばできるかな
                    if (!player.IsPlayerInvincible()&&CurrentState==ActionState.CloseToPlayer)
                    {
                        ((EntityStageScene)Scene).GetPlayerdata().SetHP(0);
                    }
                    co.GetBodyActor2D().Damage(this);
                    break;
                }
            }
        }

        public override void Damage(BodyActor2D Reason)
        {
            // Plays on every call, even when Reason is missing or dead. HP is never changed here.
            SE_Muteki.Play(false);
            if (Reason==null||!Reason.IsAlive)
            {
                return;
            }
            // The guard effect is shown at the attacker only if it is not already playing. When
            // the attacker is to the right, the effect is turned 180 and shifted 10.
            if (!Effect_Guard.IsPlaying())
            {
                if (body.GetPosition().X > Reason.GetBody().GetPosition().X)
                {
                    Effect_Guard.SetRotation(0, 0, 0);
                    Effect_Guard.Play(Reason.Position,false);
                }
                else
                {
                    Effect_Guard.SetRotation(0, 0, 180);
                    Effect_Guard.Play(Reason.Position + new Vector2D(10, 0),false);
                }
            }
        }

        public override bool CanTakeOut()
        {
            // Returns false on every path. What this method actually does is spawn Neji_Mini.
            if (!IsUpdated)
                return false;
            EntityStageScene s = ((EntityStageScene)Scene);
            if (s.ParentStageManager.TimeAttackMode)
            {
                return false;
            }
            // Outside time attack mode and with fewer than 30 collected items, a spawn happens
            // whenever NejiTimer is 0, then the timer is set to 10 and counts down. Call 1 spawns
            // and leaves 9, calls 2 to 10 count down to 0, and call 11 spawns again.
            if (s.GetStageparams().CollectItems < 30 && NejiTimer == 0)
            {
                NejiTimer = MAXNejiTimer;
                Neji_Mini n = new Neji_Mini(s.player.Position, s,true);
                Scene.AddActor(n);
            }
            if (NejiTimer > 0)
            {
                NejiTimer--;
            }
            return false;
        }
    }
}
