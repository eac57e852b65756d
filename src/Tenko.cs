/*
 * Runs a boss enemy as a timed state machine. Each frame NewOnUpdate does the following in order:
 * it runs collision when allowed and forces a fall attack once the Y position rate passes 1.2. It
 * then calls the Action method for CurrentState, lets ChangeAnimation pick the sprite and counts
 * down invincibility. Each Action method does its setup once, when the fresh TimeCounter's init
 * flag is set, and moves on by assigning CurrentState and a new TimeCounter, mostly when the
 * counter expires. States share body gravity, velocity, CheckCollision, target and FallTarget, so
 * a state keeps whatever the previous one left unless its own setup resets it. At HP 1 or below
 * only Explosion actors can hurt the boss. HP 1 also brings the triple fall run, the three-stone
 * summon and a red afterimage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;

namespace FENNOVEL
{
    /// <summary>
    /// Boss enemy built on BossBase; all behavior is scheduled through CurrentState and the
    /// inherited cTimer.
    /// </summary>
    class Tenko : BossBase
    {

        /// <summary>
        /// Replaced with an empty list on every EnterRoom.
        /// </summary>
        private List<Bullet> bulletList = new List<Bullet>();

        /// <summary>
        /// Each value is dispatched to an Action method in NewOnUpdate and drawn by
        /// ChangeAnimation.
        /// </summary>
        private enum ActionState
        {
Wait, 
Damaged, 
Dead, 
Guard, 
HoppingAttack, 
FallAttack_Ready, 
FallAttack_Fall, 
FallAttack_Swing, 
SwordAttack_Near, 
SwordAttack_Charge, 
SwordAttack_Swing, 
HangekiReady, 
HangekiAttack, 
SummonKaname,



        }

        /// <summary>
        /// Row index into animationsTextures; SetTexture sizes that array from this enum's count,
        /// so every value needs an entry there.
        /// </summary>
        private enum animations
        {
            StandLeft,
            StandRight,
            HorizontalSwingLeft,
            HorizontalSwingRight,
            VerticalSwingRight,
            VerticalSwingLeft,
            ReadySwingRight,
            ReadySwingLeft,
            DamageRight,
            DamageLeft
        }

        private ActionState CurrentState;

        private Player player;

        /// <summary>
        /// Fixed part of CenterOffset; ChangeAnimation adds offsetPosition to it every frame.
        /// </summary>
        private readonly Vector2D CenterOffset2;

        /// <summary>
        /// Gates CollisionControl in NewOnUpdate. SwordAttack_Near, FallAttack_Ready and the 1.2
        /// position-rate check clear it. Only the end of FallAttack_Ready, HoppingAttack setup,
        /// Damaged setup and EnterRoom set it again, so it stays off through a sword charge, the
        /// swing and the following Wait.
        /// </summary>
        private bool CheckCollision = true;

/// <summary>
/// Extra sprite offset chosen per state: (0,32) while the tall ready-swing frames show, zero
/// otherwise.
/// </summary>
private Vector2D offsetPosition;

        /// <summary>
        /// Separate sprite actor that NewOnUpdate moves along with the boss each frame and that
        /// blinks with it.
        /// </summary>
        private BaseActor2D KanameIshi;

        /// <summary>
        /// Frames left in the damage window; NewOnUpdate lowers it by one per update, Damage
        /// ignores hits while it is above zero, and ChangeAnimation blinks both sprites meanwhile.
        /// </summary>
        private int InvincibleTimer;

        StaticSound SE_BulletVanish;

        StaticSound SE_Dosun;

        /// <summary>
        /// Falls left in the current fall-attack run. Only Wait sets it, to 3 at HP 1. Every swing
        /// decrements it, so a run that starts with it at 0 or below ends after one fall.
        /// </summary>
        private int FallAttackCount;

        /// <summary>
        /// Read by ChangeAnimation: false shows the ready pose during the fall states, true shows
        /// the vertical swing frame.
        /// </summary>
        private bool AnimationSwing;

        private ShakeControler Shake;

        EffectActor Effect_Guard;

        EffectActor Effect_Sword;

        StaticSound SE_Guard;

        /// <summary>
        /// Point above the player, fixed when FallAttack_Ready starts, so later player movement
        /// doesn't change it.
        /// </summary>
        private Vector2D FallTarget;

        /// <summary>
        /// Limits the landing shake, sound and spatter to once per landing.
        /// </summary>
        private bool IsShaked;

        /// <summary>
        /// Shared by SwordAttack_Near (spot beside the player) and SummonKaname (spawn point above
        /// the player); each sets it in its own setup.
        /// </summary>
        private Vector2D target;

        /// <summary>
        /// Frames the hop stays on the floor after a shaking landing.
        /// </summary>
        private int HoppingWait;

        /// <summary>
        /// Loads sounds and the damage effect and sets body size and the fixed center offset; the
        /// actors that need Scene are made later in Init.
        /// </summary>
        public Tenko(Vector2D SetPos):base(SetPos,4)
        {
            SE_BulletVanish = SoundManager.CreateStaticSound("se/Boss/TamaKieru.wav", 30, Option.MaxSEVolume, false);
            SE_Dosun = SoundManager.CreateStaticSound("se/Boss/Dosun.wav", 10, Option.MaxSEVolume, false);
            Effect_Damage = new EffectActor("effect/Damage2.efk");
            BodySize = new Point2D(42, 94);
            CenterOffset2 = new Vector2D(0f, 17f);
            MAXNejiTimer = 5;
            SE_Guard = SoundManager.CreateStaticSound("se/Boss/gakin.wav", 5, Option.MaxSEVolume, false);
        }

        /// <summary>
        /// Builds one frame array per animations value from the single texture. Stand animations
        /// get three 42x64 frames, swings a single 84x64 frame, ready-swings three 84x128 frames
        /// and damage one frame.
        /// </summary>
        protected override void SetTexture()
        {
            Texture = GraphicsManager.CreateTexture("gfx/char/tenko/tenko.dds");
            animationsTextures = new RectF[System.Enum.GetValues(typeof(animations)).Length][];

            animationsTextures[(int)animations.StandLeft] = new RectF[]
            {
                Common.CutTexture(0,0,42,64),
                Common.CutTexture(1,0,42,64),
                Common.CutTexture(2,0,42,64),
            };
            animationsTextures[(int)animations.StandRight] = new RectF[]
            {
                Common.CutTexture(0,1,42,64),
                Common.CutTexture(1,1,42,64),
                Common.CutTexture(2,1,42,64),
            };
            animationsTextures[(int)animations.HorizontalSwingLeft] = new RectF[]
            {
                Common.CutTexture(0,2,84,64),
            };
            animationsTextures[(int)animations.HorizontalSwingRight] = new RectF[]
            {
                Common.CutTexture(0,3,84,64),
            };
            animationsTextures[(int)animations.VerticalSwingRight] = new RectF[]
            {
                Common.CutTexture(1,3,84,64),
            };
            animationsTextures[(int)animations.VerticalSwingLeft] = new RectF[]
            {
                Common.CutTexture(1,2,84,64),
            };
            animationsTextures[(int)animations.ReadySwingLeft] = new RectF[]
            {
                Common.CutTexture(0,2,84,128),
                Common.CutTexture(1,2,84,128),
                Common.CutTexture(2,2,84,128),
            };
            animationsTextures[(int)animations.ReadySwingRight] = new RectF[]
            {
                Common.CutTexture(0,3,84,128),
                Common.CutTexture(1,3,84,128),
                Common.CutTexture(2,3,84,128),
            };
            animationsTextures[(int)animations.DamageLeft] = new RectF[]
            {
                Common.CutTexture(4,0,42,64),
            };
            animationsTextures[(int)animations.DamageRight] = new RectF[]
            {
                Common.CutTexture(4,1,42,64),
            };
            

            // Starts on the first left-facing stand frame, matching the Left facing that EnterRoom
            // sets.
            this.Src = animationsTextures[(int)animations.StandLeft][0];
        }

        //敵が入場したときに呼ばれるイベントハンドラ
        public override void EnterRoom()
        {
            // Resets everything an earlier visit may have left (HP, position, velocity, gravity,
            // invincibility, collision and effects), then starts in Wait with a 2000 ms counter.
            base.EnterRoom();
            EnemyDirection = Common.Direction.Left;
            HP = BossMAXHP;
            InvincibleTimer = 0;
            this.body.SetPosition(this.InitPosition);
            IsInvincible = false;
            bulletList = new List<Bullet>();
            // The scene must be an EntityStageScene; player and Shake are read from it here and
            // used by every state.
            this.player = ((EntityStageScene)Scene).player;
            this.CheckCollision = true;
            this.body.SetVelocityZero();
            this.body.EnableGravityEffect(true);
            Position = body.GetPosition();
            Effect_Damage.Stop();
            // Effect_Guard is only created in Init, so Init has to have run before this.
            Effect_Guard.Stop();
            CurrentState = ActionState.Wait;
            cTimer = new TimeCounter(2000);
            Shake = ((EntityStageScene)Scene).Shake;
        }

        /// <summary>
        /// Creates the actors that live alongside the boss in the scene: the stone sprite drawn 27
        /// units up, and the guard and sword effects.
        /// </summary>
        protected override void Init()
        {
            body.EnableGravityEffect(true);

            KanameIshi = new BaseActor2D();
            KanameIshi.Texture = GraphicsManager.CreateTexture("gfx/char/tenko/KanameIshi.dds");
            KanameIshi.SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "KanameIshi");
            KanameIshi.CenterOffset =new Vector2D(0f,-27f);
            Scene.AddActor(KanameIshi);

            Effect_Guard = new EffectActor("effect/Tenshi_Guard.efk");
            Effect_Guard.SetSize(new Vector2D(5f, 5f));
            Scene.AddActor(Effect_Guard);
            Effect_Sword = new EffectActor("effect/Tenshi_Sword.efk");
            Scene.AddActor(Effect_Sword);
            EffectActor Effect_Hit = new EffectActor("effect/Tenshi_Hit.efk");
        }

        //敵のアニメーション状態遷移を管理するメソッド

        protected override void ChangeAnimation()
        {
            // While invincible, alpha alternates every 10 values of Time on both sprites: Time 0
            // to 9 gives 0.5, 10 to 19 gives 1, and so on.
            if (InvincibleTimer > 0)
            {
                if (Time / 10 % 2 == 0)
                {
                    Color.A = 0.5f;
                    KanameIshi.Color.A = 0.5f;
                }
                else
                {
                    Color.A = 1f;
                    KanameIshi.Color.A = 1f;
                }
            }
            else
            {
                Color.A = 1f;
                KanameIshi.Color.A = 1f;
            }

            // States not listed here, such as SwordAttack_Near, keep the sprite and offset from
            // the previous frame.
            switch (CurrentState)
            {
                // These states turn toward the player and cycle the three stand frames, each held
                // for 10 values of Time: Time 25 gives frame 2, Time 31 gives frame 0.
                case ActionState.Wait:
                case ActionState.HoppingAttack:
                case ActionState.FallAttack_Ready:
                case ActionState.SummonKaname:
                    offsetPosition = new Vector2D();
                    if (player.Position.X > Position.X)
                    {
                        EnemyDirection = Common.Direction.Right;
                    }
                    else
                    {
                        EnemyDirection = Common.Direction.Left;
                    }
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        this.Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                    }
                    else
                    {
                        this.Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];

                    }
                    break;
// Guard keeps the current facing instead of turning toward the player.
case ActionState.Guard:
                    offsetPosition = new Vector2D();
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        this.Src = animationsTextures[(int)animations.StandRight][Time / 10 % 3];
                    }
                    else
                    {
                        this.Src = animationsTextures[(int)animations.StandLeft][Time / 10 % 3];

                    }
                    break;
                // Shows the ready pose, with its 32-unit downward offset, until ActionFallSwing
                // sets AnimationSwing; after that it shows the single vertical swing frame.
                case ActionState.FallAttack_Fall:
                case ActionState.FallAttack_Swing:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        if (!AnimationSwing)
                        {
                            offsetPosition = new Vector2D(0f, 32f);
                            this.Src = animationsTextures[(int)animations.ReadySwingRight][Time / 10 % 3];
                        }
                        else
                        {
                            offsetPosition = new Vector2D();
                            this.Src = animationsTextures[(int)animations.VerticalSwingRight][0];
                        }
                    }
                    else
                    {
                        if (!AnimationSwing)
                        {
                            offsetPosition = new Vector2D(0f, 32f);
                            this.Src = animationsTextures[(int)animations.ReadySwingLeft][Time / 10 % 3];
                        }
                        else
                        {
                            offsetPosition = new Vector2D();
                            this.Src = animationsTextures[(int)animations.VerticalSwingLeft][0];
                        }
                    }
                    break;
                case ActionState.SwordAttack_Charge:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        offsetPosition = new Vector2D(0f, 32f);
                        this.Src = animationsTextures[(int)animations.ReadySwingRight][Time / 10 % 3];
                    }
                    else
                    {
                        offsetPosition = new Vector2D(0f, 32f);
                        this.Src = animationsTextures[(int)animations.ReadySwingLeft][Time / 10 % 3];
                    }
                    break;
                case ActionState.SwordAttack_Swing:
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        offsetPosition = new Vector2D();
                        this.Src = animationsTextures[(int)animations.VerticalSwingRight][0];
                    }
                    else
                    {
                        offsetPosition = new Vector2D();
                        this.Src = animationsTextures[(int)animations.VerticalSwingLeft][0];
                    }
                    break;
                case ActionState.Damaged:
                case ActionState.Dead:
                    offsetPosition = new Vector2D();
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        this.Src = animationsTextures[(int)animations.DamageRight][0];
                    }
                    else
                    {
                        this.Src = animationsTextures[(int)animations.DamageLeft][0];

                    }
                    break;
            }
            // Example: during SwordAttack_Charge this gives (0,32)+(0,17) = (0,49).
            CenterOffset = offsetPosition + CenterOffset2;
        }

/// <summary>
/// Order matters: collision runs before the state acts, so a hit from Damage switches the state in
/// the same frame. The sprite is chosen only after the state has acted.
/// </summary>
public override void NewOnUpdate()
        {
            if (CheckCollision)
            {
                CollisionControl();
            }
            // While the Y position rate stays above 1.2, this restarts FallAttack_Ready every
            // frame. The recreated counter makes its setup re-target the point above the player
            // each time.
            if (GetPositionRate().Y > 1.2f)
            {
                CurrentState = ActionState.FallAttack_Ready;
                cTimer = new TimeCounter(1000);
                CheckCollision = false;
                body.SetVelocityZero();
            }
            switch (CurrentState)
            {
                case ActionState.Wait:
                    ActionWait();
                    break;
                case ActionState.FallAttack_Ready:
                    ActionFallReady();
                    break;
                case ActionState.FallAttack_Fall:
                    ActionFallFall();
                    break;
                case ActionState.FallAttack_Swing:
                    ActionFallSwing();
                    break;
                case ActionState.HoppingAttack:
                    ActionHoppingAttack();
                    break;
                case ActionState.SwordAttack_Near:
                    ActionSwordNear();
                    break;
                case ActionState.SwordAttack_Charge:
                    ActionSwordReady();
                    break;
                case ActionState.SwordAttack_Swing:
                    ActionSwordSwing();
                    break;
                case ActionState.SummonKaname:
                    ActionSummonKanameishi();
                    break;
                case ActionState.Guard:
                    ActionGuard();
                    break;
                case ActionState.Damaged:
                    ActionDamaged();
                    break;
                case ActionState.Dead:
                    ActionDead();
                    break;

            }
            ChangeAnimation();
            if (InvincibleTimer > 0)
            {
                InvincibleTimer--;
            }
            // Placed one velocity step ahead of Position.
            KanameIshi.Position = this.Position + body.GetVelocity();
            Expand.ToInteger(KanameIshi.Position);

            // Every frame at HP 1 adds a red motion-blur copy at the drawn position (Position
            // minus the current center offset), one step lower in draw priority.
            if (HP == 1)
            {
                MotionBlur MB = new MotionBlur(Position - (offsetPosition + CenterOffset2), this.Texture, this.Src, 0f, DrawingPriority - 1, Color.Red, 10);
                Scene.AddActor(MB);
            }
        }

/// <summary>
/// True when touching a side wall or the roof; floor contact is not counted.
/// </summary>
private bool TouchToFixed()
        {
            return TouchToRightWall || TouchToLeftWall || OnRoof;
        }

        /// <summary>
        /// Holds until the counter expires, leaving velocity, gravity and collision as the previous
        /// state set them. It then picks the next attack in priority order: a sword charge within
        /// 70 units, a dash beside the player when the player's Y position rate is below 0.5, a
        /// three-fall run at HP 1, otherwise 4000 ms of hopping.
        /// </summary>
        public void ActionWait()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
            }
            if (cTimer.TerminalCount())
            {
                if(Expand.LengthLessThanValue(Position,player.Position,70))
                {
                    CurrentState = ActionState.SwordAttack_Charge;
                    cTimer = new TimeCounter(700);
                }
                else if (player.GetPositionRate().Y < 0.5f)
                {
                    CurrentState = ActionState.SwordAttack_Near;
                    cTimer = new TimeCounter(2000);
                    return;
                }
                else
                {
                    if (HP == 1)
                    {
                        FallAttackCount = 3;
                        CurrentState = ActionState.FallAttack_Ready;
                        cTimer = new TimeCounter(1000);
                    }
                    else
                    {
                        CurrentState = ActionState.HoppingAttack;
                        cTimer = new TimeCounter(4000);
                    }

                }
            }
        }
        /// <summary>
        /// Flies toward FallTarget with collision off and has no time limit. It leaves only when
        /// within 32 units, then freezes in the air with gravity off and starts a 1000 ms
        /// FallAttack_Fall with collision back on.
        /// </summary>
        public void ActionFallReady()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                // Subtracting 300 in Y puts the target above the player, since upward jumps here
                // use negative Y impulses.
                FallTarget = player.Position - new Vector2D(0f, 300);
                CheckCollision = false;
            }
            if (!Expand.LengthLessThanValue(body.GetPosition(), FallTarget, 32))
            {
                Vector2D MoveVector = Expand.GetVectorToTarget(body.GetPosition(), FallTarget, true);
                // SetVelocity each frame replaces gravity and any earlier motion, giving a steady
                // speed of 10 times the direction vector.
                MoveVector *= 10;
                body.SetVelocity(MoveVector);
            }
            else
            {
                body.EnableGravityEffect(false);
                CurrentState = ActionState.FallAttack_Fall;
                body.SetVelocityZero();
                cTimer = new TimeCounter(1000);
                CheckCollision = true;
            }
        }
        /// <summary>
        /// Hovers still for 1000 ms in the ready pose; velocity is zeroed again every frame so
        /// nothing moves the boss during the wait.
        /// </summary>
        public void ActionFallFall()
        {

            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                body.SetVelocityZero();
                AnimationSwing = false;
                SE_Charge.Play(false);
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.FallAttack_Swing;
                cTimer = new TimeCounter(1000);
            }
            else
            {
                body.SetVelocityZero();
            }
        }
        /// <summary>
        /// Drops with gravity still off from FallAttack_Ready by adding a downward impulse of 1
        /// every airborne frame, so speed grows steadily. The 1000 ms counter runs from the start
        /// of the swing whether or not the boss has landed.
        /// </summary>
        public void ActionFallSwing()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                IsShaked = false;
                AnimationSwing = true;
            }

            if (!OnFloor)
            {
                body.ApplyImpulseForce(new Vector2D(0f, 1f));
                // Every 4th tick a red bullet leaves 20 units to the facing side, moving (3, 2) or
                // (-3, 2).
                if (Time % 4 == 0)
                {
                    if (EnemyDirection == Common.Direction.Right)
                    {
                        SquamaBullet S = new SquamaBullet(Position + new Vector2D(20f, 0f), new Vector2D(3f, 2f), true, SquamaBullet.BulletColor.Red, true);
                        Scene.AddActor(S);
                    }
                    else
                    {
                        SquamaBullet S = new SquamaBullet(Position + new Vector2D(-20f, 0f), new Vector2D(-3f, 2f), true, SquamaBullet.BulletColor.Red, true);
                        Scene.AddActor(S);
                    }

                }

                // Bombs in the boss's path are set off as it falls through them.
                CheckSmashBomb();

            }
            else
            {
                if (!IsShaked)
                {
                    SE_Dosun.Play(false);
                    IsShaked = true;
                    Shake.SetShake(20, new Vector2D(3f, 5f));
                    SpatterStar();
                }
                body.SetVelocityZero();
                // Gravity goes back on after landing so later states start grounded.
                body.EnableGravityEffect(true);

            }
            if (cTimer.TerminalCount())
            {
                // Example: Wait at HP 1 sets the count to 3. The first two swings take it to 2 and
                // 1 and go back to FallAttack_Ready; the third reaches 0 and picks a follow-up.
                FallAttackCount--;
                if (FallAttackCount <= 0)
                {
                    // Follow-ups in priority order; this close-range check uses 100 units and a
                    // 1000 ms charge, compared with 70 units and 700 ms in ActionWait.
                    if (player.GetPositionRate().Y < 0.5f)
                    {
                        CurrentState = ActionState.SwordAttack_Near;
                        cTimer = new TimeCounter(2000);
                        return;
                    }
                    if (Expand.LengthLessThanValue(Position, player.Position, 100))
                    {
                        CurrentState = ActionState.SwordAttack_Charge;
                        cTimer = new TimeCounter(1000);
                        return;
                    }
                    if (HP == 1)
                    {

                        CurrentState = ActionState.SummonKaname;
                        cTimer = new TimeCounter(2000);
                    }
                    else
                    {
                        CurrentState = ActionState.Wait;
                        cTimer = new TimeCounter(1000);
                    }
                }
                else
                {
                    CurrentState = ActionState.FallAttack_Ready;
                    cTimer = new TimeCounter(1000);
                }
            }
        }

        /// <summary>
        /// Stops in the air with gravity off and fixes target 300 above the player's body. After
        /// 2000 ms it drops one Kanameishi there, or three spaced 100 apart at HP 1, then waits
        /// 6000 ms with gravity still off.
        /// </summary>
        private void ActionSummonKanameishi()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                SE_Charge2.Play(false);
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
                target = player.GetBody().GetPosition() + new Vector2D(0, -300);
            }
            if (cTimer.TerminalCount())
            {
                Kanameishi K = new Kanameishi(target);
                Scene.AddActor(K);

                if (HP == 1)
                {
                     K = new Kanameishi(target + new Vector2D(-100f, 0f));
                    Scene.AddActor(K);

                    K = new Kanameishi(target + new Vector2D(100f,0f));
                    Scene.AddActor(K);
                }

                CurrentState = ActionState.Wait;
                cTimer = new TimeCounter(6000);
            }
        }

        /// <summary>
        /// Repeats hops toward the player for 4000 ms with collision on. The counter is only
        /// checked on the floor after the landing pause, so the state ends at a landing, not in
        /// mid-air.
        /// </summary>
        private void ActionHoppingAttack()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                body.SetVelocityZero();
                body.EnableGravityEffect(true);
                IsShaked = false;
                CheckCollision = true;
                HoppingWait = 0;
            }
            if (OnFloor)
            {
                body.SetVelocityZero();

                if (!IsShaked)
                {
                    // Landings before the counter's GetCurrentState passes 0.05 skip the shake,
                    // sound, spatter and pause.
                    if (cTimer.GetCurrentState() > 0.05f)
                    {
                        SE_Dosun.Play(false);
                        IsShaked = true;
                        Shake.SetShake(10, new Vector2D(3f, 5f));
                        SpatterStar();
                        HoppingWait = 20;
                    }
                }
                // Holds still on the floor during the 20-frame pause after a shaking landing,
                // before the next jump.
                if (IsShaked&& HoppingWait>0)
                {
                    HoppingWait--;
                    body.SetVelocityZero();
                    return;
                }

                // Random.Next(1, 3) returns 1 or 2, the horizontal part of a jump toward the
                // player's side; the vertical part is always -10.
                int RandomX = Common.random.Next(1, 3);
                if (Position.X > player.Position.X)
                {
                    body.ApplyImpulseForce(new Vector2D(-RandomX, -10f));
                }
                else
                {
                    body.ApplyImpulseForce(new Vector2D(RandomX, -10f));
                }
                // The jump impulse is already applied on the ending frame, so velocity is zeroed
                // again here.
                if (cTimer.TerminalCount())
                {
                    body.SetVelocityZero();
                    body.EnableGravityEffect(true);
                    if (player.GetPositionRate().Y < 0.5f)
                    {
                        CurrentState = ActionState.SwordAttack_Near;
                        cTimer = new TimeCounter(2000);
                    }
                    else
                    {
                        CurrentState = ActionState.FallAttack_Ready;
                        cTimer = new TimeCounter(1000);
                    }
                }
            }
            else
            {
                // Wall contact adds a bounce away from the wall plus an upward kick, with shake
                // and spatter, on every airborne frame that touches it.
                if (TouchToRightWall)
                {
                    body.ApplyImpulseForce(new Vector2D(-1f, -10f)); 
                    Shake.SetShake(10, new Vector2D(3f, 5f));
                    SE_Dosun.Play(false);
                    SpatterStar();
                }
                if (TouchToLeftWall)
                {
                    body.ApplyImpulseForce(new Vector2D(1f, -10f));
                    Shake.SetShake(10, new Vector2D(3, 5));
                    SE_Dosun.Play(false);
                    SpatterStar();
                }
                // Clearing this while airborne arms the shake for the next landing.
                IsShaked = false;
            }

        }
        /// <summary>
        /// Dashes with gravity and collision off to a point 60 units from the player on the boss's
        /// side, fixed at setup. Example: player at x 500 and boss at x 300 give a target at x 440.
        /// </summary>
        private void ActionSwordNear()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                if (player.Position.X > Position.X)
                {
                    target = player.Position + new Vector2D(-60, 0);
                }
                else
                {
                    target = player.Position + new Vector2D(60, 0);
                }
                body.EnableGravityEffect(false);
                body.SetVelocityZero();
                CheckCollision = false;
            }
            Vector2D UnitV = Expand.GetVectorToTarget(Position, target,true);

            // An impulse is added every frame, so speed keeps building until the target is reached
            // within 32 units or 2000 ms pass.
            body.ApplyImpulseForce(UnitV);
            
            if (Expand.LengthLessThanValue(Position, target, 32)|| cTimer.TerminalCount())
            {
                body.SetVelocityZero();
                CurrentState = ActionState.SwordAttack_Charge;
                cTimer = new TimeCounter(700);
            }
        }
        /// <summary>
        /// Faces the player once at setup, then holds still for the counter (700 or 1000 ms
        /// depending on the caller) before the 250 ms swing.
        /// </summary>
        private void ActionSwordReady()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                if (player.Position.X > Position.X)
                {
                    EnemyDirection = Common.Direction.Right;
                }
                else
                {
                    EnemyDirection = Common.Direction.Left;
                }
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
                SE_Charge3.Play(false);
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.SwordAttack_Swing;
                cTimer = new TimeCounter(250);
            }
        }
        /// <summary>
        /// Plays the sword effect once, turned 180 degrees about Y when facing left. Then it runs
        /// the hit check on every frame of the 250 ms swing before returning to Wait.
        /// </summary>
        private void ActionSwordSwing()
        {
            if (cTimer.GetInitFlagStateAndSetFlagFalse())
            {
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
                if (EnemyDirection == Common.Direction.Right)
                {
                    Effect_Sword.SetRotation(0,0,0);
                    Effect_Sword.Play(Position, false);
                }
                else
                {
                    Effect_Sword.SetRotation(0,180,0);
                    Effect_Sword.Play(Position, false);
                }

            }
            SwordAttack(EnemyDirection,new Vector2D(130,80));

            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.Wait;
                cTimer = new TimeCounter(1000);
            }


        }

        /// <summary>
        /// Holds still with gravity off until the counter expires, then returns to Wait for 1000
        /// ms.
        /// </summary>
        private void ActionGuard()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.Wait;
                cTimer = new TimeCounter(1000);
            }
        }
        /// <summary>
        /// Re-arms the 300-frame invincibility at setup so the window counts from the first Damaged
        /// frame. It also turns collision back on and holds for 2000 ms before a short 200 ms Wait.
        /// </summary>
        private void ActionDamaged()
        {
            if (cTimer.InitFlag)
            {
                cTimer.InitFlag = false;
                InvincibleTimer = 300;
                body.SetVelocityZero();
                body.EnableGravityEffect(false);
                CheckCollision = true;
            }
            if (cTimer.TerminalCount())
            {
                CurrentState = ActionState.Wait;
                cTimer = new TimeCounter(200);
            }
        }

        /// <summary>
        /// Checks a box whose near edge sits on the boss's center and which extends in the facing
        /// direction. With size (130, 80), facing left at x 400, the box is centered at x 335 and
        /// spans x 270 to 400.
        /// </summary>
        private void SwordAttack(Common.Direction Dir, Vector2D size)
        {
            int DirInt = 1;
            if (Dir == Common.Direction.Left)
            {
                DirInt = -1;
            }

            ObjectAttribute Attr = new ObjectAttribute(Extension_Collision.GetAttribute(this.body.GetShape()).TypeGroup, 3, Collision2D.Team.System, Collision2D.Team.System, this.body.GetShape().Group);
            CollisionObject[] Hits = GetHitRectangleObjects(Position + new Vector2D((DirInt*(size.X/2)), 0), new Vector2D(size.X, size.Y), Attr, this.body.GetShape(),true);


            foreach (CollisionObject collision in Hits)
            {
                if (collision != null)
                {
                    // break stops after the first non-null hit, so one call damages at most one
                    // object.
                    Expand.GetBodyActor2D(collision).Damage(this);
                    break;
                }

            }
        }
        /// <summary>
        /// Uses a 42x122 sensor box centered one velocity step ahead of Position. It keeps only
        /// actors whose exact type is Bomb (subclasses don't match) and calls Explosion on each.
        /// </summary>
        private void CheckSmashBomb()
        {
            ObjectAttribute Attr = new ObjectAttribute((ushort)Common.CollisionBits.Sensor, (ushort)Common.CollisionBits.Enemy, Collision2D.Team.System, Collision2D.Team.System, this.body.GetShape().Group);
            CollisionObject[] Hits = GetHitRectangleObjects(Position+body.GetVelocity(), new Vector2D(42,122), Attr, this.body.GetShape(),true);

            IEnumerable<Bomb> bombs = Hits.Where(p => Expand.GetBodyActor2D(p).GetType() == typeof(Bomb)).Select(p => (Bomb)Expand.GetBodyActor2D(p));
            foreach (Bomb bomb in bombs)
            {
                bomb.Explosion();
            }
        }

        /// <summary>
        /// Above HP 1, any source costs one HP, enters Damaged for 2000 ms and starts 300 frames of
        /// invincibility; hits during that window do nothing. At HP 1 or below, only an actor whose
        /// exact type is Explosion does damage, and anything else just shows the guard effect and
        /// sound.
        /// </summary>
        public override void Damage(BodyActor2D Reason)
        {

            if (this.HP <= 1)
            {
                if (Reason.GetType() == typeof(Explosion))
                {
                    if (InvincibleTimer == 0)
                    {
                        this.HP--;
                        InvincibleTimer = 300;
                        // Starting from HP 1 the decrement reaches 0, so this explosion kills: the
                        // Dead state runs for 3000 ms with invincibility cleared.
                        if (this.HP <= 0)
                        {
                            InvincibleTimer = 0;
                            this.CurrentState = ActionState.Dead;
                            cTimer = new TimeCounter(3000);
                            this.SE_Damage.Play(false);
                        }
                        else
                        {
                            this.CurrentState = ActionState.Damaged;
                            cTimer = new TimeCounter(2000);
                            this.Effect_Damage.Play(this.Position, false);
                            this.SE_Damage.Play(false);
                        }
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    // The guard effect and sound don't restart while the effect is still playing,
                    // so rapid hits don't stack them.
                    if (!Effect_Guard.IsPlaying())
                    {
                        SE_Guard.Play(false);
                        Effect_Guard.Play(Reason.Position + new Vector2D(10f, 0f), false);
                    }
                }
            }
            else if (InvincibleTimer == 0)
            {
                this.CurrentState = ActionState.Damaged;
                cTimer = new TimeCounter(2000);
                this.Effect_Damage.Play(this.Position, false);
                this.SE_Damage.Play(false);
                HP--;
                InvincibleTimer = 300;

            }
        }


        /// <summary>
        /// Landing debris that grows as HP falls: none at HP 4, two yellow bullets at HP 3, four at
        /// any other value. All are launched from 64 units below Position in mirrored pairs.
        /// </summary>
        private void SpatterStar()
        {
            if (HP == 4)
            {
                return;
            }
            else if (HP == 3)
            {
                SpatterBullet b1;
                b1 = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(3f, -6f), 5f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b1);
                b1 = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(-3f, -6f), -5f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b1);
            }
            else
            {
                SpatterBullet b;
                b = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(3f, -6f), 5f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b);
                b = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(-3f, -6f), -5f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b);
                // The second pair goes higher (-8 instead of -6) with a larger spin value than the
                // first.
                b = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(3f, -8f), 7f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b);
                b = new SpatterBullet(Position + new Vector2D(0, 64), new Vector2D(-3f, -8f), -7f, true, SpatterBullet.BulletColor.Yellow, false);
                Scene.AddActor(b);
            }

        }
    }
}
