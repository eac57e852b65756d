/*
 * Two switch gimmicks that write a shared per-stage flag, SwitchFlag indexed by switch ID; each
 * switch redraws from that flag on every update, so switches with the same ID show the same state.
 * TogleSwitch flips the flag on touch, damage or explosion and then ignores further hits for a
 * cooldown. WeightSwitch counts the bodies resting on its top and sets the flag on when the count
 * reaches its threshold and off below it. It also shows how many more bodies are needed and slides
 * its collision body down or up to match.
 */
using System.Collections.Generic;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class TogleSwitch : BodyActor2D
    {
        /// <summary>
        /// Cooldown in updates after a normal touch; explosions use 150 instead.
        /// </summary>
        const int DisableMAX = 30;
        readonly int SwitchID;
        private int DisableTimer;
        StaticSound SE_Togle;
        EffectActor ChangeEffect;
        public TogleSwitch(Vector2D initPoint, int SwitchID)
        {
            InitPosition = initPoint;
            this.SwitchID = SwitchID;
            Position = InitPosition;

            CanTake = false;
            actorType = Common.ActorType.Switch;
            ActorName = "TolgeSwitch";
        }
        /// <summary>
        /// Re-entering a room resets the position, cooldown and collision list, and redraws the
        /// frame from the stored flag, so the switch keeps the state it had when the room was left.
        /// </summary>
        public override void EnterRoom()
        {
            Position = InitPosition;//位置を初期化
            if (GetSwitchState())
            {
                Src = Common.CutTexture(1, 0, 32, 32);
            }
            else
            {
                Src = Common.CutTexture(0, 0, 32, 32);
            }
            DisableTimer = 0;
            CollisionObjectList = new CollisionObject[] { };
        }
        public override void OnStart()
        {
            SE_Togle = umw.SoundManager.CreateStaticSound("se/switch/switchtogle.wav", 10, Option.MaxSEVolume, false);

            DrawingPriority = (int)Common.DrawingPriority.Gimmick;//最背面

            CanPlayerControlThisActor = false;//プレイヤーが持ち上げ・投げのできないオブジェクトにフラグ設定
            IsFlying = false;

            Texture = umw.GraphicsManager.CreateTexture("gfx/gimmick/TogleSwitch.dds");
            Position = InitPosition;

            world = ((EntityStageScene)Scene).GetWorld();//このインスタンスを呼び出したステージの設定を受け取る

            // Solid 32x32 collision rectangle at the switch; the body below ignores gravity, so
            // the switch stays in place.
            ObjectRectangle SetBlock = world.manager.CreateRectangle(32, 32, 0x0040, 0x00B2);
            SetBlock.PosX = Position.X;
            SetBlock.PosY = Position.Y;

            SetBlock.IsHit = true;

            body = new Body(SetBlock, world);
            body.EnableGravityEffect(false);

            body.SetActor(this);

            ChangeEffect = new EffectActor("effect/GetKeyG.efk");
            Scene.AddActor(ChangeEffect);


            //当たり判定処理用オブジェクト生成完了

            Position = body.GetPosition();//位置を初期化

            // The frame set here is corrected from the flag on the first OnUpdate.
            Src = Common.CutTexture(1, 0, 32, 32);
        }
        public override void OnUpdate()
        {
            Position = body.GetPosition();//位置を変更

            if (GetSwitchState())
            {
                Src = Common.CutTexture(1, 0, 32, 32);
            }
            else
            {
                Src = Common.CutTexture(0, 0, 32, 32);
            }

            if (DisableTimer > 0)
            {
                DisableTimer--;
            }
        }
        /// <summary>
        /// Touches by a bomb go to the explosion path, so they get the longer cooldown.
        /// </summary>
        public override void SensorTouch(BodyActor2D Reason)
        {
            if (Reason != null)
            {
                if (Reason.ActorName == "Bomb")
                {
                    SensorTouchByExplosion();
                    return;
                }
            }

            // The flip happens only when the cooldown is zero, and the cooldown is set only then,
            // so touches during the cooldown neither flip the switch nor extend the wait. Example:
            // touched at update 0, it flips and waits 30; a touch at update 10 is ignored.
            if (DisableTimer == 0)
            {
                if (!GetSwitchState())
                {
                    SetSwitchState(true);
                }
                else
                {
                    SetSwitchState(false);
                }
            }

            if (DisableTimer == 0)
            {
                DisableTimer = DisableMAX;
            }
        }
        /// <summary>
        /// The same flip as SensorTouch, but with a 150-update cooldown.
        /// </summary>
        public void SensorTouchByExplosion()
        {
            if (DisableTimer == 0)
            {
                if (!GetSwitchState())
                {
                    SetSwitchState(true);
                }
                else
                {
                    SetSwitchState(false);
                }
            }

            if (DisableTimer == 0)
            {
                DisableTimer = 150;
            }
        }
        protected bool GetSwitchState()
        {
            return ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
        }
        /// <summary>
        /// Every change plays the toggle sound and the effect at the switch's current position.
        /// </summary>
        protected void SetSwitchState(bool State)
        {
            ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID] = State;
            SE_Togle.Play();
            ChangeEffect.Play(Position, false);
        }

        /// <summary>
        /// Plain damage goes through SensorTouch with no reason, so it uses the 30-update cooldown.
        /// </summary>
        public override void Damage()
        {
            if(DisableTimer==0)
                SensorTouch(null);
        }
        public override void Damage(BodyActor2D Reason)
        {
            if(DisableTimer==0)
            {
                // Explosion-type actors and bombs get the longer cooldown; any other damage source
                // counts as an ordinary touch.
                if(Reason.actorType==Common.ActorType.Explosion||Reason.ActorName=="Bomb")
                {
                    SensorTouchByExplosion();
                    return;
                }
                SensorTouch(null);
            }
        }
    }
    class WeightSwitch : BodyActor2D
    {
        int SwitchID;
        StaticSound SE_ON;
        StaticSound SE_OFF;
        bool SwitchState;
        int PlayTimer;
        readonly int BorderWeight;

        Actor2DText CountActor;

        /// <summary>
        /// Thresholds below 1 are raised to 1, so the switch always needs at least one body on it.
        /// </summary>
        public WeightSwitch(Vector2D pos, int id,int BorderWeight=1)
        {
            this.BorderWeight = BorderWeight;
            if (this.BorderWeight<1)
            {
                this.BorderWeight = 1;
            }
            SwitchID = id;
            Position = pos;
            InitPosition = Position;
            SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, @"PushSwitch");
        }
        public override void OnStart()
        {
            SE_ON = umw.SoundManager.CreateStaticSound("se/gimmick/PushSwitchON.wav", 5, Option.MaxSEVolume, false);
            SE_OFF = umw.SoundManager.CreateStaticSound("se/gimmick/PushSwitchOFF.wav", 5, Option.MaxSEVolume, false);

            DrawingPriority = (int)Common.DrawingPriority.Gimmick;//最背面

            CanPlayerControlThisActor = false;//プレイヤーが持ち上げ・投げのできないオブジェクトにフラグ設定
            IsFlying = false;

            Texture = umw.GraphicsManager.CreateTexture("gfx/gimmick/WeightSwitch.dds");
            Position = InitPosition;

            world = ((EntityStageScene)Scene).GetWorld();//このインスタンスを呼び出したステージの設定を受け取る

            // 64x48 collision rectangle; its type group and mask are the same values
            // GetObjectOnThisActor searches with.
            ObjectRectangle SetBlock = world.manager.CreateRectangle(64, 48, 0x0010, 0x0013);
            SetBlock.PosX = Position.X;
            SetBlock.PosY = Position.Y;

            SetBlock.IsHit = true;

            body = new Body(SetBlock, world);
            body.EnableGravityEffect(false);

            body.SetActor(this);

            CountActor = new Actor2DText();
            CountActor.Position = Position+new Vector2D(0,12);
            CountActor.FontSize = 26;
            CountActor.DrawingPriority = 5;
            CountActor.Font = Common.UzuraFont_Black;


            Scene.AddActor(CountActor);
        }
        /// <summary>
        /// Entering a room turns the local state off and clears the hold timer; the shared flag is
        /// not touched here, and the next OnUpdate writes it again from the current weight.
        /// </summary>
        public override void EnterRoom()
        {
            SwitchState = false;
            PlayTimer = 0;
            Src = Common.CutTexture(0, 0, 64, 64);
        }
        public override void OnUpdate()
        {
            SwitchState = CanPushSwitchByWeight();

            // The flag is written only when it differs from the measured state and the 30-update
            // hold has run out, so it can change at most once every 30 updates, with a sound each
            // time.
            if (GetSwitchState() != SwitchState && PlayTimer == 0)
            {
                SetSwitchState(SwitchState);

                if (SwitchState)
                {
                    PlayTimer = 30;
                    SE_ON.Play();
                    Src = Common.CutTexture(1, 0, 64, 64);
                }
                else
                {
                    PlayTimer = 30;
                    SE_OFF.Play();
                    Src = Common.CutTexture(0, 0, 64, 64);
                }
            }
            if (PlayTimer > 0)
            {
                PlayTimer--;
            }

            ChangePosition();
        }
        /// <summary>
        /// Moves the body 2 pixels per update toward Position.Y+8 while pressed and toward
        /// Position.Y-8 while released; starting from Position.Y, it takes 4 updates to sink fully.
        /// </summary>
        void ChangePosition()
        {
            if (SwitchState)
            {
                float a = body.GetPosition().Y;
                if (Position.Y + 8 > a)
                {
                    body.SetPosition(body.GetPosition() + new Vector2D(0, 2));
                }
            }
            else
            {
                float a = body.GetPosition().Y;
                if (Position.Y - 8 < a)
                {
                    body.SetPosition(body.GetPosition() + new Vector2D(0, -2));
                }
            }
        }
        protected void SetSwitchState(bool State)
        {
            ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID] = State;
        }
        protected bool GetSwitchState()
        {
            return ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];
        }
        protected override HashSet<BodyActor2D> GetObjectOnThisActor()
        {
            HashSet<BodyActor2D> Contacted = new HashSet<BodyActor2D>();

            Collision2D.ObjectAttribute Attr = new Collision2D.ObjectAttribute();
            Attr.Team = Team.ALL;
            Attr.TeamMask = Team.ALL;
            Attr.TypeGroup = 0x0010;
            Attr.TypeMask = 0x0013;

            // Searches a 30x20 area 24 pixels above Position, on top of the switch; the HashSet
            // keeps each body only once, even when several of its collision objects are hit.
            Collision2D.CollisionObject[] Data = GetHitRectangleObjects(Position + new Vector2D(0, -24), new Vector2D(30, 20), Attr, body.GetShape(), true);

            foreach (var i in Data)
            {
                Contacted.Add(Expand.GetBodyActor2D(i));
            }

            return Contacted;
        }

        /// <summary>
        /// Also updates the counter text as a side effect. Example: with a threshold of 3, two
        /// bodies show 1 and return false; four bodies show 0 (clamped) and return true.
        /// </summary>
        bool CanPushSwitchByWeight()
        {
            int Count = BorderWeight - GetObjectListOnThisActor().Count;
            if (Count < 0) Count = 0;
            CountActor.Text = string.Format("{0}", Count);
            if (GetObjectListOnThisActor().Count >= BorderWeight)
                return true;
            return false;
        }
    }
}
