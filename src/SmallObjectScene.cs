/*
 * Defines three stage objects: a collectible heart, a static arrow sprite, and a switch that holds
 * a stage switch flag on for a countdown. The heart animates while active. When the scene's player
 * comes within 32 units, it deactivates, calls Kaihuku on the player data, and plays a sound and
 * an EffectActor. The timer switch writes its state into SwitchFlag[SwitchID] of the
 * EntityStageScene's stage params. Touching or damaging the switch restarts its countdown.
 * OnUpdate counts the timer down, rotates the sprite, shows the remaining count, and clears the
 * flag at zero.
 */
using System;
using umw;
namespace FENNOVEL
{
    /// <summary>
    /// ハート
    /// </summary>
    internal class Hart : BaseActor2D
    {
        /// <summary>
        /// このオブジェクトを所有するシーン.
        /// </summary>
        private EntityStageScene entityStageScene;
        /// <summary>
        /// 暗転時に一時的にメンバが変化したことを保存するための変数.
        /// </summary>
        bool isActive, OldActive;

        /// <summary>
        /// Pickup sound, created in OnStart.
        /// </summary>
        umw.StaticSound Get;

        bool Vanish;

        /// <summary>
        /// Added to the scene in OnStart and played at the heart's position on pickup.
        /// </summary>
        EffectActor EffectGet;
        public Hart(Vector2D Pos, EntityStageScene ESS,bool Vanish=false)
        {
            entityStageScene = ESS;

            InitPosition = Pos;
            Position = InitPosition;
            this.Vanish = Vanish;

            DrawingPriority = (Int32)Common.DrawingPriority.Gimmick;

            actorType = Common.ActorType.Item;

            ActorName = "Hart";

            OldActive = true;
            isActive = true;

        }

        public override void EnterRoom()
        {
            // Hearts made with Vanish are removed on entering a room. Others restore the state
            // that ExitRoom saved, so a collected heart stays hidden.
            if (Vanish)
                BeVanished();
            else
                isActive = OldActive;
        }

        public override void ExitRoom()
        {
            OldActive = isActive;
        }

        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/item/heart.dds");

            Src = Common.CutTexture(0, 0, 32, 32);

            Get = SoundManager.CreateStaticSound("se/item/kaihuku.wav", 1, Option.MaxSEVolume, false);

            EffectGet = new EffectActor("effect/GetLife.efk");
            EffectGet.SetSize(new Vector2D(2,2));
            Scene.AddActor(EffectGet);


        }

        public override void OnUpdate()
        {

            if (isActive)
            {
                // Cycles 10 frames of 32x32, advancing every 8 updates: Time 85 gives 85/8 = 10,
                // and 10 % 10 = frame 0.
                Src = Common.CutTexture(Time / 8 % 10, 0, 32, 32);
                IsShown = true;
            }
            else
            {
                IsShown = false;
                return;
            }


            // Once picked up, isActive is false, so the early return above stops further pickups.
            if ((entityStageScene.player.Position - Position).Length() < 32)
            {
                isActive = false;
                IsShown = false;
                entityStageScene.GetPlayerdata().Kaihuku();
                Get.Play(false);
                EffectGet.Play(Position, false);
            }


        }
    }


    /// <summary>
    /// 矢印サイン
    /// </summary>
    class YajirushiSign : BaseActor2D
    {
        public enum Dir
        {
            Up,
            Right,
            Down,
            Left
        }
        Dir dir;
        public YajirushiSign(Vector2D Pos, Dir dir)
        {
            this.dir = dir;
            CenterOffset = new Vector2D(0,-2);

            SetInitData(Common.DrawingPriority.Gimmick_Back, Common.ActorType.Gimmick, "Yaji");

            Texture = GraphicsManager.CreateTexture("gfx/gimmick/YajiRushi.dds");

            // The enum value selects the 64-wide column: Up 0, Right 1, Down 2, Left 3.
            Src = Common.CutTexture((Int32)dir,0, 64, 64);
            Position = Pos;
        }
    }

    /// <summary>
    /// 時間付きスイッチ
    /// （踏むと時間が残り続け、何かしら起こる。）
    /// </summary>
    internal class TimerSwitch : BodyActor2D
    {
        private readonly Int32 SwitchID;

        private StaticSound SE_Togle;

        private EffectActor ChangeEffect;

        private readonly Int32 MaxTime;
        private Int32 CurrentTime;

        private Actor2DText TimerText;
        public TimerSwitch(Vector2D initPoint, Int32 SwitchID, Int32 MAXTime)
        {
            InitPosition = initPoint;
            this.SwitchID = SwitchID;
            Position = InitPosition;
            CanTake = false;
            ActorName = "OneTimeSwitch";

            // A MAXTime of 0 falls back to 300 updates.
            if (MAXTime == 0)
                MaxTime = 300;
            else
                MaxTime = MAXTime;
            actorType = Common.ActorType.Switch;
        }

        public override void EnterRoom()
        {
            Position = InitPosition;
            SetSwitchState(false);

            // -1 is the idle value; OnUpdate acts only when CurrentTime is positive or exactly 0.
            CurrentTime = -1;
            Angle = 0.0f;
            // TimerText is created in OnStart, so this needs OnStart to have run before the first
            // EnterRoom.
            TimerText.IsShown = false;
        }

        public override void ExitRoom()
        {
            SetSwitchState(false);
        }
        public override void OnStart()
        {
            SE_Togle = SoundManager.CreateStaticSound("se/switch/switchtogle.wav", 10, Option.MaxSEVolume, false);

            DrawingPriority = (Int32)Common.DrawingPriority.Gimmick;

            CanPlayerControlThisActor = false;

            IsFlying = false;

            Texture = GraphicsManager.CreateTexture("gfx/gimmick/TimerSwitch.dds");

            Position = InitPosition;

            world = ((EntityStageScene)this.Scene).GetWorld();

            // A 32x32 sensor rectangle at the switch's position; gravity is disabled below so it
            // stays put.
            Collision2D.ObjectRectangle collision = world.manager.CreateRectangle(32, 32, (UInt16)Common.CollisionBits.Sensor,
                178);
            collision.PosX = Position.X;
            collision.PosY = Position.Y;
            collision.IsHit = true;

            body = new Body(collision, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);


            ChangeEffect = new EffectActor("effect/GetKeyB.efk");

            Scene.AddActor(ChangeEffect);

            // Position is taken from the body here and on every update, so the body decides where
            // the switch and its text are.
            Position = body.GetPosition();

            TimerText = new Actor2DText();
            TimerText.Position = Position + new Vector2D(0, -30);
            TimerText.DrawingPriority = DrawingPriority + 1;
            TimerText.Font = Common.UzuraFont_mini;
            Scene.AddActor(TimerText);

        }
        public override void OnUpdate()
        {
            Position = body.GetPosition();


            if (CurrentTime>0)
            {
                TimerText.IsShown = true;
                // Shows CurrentTime / 60, truncated, plus one: 300 gives 6, and 59 gives 1.
                TimerText.Text = String.Format("{0}",(Int32)(CurrentTime/60.0f)+1);
                CurrentTime--;
                SetSwitchState(true);
                // Angle grows from 0 toward 360 as time runs out: with MaxTime 300, CurrentTime
                // 150 gives 180.
                Angle = 360 - 360 * ((Single)CurrentTime / MaxTime);
            }

            // This also fires in the same update in which the decrement above reaches 0, turning
            // the flag off, playing the sound and hiding the text.
            if (CurrentTime == 0)
            {
                Angle = 0.0f;
                SetSwitchState(false);
                CurrentTime = -1;
                SE_Togle.Play(false);
                TimerText.IsShown = false;
            }
        }
        public override void SensorTouch(BodyActor2D Reason)
        {

            // A retrigger happens only after more than 30 updates since the last reset. When idle
            // (-1) with MaxTime 300, the difference is 301 and it triggers; at CurrentTime 270 it
            // is 30 and does not.
            if (MaxTime - CurrentTime > 30)
            {
                SetSwitchState(true);
                SE_Togle.Play(false);
                ChangeEffect.SetSize(new Vector2D(1.5f,1.5f));
                ChangeEffect.Play(Position,false);
                CurrentTime = MaxTime;
            }
        }

        protected Boolean GetSwitchState()
        {
            // The flag is indexed by SwitchID, so switches sharing an ID share one flag.
            return ((EntityStageScene)this.Scene).GetStageparams().SwitchFlag[SwitchID];
        }

        protected void SetSwitchState(Boolean State)
        {
            ((EntityStageScene)this.Scene).GetStageparams().SwitchFlag[SwitchID] = State;
        }

        public override void Damage()
        {
            // Damage acts exactly like a sensor touch, passing no touching actor.
            SensorTouch(null);
        }
    }
}
