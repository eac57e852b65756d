/*
 * Controls the playable character in a stage scene, moving it, resolving its collisions by hand
 * and choosing its animation frame. OnStart runs once to load sounds, effects and sprite
 * rectangles and to create the physics body. EnterRoom resets state each time a room is entered,
 * and OnUpdate runs once per update. OnUpdate handles the death sequence and warping first, then
 * moves the player through PlayerMove, resolves collisions, and finally picks a frame in
 * ChangeAnimation. These steps share frame-count timers (invincibility, catching, gliding,
 * dropping) and the floor, roof, wind and carrying flags that one step sets and the next one
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;

namespace FENNOVEL
{
    /// <summary>
    /// Player actor built on BodyActor2D. Every timer below is counted in OnUpdate calls: a value
    /// of 30 lasts 30 updates. OnUpdate reads OnFloor and OnRoof one update after the collision
    /// pass that set them.
    /// </summary>
    class Player : BodyActor2D
    {
        /// <summary>
        /// Length of one catch swing. The arm frame index is (CatchingTimerMAX - CatchingTimer) /
        /// 2, clamped to 3. With a timer of 9 the index is 0; with 4 it is 3; with 0 it is 5,
        /// clamped to 3.
        /// </summary>
        const int CatchingTimerMAX = 10;

        /// <summary>
        /// Start value of the death countdown. The pop effect plays on the update where
        /// PlayerDeadTimer still equals this value. The scene is told about the death when the
        /// timer reaches 0, so the sequence spans 121 updates.
        /// </summary>
        const int PlayerDeadMAX = 120;

        /// <summary>
        /// Damage sets InvincibleTimer to this value. While MaxInvincibleTime - InvincibleTimer is
        /// below 40 (timer 180 down to 141), the damaged pose is forced and most input is ignored.
        /// </summary>
        const int MaxInvincibleTime = 180;

        /// <summary>
        /// Cached cast of Scene, taken in OnStart. All stage queries (spawn point, player data, map
        /// size, shake) go through it.
        /// </summary>
        EntityStageScene entityStageScene;

        /// <summary>
        /// Fetched again on every EnterRoom. It holds the facing direction and the damage and death
        /// state, so GetPlayerDirection must not be called before the first EnterRoom.
        /// </summary>
        Common.PlayerData playerData;

        /// <summary>
        /// The actor being carried. PlayerCatch sets it together with haveSomeone, and DropObject
        /// clears both. OnUpdate dereferences it whenever haveSomeone is true.
        /// </summary>
        BodyActor2D CatchedActor;

        /// <summary>
        /// Checked by every input branch. This class only ever sets it to false, while
        /// ShakePlayerStopTimer is running.
        /// </summary>
        public bool CanPlayerControll = true;

        /// <summary>
        /// -1 means idle. DropObject sets it to 30. It counts down only while nothing is carried
        /// and goes from 0 back to -1. While it is 0 or more, CollisionControl ignores the shape of
        /// the actor that was just dropped.
        /// </summary>
        int DropTimer = -1;

        /// <summary>
        /// Held at 10 during a warp, then counted down. The player stays hidden, CanPlayerWarp
        /// stays false and the landing sound stays muted until it reaches 0.
        /// </summary>
        int PlayerWarpWaitTimer = 30;

        /// <summary>
        /// A glide lasts while FloatingTimer is in the range 0 to 59.
        /// </summary>
        const int MaxFloatTime = 60;

        /// <summary>
        /// -1 means a glide has not started and may start. It rises by one on each glide update.
        /// Setting it to MaxFloatTime ends the glide until something resets it to -1: landing,
        /// wind, DropObject, SetPlayerCanFloating or CanPlayerFloating.
        /// </summary>
        int FloatingTimer = -1;

        /// <summary>
        /// Counts the updates on which a held jump button adds extra upward speed; the boost
        /// applies only while it is below 5. Writing 9999 blocks further boost until the next jump
        /// from the ground sets it back to 0.
        /// </summary>
        int JumpButtonTimer;

        /// <summary>
        /// True while an actor is carried. It selects the carrying animations, the taller collision
        /// pass and the throw controls.
        /// </summary>
        bool haveSomeone;

        /// <summary>
        /// Above 0 while the arm is extended. PlayerMove decrements it before calling PlayerCatch,
        /// so PlayerCatch sees the values 9 down to 0.
        /// </summary>
        int CatchingTimer;

        /// <summary>
        /// Set to 15 after a throw from the ground. A new catch on the ground is refused until it
        /// counts back to 0.
        /// </summary>
        int CatchIntervalTimer;

        /// <summary>
        /// Updates since the last room entry or ResetAreaChangeTime. Movement is skipped for the
        /// first 10, and the landing sound is muted for the first 30.
        /// </summary>
        int AreaChangeTime;

        /// <summary>
        /// Death countdown, reset to PlayerDeadMAX on EnterRoom.
        /// </summary>
        int PlayerDeadTimer;

        /// <summary>
        /// Shape of the actor most recently dropped or thrown. CollisionControl ignores it while
        /// DropTimer is 0 or more, then sets it back to null.
        /// </summary>
        CollisionObject ThrowingExceptionObject;

        /// <summary>
        /// Previous value of InAir, so SE_InAir plays only on the update the player enters wind.
        /// </summary>
        bool OldInAir;

        /// <summary>
        /// Set only by IsTouchingWind: true exactly while the body overlaps a wind sensor. Because
        /// of that, PlayerMove sends the player to the wind movement path whenever it is true.
        /// </summary>
        bool InAir;

        /// <summary>
        /// Public switch. While it is true, Damage() does nothing.
        /// </summary>
        public bool IsInvincible;

        /// <summary>
        /// Set by CollisionControl when only the right probe hits. It stops rightward climbing
        /// movement on a ladder or rope.
        /// </summary>
        bool TouchToRightWall;

        /// <summary>
        /// Set by CollisionControl when only the left probe hits. It stops leftward climbing
        /// movement.
        /// </summary>
        bool TouchToLeftWall;

        /// <summary>
        /// -1 means the player can be hurt. Damage sets it to 180, and OnUpdate lowers it each
        /// update while it is above -1, so it returns to -1 after 181 updates.
        /// </summary>
        int InvincibleTimer;

        /// <summary>
        /// Ladder frame counter that wraps at 20. It advances only while the player moves
        /// vertically on a ladder, and LadderNum / 10 % 2 switches between the two ladder frames
        /// every 10 moving updates.
        /// </summary>
        int LadderNum;

        #region Resource
        /******* Animation用Index ******/
        enum animations
        {
            /// <summary>
            /// Enum order is the index into animationsTextures. The array is sized from the enum
            /// count, so every value has a slot, but a slot holds frames only if OnStart assigns
            /// it.
            /// </summary>
            StandLeft, //0
            StandRight,//1
            WalkingLeft,
            WalkingRight,
            JumpUpRight,
            JumpUpLeft,
            JumpDownRight,
            JumpDownLeft,
            ThrowRight,
            ThrowLeft,
            DamagedLeft,
            DamagedRight,
            DashRight,
            DashLeft,
            DashJumpRight,
            DashJumpLeft,
            FloatingRight,
            FloatingLeft,
            CatchRight,
            CatchLeft,
            CatchingStandRight,
            CatchingStandLeft,
            CatchingWalkRight,
            CatchingWalkLeft,
            CatchingJumpRight,
            CatchingJumpLeft,
            CatchingDamageRight,
            CatchingDamageLeft,
            InLadder
        }
        /******* Animation用Index領域 ******/
        RectF[][] animationsTextures = new RectF[Enum.GetValues(typeof(animations)).Length][];

        /// <summary>
        /// True while InvincibleTimer is above -1. That covers the 181 updates after a hit, and
        /// also the single update after EnterRoom, which sets the timer to 0. The IsInvincible flag
        /// is not considered here.
        /// </summary>
        public bool IsPlayerInvincible()
        {
            if (InvincibleTimer > -1)
            {
                return true;
            }
            return false;
        }

        #region 効果音関係
        StaticSound SE_CatchingArm;
        StaticSound SE_CatchSuccess;
        StaticSound SE_Jump;
        StaticSound SE_Landing;
        StaticSound SE_InAir;
        StaticSound SE_ThrowSide;
        StaticSound SE_ThrowDown;
        StaticSound SE_CanNotCatch;
        StaticSound SE_Float;
        StaticSound SE_Damage;
        StaticSound SE_Pcn;
        #endregion

        /// <summary>
        /// 画像読み込み
        /// </summary>
        void LoadResource()
        {
            // All animation rectangles built in OnStart are cut from this one sprite sheet.
            Texture = GraphicsManager.CreateTexture("gfx/char/player/lanletix.dds");

            GC.Collect();

            #region サウンド読み込み
            // Volumes scale Option.MaxSEVolume: the arm swing uses a quarter, the catch success
            // and wind entry use half, the landing uses 0.8, and the others use full volume.
            SE_CatchingArm = SoundManager.CreateStaticSound("se/player/tsukami_motion.wav",10, Option.MaxSEVolume * 0.25f, false);

            SE_CatchSuccess = SoundManager.CreateStaticSound("se/player/tsukami4.wav",3, Option.MaxSEVolume * 0.5f, false);

            SE_Jump = SoundManager.CreateStaticSound("se/player/jump.wav",3, Option.MaxSEVolume, false);

            SE_Landing = SoundManager.CreateStaticSound("se/player/landing.wav",3, Option.MaxSEVolume * 0.8f, false);

            SE_InAir = SoundManager.CreateStaticSound("se/player/inair.wav",2, Option.MaxSEVolume * 0.5f, false);

            SE_ThrowSide = SoundManager.CreateStaticSound("se/player/throwside.wav",2, Option.MaxSEVolume, false);

            SE_ThrowDown = SoundManager.CreateStaticSound("se/player/throwdown.wav",2, Option.MaxSEVolume, false);

            SE_CanNotCatch = SoundManager.CreateStaticSound("se/player/cannotcatch.wav",10, Option.MaxSEVolume, false);

            SE_Float = SoundManager.CreateStaticSound("se/player/float.wav",2, Option.MaxSEVolume, false);

            SE_Damage = SoundManager.CreateStaticSound("se/player/damage.wav",1, Option.MaxSEVolume, false);

            SE_Pcn = SoundManager.CreateStaticSound("se/player/pcn.wav",1, Option.MaxSEVolume, false);
            #endregion

            #region プレイヤーエフェクト
            // Effect that plays at the player's position on the first update of the death
            // sequence. It is added to the scene here, so Scene must already be set when
            // LoadResource runs.
            PCN = new EffectActor("effect/pcn.efk");

            PCN.SetSize(new Vector2D(3,3));

            Scene.AddActor(PCN);

            new EffectActor("effect/catch.efk");


            #endregion
        }

        EffectActor PCN;
        #endregion

        /// <summary>
        /// Shapes that collision handling and Damage(BodyActor2D) ignore. PlayerCatch adds the
        /// carried actor's shape, and a crushing roof shape is added when it deals damage.
        /// CollisionControl replaces the list with an empty one on any update where none of its
        /// entries are among the current contacts.
        /// </summary>
        List<Collision2D.CollisionObject> ExceptionShapes = new List<Collision2D.CollisionObject>();

        /// <summary>
        /// True when this update's floor probe stood on a MapChip. Together with a scene shake, it
        /// triggers the stun in OnUpdate.
        /// </summary>
        bool OnFloorOnFixed = false;

        /// <summary>
        /// While true, OnUpdate hides the player, turns off gravity and returns early, and Damage
        /// is ignored.
        /// </summary>
        public bool IsWarping = false;

        /// <summary>
        /// The constructor sets only identity and drawing settings. The body, the resources and the
        /// scene link are created in OnStart.
        /// </summary>
        public Player()
        {
            actorType = Common.ActorType.Player;

            CanTake = false; //持てない

            font = Common.UzuraFont; //ふぉんと

            DebugDrawing = false;

            DrawingPriority = (int)Common.DrawingPriority.Player;

            ActorName = "Player";

            // Replaces the field's start value of 30 with 10, so a new player waits 10 updates
            // before being shown and allowed to warp.
            PlayerWarpWaitTimer = 10;
        }

        //プレイヤーが何か持っているんですか？
        public bool PlayerIsTakingAnyone()
        {
            return haveSomeone;
        }

        #region 初期化とか
        /// <summary>
        /// 初期化
        /// </summary>
        /// <inheritdoc/>
        public override void OnStart()
        {
            // The cast throws unless the player has been added to an EntityStageScene.
            entityStageScene = (EntityStageScene)Scene;

            // Must run after Scene is known, because LoadResource adds the death effect to the
            // scene.
            LoadResource();

            // One 42 by 64 frame, the same size as the collision rectangle created below.
            Src = new RectF(0, 0, 42, 64);

            //プレイヤーがいる位置を予めmapchipからとってくる。
            Position = entityStageScene.GetInitPlayerPosition();

            //多分必要
            world = entityStageScene.GetWorld();

            // The collision rectangle matches the 42 by 64 sprite frame and is tagged with the
            // Player collision bit. Its position is copied from the spawn point so the body starts
            // where the actor is.
            var rec = world.manager.CreateRectangle(42, 64, (ushort)Common.CollisionBits.Player, 122);
            rec.PosX = Position.X;

            rec.PosY = Position.Y;

            rec.IsHit = true;

            body = new Body(rec, world);

            // Links the body back to this actor, so collision queries that return the player's
            // shape can reach the Player.
            body.SetActor(this);

            #region アニメーション画像読み込み
            animationsTextures[(int)animations.StandLeft] = new RectF[3]{Common.CutTexture(0,1,42,64),Common.CutTexture(1,1,42,64),Common.CutTexture(2,1,42,64)};

            animationsTextures[(int)animations.StandLeft] = new RectF[3]{
            Common.CutTexture(0,1,42,64),Common.CutTexture(1,1,42,64),Common.CutTexture(2,1,42,64)};

            animationsTextures[(int)animations.StandRight] = new RectF[3]{
            Common.CutTexture(0,0,42,64),Common.CutTexture(1,0,42,64),Common.CutTexture(2,0,42,64)};

            animationsTextures[(int)animations.WalkingLeft] = new RectF[4]{Common.CutTexture(4,1,42,64),Common.CutTexture(5,1,42,64),Common.CutTexture(6,1,42,64),Common.CutTexture(7,1,42,64)};

            animationsTextures[(int)animations.WalkingRight] = new RectF[4]{Common.CutTexture(4,0,42,64),Common.CutTexture(5,0,42,64),Common.CutTexture(6,0,42,64),Common.CutTexture(7,0,42,64)};

            animationsTextures[(int)animations.JumpUpRight] = new RectF[2]{Common.CutTexture(0,2,42,64),Common.CutTexture(1,2,42,64)};

            animationsTextures[(int)animations.JumpDownRight] = new RectF[2]{Common.CutTexture(2,2,42,64),Common.CutTexture(3,2,42,64)};

            animationsTextures[(int)animations.JumpUpLeft] = new RectF[2]
            {Common.CutTexture(0,3,42,64),Common.CutTexture(1,3,42,64)};

            animationsTextures[(int)animations.JumpDownLeft] = new RectF[2]{Common.CutTexture(2,3,42,64),Common.CutTexture(3,3,42,64)};

            animationsTextures[(int)animations.ThrowRight] = new RectF[2]
            {Common.CutTexture(5,2,42,64),Common.CutTexture(6,2,42,64)};

            animationsTextures[(int)animations.ThrowLeft] = new RectF[2]
            {Common.CutTexture(5,3,42,64),Common.CutTexture(6,3,42,64)};

            animationsTextures[(int)animations.DamagedRight] = new RectF[1]
            {Common.CutTexture(8,2,42,64)};

            animationsTextures[(int)animations.DamagedLeft] = new RectF[1]
            {Common.CutTexture(8,3,42,64)};

            // Catch frames are 84 wide, twice the body width. ChangeAnimation pairs them with a
            // sideways CenterOffset of 20 so the extended arm sits in front of the player.
            animationsTextures[(int)animations.CatchLeft] = new RectF[4]
            {Common.CutTexture(0,5,84,64),Common.CutTexture(1,5,84,64),Common.CutTexture(2,5,84,64),Common.CutTexture(3,5,84,64)};

            animationsTextures[(int)animations.CatchRight] = new RectF[4]
            {Common.CutTexture(0,4,84,64),Common.CutTexture(1,4,84,64),Common.CutTexture(2,4,84,64),Common.CutTexture(3,4,84,64)};

            animationsTextures[(int)animations.FloatingRight] = new RectF[2]
            {Common.CutTexture(9,0,42,64),Common.CutTexture(10,0,42,64)};

            animationsTextures[(int)animations.FloatingLeft] = new RectF[2]
            {Common.CutTexture(9,1,42,64),Common.CutTexture(10,1,42,64)};

            animationsTextures[(int)animations.InLadder] = new RectF[2]
            { Common.CutTexture(10, 2, 42, 64),Common.CutTexture(10, 3, 42, 64) };


            #region キャッチ時
            // Carrying frames are 128 tall, enough to show the held actor above the player.
            // ChangeAnimation draws them with a CenterOffset of (0, 32).
            animationsTextures[(int)animations.CatchingStandRight] = new RectF[3]
            {Common.CutTexture(0, 3, 42, 128), Common.CutTexture(1, 3, 42, 128), Common.CutTexture(2, 3, 42, 128)};

            animationsTextures[(int)animations.CatchingWalkRight] = new RectF[4]
            {Common.CutTexture(4, 3, 42, 128), Common.CutTexture(5, 3, 42, 128), Common.CutTexture(6, 3, 42, 128), Common.CutTexture(7, 3, 42, 128)};

            animationsTextures[(int)animations.CatchingJumpRight] = new RectF[2]
            {Common.CutTexture(0, 5, 42, 128), Common.CutTexture(1, 5, 42, 128)};

            animationsTextures[(int)animations.CatchingDamageRight] = new RectF[1]
            {Common.CutTexture(3, 5, 42, 128)};

            animationsTextures[(int)animations.CatchingStandLeft] = new RectF[3]
            {Common.CutTexture(0, 4, 42, 128), Common.CutTexture(1, 4, 42, 128), Common.CutTexture(2, 4, 42, 128)};

            animationsTextures[(int)animations.CatchingWalkLeft] = new RectF[4]
            {Common.CutTexture(4, 4, 42, 128), Common.CutTexture(5, 4, 42, 128), Common.CutTexture(6, 4, 42, 128), Common.CutTexture(7, 4, 42, 128)};

            animationsTextures[(int)animations.CatchingJumpLeft] = new RectF[2]
            {Common.CutTexture(0, 6, 42, 128), Common.CutTexture(1, 6, 42, 128)};

            animationsTextures[(int)animations.CatchingDamageLeft] = new RectF[1]
            {Common.CutTexture(3, 6, 42, 128)};

            #endregion /// キャッチ時
            #endregion

            // A provisional frame only; the ChangeAnimation call in EnterRoom replaces it.
            Src = animationsTextures[(int)animations.WalkingRight][(Time / 10) % 4];
        }


        /// <summary>
        /// 入室したとき
        /// </summary>
        public override void EnterRoom()
        {
            // Fetched on each entry so the direction and health reflect the stage's current player
            // data.
            playerData = entityStageScene.GetPlayerdata();

            Position = entityStageScene.GetInitPlayerPosition();

            // Velocity is cleared before the body is moved, so no leftover motion carries into the
            // new room.
            body.SetVelocityZero();

            body.SetPosition(Position);

            JumpButtonTimer = 0;

            CatchedActor = null;

            // Turns collision back on, because the death sequence turns it off.
            body.GetShape().IsHit = true;

            // Leaves any ladder or rope state from the previous room.
            HandDownRope = false;
            HangDownLadder = false;

            CatchingTimer = 0;

            haveSomeone = false;

            CatchedActor = null;

            // The facing direction comes from the stage manager for the entrance used.
            playerData.playerDirection = entityStageScene.ParentStageManager.NextDir;

            // Both flags start true so PlayerMove sees no fall-to-floor change and plays no
            // landing sound on the first update.
            OnFloor = true;
            OldOnFloor = true;

            // Freezes movement for the next 10 updates while the room settles.
            AreaChangeTime = 0;

            // The timer starts at 0 rather than -1. Damage requires -1, so the player cannot be
            // hurt on the first update. ChangeAnimation draws that update at alpha 0.3, because 0
            // / 6 is even.
            InvincibleTimer = 0;

            // Old contacts belong to the previous room's world, so the list is emptied.
            CollisionObjectList = new CollisionObject[0];

            JumpButtonTimer = 0;

            ChangeAnimation();

            // Restarts the death countdown so a later death replays the full sequence.
            PlayerDeadTimer = PlayerDeadMAX;

            IsShown = true;

            // Restores music that the death sequence set to 0.
            Common.BGM.SetVolume(Option.MaxBGMVolume);

            IsWarping = false;

            // Forget any ignored shapes from the previous room, so collision starts clean.
            ThrowingExceptionObject = null;

            ExceptionShapes = new List<CollisionObject>();

            ChangeAnimation();

            // Ends any shake stun from the previous room.
            ShakePlayerStopTimer = 0;
        }

        /// <summary>
        /// True only after the warp wait has counted fully down to 0.
        /// </summary>
        public bool CanPlayerWarp()
        {
            if (PlayerWarpWaitTimer == 0)
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Counts down the stun caused by a screen shake. While it is above 0, input is blocked and
        /// the damaged pose is shown.
        /// </summary>
        int ShakePlayerStopTimer = 0;

        #region 更新
        /// <summary>
        /// 更新
        /// </summary>
        /// <inheritdoc/>
        public override void OnUpdate()
        {
            // Counted on every update, including death and warp updates, before any early return.
            AreaChangeTime++;

            // While the scene shakes and the player stands on a MapChip floor, the stun is
            // refreshed to 30 and a small upward impulse is applied on each such update.
            if (entityStageScene.IsShake&&OnFloorOnFixed)
            {
                ShakePlayerStopTimer = 30;
                body.ApplyImpulseForce(new Vector2D(0, -1));
            }

            // Controls are turned off for the stun. Nothing in this method turns them back on when
            // the timer runs out.
            if (ShakePlayerStopTimer > 0)
            {
                CanPlayerControll = false;
                ShakePlayerStopTimer--;
            }

            /*********************************死亡処理********************/
            if (entityStageScene.GetPlayerdata().IsPlayerDead() == true)
            {
                // Death freezes the body, releases any carried actor and turns off its collision
                // so nothing touches the player during the sequence.
                body.SetVelocityZero();

                DropObject();
                body.GetShape().IsHit = false;
                //やったあ！こうい演出できた〜！
                if (PlayerDeadTimer == PlayerDeadMAX)
                {
                    // Runs once, on the first dead update: the pop effect plays at the player's
                    // position, the sprite is hidden and the music is muted.
                    PCN.Play(Position);
                    SE_Pcn.Play();
                    IsShown = false;

                    Common.BGM.SetVolume(0);
                }

                if (PlayerDeadTimer == 0)
                {
                    // Called once, on the update where the countdown reaches 0. After that the
                    // timer goes negative and cannot equal 0 again until EnterRoom resets it.
                    entityStageScene.PlayerDead();
                }

                PlayerDeadTimer--;

                // Returning here also stops the invincibility countdown and the out-of-bounds
                // check during death.
                return;
            }

            if (IsWarping)
            {
                // During a warp, gravity is turned off and the sprite is hidden, so the body stays
                // where the warp put it.
                GetBody().EnableGravityEffect(false);
                IsShown = false;

                Position = body.GetPosition(); // reset position

                // Kept at 10 for the whole warp, so the player stays hidden for 10 more updates
                // after IsWarping is cleared.
                PlayerWarpWaitTimer = 10;
                return;
            }

            if (PlayerWarpWaitTimer > 0)
            {
                PlayerWarpWaitTimer--;
            }
            else
            {
                // The player becomes visible again once the warp wait has reached 0.
                IsShown = true;
            }

            if (AreaChangeTime >= 10)
            {
                // Input and movement are skipped for the first 10 updates after a room change.
                PlayerMove();
            }

            if (!haveSomeone)
            {
                // The drop countdown runs only while nothing is carried. For example, 30 falls to
                // 0 and then becomes -1, so the dropped shape is ignored for 31 updates.
                if (DropTimer > 0)
                {
                    DropTimer--;
                }
                else if (DropTimer == 0)
                {
                    DropTimer = -1;
                }
            }

            //　持ってるか持ってないか
            if (!haveSomeone)
            {
                // Nothing carried: normal collision with the short 64-unit-tall probes.
                CollisionControl();
            }

            //上から落とすとき
            else if (CatchedActor.CanPlayerControlTActorInTaking())
            {
                
                // When the player controls the carried actor, the actor is pinned 64 units above
                // the player, leading by the current velocity. The tall collision pass then treats
                // the pair as one stack.
                CatchedActor.Position = this.Position + new Vector2D(0, -64) + body.GetVelocity();
                CollisionControlIsTaking();
            }
            //ひっくり返し系
            else
            {
                // Otherwise the carried actor drives the player through PlayerControl, and
                // ordinary collision applies.
                CatchedActor.PlayerControl(this);
                CollisionControl();
            }

            // Position is resynced to the body only when they differ by more than 0.9 units.
            if ((this.Position-body.GetPosition()).Length()>0.9f )
            {
                Position = body.GetPosition();
            }
            // The frame is chosen after movement and collision, so it matches this update's final
            // velocity and floor state.
            ChangeAnimation();

            // The invincibility countdown stops at -1, the vulnerable state.
            if (InvincibleTimer > -1)
                InvincibleTimer--;

            // Map size in units is the tile count times 64. With a 20 by 15 map, the area is
            // restarted once X leaves the range -64 to 1344 or Y leaves -64 to 1024.
            Vector2D MaxMapChipSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            if (this.Position.X > MaxMapChipSize.X+64f || this.Position.X < -64f || this.Position.Y > MaxMapChipSize.Y+64f|| this.Position.Y < -64f)
            {
                // The scene stops updating before the area restarts, so no more actor updates run
                // on the old area.
                Scene.IsUpdated = false;
                entityStageScene.ParentStageManager.RestartThisArea();
            }
            SetPositionToInt();
        }

        /// <summary>
        /// Allows a new glide, exactly like SetPlayerCanFloating.
        /// </summary>
        public void CanPlayerFloating()
        {
            FloatingTimer = -1;
        }

        #region アニメーション
        /// <summary>
        /// アニメーション
        /// </summary>
        public void ChangeAnimation()
        {
            // While invincible, the sprite blinks every 6 updates. For example, a timer of 179 to
            // 174 gives 29, odd, so alpha is 1; 173 to 168 gives 28, even, so alpha is 0.3.
            if (InvincibleTimer > -1)
            {
                if ((InvincibleTimer / 6) % 2 == 0)
                {
                    Color.A = 0.3f;
                }
                else
                {
                    Color.A = 1f;
                }

                // For the first 40 updates after a hit (timer 180 to 141), the damaged frame is
                // forced and the method returns early, which skips the other animations.
                if ((MaxInvincibleTime - InvincibleTimer) < 40)
                {
                    if (!haveSomeone)
                    {
                        CenterOffset = new Vector2D();

                        if (GetPlayerDirection() == Common.Direction.Right)
                        {
                            Src = animationsTextures[(int)animations.DamagedRight][0];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.DamagedLeft][0];
                        }
                    }
                    else
                    {
                        // The carrying version of the damaged pose uses the 128-tall frame and its
                        // (0, 32) offset.
                        CenterOffset = new Vector2D(0f, 32f);

                        if (GetPlayerDirection() == Common.Direction.Right)
                        {
                            Src = animationsTextures[(int)animations.CatchingDamageRight][0];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.CatchingDamageLeft][0];
                        }
                    }
                    return;
                }
            }
            else
            {
                Color.A = 1f;
            }

                // The shake stun shows the same damaged pose as a hit, with or without a carried
                // actor, and returns before the catch and move frames are chosen.
                if (ShakePlayerStopTimer > 0)
                {
                    if (!haveSomeone)
                    {
                        CenterOffset = new Vector2D();
                        if (GetPlayerDirection() == Common.Direction.Right)
                        {
                            Src =
                                animationsTextures[(int)animations.DamagedRight][0];
                        }
                        else
                        {
                            Src =
                                animationsTextures[(int)animations.DamagedLeft][0];
                        }
                    }
                    else
                    {
                        CenterOffset = new Vector2D(0f, 32f);
                        if (GetPlayerDirection() == Common.Direction.Right)
                        {
                            Src =
                                animationsTextures[(int)animations.CatchingDamageRight][0];
                        }
                        else
                        {
                            Src =
                                animationsTextures[(int)animations.CatchingDamageLeft][0];
                        }
                    }
                    return;
                }
            //キャッチ中
            if (CatchingTimer > 0)
            {
                // Same index formula as PlayerCatch, so the drawn arm matches the reach being
                // tested. PlayerMove decrements the timer first, so the first frame drawn uses a
                // timer of 9, giving index 0.
                int CatchCounter = (CatchingTimerMAX - CatchingTimer) / 2;
                if (CatchCounter > 3)
                {
                    CatchCounter = 3;
                }

                if (GetPlayerDirection() == Common.Direction.Right)
                {
                    // The 84-wide catch frame is shifted 20 units toward the back so the body part
                    // stays over the collision box: -20 when facing right, +20 when facing left.
                    CenterOffset = new Vector2D(-20, 0);
                    Src = animationsTextures[(int)animations.CatchRight][CatchCounter];
                }
                else
                {
                    CenterOffset = new Vector2D(20, 0);
                    Src = animationsTextures[(int)animations.CatchLeft][CatchCounter];
                }
            }

                //何か持ってる時
            else if (haveSomeone)
            {
                CenterOffset = new Vector2D(0f, 32f);

                // Carrying while in wind and off the floor: the jump frames alternate every 5
                // updates.
                if (InAir && !OnFloor)
                {
                    if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        Src = animationsTextures[(int)animations.CatchingJumpRight][Time / 5 % 2];
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        Src = animationsTextures[(int)animations.CatchingJumpLeft][Time / 5 % 2];
                    }
                }

                else if (OnFloor)
                {

                    if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        // While carrying, the walk frames need a horizontal speed above 1; with
                        // empty hands the threshold is 0.1.
                        if (Expand.abs(body.GetVelocity().X) > 1)
                        {
                            Src = animationsTextures[(int)animations.CatchingWalkRight][(Time / 10) % 4];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.CatchingStandRight][(Time / 10) % 3];
                        }
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        if (Expand.abs(body.GetVelocity().X) > 1)
                        {

                            Src = animationsTextures[(int)animations.CatchingWalkLeft][(Time / 10) % 4];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.CatchingStandLeft][(Time / 10) % 3];
                        }
                    }
                }

                else
                {
                    if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        if (body.GetVelocity().Y < 0)
                        {
                            // Both branches use the same carrying jump frames, alternating every
                            // 10 updates whichever way the player moves vertically.
                            Src = animationsTextures[(int)animations.CatchingJumpRight][(Time / 10) % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.CatchingJumpRight][(Time / 10) % 2];
                        }
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        if (body.GetVelocity().Y < 0)
                        {
                            Src = animationsTextures[(int)animations.CatchingJumpLeft][(Time / 10) % 2];
                        }
                        else
                        {

                            Src = animationsTextures[(int)animations.CatchingJumpLeft][(Time / 10) % 2];
                        }
                    }
                }
            }
            else
            {
                CenterOffset = new Vector2D();
                // In wind the empty-handed player uses the falling frames, alternating every 5
                // updates, whatever the vertical speed.
                if (InAir)
                {
                    if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        Src = animationsTextures[(int)animations.JumpDownRight][Time / 5 % 2];
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        Src = animationsTextures[(int)animations.JumpDownLeft][Time / 5 % 2];
                    }
                }

                else if (OnFloor)
                {
                    if (HangDownLadder)
                    {
                        // Climbing frames advance only while vertical speed is above 1. A player
                        // standing still on the ladder keeps the current frame.
                        if (Expand.abs(body.GetVelocity().Y) > 1)
                        {
                            LadderNum = (LadderNum + 1) % 20;
                            Src = animationsTextures[(int)animations.InLadder][LadderNum / 10 % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.InLadder][LadderNum / 10 % 2];
                        }
                    }
                    else if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        if (Expand.abs(body.GetVelocity().X) > 0.1f)
                        {
                            Src = animationsTextures[(int)animations.WalkingRight][(Time / 10) % 4];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.StandRight][(Time / 10) % 3];
                        }
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        if (Expand.abs(body.GetVelocity().X) > 0.1f)
                        {

                            Src = animationsTextures[(int)animations.WalkingLeft][(Time / 10) % 4];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.StandLeft][(Time / 10) % 3];
                        }
                    }
                }

                else
                {
                    if(HangDownLadder)
                    {
                        if (Expand.abs(body.GetVelocity().Y) > 1)
                        {
                            LadderNum = (LadderNum + 1) % 20;
                            Src = animationsTextures[(int)animations.InLadder][LadderNum / 10 % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.InLadder][LadderNum / 10 % 2];
                        }
                    }
                    else
                    if (FloatingTimer > -1 && FloatingTimer < MaxFloatTime)
                    {
                        // Glide frames alternate every 15 updates. The early return skips the
                        // jump-frame choice below.
                        if (GetPlayerDirection() == Common.Direction.Right)
                        {
                            Src = animationsTextures[(int)animations.FloatingRight][(Time / 15) % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.FloatingLeft][(Time / 15) % 2];
                        }
                        return;
                    }
                    else if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        // A negative Y velocity means rising, so it selects the jump-up frames;
                        // zero or positive selects falling.
                        if (body.GetVelocity().Y < 0)
                        {
                            Src = animationsTextures[(int)animations.JumpUpRight][(Time / 10) % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.JumpDownRight][(Time / 10) % 2];
                        }
                    }

                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        if (body.GetVelocity().Y < 0)
                        {
                            Src = animationsTextures[(int)animations.JumpUpLeft][(Time / 10) % 2];
                        }
                        else
                        {
                            Src = animationsTextures[(int)animations.JumpDownLeft][(Time / 10) % 2];
                        }
                    }
                }
            }
        }
        #endregion /// アニメーション

        /// <summary>
        /// OnFloor from the previous update, so PlayerMove can tell when the player lands.
        /// </summary>
        bool OldOnFloor = true;

        #region 移動
        public void PlayerMove()
        {
            //風に触ってるかどうか
            CollisionObject TouchingWind = IsTouchingWind();
            // IsTouchingWind, called just above, also updates InAir, which chooses between the
            // wind path and the normal path below. It must therefore run before the InAir test.
            ObjectRectangle wind = null;




            // Standing on a floor re-arms gliding. The landing sound plays only on the change from
            // off the floor to on it, after 30 updates in the room, and once the warp wait is
            // over.
            if (OnFloor)
            {

                FloatingTimer = -1;
                //着地したとき
                if (OldOnFloor == false && AreaChangeTime > 30 && PlayerWarpWaitTimer ==0)
                {
                    SE_Landing.Play();
                }
            }

            // Saved after the landing check, so the next update compares against this update's
            // value.
            OldOnFloor = OnFloor;

            if (TouchingWind != null)
            {
                wind = (ObjectRectangle)TouchingWind;
            }

            if (!InAir)
            {
                // InAir is true only inside wind, so this ordinary branch handles walking,
                // jumping, gliding and climbing both on the ground and in normal falls.
                PlayerMoveNotInAir();
            }
            else
            {
                PlayerMoveInAir(wind);
            }

            // The throw cooldown runs down here, once per update, whichever branch ran.
            if (CatchIntervalTimer > 0)
            {
                CatchIntervalTimer--;
            }

            if (CatchingTimer > 0)
            {
                // Decremented before probing, so the last probe happens with the timer at 0, at
                // the full reach of index 3.
                CatchingTimer--;
                PlayerCatch();
            }

            // Runs after movement. It reads the contact list from the previous physics step, and
            // its result is used by the next update's PlayerMoveNotInAir.
            CheckTouchToLadderOrRope();
        }


        /// <summary>
        /// プレイヤーが宙にいるときの移動処理
        /// </summary>
        void PlayerMoveInAir(ObjectRectangle wind)
        {
            // Recomputed each update in wind, because the wind lift and the steering below depend
            // on whether a ceiling is overhead.
            OnRoof = TouchToRoof();

            // Being in wind cancels any glide and allows a new one after leaving.
            FloatingTimer = -1;

            if (haveSomeone)
            {
                //持っている奴が軽い場合
                if (!CatchedActor.IsHeavy())
                {
                    //風
                    if (!OnRoof)
                    {
                        // Wind pulls the player toward its centre at 1.5, with a 5-unit dead zone.
                        // If the wind's X is 300, a player at 290 gets +1.5, and a player at 297
                        // gets 0 horizontal speed.
                        if (wind != null)
                        {
                            float TouchWindPosDistance = wind.PosX - body.GetPosition().X;
                            Vector2D Vel = new Vector2D();

                            if (TouchWindPosDistance > 5)
                            {
                                Vel.X = 1.5f;
                            }
                            else if (TouchWindPosDistance < -5)
                            {
                                Vel.X = -1.5f;
                            }

                            body.SetVelocity(new Vector2D(Vel.X, body.GetVelocity().Y));

                            // A near-zero vertical speed is set to -1 so the player never hangs
                            // motionless. The 0.7 lift then applies only until the player rises
                            // faster than 8 while carrying light actors, or 10 with empty hands.
                            if (Expand.abs(body.GetVelocity().Y) < 1)
                            {
                                body.SetVelocity(new Vector2D(body.GetVelocity().X, -1));
                            }
                            if (body.GetVelocity().Y > -8)
                            {
                                body.ApplyImpulseForce(new Vector2D(0, -0.7f));
                            }
                        }
                    }
                    else
                    {
                        // Under a ceiling in wind, a 0.9 upward impulse holds the player against
                        // it, and arrows steer freely with speed clamped to 3 in each direction.
                        body.ApplyImpulseForce(new Vector2D(0, -0.9f));

                        // True when not invincible (180 + 1 = 181) and after the first 40 updates
                        // of a hit. This keeps knockback from being overridden by input.
                        if (MaxInvincibleTime - InvincibleTimer > 40)
                        {
                            //右ボタンが押された時
                            if (IO.GetArrowRight() == KeyState.PRESSED && CanPlayerControll)
                            {
                                playerData.playerDirection = Common.Direction.Right;
                                Vector2D nextvel = body.GetVelocity() + new Vector2D(1, 0);
                                if (nextvel.X > 3)
                                {
                                    nextvel.X = 3;
                                }
                                body.SetVelocity(nextvel);
                            }

                            //左ボタンが押された時
                            if (IO.GetArrowLeft() == KeyState.PRESSED && CanPlayerControll)
                            {
                                playerData.playerDirection = Common.Direction.Left;
                                Vector2D nextvel = body.GetVelocity() - new Vector2D(1, 0);
                                if (nextvel.X < -3)
                                {
                                    nextvel.X = -3;
                                }
                                body.SetVelocity(nextvel);
                            }
                        }
                    }

                    if (MaxInvincibleTime - InvincibleTimer > 40)
                    {
                        //横移動
                        if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE) || !CanPlayerControll)
                        {
                            // With no arrow held, or with control off, horizontal speed is zeroed.
                            Vector2D nextvel = body.GetVelocity();
                            nextvel.X = 0;
                            body.SetVelocity(nextvel);
                        }

                        //投げ
                        if (IO.GetAttackKeyState() == KeyState.CLICKED && CanPlayerControll && CatchedActor.Throw())
                        {
                            // Throw() is reached only when the attack click and control tests
                            // pass, because && stops early. It decides whether the throw happens,
                            // and the actor is released only if it returns true.
                            SE_ThrowSide.Play();
                            DropObject();
                        }

                        // A jump click, or down together with an attack click, releases the
                        // carried actor downward and launches the player up at 8. This is allowed
                        // only while not rising faster than 2, and only if Step() on the carried
                        // actor agrees; Step is checked last.
                        if (CanPlayerControll && ((IO.GetJumpKeyState() == KeyState.CLICKED) || (IO.GetArrowDown() == KeyState.PRESSED && IO.GetAttackKeyState() == KeyState.CLICKED)) && body.GetVelocity().Y > -2
                            && CatchedActor.Step())
                        {
                            Vector2D nextvel = new Vector2D(0, -8);
                            body.SetVelocity(nextvel);
                            SE_ThrowDown.Play();
                            DropObject();
                        }
                    }
                }

                //持っている奴が重い場合
                else
                {
                    // A heavy load in wind gets half of gravity cancelled each update. If
                    // gravity's Y is g, the impulse is -g/2.
                    body.ApplyImpulseForce(new Vector2D(0, -world.GetGravity().Y / 2));

                    if (MaxInvincibleTime - InvincibleTimer > 40)
                    {
                        //ジャンプ
                        if (IO.GetJumpKeyState() == KeyState.CLICKED && OnFloor && CanPlayerControll)
                        {
                            // Jump from the floor adds -5 to the vertical speed and restarts the
                            // hold-boost counter.
                            Vector2D nextvel = body.GetVelocity() + new Vector2D(0, -5);
                            body.SetVelocity(nextvel);
                            JumpButtonTimer = 0;
                        }

                        //ジャンプ
                        if (IO.GetJumpKeyState() == KeyState.PRESSED && CanPlayerControll && JumpButtonTimer < 5)
                        {
                            // Holding jump adds -0.45 per update for up to 5 updates, -2.25 in all
                            // on top of the first -5.
                            Vector2D nextvel = body.GetVelocity() + new Vector2D(0, -0.45f);
                            body.SetVelocity(nextvel);
                            JumpButtonTimer++;
                        }

                        //空中ジャンプ禁止
                        if (IO.GetJumpKeyState() == KeyState.NONE && CanPlayerControll && !OnFloor)
                        {
                            // Releasing jump in the air uses up the boost, so pressing it again
                            // mid-air gives no lift.
                            JumpButtonTimer = 9999;
                        }

                        //右ボタンが押された時
                        if (IO.GetArrowRight() == KeyState.PRESSED && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Right;
                            Vector2D nextvel = body.GetVelocity() + new Vector2D(1, 0);
                            if (nextvel.X > 3)
                            {
                                nextvel.X = 3;
                            }
                            body.SetVelocity(nextvel);
                        }

                        if (IO.GetArrowLeft() == KeyState.PRESSED && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Left;
                            Vector2D nextvel = body.GetVelocity() - new Vector2D(1, 0);
                            if (nextvel.X < -3)
                            {
                                nextvel.X = -3;
                            }
                            body.SetVelocity(nextvel);
                        }

                        //横移動
                        if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE) || !CanPlayerControll)
                        {
                            Vector2D nextvel = body.GetVelocity();
                            nextvel.X = 0;
                            body.SetVelocity(nextvel);
                        }

                        //投げ
                        if (IO.GetAttackKeyState() == KeyState.CLICKED && CanPlayerControll && CatchedActor.Throw())
                        {
                            SE_ThrowSide.Play();
                            DropObject();
                        }

                        if (CanPlayerControll && ((IO.GetJumpKeyState() == KeyState.CLICKED) || (IO.GetArrowDown() == KeyState.PRESSED && IO.GetAttackKeyState() == KeyState.CLICKED)) && body.GetVelocity().Y > -2
                            && CatchedActor.Step())
                        {
                            Vector2D nextvel = new Vector2D(0, -8);
                            body.SetVelocity(nextvel);
                            SE_ThrowDown.Play();
                            DropObject();
                        }
                    }
                }
            }
            else
            {
                if (!OnRoof)
                {
                    if (wind != null)
                    {
                        // With empty hands the wind acts as it does for light loads, with the same
                        // 5-unit dead zone, but allows a faster rise of up to 10.
                        float TouchWindPosDistance = wind.PosX - body.GetPosition().X;
                        Vector2D Vel = new Vector2D();

                        if (TouchWindPosDistance > 5)
                        {
                            Vel.X = 1.5f;
                        }
                        else if (TouchWindPosDistance < -5)
                        {
                            Vel.X = -1.5f;
                        }

                        body.SetVelocity(new Vector2D(Vel.X, body.GetVelocity().Y));

                        if (Expand.abs(body.GetVelocity().Y) < 1)
                        {
                            body.SetVelocity(new Vector2D(body.GetVelocity().X, -1));
                        }
                        if (body.GetVelocity().Y > -10)
                        {
                            body.ApplyImpulseForce(new Vector2D(0, -0.7f));
                        }

                        // In wind, arrows only turn the player; the horizontal speed comes from
                        // the wind. The facing is locked while the catch arm is out.
                        if (IO.GetArrowRight() == KeyState.PRESSED && CatchingTimer == 0 && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Right;
                        }
                        if (IO.GetArrowLeft() == KeyState.PRESSED && CatchingTimer == 0 && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Left;
                        }
                    }
                }
                else
                {
                    // Same ceiling hold and clamped steering as with a light load.
                    body.ApplyImpulseForce(new Vector2D(0, -0.9f));

                    if (MaxInvincibleTime - InvincibleTimer > 40)
                    {
                        if (IO.GetArrowRight() == KeyState.PRESSED && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Right;
                            Vector2D nextvel = body.GetVelocity() + new Vector2D(1, 0);
                            if (nextvel.X > 3)
                            {
                                nextvel.X = 3;
                            }
                            body.SetVelocity(nextvel);
                        }
                        if (IO.GetArrowLeft() == KeyState.PRESSED && CanPlayerControll)
                        {
                            playerData.playerDirection = Common.Direction.Left;
                            Vector2D nextvel = body.GetVelocity() - new Vector2D(1, 0);
                            if (nextvel.X < -3)
                            {
                                nextvel.X = -3;
                            }
                            body.SetVelocity(nextvel);
                        }
                    }
                }
                //横移動
                if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE) || !CanPlayerControll)
                {
                    // This runs after the wind branch, so with no arrow held the wind's horizontal
                    // pull is zeroed for this update.
                    Vector2D nextvel = body.GetVelocity();
                    nextvel.X = 0;
                    body.SetVelocity(nextvel);
                }

                //キャッチ
                if (IO.GetAttackKeyState() == KeyState.CLICKED && CanPlayerControll && CatchingTimer == 0)
                {
                    // Catching in wind is not gated by CatchIntervalTimer, unlike catching on the
                    // ground.
                    SE_CatchingArm.Play();
                    CatchingTimer = CatchingTimerMAX;
                }
            }
        }

        /// <summary>
        /// Recomputed on every PlayerMove by CheckTouchToLadderOrRope from the contact list.
        /// </summary>
        bool TouchToLadder = false;

        /// <summary>
        /// Cleared on every PlayerMove by CheckTouchToLadderOrRope. While either climbing flag is
        /// set, this flag keeps the climb going.
        /// </summary>
        bool TouchToRope = false;

        /// <summary>
        /// Climbing state. While HangDownLadder or HandDownRope is set, gravity is off and the
        /// arrows set the velocity directly.
        /// </summary>
        bool HangDownLadder = false;
        bool HandDownRope = false;

        /// <summary>
        /// プレイヤーが地面にいるときの移動処理
        /// </summary>
        void PlayerMoveNotInAir()
        {
            // Walking speed limit of 3, lowered to 1 while gliding.
            int MaxHorizontalSpeed = 3;

            if (FloatingTimer > -1 && FloatingTimer < MaxFloatTime)
            {
                MaxHorizontalSpeed = 1;
            }

            // During the first 40 updates after a hit, this whole method does nothing, so the
            // knockback velocity set by Damage plays out.
            if (MaxInvincibleTime - InvincibleTimer > 40)
            {
                if(HandDownRope||HangDownLadder)
                {
                    body.EnableGravityEffect(false);
                    // Leaving the ladder or rope ends the climb and turns gravity back on.
                    if (!TouchToRope&&!TouchToLadder)
                    {
                        HandDownRope = false;
                        HangDownLadder = false;
                        body.EnableGravityEffect(true);
                    }
                    else
                    {
                        // Climbing velocity is built fresh each update. Up gives -2 (0 under a
                        // roof) and down gives +2 (0 on a floor); if both are held, down wins
                        // because it is assigned later. Sideways is ±3, blocked by a touching
                        // wall, and right wins if both are held.
                        Vector2D nextvel = new Vector2D();
                        if (IO.GetArrowUp() == KeyState.PRESSED && CanPlayerControll)
                        {
                            nextvel.Y = -2;
                            if(OnRoof)
                            {
                                nextvel.Y = 0;
                            }
                        }
                        if (IO.GetArrowDown() == KeyState.PRESSED && CanPlayerControll)
                        {
                            nextvel.Y = 2;
                            if(OnFloor)
                            {
                                nextvel.Y = 0;
                            }
                        }

                        if ((IO.GetArrowUp() == KeyState.NONE &&IO.GetArrowDown() == KeyState.NONE)||!CanPlayerControll)
                        {
                            nextvel.Y = 0;
                        }

                        if (IO.GetArrowLeft() == KeyState.PRESSED && CanPlayerControll && !TouchToLeftWall)
                        {
                            nextvel.X = -3;
                        }
                        if (IO.GetArrowRight() == KeyState.PRESSED && CanPlayerControll && !TouchToRightWall)
                        {
                            nextvel.X = 3;
                        }

                        if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE)||!CanPlayerControll)
                        {
                            nextvel.X = 0;
                        }

                        body.SetVelocity(nextvel);

                        // Jumping off a ladder or rope sets the velocity to -4 and leaves the
                        // climb. Gravity is turned back on by the non-climbing branch on the next
                        // update.
                        if (IO.GetJumpKeyState() == KeyState.CLICKED && !OnRoof && CanPlayerControll)
                        {
                            Vector2D nextvelocity = new Vector2D(0, -4);
                            body.SetVelocity(nextvelocity);
                            JumpButtonTimer = 0;
                            SetPlayerCanFloating();
                            HandDownRope = false;
                            HangDownLadder = false;
                            SE_Jump.Play();
                        }
                    }
                }
                else
                {
                    // Re-enabled on every non-climbing update, which undoes the climb's gravity
                    // change.
                    body.EnableGravityEffect(true);
                    // Up or down while touching a ladder or rope starts climbing, but only with
                    // empty hands. The return skips the rest of the input for this update.
                    if ((IO.GetArrowDown() == KeyState.PRESSED || IO.GetArrowUp() == KeyState.PRESSED) && CanPlayerControll)
                    {
                        if (!haveSomeone)
                        {
                            if (TouchToLadder)
                            {
                                HangDownLadder = true;
                                body.SetVelocityZero();
                                return;
                            }
                            else if (TouchToRope)
                            {
                                body.SetVelocityZero();
                                HandDownRope = true;
                                return;
                            }
                        }
                    }

                    //右ボタンが押された時
                    if ((IO.GetArrowRight() == KeyState.PRESSED
                        && IO.GetArrowLeft() == KeyState.NONE)
                        && CanPlayerControll)
                    {
                        // Rightward acceleration needs left to be released. Speed grows by 1 per
                        // update up to MaxHorizontalSpeed.
                        playerData.playerDirection = Common.Direction.Right;
                        Vector2D nextvel = body.GetVelocity() + new Vector2D(1, 0);

                        if (nextvel.X > MaxHorizontalSpeed)
                        {
                            nextvel.X = MaxHorizontalSpeed;
                        }

                        body.SetVelocity(nextvel);
                    }

                    //左ボタンが押された時
                    if ((IO.GetArrowLeft() == KeyState.PRESSED
                        && IO.GetArrowRight() == KeyState.NONE)
                        && CanPlayerControll)
                    {
                        playerData.playerDirection = Common.Direction.Left;
                        Vector2D nextvel = body.GetVelocity() - new Vector2D(1f, 0);
                        if (nextvel.X < -MaxHorizontalSpeed)
                        {
                            nextvel.X = -MaxHorizontalSpeed;
                        }
                        body.SetVelocity(nextvel);
                    }

                    //横移動
                    if ((IO.GetArrowRight() == KeyState.NONE && IO.GetArrowLeft() == KeyState.NONE) || (IO.GetArrowRight() == KeyState.PRESSED && IO.GetArrowLeft() == KeyState.PRESSED) || !CanPlayerControll)
                    {
                        // Horizontal speed stops at once when neither arrow or both arrows are
                        // held.
                        Vector2D nextvel = body.GetVelocity();
                        nextvel.X = 0;
                        body.SetVelocity(nextvel);
                    }


                    //＊ジャンプ判定
                    if (IO.GetJumpKeyState() == KeyState.CLICKED && OnFloor && CanPlayerControll)
                    {
                        // A jump needs OnFloor from the last collision pass. It adds -5 and
                        // restarts the hold-boost counter.
                        Vector2D nextvel = body.GetVelocity() + new Vector2D(0, -5);
                        body.SetVelocity(nextvel);
                        JumpButtonTimer = 0;
                        SE_Jump.Play();
                    }

                    // Upward speed is capped at 13.
                    if (body.GetVelocity().Y < -13)
                    {
                        body.SetVelocity(new Vector2D(body.GetVelocity().X, -13));
                    }

                    if (IO.GetJumpKeyState() == KeyState.PRESSED && CanPlayerControll)
                    {
                        if (JumpButtonTimer < 5)
                        {
                            // Holding jump adds -0.8 per update for 5 updates. For example, -5
                            // plus 5 × -0.8 gives -9 before gravity.
                            Vector2D nextvel = body.GetVelocity() + new Vector2D(0, -0.8f);
                            body.SetVelocity(nextvel);
                            JumpButtonTimer++;
                        }

                        #region 滑空
                        // A glide can begin once the boost is spent and the player is falling, or
                        // continue once FloatingTimer has started.
                        if ((JumpButtonTimer >= 5 && body.GetVelocity().Y >= 0) || FloatingTimer > -1)
                        {

                            if (FloatingTimer < MaxFloatTime && !haveSomeone)
                            {
                                // The first glide update in the air plays the sound and stops all
                                // motion. Later updates apply the gravity vector with its Y
                                // reversed plus 0.01 more upward, keeping gravity's X.
                                if (FloatingTimer == -1 && !OnFloor)
                                {
                                    SE_Float.Play();
                                    body.SetVelocityZero();
                                }


                                else
                                {
                                    Vector2D newVec = world.GetGravity();
                                    newVec.Y = -newVec.Y - 0.01f;
                                    body.ApplyImpulseForce(newVec);
                                }

                                // Starting from -1, the glide runs for 61 updates before
                                // FloatingTimer reaches MaxFloatTime.
                                FloatingTimer++;
                            }
                        }

                        #endregion /// 滑空
                    }

                    //滑空中断
                    if (IO.GetJumpKeyState() == KeyState.NONE)
                    {
                        // Releasing jump in the air spends the boost and ends any glide for the
                        // rest of this airtime.
                        if (!OnFloor)
                        {
                            JumpButtonTimer = 9999;
                        }

                        if (FloatingTimer > -1)
                        {
                            FloatingTimer = MaxFloatTime;
                        }
                    }

                    if (!haveSomeone)
                    {
                        //キャッチ
                        if (IO.GetAttackKeyState() == KeyState.CLICKED && CanPlayerControll && (CatchingTimer == 0) && CatchIntervalTimer == 0)
                        {
                            // Starting a catch also ends any glide.
                            CatchingTimer = CatchingTimerMAX;
                            FloatingTimer = MaxFloatTime;
                            SE_CatchingArm.Play();
                        }
                    }
                    else
                    {
                        //何か持っている状態での処理（投げ系とか）
                        if (CanPlayerControll)
                        {
                            //下に投げる: jump入力とattack入力（＊１）
                            if ((IO.GetJumpKeyState() == KeyState.CLICKED) || (IO.GetArrowDown() == KeyState.PRESSED && IO.GetAttackKeyState() == KeyState.CLICKED))
                            {
                                // A down-throw needs the player off the floor, not rising faster
                                // than 4, and Step() to agree. It launches the player up at 8,
                                // re-arms gliding and starts the 15-update throw cooldown.
                                if (!OnFloor && body.GetVelocity().Y > -4 && CatchedActor.Step())
                                {
                                    CatchIntervalTimer = 15; //＊１の入力を受け付けなくする

                                    SetPlayerCanFloating();

                                    //下方向へ高速で投げる。
                                    Vector2D nextvel = new Vector2D(0, -8);
                                    body.SetVelocity(nextvel);

                                    SE_ThrowDown.Play();

                                    DropObject();
                                }
                            }
                            else
                            {
                                //横に投げる
                                if (IO.GetAttackKeyState() == KeyState.CLICKED && CatchedActor.Throw())
                                {
                                    // The sideways throw happens only when Throw() returns true.
                                    // It also starts the 15-update cooldown that blocks the next
                                    // catch.
                                    SE_ThrowSide.Play();
                                    CatchIntervalTimer = 15;
                                    DropObject();
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion /// 移動

        #region あたり判定
        /// <summary>
        /// Resolves the player against rigid objects by hand. It builds the set of shapes to
        /// ignore, predicts the next position from the velocity, probes thin rectangles at the
        /// right, left, bottom and top edges, then sets the body's position and changes its
        /// vertical speed. OnFloor, OnRoof and the wall flags are rebuilt from scratch on each
        /// call.
        /// </summary>
        public override void CollisionControl()
        {
            //自分のShape
            ObjectRectangle rec = (ObjectRectangle)body.GetShape();

            // Reset before probing, so they are true only if a probe in this call hits.
            OnFloor = false;
            OnRoof = false;
            TouchToLeftWall = false;
            TouchToRightWall = false;

            OnMovingFloor = false;

            OnFloorOnFixed = false;

            Vector2D velocity, nextpos;
            CollisionObject[] floorobj, big_wallobj, small_wallobj, roofObj;

            // The player's own shape is always ignored, so probes never hit the player.
            HashSet<CollisionObject> exceptionshapes = new HashSet<CollisionObject>();
            exceptionshapes.Add(body.GetShape());

            bool IsExistExceptionShape = false;

            foreach (var w in CollisionObjectList)
            {
                CollisionObject ro = w;

                // Actors that keep an ignore list naming this player are left out of the probes.
                if (Expand.GetBodyActor2D(ro).HaveIgnoreList == true)
                {
                    var ignoreBodyActor = Expand.GetBodyActor2D(ro);

                    foreach (var objects in ignoreBodyActor.HitObjects)
                    {
                        if (objects == this)
                        {
                            exceptionshapes.Add(ignoreBodyActor.GetBody().GetShape());
                        }
                    }
                }

                // Entries of ExceptionShapes that are still among the current contacts stay
                // ignored and keep the list alive.
                if (ExceptionShapes.Where(es => es == ro).Count() > 0)
                {
                    var matchedShapes = ExceptionShapes.FindAll(es => es == ro);
                    foreach (var s in matchedShapes)
                    {
                        exceptionshapes.Add(s);
                    }
                    IsExistExceptionShape = true;
                }

                if (ro == ThrowingExceptionObject)
                {
                    exceptionshapes.Add(ThrowingExceptionObject);
                    IsExistExceptionShape = true;
                }
            }

            // The dropped actor stays ignored for as long as DropTimer is 0 or more, even without
            // contact; after that it is forgotten.
            if (ThrowingExceptionObject != null)
            {
                if (DropTimer >= 0)
                {
                    exceptionshapes.Add(ThrowingExceptionObject);
                    IsExistExceptionShape = true;
                }
                else
                {
                    ThrowingExceptionObject = null;
                }
            }

            if (IsExistExceptionShape == false)
            {
                // When no ignored shape is touched any more and no drop is pending, the list is
                // cleared. An object stops being ignored once the player has separated from it.
                ExceptionShapes = new List<CollisionObject>();
            }

            CollisionObject[] exceptionshapearray = exceptionshapes.ToArray();

            #region 当たり判定
            // Where the body would be after this update's velocity; every probe is placed relative
            // to it.
            nextpos = Position + body.GetVelocity();

            #region Fear
            int WallHitCheckSideLong;
            int WallHitCheckSideShort;

            // Wall probes are 20 tall while moving vertically faster than 5, and 50 otherwise.
            if (Expand.abs(body.GetVelocity().Y) > 5f)
            {
                WallHitCheckSideLong = 20;
                WallHitCheckSideShort = 20;
            }
            else
            {
                WallHitCheckSideLong = 50;
                WallHitCheckSideShort = 50;
            }

            int FloorHitCheckWidthShort = 20;


            //ちかちか解消に必要
            int FloorHitCheckWidthLong;

            // The floor probe shrinks from 22 to 10 wide while rising faster than 1.
            if (body.GetVelocity().Y < -1)
            {
                FloorHitCheckWidthLong = 10;
            }
            else
            {
                FloorHitCheckWidthLong = 22;
            }
            #endregion /// Fear

            //右判定
            ObjectAttribute attrib;

            // Probes match only RigidObject shapes.
            attrib.Team = Team.System;
            attrib.TeamMask = Team.System;
            attrib.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
            attrib.TypeMask = (ushort)(Common.CollisionBits.RigidObject);

            // The right probe is 4 wide and centred 19 right of centre, just inside the 42-wide
            // body's right edge. small_wallobj is the matching left probe.
            big_wallobj = GetHitRectangleObjects(nextpos + new Vector2D(19, 0), new Vector2D(4, WallHitCheckSideLong),attrib , exceptionshapearray, true);

            //左めりこみ判定
            small_wallobj = GetHitRectangleObjects(nextpos + new Vector2D(-19, 0), new Vector2D(4, WallHitCheckSideShort), attrib, exceptionshapearray, true);

            //床めりこみ判定

            floorobj = GetHitRectangleObjects(nextpos + new Vector2D(0,30), new Vector2D(FloorHitCheckWidthLong, 4), attrib, exceptionshapearray, true);

            //上めり込み判定（＊順序がだめ　先に天井判定 [の後に]　壁、床判定を行わなければならない。）
            if (InAir)
            {
                // In wind the roof probe is pushed ahead by one more step of velocity and made 10
                // tall, so a fast rise still finds the ceiling.
                roofObj = GetHitRectangleObjects(nextpos +new Vector2D(0,-27)+ body.GetVelocity(), new Vector2D(FloorHitCheckWidthShort, 10), attrib, exceptionshapearray, true);
            }
            else
            {
                roofObj = GetHitRectangleObjects(nextpos + new Vector2D(0, -30), new Vector2D(FloorHitCheckWidthShort, 4), attrib, exceptionshapearray, true);
            }

            // Reused as a position accumulator, not a velocity.
            velocity = nextpos;

            //天井にぶつかったら上に跳ね返るようの処理
            if (roofObj.Length > 0 && InAir)
            {
                FixRightLeftPosition = true;
                IsFlying = false;
                foreach (var w in roofObj)
                {
                    CollisionObject ro = w;

                    if (ro != null && ro.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)ro;

                        // Overlap with the roof. For a roof at Y 100 of height 64 and nextpos.Y
                        // 160: 160 - 100 - 64 = -4, so the target is 164 - 1 = 163, which leaves 1
                        // unit of overlap.
                        float distance = nextpos.Y - r.PosY - (r.Height / 2 + rec.Height / 2);

                        if (velocity.Y < nextpos.Y - distance)
                        {
                            velocity.Y = nextpos.Y - distance - 1;
                        }

                        OnRoof = true;
                    }
                }
                nextpos.Y = velocity.Y;
                body.SetPosition(nextpos);

                // Vertical speed set to 1 so the player falls away from the ceiling.
                body.SetVelocity(new Vector2D(body.GetVelocity().X, 1));
            }


            //かべ判定
            if (big_wallobj.Length > 0 && small_wallobj.Length > 0 && floorobj.Length > 0 && roofObj.Length > 0)
            {
                // With all four probes hitting, only the floor is resolved.
                IsFlying = false;
                FixRightLeftPosition = true;
                foreach (var w in floorobj)
                {
                    CollisionObject f = w;

                    if (f != null && f.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)f;

                        // For a floor at Y 200 of height 64 and nextpos.Y 140: 200 - 140 - 64 =
                        // -4, so the target is 136 + 1 = 137. One unit of overlap is kept so the
                        // floor probe still hits on the next update.
                        float distance = r.PosY - nextpos.Y - (r.Height / 2 + rec.Height / 2);

                        if (velocity.Y > nextpos.Y + distance)
                        {
                            velocity.Y = nextpos.Y + distance + 1;
                        }

                        OnFloor = true;

                        // Standing on a moving carrier adds its velocity. Only the first carrier
                        // counts.
                        bool IsObjectOnFixed = ((Body)f.UserData).GetActor().OnMovingFloor;

                        if (IsObjectOnFixed == true)
                        {
                            OnMovingFloor = true;

                            velocity += Expand.GetBodyActor2D(f).GetVelocityForMovingFloor();
                            break;
                        }
                    }
                }
                nextpos.X = velocity.X;
                nextpos.Y = velocity.Y;
                body.SetPosition(nextpos);

                body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));

            }
            else
            {
                if (big_wallobj.Length > 0 && small_wallobj.Length > 0)
                {
                    // Squeezed from both sides, the player moves half the difference between the
                    // nearest wall-body distances on each side. If the right wall is 30 away and
                    // the left is 40, the player moves 5 to the left, away from the nearer wall.
                    float offset0 = 100;
                    float offset1 = 100;

                    foreach (var w in big_wallobj)
                    {
                        float yousa = (Expand.abs(Expand.GetBodyActor2D(w).GetBody().GetPosition().X - nextpos.X));
                        if (yousa < offset0)
                        {
                            offset0 = yousa;
                        }
                    }

                    foreach (var w in small_wallobj)
                    {

                        float yousa = (Expand.abs(Expand.GetBodyActor2D(w).GetBody().GetPosition().X - nextpos.X));
                        if (yousa < offset1)
                        {
                            offset1 = yousa;
                        }
                    }

                    float distance = (offset0 - offset1) / 2;
                    nextpos.X += distance;
                    body.SetPosition(nextpos);
                }

                else if (big_wallobj.Length > 0 && small_wallobj.Length == 0)
                {
                    FixRightLeftPosition = true;
                    IsFlying = false;
                    foreach (var w in big_wallobj)
                    {
                        CollisionObject r = w;

                        if (r != null && r.GetType() == typeof(ObjectRectangle))
                        {
                            var rr = (ObjectRectangle)r;

                            // For a wall at X 100 of width 64 and nextpos.X 50: 100 - 50 - (32 +
                            // 21) = -3, so the player is moved back to 48.
                            float distance = rr.PosX - nextpos.X - (rr.Width / 2 + rec.Width / 2);

                            if (!OnFloor && velocity.X > nextpos.X + distance)
                            {
                                velocity.X = nextpos.X + distance + 1;
                            }

                            // The wall flag is set even when no correction was needed.
                            TouchToRightWall = true;
                        }
                    }
                    nextpos.X = velocity.X;
                    body.SetPosition(nextpos);
                }

                else if (big_wallobj.Length == 0 && small_wallobj.Length > 0)
                {
                    IsFlying = false;
                    FixRightLeftPosition = true;
                    foreach (var w in small_wallobj)
                    {
                        CollisionObject e = w;

                        if (e != null && e.GetType() == typeof(ObjectRectangle))
                        {
                            var r = (ObjectRectangle)e;

                            // Mirror of the right-wall case, with distance measured from the wall
                            // to the player.
                            float distance = nextpos.X - r.PosX - (r.Width / 2 + rec.Width / 2);

                            if (!OnFloor && velocity.X < nextpos.X - distance)
                            {
                                velocity.X = nextpos.X - distance - 1;
                            }

                            TouchToLeftWall = true;
                        }
                    }
                    nextpos.X = velocity.X;
                    body.SetPosition(nextpos);
                }
            }

            //床と天井に当たった時
            floorobj = GetHitRectangleObjects(nextpos + new Vector2D(0, 30), new Vector2D(FloorHitCheckWidthLong, 4), attrib, exceptionshapearray, true);
            // Floor and roof are probed again from the corrected position. The roof probe sits at
            // -28 here rather than -30.
            roofObj = GetHitRectangleObjects(nextpos + new Vector2D(0, -28), new Vector2D(FloorHitCheckWidthShort, 4), attrib, exceptionshapearray, true);

            velocity = nextpos;

            // Floor only: the player rests on it and vertical speed is zeroed. A MapChip floor
            // sets OnFloorOnFixed for the shake stun. The method returns at once.
            if (roofObj.Length == 0 && floorobj.Length > 0)
            {
                IsFlying = false;
                FixRightLeftPosition = true;
                foreach (var w in floorobj)
                {
                    CollisionObject f = w;

                    if (f != null && f.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)f;

                        float distance = r.PosY - nextpos.Y - (r.Height / 2 + rec.Height / 2);

                        if (velocity.Y > nextpos.Y + distance)
                        {
                            velocity.Y = nextpos.Y + distance + 1;
                        }

                        OnFloor = true;

                        if (Expand.GetBodyActor2D(f).GetType() == typeof(MapChip))
                        {
                            OnFloorOnFixed = true;
                        }

                        bool IsObjectOnFixed = ((Body)f.UserData).GetActor().OnMovingFloor;

                        if (IsObjectOnFixed == true)
                        {
                            OnMovingFloor = true;
                            velocity += Expand.GetBodyActor2D(f).GetVelocityForMovingFloor();
                            break;
                        }
                    }
                }

                nextpos.X = velocity.X;
                nextpos.Y = velocity.Y;
                body.SetPosition(nextpos);

                body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
                return;
            }


            // Roof only: the player is pushed below it and vertical speed set to 1.
            if (roofObj.Length > 0 && floorobj.Length == 0)
            {
                FixRightLeftPosition = true;
                IsFlying = false;
                foreach (var w in roofObj)
                {
                    CollisionObject ro = w;

                    if (ro != null && ro.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)ro;

                        float distance = nextpos.Y - r.PosY - (r.Height / 2 + rec.Height / 2);

                        if (velocity.Y < nextpos.Y - distance)
                        {
                            velocity.Y = nextpos.Y - distance - 1;
                        }

                        OnRoof = true;
                    }
                }
                nextpos.Y = velocity.Y;
                body.SetPosition(nextpos);

                body.SetVelocity(new Vector2D(body.GetVelocity().X, 1));
                return;
            }

            //ちかちか解消による応急処理
            if (roofObj.Length > 0 && floorobj.Length > 0)
            {
                // Floor and roof both touching: a roof object moving downward crushes the player.
                // It deals damage and is added to ExceptionShapes so it is ignored from then on.
                // Only the first such roof is handled.
                IsFlying = false;
                FixRightLeftPosition = true;
                foreach (var w in roofObj)
                {
                    CollisionObject ro = w;

                    if (Expand.GetBodyActor2D(ro).GetBody().GetVelocity().Y > 0)
                    {
                        Damage();
                        ExceptionShapes.Add(ro);
                        return;
                    }
                }
            }
            #endregion それぞれ当たり判定を作る。
        }
        #endregion /// あたり判定

        //持っている時のみ
        public void CollisionControlIsTaking()
        {
            //自分のShape
            ObjectRectangle rec = (ObjectRectangle)body.GetShape();

            // Collision pass used while carrying an actor pinned above the player. The probes
            // reach about 50 units higher to cover the stack. Unlike CollisionControl, it ignores
            // every ExceptionShapes entry outright, including the carried actor added on catch,
            // and never clears that list or the wall flags.
            OnFloor = false;
            OnRoof = false;

            OnMovingFloor = false;

            OnFloorOnFixed = false;

            Vector2D nextpos;
            CollisionObject[] floorobj, big_wallobj, small_wallobj, roofObj;

            nextpos = Position + body.GetVelocity();

            int WallHitCheckSideLong;
            int WallHitCheckSideShort;

            if (Expand.abs(body.GetVelocity().Y) > 5f)
            {
                // Taller wall probes (75, or 100 when moving slowly), centred 27 above, cover both
                // the player and the carried actor.
                WallHitCheckSideLong = 75;
                WallHitCheckSideShort = 75;
            }
            else
            {
                WallHitCheckSideLong = 100;
                WallHitCheckSideShort = 100;
            }

            int FloorHitCheckWidthShort = 20;

            //ちかちか解消に必要
            int FloorHitCheckWidthLong;

            if (body.GetVelocity().Y < -1)
            {
                FloorHitCheckWidthLong = 10;
            }
            else
            {
                FloorHitCheckWidthLong = 22;
            }

            HashSet<CollisionObject> exceptionshapes = new HashSet<CollisionObject>();
            exceptionshapes.Add(body.GetShape());

            // Every listed shape is ignored, whether or not it is touched.
            foreach (var w in ExceptionShapes)
            {
                exceptionshapes.Add(w);
            }


            foreach (var w in CollisionObjectList)
            {
                CollisionObject ro = w;

                if (Expand.GetBodyActor2D(ro).HaveIgnoreList == true)
                {
                    var ignoreBodyActor = Expand.GetBodyActor2D(ro);

                    foreach (var objects in ignoreBodyActor.HitObjects)
                    {
                        if (objects == this)
                        {
                            exceptionshapes.Add(ignoreBodyActor.GetBody().GetShape());
                        }
                    }
                }
            }

            CollisionObject[] exceptionshapearray = exceptionshapes.ToArray();

            ObjectAttribute attrib;

            attrib.Team = Team.System;
            attrib.TeamMask = Team.System;
            attrib.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
            attrib.TypeMask = (ushort)(Common.CollisionBits.RigidObject);

            var velo = nextpos;

            #region 天井に当たった時の処理
            if (InAir)
            {
                // In wind the roof probe sits 77 above the centre, plus one velocity step ahead,
                // above the carried actor's top.
                var r = GetHitRectangleObjects(nextpos + new Vector2D(0, -77) + body.GetVelocity(), new Vector2D(FloorHitCheckWidthShort, 10), attrib, exceptionshapearray, true);

                if (r.Length > 0)
                {
                    FixRightLeftPosition = true;
                    IsFlying = false;
                    foreach (var w in r)
                    {
                        CollisionObject ro = w;


                        if (ro != null && ro.GetType() == typeof(ObjectRectangle))
                        {
                            var rr = (ObjectRectangle)ro;

                            // The extra 50 accounts for the stack's height. For a roof at Y 0 of
                            // height 64 and nextpos.Y 110: 110 - 0 - 64 - 50 = -4, so the target
                            // is 113.
                            float distance = nextpos.Y - rr.PosY - (rr.Height / 2 + rec.Height / 2) - 50;

                            if (velo.Y < nextpos.Y - distance)
                            {
                                velo.Y = nextpos.Y - distance - 1;
                            }
                        }
                    }
                    nextpos.Y = velo.Y;
                    body.SetPosition(nextpos);

                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 1));
                }
            }
            #endregion //天井

            #region 壁判定ちょけって
            // The wall probes sit 27 above the centre, so they span the player and the carried
            // actor.
            big_wallobj = GetHitRectangleObjects(nextpos + new Vector2D(19, -27), new Vector2D(4, WallHitCheckSideLong), attrib, exceptionshapearray, true);

            //左めりこみ判定
            small_wallobj = GetHitRectangleObjects(nextpos + new Vector2D(-19, -27), new Vector2D(4, WallHitCheckSideShort), attrib, exceptionshapearray, true);

            velo = nextpos;

            if (big_wallobj.Length > 0 && small_wallobj.Length == 0)
            {
                FixRightLeftPosition = true;
                IsFlying = false;
                foreach (var w in big_wallobj)
                {
                    CollisionObject r = w;

                    if (r != null && r.GetType() == typeof(ObjectRectangle))
                    {
                        var rr = (ObjectRectangle)r;

                        float distance = rr.PosX - nextpos.X - (rr.Width / 2 + rec.Width / 2);

                        if (!OnFloor && velo.X > nextpos.X + distance)
                        {
                            velo.X = nextpos.X + distance + 1;
                        }
                    }
                }
                nextpos.X = velo.X;
                body.SetPosition(nextpos);
            }

            else if (big_wallobj.Length == 0 && small_wallobj.Length > 0)
            {
                IsFlying = false;
                FixRightLeftPosition = true;
                foreach (var w in small_wallobj)
                {
                    CollisionObject e = w;

                    if (e != null && e.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)e;

                        float distance = nextpos.X - r.PosX - (r.Width / 2 + rec.Width / 2);

                        if (!OnFloor && velo.X < nextpos.X - distance)
                        {
                            velo.X = nextpos.X - distance - 1;
                        }
                    }
                }
                nextpos.X = velo.X;
                body.SetPosition(nextpos);
            }
            else
            {
                if (big_wallobj.Length > 0 && small_wallobj.Length > 0)
                {
                    float offset0 = 100;
                    float offset1 = 100;

                    foreach (var w in big_wallobj)
                    {
                        float yousa = (Expand.abs(Expand.GetBodyActor2D(w).GetBody().GetPosition().X - nextpos.X));
                        if (yousa < offset0)
                        {
                            offset0 = yousa;
                        }
                    }

                    foreach (var w in small_wallobj)
                    {

                        float yousa = (Expand.abs(Expand.GetBodyActor2D(w).GetBody().GetPosition().X - nextpos.X));
                        if (yousa < offset1)
                        {
                            offset1 = yousa;
                        }
                    }

                    float distance = (offset0 - offset1) / 2;
                    nextpos.X += distance;
                    body.SetPosition(nextpos);
                }
            }
            #endregion //壁判定ちょけって

            // The floor probe matches the empty-handed one; the roof probe is moved up to 78 above
            // the centre.
            floorobj = GetHitRectangleObjects(nextpos + new Vector2D(0, 30), new Vector2D(FloorHitCheckWidthLong, 4), attrib, exceptionshapearray, true);
            roofObj = GetHitRectangleObjects(nextpos + new Vector2D(0, -78), new Vector2D(FloorHitCheckWidthShort, 4), attrib, exceptionshapearray, true);

            velo = nextpos;

            if (roofObj.Length == 0 && floorobj.Length > 0)
            {
                IsFlying = false;
                FixRightLeftPosition = true;
                foreach (var w in floorobj)
                {
                    CollisionObject f = w;

                    if (f != null && f.GetType() == typeof(ObjectRectangle))
                    {
                        var r = (ObjectRectangle)f;

                        float distance = r.PosY - nextpos.Y - (r.Height / 2 + rec.Height / 2);

                        // The same floor formula and 1-unit overlap as CollisionControl, because
                        // the player's own body sets the floor contact.
                        if (velo.Y > nextpos.Y + distance)
                        {
                            velo.Y = nextpos.Y + distance + 1;
                        }

                        OnFloor = true;

                        if (Expand.GetBodyActor2D(f).GetType() == typeof(MapChip))
                        {
                            OnFloorOnFixed = true;
                        }

                        bool IsObjectOnFixed = ((Body)f.UserData).GetActor().OnMovingFloor;

                        if (IsObjectOnFixed == true)
                        {
                            OnMovingFloor = true;
                            velo += Expand.GetBodyActor2D(f).GetVelocityForMovingFloor();
                            break;
                        }
                    }
                }

                nextpos.X = velo.X;
                nextpos.Y = velo.Y;
                body.SetPosition(nextpos);

                body.SetVelocity(new Vector2D(body.GetVelocity().X, 0));
            }
            else
            {
                if (roofObj.Length > 0 && floorobj.Length == 0)
                {
                    FixRightLeftPosition = true;
                    IsFlying = false;
                    foreach (var w in roofObj)
                    {
                        CollisionObject ro = w;

                        // A roof-only hit ignores the carried actor and any object without
                        // ReflectTouchToPlayerRoof. Unlike the empty-handed case, no 1-unit margin
                        // is taken.
                        if (ro != null && Expand.GetBodyActor2D(ro) != CatchedActor && Expand.GetBodyActor2D(ro).ReflectTouchToPlayerRoof == true
                             && ro.GetType() == typeof(ObjectRectangle))
                        {
                            var r = (ObjectRectangle)ro;

                            float distance = nextpos.Y - r.PosY - (r.Height / 2 + rec.Height / 2) - 50;

                            if (velo.Y < nextpos.Y - distance)
                            {
                                velo.Y = nextpos.Y - distance;
                            }
                        }

                    }
                    nextpos.Y = velo.Y;
                    body.SetPosition(nextpos);


                    body.SetVelocity(new Vector2D(body.GetVelocity().X, 1));
                }
                else if (roofObj.Length > 0 && floorobj.Length > 0)
                {
                    // With floor and roof both hit, only floor objects marked
                    // ReflectTouchToPlayerRoof are resolved, and no damage is dealt.
                    IsFlying = false;
                    FixRightLeftPosition = true;
                    foreach (var w in floorobj)
                    {
                        CollisionObject ro = w;

                        if (ro != null && Expand.GetBodyActor2D(ro).ReflectTouchToPlayerRoof == true
                             && ro.GetType() == typeof(ObjectRectangle))
                        {
                            var r = (ObjectRectangle)ro;

                            float distance = r.PosY - nextpos.Y - (r.Height / 2 + rec.Height / 2);

                            if (velo.Y > nextpos.Y + distance)
                            {
                                velo.Y = nextpos.Y + distance + 1;
                            }

                            OnFloor = true;
                        }
                    }
                    nextpos.Y = velo.Y;
                    body.SetPosition(nextpos);
                }
            }
        }

        /// <summary>
        /// Tests a 42 by 64 box at the body against wind sensors. It sets InAir, plays the wind
        /// sound on the update of entry and returns the first wind shape, or null.
        /// </summary>
        public CollisionObject IsTouchingWind()
        {
            CollisionObject[] hits = null;

            ObjectAttribute attrib;
            attrib.Team = Team.System;
            attrib.TeamMask = Team.System;
            attrib.TypeGroup = (ushort)Common.CollisionBits.Sensor;
            attrib.TypeMask = (ushort)Common.CollisionBits.Wind;
            hits = GetHitRectangleObjects(this.body.GetPosition(),new Vector2D(42,64), attrib, body.GetShape(), true);
            if (hits.Length > 0)
            {
                InAir = true;

                if (OldInAir == false)
                {
                    SE_InAir.Play();
                }

                OldInAir = InAir;

                return hits[0];
            }
            else
            {
                InAir=false;
                OldInAir = InAir;
                return null;
            }
        }

        public void CheckTouchToLadderOrRope()
        {
            // Both flags are cleared first, so they are true only if a contact in this update
            // proves them.
            TouchToLadder = false;
            TouchToRope = false;
            if (CollisionObjectList.Length > 0)
            {
                foreach (var w in CollisionObjectList)
                {
                    CollisionObject c = w;
                    // Counts only live Gimmick shapes whose actor's runtime type is exactly
                    // Ladder.
                    if (c != null && Expand.GetBodyActor2D(c).IsAlive && c.GetTypeGroup()==(ushort)Common.CollisionBits.Gimmick && Expand.GetBodyActor2D(c).GetType() ==typeof(Ladder))
                        TouchToLadder = true;
                }
            }
        }
        #endregion

        #region catch
        /// <summary>
        /// ガッ
        /// </summary>
        public void PlayerCatch()
        {
            int CatchCounter = (CatchingTimerMAX - CatchingTimer) / 2;

            if (CatchCounter > 3)
            {
                CatchCounter = 3;
            }
            // Reach of the arm probe from the body centre. Index 0 gives -10 (slightly behind), 1
            // gives 10, 2 gives 30 and 3 gives 50. The probe is 14 by 30, 2 below the centre,
            // mirrored for a left-facing player.
            int cti = 20 * CatchCounter - 10;

            CollisionObject[] allobjs = null;

            if (GetPlayerDirection() == Common.Direction.Right)
            {
                ObjectAttribute attrib;

                attrib.Team = Team.System;
                attrib.TeamMask = Team.System;
                attrib.TypeGroup = (ushort)Common.CollisionBits.Arm;
                attrib.TypeMask = 82;

                allobjs = GetHitRectangleObjects(this.body.GetPosition() + new Vector2D(cti, 2),
                    new Vector2D(14, 30), attrib, body.GetShape(), true);
            }

            if (GetPlayerDirection() == Common.Direction.Left)
            {
                ObjectAttribute attrib;

                attrib.Team = Team.System;
                attrib.TeamMask = Team.System;
                attrib.TypeGroup = (ushort)Common.CollisionBits.Arm;
                attrib.TypeMask = 82;

                allobjs = GetHitRectangleObjects(this.body.GetPosition() + new Vector2D(-cti, 2),
                    new Vector2D(14, 30), attrib, body.GetShape(), true);
            }

            foreach (var w in allobjs)
            {
                CollisionObject hitObject = w;

                BodyActor2D o = Expand.GetBodyActor2D(hitObject);

                // The first catchable hit is handled. CanCatchNow needs free space above the
                // player, where the actor will be carried; an actor named Gumi skips that test. On
                // failure the swing ends with a sound.
                if (o.CanTakeOut() == true)
                {
                    if (CanCatchNow() == false && Expand.GetBodyActor2D(hitObject).ActorName!= "Gumi")
                    {
                        CatchingTimer = 0;
                        SE_CanNotCatch.Play();
                        break;
                    }

                    CatchedActor = o.CatchActor();

                    // CatchActor may refuse by returning null, in which case the next hit is
                    // tried.
                    if (CatchedActor == null)
                    {
                        continue;
                    }

                    // The carried shape is added to the ignore list so the player's collision
                    // passes it through.
                    ExceptionShapes.Add(CatchedActor.GetBody().GetShape());

                    haveSomeone = true;
                    CatchingTimer = 0;
                    SE_CatchSuccess.Play();
                    break;
                }
                else
                {
                    // A non-catchable sensor is notified only when it is the sole object under the
                    // arm.
                    if ((hitObject.GetTypeGroup() & (ushort)(Common.CollisionBits.Sensor)) != 0 && allobjs.Length == 1)
                    {
                        o.SensorTouch(this);
                    }
                }
            }
        }

        /// <summary>
        /// Tests a 40 by 42 box centred 50 above the body for rigid objects. It is true only if the
        /// box is empty, meaning there is room to hold an actor overhead.
        /// </summary>
        public bool CanCatchNow()
        {
            CollisionObject[] hits = null;

            ObjectAttribute attrib;

            attrib.Team = Team.System;
            attrib.TeamMask = Team.System;
            attrib.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
            attrib.TypeMask = (ushort)Common.CollisionBits.RigidObject;

            hits = GetHitRectangleObjects(this.body.GetPosition() + new Vector2D(0, -50), new Vector2D(40, 42), attrib, body.GetShape(), true);

            if (hits.Length > 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Probes a 20 by 5 strip just above the head, at -32 for the 64-tall body, or at -80 above
        /// a carried actor while ignoring the listed shapes.
        /// </summary>
        public bool TouchToRoof()
        {
            CollisionObject[] hits = null;

            ObjectAttribute attrib;

            attrib.Team = Team.System;
            attrib.TeamMask = Team.System;
            attrib.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
            attrib.TypeMask = (ushort)Common.CollisionBits.RigidObject;

            if (this.haveSomeone == true)
            {
                List<CollisionObject> exceptionshapes = new List<CollisionObject>();
                exceptionshapes.Add(body.GetShape());

                foreach (var w in ExceptionShapes)
                {
                    exceptionshapes.Add(w);
                }

                {
                    CollisionObject[] exceptionshapearray = exceptionshapes.ToArray();

                    hits = GetHitRectangleObjects(body.GetPosition() + new Vector2D(0, -80), new Vector2D(20, 5), attrib, exceptionshapearray, true);
                }
            }
            else
            {
                hits = GetHitRectangleObjects(body.GetPosition() + new Vector2D(0, -32), new Vector2D(20, 5), attrib, body.GetShape(), true);
            }

            if (hits.Length > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads playerData, so it is valid only after EnterRoom.
        /// </summary>
        public Common.Direction GetPlayerDirection()
        {
            return playerData.playerDirection;
        }

        /// <summary>
        /// Uses up the jump boost, as releasing the button in the air does.
        /// </summary>
        public void SetJumpTimerMAX()
        {
            JumpButtonTimer = 9999;
        }

        /// <summary>
        /// おいて
        /// </summary>
        public void DropObject()
        {
            // Records the released actor's shape so CollisionControl ignores it for the 31 updates
            // of DropTimer. Releasing also re-arms gliding.
            if (CatchedActor != null)
            {
                ThrowingExceptionObject = CatchedActor.GetBody().GetShape();
            }

            haveSomeone = false;

            CatchedActor = null;

            DropTimer = 30;

            FloatingTimer = -1;
        }

        public void SetPlayerCanFloating()
        {
            FloatingTimer = -1;
        }

        public override void OnDraw()
        {
            base.OnDraw();
        }

        /// <summary>
        /// これが実行されるということは、mapchipに乗っていないということ
        /// </summary>
        protected override HashSet<BodyActor2D> GetObjectOnThisActor()
        {
            // While carrying, the held actor is reported as the one riding on the player;
            // otherwise null.
            if (this.haveSomeone == true)
            {
                return new HashSet<BodyActor2D> { this.CatchedActor };
            }
            return null;
        }


        public override void Damage()
        {
            // A hit counts only when the player is vulnerable, not warping and not flagged
            // invincible. It zeroes the velocity and starts the 180-update invincibility.
            if (InvincibleTimer == -1 && IsWarping == false && IsInvincible==false)
            {
                playerData.Damage();
                body.SetVelocityZero();

                InvincibleTimer = MaxInvincibleTime;

                // On the floor, knockback goes away from the facing direction: facing left gives
                // (1.2, -4), facing right gives (-1.2, -4).
                if (OnFloor)
                {
                    if (GetPlayerDirection() == Common.Direction.Left)
                    {
                        body.SetVelocity(new Vector2D(1.2f, -4));
                    }
                    else if (GetPlayerDirection() == Common.Direction.Right)
                    {
                        body.SetVelocity(new Vector2D(-1.2f, -4));
                    }
                }
                SE_Damage.Play();

                // A hit knocks the player off any ladder or rope and restores gravity.
                HandDownRope = false;
                HangDownLadder = false;

                body.EnableGravityEffect(true);
            }
        }

        /// <summary>
        /// Freezes movement for another 10 updates and mutes landing for 30.
        /// </summary>
        public void ResetAreaChangeTime()
        {
            AreaChangeTime = 0;
        }

        /// <summary>
        /// A hit from an actor whose shape is in ExceptionShapes is ignored, such as the carried
        /// actor or a roof that has already crushed the player.
        /// </summary>
        public override void Damage(BodyActor2D Reason)
        {
            if (InvincibleTimer == -1)
            {
                if (ExceptionShapes.Where(es => es == Reason.GetBody().GetShape()).Count() > 0)
                {
                    return;
                }
                Damage();
            }
        }

        public bool GetOnFloor()
        {
            return OnFloor;
        }

        /// <summary>
        /// Returns TouchToRope, the rope-contact flag, not OnRoof.
        /// </summary>
        public bool GetOnRoof()
        {
            return TouchToRope;
        }
    }
}
