/*
 * A switch that sets its stage SwitchFlag once exactly its configured set of magic-stream colours
 * has touched it for 60 frames in a row. It clears the flag otherwise and plays a sound on each
 * change. CollisionCheck compares the colours found in CollisionObjectList with red, green and
 * blue, then advances or resets IntervalTimer. OnUpdate then sets or clears the flag. EnterRoom
 * clears the flag, so the switch starts off each time its room is entered.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class MagicOrb : BodyActor2D
    {
        StaticSound SE_Togle;
        bool red, green, blue;
        int SwitchID;
        int IntervalTimer;
        /// <summary>
        /// IsChangeSwitch blocks repeated toggles. OnUpdate sets it when it flips the flag, and
        /// CollisionCheck clears it.
        /// </summary>
        bool IsChangeSwitch;
        public MagicOrb(Vector2D pos,int switchID,bool Red,bool Green,bool Blue)
        {
            this.SwitchID = switchID;
            red = Red;
            green = Green;
            blue = Blue;
            SetInitData(Common.DrawingPriority.MagicStreamObject, Common.ActorType.Switch, "MagicOrb");
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Orb.dds");
            this.InitPosition = pos;
            // Each colour adds its own digit: red 100, green 10, blue 1. For example, red plus
            // blue gives 101 and picks column 4. No colours gives 0, which leaves Src unset.
            int argb = 0;
            if (red)
            {
                argb += 100;
            }
            if (green)
            {
                argb += 10;
            }
            if (blue)
            {
                argb += 1;
            }
            switch (argb)
            {
                case 1 : Src = Common.CutTexture(2, 0, 44, 44);
                    break;
                case 10 : Src = Common.CutTexture(1, 0, 44, 44);
                    break;
                case 11 : Src = Common.CutTexture(3, 0, 44, 44);
                    break;
                case 100 : Src = Common.CutTexture(0, 0, 44, 44);
                    break;
                case 101 : Src = Common.CutTexture(4, 0, 44, 44);
                    break;
                case 110 : Src = Common.CutTexture(5, 0, 44, 44);
                    break;
                case 111 : Src = Common.CutTexture(6, 0, 44, 44);
                    break;
                default : break;
            }

            SE_Togle = SoundManager.CreateStaticSound("se/switch/switchtogle.wav", 2, Option.MaxSEVolume, false);
        }

        public override void EnterRoom()
        {
            SetSwitchState(false);
            
        }

        public override void OnStart()
        {
            base.DrawingPriority = (int)Common.DrawingPriority.Object;
            CanPlayerControlThisActor = false;
            IsFlying = false;
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            // A 42x42 Sensor-group body without gravity.
            ObjectRectangle rect = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.Sensor, 0x0210);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
            Position = body.GetPosition();
        }

        private void CollisionCheck()
        {
            bool RedHit = false, GreenHit = false, BlueHit = false;
            MagicStream ms;
            foreach (CollisionObject obj in CollisionObjectList)
            {
                // Only actors whose exact type is MagicStream count, because GetType is compared
                // for equality.
                if (Expand.GetBodyActor2D(obj).GetType() == typeof(MagicStream))
                {
                    ms = (MagicStream)Expand.GetBodyActor2D(obj);
                    switch(ms.magicColor)
                    {
                        case MagicStream.MagicColor.RED :
                            RedHit = true;
                            break;
                        case MagicStream.MagicColor.GREEN :
                            GreenHit = true;
                            break;
                        case MagicStream.MagicColor.BLUE :
                            BlueHit = true;
                            break;
                        default: break;
                    }
                }
            }
            // The match must be exact: a missing colour or an extra colour both count as a
            // mismatch.
            if (red == RedHit && green == GreenHit && blue == BlueHit)
            {
                // The timer stops at 60, which is the value OnUpdate treats as active.
                if (IntervalTimer < 60)
                {
                    IntervalTimer++;
                    IsChangeSwitch = false;
                }
            }
            else
            {
                // Breaking a match after at least one matching frame clears IsChangeSwitch, so
                // OnUpdate may turn the flag off.
                if (IntervalTimer > 0)
                {
                    IsChangeSwitch = false;
                }
                IntervalTimer = 0;
            }
        }

        /// <summary>
        /// SwitchFlag lives in the stage parameters, indexed by SwitchID, where other code can read
        /// it.
        /// </summary>
        protected void SetSwitchState(bool State)
        {
            ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID] = State;
        }
        protected bool GetSwitchState()
        {
            return ((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID];

        }

        public override void OnUpdate()
        {
            CollisionCheck();
            // While active, the flag is set once. A flag cleared elsewhere during the same match
            // is not set again, because IsChangeSwitch stays true until the match breaks.
            if (IntervalTimer == 60)
            {
                if (GetSwitchState() == false)
                {
                    if (!IsChangeSwitch)
                    {
                        IsChangeSwitch = true;
                        SetSwitchState(true);
                        SE_Togle.Play(false);
                    }
                }
            }
            else
            {
                if (GetSwitchState() == true)
                {
                    if (!IsChangeSwitch)
                    {
                        IsChangeSwitch = true;
                        SetSwitchState(false);
                        SE_Togle.Play(false);
                    }
                }
            }
        }
    }
}
