/*
 * Stage gimmick actors: an updraft block, a light-stream emitter, a bounce pad, a switch-driven
 * conveyor, a falling doll-debris sprite and two darkness overlays. Each physical gimmick builds
 * its collision rectangle and Body in OnStart from the world of the owning EntityStageScene, so
 * they only work once added to such a scene. Switch-driven behaviour reads the stage's SwitchFlag
 * array by index on every update instead of caching it. The darkness overlays follow the player
 * and map a brightness value in [0, 1] to a sprite scale.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    /// <summary>
    /// 上昇気流
    /// </summary>
    class AirBlower : BodyActor2D
    {
        /// <summary>
        /// Only records the start position and actor classification; the texture and physics body
        /// need the scene's world and are built in OnStart.
        /// </summary>
        public AirBlower(Vector2D InitPos):base()
        {
            InitPosition = InitPos;

            actorType = Common.ActorType.Fixed;
            ActorName = "AirBlower";
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;
        }

        public override void OnStart()
        {
            Position = InitPosition;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/AirBlower.dds");
            world = ((EntityStageScene)Scene).GetWorld();
            // The 64x64 rectangle is pinned in place (IsFixed, gravity off) and linked back to
            // this actor through SetActor, so the blower never moves with physics.
            ObjectRectangle sh = world.manager.CreateRectangle(64, 64, 0x0010, 0x0213);
            sh.PosX = Position.X;
            sh.PosY = Position.Y;
            sh.IsHit = true;
            body = new Body(sh, world);
            body.IsFixed = true;
            body.EnableGravityEffect(false);
            body.SetActor(this);
            Src = Common.CutTexture(0, 0, 64, 64);
        }
        /// <summary>
        /// Returns true when any object matching the team and type filter overlaps a thin strip on
        /// top of the blower; OnUpdate uses this to stop emitting wind while the vent is covered.
        /// </summary>
        public bool CheckFuta()
        {
            ObjectAttribute targetAttr = new ObjectAttribute();

            targetAttr.Team = Team.ALL;
            targetAttr.TeamMask = Team.ALL;
            targetAttr.TypeGroup = 0x100;
            targetAttr.TypeMask = 0x010;
            // The probe is 64 wide and 10 tall, shifted 32 up from the body position, which is the
            // top edge of the 64-pixel block.
            var objs = GetHitRectangleObjects(body.GetPosition() + new Vector2D(0, -32), new Vector2D(64, 10), targetAttr, body.GetShape(), true);
            if (objs.Length > 0)
            {
                return true;
            }
            return false;
        }
        public override void OnUpdate()
        {
            // Eight animation columns, each shown for 4 ticks, so the loop repeats every 32 ticks.
            Src = Common.CutTexture(((Time/4) % 8), 0, 64, 64);
            // Wind is emitted on every fifth tick, and only while CheckFuta finds nothing on top.
            if (Time % 5 == 0)
            {
                if(!CheckFuta())
                {
                Wind w;
                // On ticks that are multiples of 10 the wind gets Time / 10 as its second argument
                // (Time 20 gives 2); on the other spawn ticks (Time 25) it gets -1.
                if (Time % 10 == 0)
                {
                    w = new Wind(Position + new Vector2D(0, 0), Time / 10);
                }
                else
                {
                    w = new Wind(Position + new Vector2D(0, 0), -1);
                }
                Scene.AddActor(w);
                }
            }
        }

        public override void EnterRoom()
        {
			// Entering a room clears any collision results left from before and resyncs the drawn
			// position with the body.
			CollisionObjectList = new CollisionObject[0];
            Position = body.GetPosition();
        }

        public override void ExitRoom()
        {
        }
    }

    /// <summary>
    /// 魔力光源発生機
    /// </summary>
    class MagicStreamGenerator : BodyActor2D
    {
        /// <summary>
        /// The numeric values matter: they are cast directly to MagicStream's enums and multiplied
        /// by 90 for the sprite angle, so UP is 0 degrees and LEFT is 270.
        /// </summary>
        public enum MS_Direct
        {
            UP = 0,
            RIGHT,
            DOWN,
            LEFT,
        }

        public enum MagicColor
        {
            RED = 0,
            GREEN,
            BLUE,
        }

        MagicColor magicColor;
        MS_Direct msDirect;
        public MagicStreamGenerator(Vector2D Pos, MS_Direct direct, MagicColor mc) : base()
        {
			magicColor = mc;
            SetInitData(Common.DrawingPriority.MagicStreamObject, Common.ActorType.Fixed, "MagicStreamGenerator");
            InitPosition = Pos;
            msDirect = direct;
        }

        public override void OnStart()
        {
            Position = InitPosition;
            this.Texture = GraphicsManager.CreateTexture("gfx/gimmick/magicStreamgem.dds");
            // The colour value doubles as the column in the 66x66 sprite sheet: RED 0, GREEN 1,
            // BLUE 2.
            Src = (Common.CutTexture((int)magicColor, 0, 66, 66));
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle sh = world.manager.CreateRectangle(64, 64, 0x0010, 0x0213);
            sh.PosX = Position.X;
            sh.PosY = Position.Y;
            sh.IsHit = true;
            body = new Body(sh, world);
            body.IsFixed = true;
            body.EnableGravityEffect(false);
            body.SetActor(this);
            // Adds to the current angle rather than assigning it, rotating the emitter graphic to
            // face its direction.
            this.Angle += (int)msDirect * 90;
        }

        public override void OnUpdate()
        {
            // Spawns a new MagicStream on each update that passes this check, carrying this
            // generator as its source so the stream can refer back to it.
            if (Time % 1 == 0)
            {
                MagicStream actor = new MagicStream(Position, (MagicStream.MS_Direct)msDirect,(MagicStream.MagicColor)magicColor, this);
                Scene.AddActor(actor);
            }


        }
    }

    /// <summary>
    /// ジャンプ台
    /// </summary>
    class JumpDai : BodyActor2D
    {
        StaticSound SE_Jump;
        int JumpAnimationTimer;
        /// <summary>
        /// The pad is placed 10 pixels lower than the requested position before it is stored as
        /// both current and initial position.
        /// </summary>
        public JumpDai(Vector2D Pos) : base()
        {
            Pos += new Vector2D(0, 10);
            Position = Pos;
            InitPosition = Pos;
            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "JumpDai");
        }

        public override void OnStart()
        {
            SE_Jump = SoundManager.CreateStaticSound("se/gimmick/JumpDai.wav", 3, Option.MaxSEVolume);
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/kinoko.dds");
            Src = Common.CutTexture(0, 0, 64, 48);
            world = ((EntityStageScene)Scene).GetWorld();
            // A flat 50x10 trigger rectangle; unlike the other gimmicks the body is not marked
            // IsFixed, only gravity is switched off.
            ObjectRectangle sh = world.manager.CreateRectangle(50, 10, 0x0040, 0x0001);
            sh.PosX = Position.X;
            sh.PosY = Position.Y;
            sh.IsHit = true;
            body = new Body(sh, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            JumpAnimationTimer = 0;
        }

        public override void OnUpdate()
        {
            // JumpAnimationTimer 0 means idle and ready to launch; any non-zero value means an
            // animation is playing, and contacts are ignored until it returns to 0.
            if (JumpAnimationTimer == 0)
            {
                Src = Common.CutTexture(0, 0, 64, 48);
                if (CollisionObjectList.Length > 0)
                {
                    foreach (CollisionObject co in CollisionObjectList)
                    {
                        if (co != null)
                        {
                            // Only the player is launched; other actors touching the pad are
                            // skipped, as are null entries in the collision list.
                            if (co.GetBodyActor2D() == GetPlayer())
                            {
                                JumpAnimationTimer += 1;
                                GetPlayer().SetJumpTimerMAX();
                                // Keeps the player's horizontal speed and sets the vertical speed
                                // to -13, that is upward, after maxing the jump timer.
                                GetPlayer().GetBody().SetVelocity(new Vector2D(GetPlayer().GetBody().GetVelocity().X, -13));
                                GetPlayer().CanPlayerFloating();
                                SE_Jump.Play();
                            }
                        }
                    }
                }
            }
            else
            {
                // Trace: the first frame after launch makes the timer 2 and shows column 0; at
                // timer 15 column 13 is shown and the timer resets to 0, so the bounce animation
                // lasts 14 frames.
                JumpAnimationTimer += 1;
                Src = Common.CutTexture(JumpAnimationTimer - 2, 0, 64, 48);
                if (JumpAnimationTimer > 14)
                {
                    JumpAnimationTimer = 0;
                }
            }
            // Copies the body position back each frame and rounds it with ToInteger.
            Position = body.GetPosition();
            Position.ToInteger();
        }
    }

    /// <summary>
    /// Conveyor belt that carries objects through the moving-floor mechanism; its speed comes from
    /// GetVelocityForMovingFloor and its on/off state or direction from a stage switch.
    /// </summary>
    class Conver : BodyActor2D
    {
        private bool Invert;
        private bool SwitchBackType;
        bool IsRight;

        bool IsActive;

        int SwitchID;

        public Conver(Vector2D Pos, int SwitchID,bool IsRight,bool Invert,bool SwitchBackType)
        {
            this.IsRight = IsRight;
            Position = Pos;
            this.SwitchBackType = SwitchBackType;
            this.Invert = Invert;
            this.SwitchID = SwitchID;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Conver.dds");
            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "Conver");
        }

        public override void OnStart()
        {
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle sh = world.manager.CreateRectangle(60, 64, 0x0010, 0x0113);
            sh.PosX = Position.X;
            sh.PosY = Position.Y;
            sh.IsHit = true;
            body = new Body(sh, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            IsActive = true;
        }

        public override void OnUpdate()
        {
            // Two modes: with SwitchBackType the belt always runs and the switch picks the
            // direction (true means right); otherwise IsRight is fixed and the switch only turns
            // the belt and OnMovingFloor on or off.
            if (SwitchBackType)
            {
                IsActive = true;
                this.IsRight = GetSwitchState();
            }
            else
            {
                IsActive = GetSwitchState();
                if (IsActive)
                {
                    OnMovingFloor = true;
                }
                else
                {
                    OnMovingFloor = false;
                }
            }
        }

        /// <summary>
        /// Returns 1.7 units per frame to the right or left while active and a zero vector when
        /// stopped.
        /// </summary>
        public override Vector2D GetVelocityForMovingFloor()
        {
            if (IsActive)
            {
                if (IsRight)
                {
                    return new Vector2D(1.7f, 0f);
                }
                else
                {
                    return new Vector2D(-1.7f, 0f);
                }
            }
            else
            {
                return new Vector2D(0f, 0f);
            }
        }

        /// <summary>
        /// Reads SwitchFlag at SwitchID from the stage parameters and flips the result when Invert
        /// is set, so an inverted belt runs while its switch is off.
        /// </summary>
        public bool GetSwitchState()
        {
            bool Result = ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
            if(!Invert)
            {
                return Result;
            }
            else
            {
                return !Result;
            }
            
        }

    }

    /// <summary>
    /// 与えられたポジションからランダムな速度で飛んでいく上海人形の破片
    /// </summary>
    class ShanghaiDoll_yarare : BaseActor2D
    {
        Common.Direction dir;
        Vector2D vel;
        public ShanghaiDoll_yarare(Vector2D Pos, Common.Direction dir):base()
        {
            this.dir = dir;
            Position = Pos;
            InitPosition = Pos;
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            Src = Common.CutTexture(1,2, 42, 42);
            SoundManager.CreateStaticSound("se/explosion/explosion.wav", 60, Option.MaxSEVolume);
        }

        public override void EnterRoom()
        {
            // Debris does not carry over between rooms; entering one removes it at once.
            BeVanished();
        }

        public override void OnStart()
        {
            this.Texture = GraphicsManager.CreateTexture("gfx/enemy/ShanghaiDoll/doll42.dds");
            // Facing left uses sheet column 1 and flies up-left; any other direction uses column 0
            // and flies up-right.
            if(dir == Common.Direction.Left)
            {
                Src = Common.CutTexture(1, 2, 42, 42);
                vel = new Vector2D(-2, -5);
            }
            else
            {
                Src = Common.CutTexture(0, 2, 42, 42);
                vel = new Vector2D(2, -5);
            }
        }

        public override void OnUpdate()
        {
            // Gravity adds 0.5 per frame before moving, so starting from -5 the vertical speed
            // reaches 0 after 10 updates and the piece then falls in an arc.
            vel += new Vector2D(0, 0.5f);
            Position += vel;
            // Lifetime limit: the piece removes itself once Time passes 120 ticks.
            if (Time > 120)
            {
                BeVanished();
            }
            this.SetPositionToInt();
        }
    }

    /// <summary>
    /// 暗闇
    /// </summary>
    class BlackOut : BaseActor2D
    {
        Player player;
        Camera cam;
        float brightness;
        public BlackOut(float brightness = 1f)
            : base()
        {

            this.Texture = GraphicsManager.CreateTexture("gfx/char/player/blackout.dds");
            SetInitData(Common.DrawingPriority.Darkness, Common.ActorType.Gimmick, "Black");
            this.brightness = brightness;
        }

        public override void OnStart()
        {
            // Centres the sprite on its position and turns off the scene's camera mode for as long
            // as the darkness exists.
            CenterPosition = CenterPosition.Center;
            ((EntityStageScene)Scene).CanUseCameraMode = false;
        }
        public override void OnUpdate()
        {
            if (cam == null)
            {
                cam = ((EntityStageScene)(Scene)).GetCamera();
            }

            if (player == null)
            {
                player = ((EntityStageScene)(Scene)).player;
            }
            // Tracks the player position plus one frame of the player's velocity, keeping the
            // opening centred slightly ahead of movement.
            this.Position = player.Position + player.GetBody().GetVelocity();  
            // brightness is clamped to [0, 1] before use.
            if(brightness<0)
            {
            brightness = 0;
            }
            if(brightness>1)
            {
            brightness = 1;
            }
            float minvalue = 5f;
            float maxvalue = 0.5f;
            // Linear mapping: brightness 0 gives scale 0.5, brightness 1 gives scale 5, and 0.5
            // gives 2.75.
            float nowValue = ((minvalue - maxvalue) * brightness) + maxvalue;
            
            this.Scale = new Vector2D(nowValue, nowValue);
            SetPositionToInt();
        }

        public override void OnDraw()
        {
            base.OnDraw();
        }

    }

    /// <summary>
    /// スイッチで暗闇を操作
    /// </summary>
    class BlackOutChangeBySwitch : BaseActor2D
    {
        Player player;
        Camera cam;
        float brightness;

        float min;
        float max;

        int switchID;
        public BlackOutChangeBySwitch(float min,float max,int SwitchID)
            : base()
        {

            this.Texture = GraphicsManager.CreateTexture("gfx/char/player/blackout.dds");
            SetInitData(Common.DrawingPriority.Effect_Front, Common.ActorType.Gimmick, "Black");
            this.min = min;
            this.max = max;
            this.switchID = SwitchID;
            // Starts dark at the min value; EnterRoom resets it to min again on each room entry.
            brightness = min;
        }

        public override void EnterRoom()
        {
            brightness = min;
        }

        public override void OnStart()
        {
            CenterPosition = CenterPosition.Center;
            ((EntityStageScene)Scene).CanUseCameraMode = false;
        }
        public override void OnUpdate()
        {
            if (cam == null)
            {
                cam = ((EntityStageScene)(Scene)).GetCamera();
            }

            if (player == null)
            {
                player = ((EntityStageScene)(Scene)).player;
            }
            this.Position = player.Position + player.GetBody().GetVelocity();
            var state = ((EntityStageScene)(Scene)).GetStageparams().SwitchFlag[switchID];
            // Moves brightness by 0.01 per update toward max while the switch is on and toward min
            // while it is off, so a full swing from 0 to 1 takes about 100 updates.
            if(state)
            {
                if(brightness<max)
                {
                    brightness += 0.01f;
                }
            }
            else
            {
                if(brightness>min)
                {
                brightness-=0.01f;
                }
            }
            // Clamped to [0, 1] whatever min and max were given, then mapped to scale exactly as
            // in BlackOut.
            if (brightness < 0)
            {
                brightness = 0;
            }
            if (brightness > 1)
            {
                brightness = 1;
            }
            float minvalue = 5f;
            float maxvalue = 0.5f;
            float nowValue = ((minvalue - maxvalue) * brightness) + maxvalue;

            this.Scale = new Vector2D(nowValue, nowValue);
        }

        public override void OnDraw()
        {
            base.OnDraw();
        }

    }

}
