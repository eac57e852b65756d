/*
 * Boss actor run by a per-frame state machine. NewOnUpdate runs collision control when enabled,
 * dispatches on CurrentState, then picks the sprite frame. The normal loop is Stand_Wait, then
 * NextState (FlyingToOut), FlyingAttack repeated by an HP-based count, FlyingBack to mid-map,
 * Jump, Attack_Laser, and back to Stand_Wait with NextState set to FlyingToOut again. Every state
 * shares one cTimer, which is replaced on each transition, and its InitFlag drives one-time entry
 * setup. Damage interrupts any state: it stops effects, lowers HP, enters Damaged or Dead, and
 * vanishes every live bullet this boss spawned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;
namespace FENNOVEL
{
    class Marisa1st : BossBase
    {
        /// <summary>
        /// Damaged returns to Stand_Wait. Dead has its own handler in ActionDead.
        /// </summary>
        enum ActionState
        {
            Stand_Wait,
            Jump,
            Attack_Danmaku,
            Attack_Laser,
            FlyingToOut,
            FlyingAttack,
            FlyingBack,
            Damaged,
            Dead
        }
        /// <summary>
        /// The enum values index animationsTextures, so each value needs a frame array assigned in
        /// SetTexture.
        /// </summary>
        enum animations
        {
            StandLeft,
            StandRight,
            FlyingAttackRight, FlyingAttackLeft,
            LaserAttackRight, LaserAttackLeft,
            DamagedRight, DamagedLeft,
        }
        Random rnd;
        /// <summary>
        /// Its handler runs once per frame from NewOnUpdate. Setting it together with a new cTimer
        /// starts the next phase.
        /// </summary>
        ActionState CurrentState;
        Player player;
        int AttackCount;
        EffectActor BlazingStar, miniLaser;
        /// <summary>
        /// Where Stand_Wait goes when its timer ends. EnterRoom and LaserAttack set FlyingToOut,
        /// while Damage and FlyingOut set Attack_Laser.
        /// </summary>
        ActionState NextState;
        /// <summary>
        /// Read at the start of NewOnUpdate, so a value set inside a state handler takes effect on
        /// the next frame. The flying states clear it.
        /// </summary>
        bool CheckCollision = true;
        /// <summary>
        /// Every star bullet from SpreadStarBullet is recorded here so Damage can vanish all that
        /// are still alive.
        /// </summary>
        List<Bullet> bulletList = new List<Bullet>();
        StaticSound SE_BulletVanish;
        /// <summary>
        /// The 3 passed to the base is the boss's hit count, matching the HP 3/2/1 cases in
        /// FlyingOut.
        /// </summary>
        public Marisa1st(Vector2D SetPos)
            : base(SetPos, 3)
        {
            SE_BulletVanish = SoundManager.CreateStaticSound("se/Boss/TamaKieru.wav", 30, Option.MaxSEVolume, false);
            rnd = new Random();

        }
        /// <summary>
        /// Fills one frame array per animations value from a single sheet. Standing, laser and
        /// damaged frames are 42x70 cells, and flying frames are 64x64 rectangles at rows y=140 and
        /// y=204.
        /// </summary>
        protected override void SetTexture()
        {
            Texture = GraphicsManager.CreateTexture("gfx/char/marisa/marisa.dds");

            animationsTextures = new RectF[Enum.GetValues(typeof(animations)).Length][];
            animationsTextures[(int)animations.StandLeft] = new RectF[3] { Common.CutTexture(0, 1, 42, 70), Common.CutTexture(1, 1, 42, 70), Common.CutTexture(2, 1, 42, 70) };
            animationsTextures[(int)animations.StandRight] = new RectF[3] { Common.CutTexture(0, 0, 42, 70), Common.CutTexture(1, 0, 42, 70), Common.CutTexture(2, 0, 42, 70) }; ;

            animationsTextures[(int)animations.LaserAttackRight] = new RectF[2] { Common.CutTexture(4, 0, 42, 70), Common.CutTexture(5, 0, 42, 70) }; ;
            animationsTextures[(int)animations.LaserAttackLeft] = new RectF[2] { Common.CutTexture(4, 1, 42, 70), Common.CutTexture(5, 1, 42, 70) }; ;

            animationsTextures[(int)animations.FlyingAttackRight] = new RectF[2] { new RectF(0, 140, 64, 64), new RectF(64, 140, 64, 64) };
            animationsTextures[(int)animations.FlyingAttackLeft] = new RectF[2] { new RectF(0, 204, 64, 64), new RectF(64, 204, 64, 64) };

            animationsTextures[(int)animations.DamagedRight] = new RectF[1] { Common.CutTexture(4, 2, 42, 70) };
            animationsTextures[(int)animations.DamagedLeft] = new RectF[1] { Common.CutTexture(4, 3, 42, 70) };


            // Initial frame until ChangeAnimation first runs: standing, facing left, first frame.
            Src = animationsTextures[(int)animations.StandLeft][0];
        }
        /// <summary>
        /// Resets the fight each time the room is entered: full HP, standing facing left for 3000
        /// ms, gravity on, zero velocity, a fresh bullet list, and both effects stopped.
        /// </summary>
        public override void EnterRoom()
        {
            base.EnterRoom();
            EnemyDirection = Common.Direction.Left;
            HP = BossMAXHP;
            CurrentState = ActionState.Stand_Wait;
            IsHitToPlayer = true;
            // 3000 ms is 180 ticks under TimeCounter's 0.06 ticks per ms.
            cTimer = new TimeCounter(3000);
            IsInvincible = false;

            bulletList = new List<Bullet>();//生成しなおす
            player = (this.Scene as EntityStageScene).player;
            // Spawns 5 units above InitPosition in negative Y. Position is then re-read from the
            // body so the two agree.
            body.SetPosition(InitPosition - new Vector2D(0, 5));
            body.SetVelocityZero();
            body.EnableGravityEffect(true);
            Position = body.GetPosition();
            CheckCollision = true;
            // These effects are created in Init, so Init must have run before EnterRoom calls
            // Stop.
            BlazingStar.Stop();
            miniLaser.Stop();

            // The first attack after the opening wait is always the fly-out sequence.
            NextState = ActionState.FlyingToOut;
        }
        /// <summary>
        /// Creates the star and laser effect actors once and adds them to the scene. They are
        /// reused, started by Play and halted by Stop, rather than recreated.
        /// </summary>
        protected override void Init()
        {

            body.EnableGravityEffect(true);
            BlazingStar = new EffectActor("effect/BlazingStar.efk");

            BlazingStar.SetSize(new Vector2D(5, 5));
            Scene.AddActor(BlazingStar);

            miniLaser = new EffectActor("effect/Marisa_Laser.efk");
            miniLaser.SetSize(new Vector2D(5, 5));
            Scene.AddActor(miniLaser);
        }
        /// <summary>
        /// Sets alpha and the frame for the current state and direction. Each frame is held 10
        /// ticks and looped: with 3 stand frames at Time=47, the index is 47/10 % 3 = 1.
        /// </summary>
        protected override void ChangeAnimation()
        {
            if (CurrentState == ActionState.Damaged)
            {
                // Blinks while Damaged, switching between 0.2 and full alpha every 5 ticks. Dead
                // uses the damaged frames at full alpha.
                if (Time / 5 % 2 == 0) Color.A = 0.2f;
                else Color.A = 1f;
            }
            else
                Color.A = 1;

            switch (CurrentState)
            {
                case ActionState.Damaged:
                case ActionState.Dead:
                    if (EnemyDirection == Common.Direction.Right) Src = animationsTextures[(int)animations.DamagedRight][Time / 10 % animationsTextures[(int)animations.DamagedRight].Length];
                    else Src = animationsTextures[(int)animations.DamagedLeft][Time / 10 % animationsTextures[(int)animations.DamagedLeft].Length];
                    break;
                case ActionState.Stand_Wait:
                case ActionState.Jump:
                    if (EnemyDirection == Common.Direction.Right) Src = animationsTextures[(int)animations.StandRight][Time / 10 % animationsTextures[(int)animations.StandRight].Length];
                    else Src = animationsTextures[(int)animations.StandLeft][Time / 10 % animationsTextures[(int)animations.StandLeft].Length];

                    break;

                case ActionState.Attack_Laser:
                    if (EnemyDirection == Common.Direction.Right) Src = animationsTextures[(int)animations.LaserAttackRight][Time / 10 % animationsTextures[(int)animations.LaserAttackRight].Length];
                    else Src = animationsTextures[(int)animations.LaserAttackLeft][Time / 10 % animationsTextures[(int)animations.LaserAttackLeft].Length];
                    break;

                case ActionState.FlyingToOut:
                case ActionState.FlyingAttack:
                case ActionState.FlyingBack:
                    if (EnemyDirection == Common.Direction.Right) Src = animationsTextures[(int)animations.FlyingAttackRight][Time / 10 % animationsTextures[(int)animations.FlyingAttackRight].Length];
                    else Src = animationsTextures[(int)animations.FlyingAttackLeft][Time / 10 % animationsTextures[(int)animations.FlyingAttackLeft].Length];
                    break;
              
            }

        }
        /// <summary>
        /// Collision control runs before the state handler, so it uses the flag left by the
        /// previous frame. ChangeAnimation runs last so the sprite reflects any state change made
        /// this frame.
        /// </summary>
        public override void NewOnUpdate()
        {
          

            if (CheckCollision)
            {
                CollisionControl();
            }


            switch (CurrentState)
            {
                case ActionState.Stand_Wait:
                    CheckCollision = true;
                    StandWait();
                    break;
                case ActionState.Jump:
                    CheckCollision = true;
                    Jump();
                    break;
                case ActionState.Attack_Laser:
                    CheckCollision = true;
                    LaserAttack();
                    break;
                case ActionState.FlyingToOut:
                    // Flying states skip collision control, which lets the boss leave the map and
                    // re-enter from outside it.
                    CheckCollision = false;
                    FlyingOut();
                    break;
                case ActionState.FlyingAttack:
                    CheckCollision = false;
                    FlyingAttack();
                    break;
                case ActionState.FlyingBack:
                    CheckCollision = false;
                    FlyingBack();
                    break;

                case ActionState.Damaged:
                    CheckCollision = true;
                    ActionDamage();
                    break;

                case ActionState.Dead:
                    CheckCollision = true;
                    ActionDead();
                    break;

            }
            ChangeAnimation();

        }
        /// <summary>
        /// Faces the player and stops all motion once on the floor. When the timer ends it enters
        /// NextState: 1000 ms for the laser, otherwise 4500 ms, which FlyingOut then uses as its
        /// minimum flight time.
        /// </summary>
        private void StandWait()
        {
            if (Position.X > player.Position.X) EnemyDirection = Common.Direction.Left;
            else EnemyDirection = Common.Direction.Right;

            if (OnFloor)
            {
                body.SetVelocityZero();
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = NextState;
                if (CurrentState == ActionState.Attack_Laser)
                    cTimer = new TimeCounter(1000);
                else
                    cTimer = new TimeCounter(4500);
            }
        }
        /// <summary>
        /// Entered from FlyingBack with gravity already on. On entry it clears OnFloor, then
        /// cancels horizontal speed once landed while keeping vertical speed. After 3500 ms it
        /// starts the laser.
        /// </summary>
        private void Jump()
        {
            if (cTimer.InitFlag)
            {
                OnFloor = false;
                cTimer.InitFlag = false;
                CheckCollision = true;
            }
            if (OnFloor)
            {
                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));
            }

            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.Attack_Laser;
                cTimer = new TimeCounter(1000);
            }
        }
        /// <summary>
        /// Runs over a 1000 ms timer, which is 60 ticks. Below 10 % of the timer it turns to face
        /// the player. Above 10 % it starts the laser effect once. Above 80 % it tests a hit box
        /// each frame. At the end it hands over to Stand_Wait.
        /// </summary>
        private void LaserAttack()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                SE_Charge3.Play(false);
            }
            if (cTimer.GetCurrentState() < 0.1f)
            {
                if (Position.X > player.Position.X) EnemyDirection = Common.Direction.Left;
                else EnemyDirection = Common.Direction.Right;

            }
            else if (cTimer.GetCurrentState() > 0.1f && !cTimer.TerminalCount())
            {
                // The hit box is 1000 long and 5 high. Shifting its centre by half the length puts
                // it entirely on the facing side of the boss.
                const float laserLength = 1000;
                float offset = laserLength / 2;

                if (EnemyDirection == Common.Direction.Left) offset = -offset;
                // Checked every frame so the effect is started once rather than restarted. The
                // rotation is 0 degrees facing right and 180 facing left.
                if (!miniLaser.IsPlaying())
                {
                    if (EnemyDirection == Common.Direction.Right) miniLaser.SetRotation(0, 0, 0);
                    else miniLaser.SetRotation(0, 0, 180);
                    miniLaser.Play(Position + new Vector2D(0, 5), false);
                }
                if (cTimer.GetCurrentState() > 0.8 && !cTimer.TerminalCount())
                {
                    ObjectAttribute attr = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.ALL, Team.ALL, body.GetShape().Group);
                    // The box is centred ahead of the boss by its current velocity and filtered to
                    // the player collision bit.
                    CollisionObject[] COPs = GetHitRectangleObjects(Position + body.GetVelocity() + new Vector2D(offset, 0), new Vector2D(laserLength, 5), attr, body.GetShape(), true);
                    foreach (CollisionObject COp in COPs)
                    {
                        if (COp != null)
                        {
                            //突然死させる
                            COp.GetBodyActor2D().Damage(this);
                            // Damages the first non-null hit and leaves for this frame. This
                            // branch only runs while the timer is not terminal, so the
                            // end-of-laser check below is not skipped on the final frame.
                            return;
                        }
                    }

                }
            }


            if (cTimer.TerminalCount())
            {
                NextState = ActionState.FlyingToOut;
                CurrentState = ActionState.Stand_Wait;
                cTimer = new TimeCounter(1000);
            }
        }
        /// <summary>
        /// Leaves the hurt state after its 1000 ms timer. It waits 1000 ms in Stand_Wait and goes
        /// on to the NextState that Damage set, which is the laser, and can again hurt the player
        /// on contact.
        /// </summary>
        public void ActionDamage()
        {
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.Stand_Wait;
                cTimer = new TimeCounter(1000);
                IsHitToPlayer = true;
            }
        }
        public override void Damage()
        {
            // Ignores hits while already Damaged, and while the boss's X is outside the map range,
            // which covers the off-screen parts of the flying states.
            if (CurrentState == ActionState.Damaged) return;
            if (GetPositionRate().X > 1 || GetPositionRate().X < 0) return;
            Effect_Damage.Play(Position, false);
            if (OnFloor)
                body.SetVelocity(new Vector2D(0, body.GetVelocity().Y));

            // Cancels any flight: gravity back on, constant force cleared and velocity zeroed. The
            // stopped effects mean no laser or star trail continues after a hit.
            body.EnableGravityEffect(true);
            body.ApplyConstantForce(new Vector2D());
            body.SetVelocityZero();
            Position = body.GetPosition();
            CheckCollision = true;
            BlazingStar.Stop();
            miniLaser.Stop();
            IsHitToPlayer = false;

            if (Position.X > player.Position.X) EnemyDirection = Common.Direction.Left;
            else EnemyDirection = Common.Direction.Right;
            // After recovering, the boss goes straight to the laser instead of flying out.
            NextState = ActionState.Attack_Laser;
            HP--;
            // HP 1 goes to 0 and enters Dead for 2000 ms. Higher values enter Damaged for 1000 ms.
            if (HP <= 0)
            {
                CurrentState = ActionState.Dead;
                cTimer = new TimeCounter(2000);
                SE_Dead.Play(false);

            }
            else
            {

                CurrentState = ActionState.Damaged;
                cTimer = new TimeCounter(1000);
                SE_Damage.Play(false);
            }

            // Every still-alive bullet in the list is vanished, and the vanish sound plays once
            // only if at least one was.
            bool PlayFlag = false;

            foreach (Bullet bullet in bulletList)
            {
                if (bullet != null)
                {
                    if (bullet.IsAlive)
                    {
                        PlayFlag = true;
                        bullet.BeVanished();

                    }
                }
            }

            if (PlayFlag)
                SE_BulletVanish.Play(false);

        }
        /// <summary>
        /// On entry it heads away from its half of the map: a boss right of centre (rate above 0.5)
        /// flies left. Gravity is disabled and a horizontal impulse of 0.2 is added every frame.
        /// </summary>
        private void FlyingOut()
        {

            if (cTimer.InitFlag)
            {
                NextState = ActionState.Attack_Laser;
                cTimer.InitFlag = false;
                if (GetPositionRate().X > 0.5f) EnemyDirection = Common.Direction.Left;
                else EnemyDirection = Common.Direction.Right;
                body.EnableGravityEffect(false);
            }

            if (EnemyDirection == Common.Direction.Right)
            {
                body.ApplyImpulseForce(new Vector2D(0.2f, 0));
            }
            else
            {
                body.ApplyImpulseForce(new Vector2D(-0.2f, 0));
            }

            // Hands over only when the boss is outside the map and the timer from Stand_Wait (4500
            // ms) has also ended.
            if (GetPositionRate().X < 0 || GetPositionRate().X > 1f)
            {
                if (cTimer.TerminalCount())
                {
                    CurrentState = ActionState.FlyingAttack;

                    // The number of passes scales with remaining HP: one pass at 3 HP, three at 2
                    // or 1. Any other HP leaves AttackCount unchanged.
                    switch(HP)
                    {
                        case 3:
                            AttackCount = 1;
                            break;
                        case 2:
                            AttackCount = 3;
                            break;
                        case 1:
                            AttackCount = 3;
                            break;
                    }
                    cTimer = new TimeCounter(3000);
                }

            }
        }
        /// <summary>
        /// Each pass places the boss just outside the edge it is beyond and flies it across, firing
        /// star fans while it is on screen. When the 3000 ms timer ends it either starts another
        /// pass or moves to FlyingBack.
        /// </summary>
        private void FlyingAttack()
        {
            // Runs at the start of every pass, because each new TimeCounter starts with InitFlag
            // true.
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                SE_Charge.Play(false);
                if (GetPositionRate().X > 0.5f) EnemyDirection = Common.Direction.Left;
                else EnemyDirection = Common.Direction.Right;
                body.EnableGravityEffect(false);
                body.SetVelocityZero();
                Vector2D mapSize = (this.Scene as EntityStageScene).GetMapSizeCount() * 64f;
                float SetX = 0;
                // Beyond the left edge it restarts at X=-64. Otherwise it restarts at
                // mapSize.X+64, so it always re-enters from the side it just left.
                if (GetPositionRate().X < 0)
                {
                    SetX = -64f;
                }
                else
                {
                    SetX = mapSize.X + 64f;
                }
                // Random height between 15 % and 25 % of the map height.
                body.SetPosition(new Vector2D(SetX, ((float)rnd.NextDouble() * 0.1f + 0.15f) * mapSize.Y));
            }
            if (cTimer.TerminalCount())
            {
                if (--AttackCount <= 0)
                {

                    CurrentState = ActionState.FlyingBack;
                }
                else
                {
                    // Reassigning the same state with a fresh timer re-runs the entry block for
                    // the next pass.
                    CurrentState = ActionState.FlyingAttack;

                }
                cTimer = new TimeCounter(3000);

            }
            else
            {


                if (EnemyDirection == Common.Direction.Right)
                {
                    body.ApplyImpulseForce(new Vector2D(0.1f, 0));
                    // Fires every 15 ticks, or every 5 ticks at HP 1 or less. The fan alternates
                    // between 11 and 10 bullets by Time/5 parity. The colour cycles through four
                    // BulletColor values every 15 ticks: at Time=45, 45/15 % 4 = 3.
                    if (Time % 15 == 0 ||  (Time % 5 == 0 && HP <= 1))
                    {
                        if (GetPositionRate().X > 0 && GetPositionRate().X < 1)
                        {
                            if (Time / 5 % 2 == 0)
                                SpreadStarBullet(Position, player.Position, 11, 36, 3, (Bullet.BulletColor)(Time / 15 % 4));
                            else
                                SpreadStarBullet(Position, player.Position, 10, 36, 3, (Bullet.BulletColor)(Time / 15 % 4));
                            SE_Shoot2.Play(false);
                        }

                    }


                }
                else
                {
                    body.ApplyImpulseForce(new Vector2D(-0.1f, 0));
                    if (Time % 15 == 0 || (Time % 5 == 0 && HP <= 1))
                    {
                        if (GetPositionRate().X > 0 && GetPositionRate().X < 1)
                        {
                            if (Time / 5 % 2 == 0)
                                SpreadStarBullet(Position, player.Position, 11, 36, 3, (Bullet.BulletColor)(Time / 15 % 4));
                            else
                                SpreadStarBullet(Position, player.Position, 10, 36, 3, (Bullet.BulletColor)(Time / 15 % 4));
                            SE_Shoot2.Play(false);
                        }

                    }

                }

                // On the last HP each frame leaves a red MotionBlur copy of the current sprite one
                // drawing layer behind.
                if (HP == 1)
                {
                    MotionBlur Kemuri = new MotionBlur(Position, Texture, Src, Angle, DrawingPriority - 1, Color.Red, 10);
                    Scene.AddActor(Kemuri);
                }
                
            }
        }

        /// <summary>
        /// On entry it snaps to just outside the nearer side edge at its current height and sets
        /// speed 7 toward the map centre. It hands over to Jump once X is within 40–60 % of the map
        /// width.
        /// </summary>
        private  void FlyingBack()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                if (GetPositionRate().X > 0.5f) EnemyDirection = Common.Direction.Left;
                else EnemyDirection = Common.Direction.Right;
                body.EnableGravityEffect(false);
                Vector2D mapSize = (this.Scene as EntityStageScene).GetMapSizeCount() * 64f;
                float SetX = 0;
                if (GetPositionRate().X < 0)
                {
                    SetX = -64f;
                }
                else
                {
                    SetX = mapSize.X + 64f;
                }
                body.SetPosition(new Vector2D(SetX, body.GetPosition().Y));

                // The direction is normalized, then scaled, so the speed is 7 regardless of
                // distance.
                Vector2D targetCenter = mapSize / 2;
                Vector2D speed = targetCenter - body.GetPosition();
                speed.Normalize();
                body.SetVelocity(7 * speed);

            }
            if (GetPositionRate().X > 0.4f && GetPositionRate().X < 0.6f)
            {

                CurrentState = ActionState.Jump;
                body.EnableGravityEffect(true);
                cTimer = new TimeCounter(3500);
            }
        }

        /// <summary>
        /// Converts a target point into a centre angle in degrees. atan2 is negated here and
        /// negated again in the other overload, so the fan centres on the target.
        /// </summary>
        private void SpreadStarBullet(Vector2D StartPosition, Vector2D TargetDirection, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletColor BulletColor)
        {
            Vector2D dist = TargetDirection - StartPosition;
            float angle = -(float)(Math.Atan2(dist.Y, dist.X));
            SpreadStarBullet(StartPosition, Expand.Rad2Deg(angle), BulletCount, EachAngle, BulletSpeed, BulletColor);
        }
        /// <summary>
        /// With an odd count, the middle bullet points at the centre angle and the others step by
        /// EachAngle either side. With an even count, no bullet is on the centre and the bullets
        /// sit symmetrically around it. Every bullet is added to the scene and to bulletList.
        /// </summary>
        private void SpreadStarBullet(Vector2D StartPosition, float CenterAngle, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletColor BulletColor)
        {
            if (BulletCount < 1) return;

            if (BulletCount % 2 == 1)
            {
                for (int i = 0; i < BulletCount; i++)
                {
                    // For 11 bullets the steps run from -5 to 5. At 36 degrees that is -180 to
                    // 180, so both outermost bullets point directly away from the target.
                    int step = i - (BulletCount / 2);
                    Vector2D speed = new Vector2D();
                    speed.X = (float)(Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * step));
                    speed.Y = (float)(Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * step));
                    speed = BulletSpeed * speed;
                    Bullet newbullet = new Bullet(StartPosition, speed, 1, true, Bullet.BulletType.Star, BulletColor, true);
                    Scene.AddActor(newbullet);
                    bulletList.Add(newbullet);
                }

            }
            else
            {

                // For 10 bullets at 36 degrees the offset is 162 degrees, giving angles from -162
                // to 162 in 36-degree steps around the centre.
                float offset = Expand.Deg2Rad(EachAngle * ((BulletCount - 1) / 2f));
                for (int i = 0; i < BulletCount; i++)
                {
                    Vector2D speed = new Vector2D();
                    speed.X = (float)(Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * i - offset));
                    speed.Y = (float)(Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * i - offset));
                    speed = BulletSpeed * speed;
                    Bullet newbullet = new Bullet(StartPosition, speed, 1, true, Bullet.BulletType.Star, BulletColor, true);
                    Scene.AddActor(newbullet);
                    bulletList.Add(newbullet);
                }

            }

        }
    }
}
