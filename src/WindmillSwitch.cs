/*
 * Wind-driven switch: a 32×32 sensor that spins while a wind sensor overlaps it and stores its on
 * or off state in the stage's SwitchFlag slot SwitchID. On each update the spin speeds up by 0.3
 * while in wind, or decays by 1% otherwise. The flag turns on with a sound above 18 and off below
 * 10, so speeds between those values keep the current state. Entering or leaving a room clears the
 * flag, and entering also resets the spin.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
	class WindmillSwitch : BodyActor2D
	{
		private readonly int SwitchID;
		StaticSound SE_Togle;
		EffectActor ChangeEffect;
		float AngleSpeed;
		public WindmillSwitch(Vector2D initPoint, int SwitchID)
		{
			this.InitPosition = initPoint;
			this.SwitchID = SwitchID;
			this.Position = InitPosition;
			this.CanTake = false;
			this.ActorName = "WindmillSwitch";
		}

		public override void EnterRoom()
		{
			this.Position = InitPosition;
			this.SetSwitchState(false);
			this.AngleSpeed = 0;
			this.Angle = 0;
		}

		public override void ExitRoom()
		{
			this.SetSwitchState(false);
		}

		public override void OnStart()
		{
			SE_Togle = SoundManager.CreateStaticSound("se/switch/switchtogle.wav", 10, Option.MaxSEVolume, false);
			DrawingPriority = (int)Common.DrawingPriority.Gimmick;
			CanPlayerControlThisActor = false;
			IsFlying = false;
			this.Texture = GraphicsManager.CreateTexture("gfx/gimmick/WindmillSwitch.dds");
			this.Position = InitPosition;
			this.world = (base.Scene as EntityStageScene).GetWorld();
            // The shape is sensor-only and has gravity off, so the switch stays at InitPosition.
            ObjectRectangle shape = world.manager.CreateRectangle(32, 32, (ushort)Common.CollisionBits.Sensor, (ushort)Common.CollisionBits.Sensor);
			shape.PosX = Position.X;
            shape.PosY = Position.Y;
            shape.IsHit = true;
            this.body = new Body(shape, world);
			body.EnableGravityEffect(false);
			body.SetActor(this);

			ChangeEffect = new EffectActor("effect/GetKeyY.efk");
			Scene.AddActor(ChangeEffect);
			this.Position = body.GetPosition();
		}

		public override void OnUpdate()
		{
			this.Position = body.GetPosition();

			if (TouchToWind() == true)
			{
				// Speed is only added below 20, so starting from rest it tops out at 0.3 × 67 =
				// 20.1.
				if (AngleSpeed < 20)
					AngleSpeed += 0.3f;
			}
			else if( AngleSpeed > 0.02 )
			{
				AngleSpeed *= (float)0.99;
			}

			if ( AngleSpeed > 18 && GetSwitchState() == false )
			{
				SE_Togle.Play(false);
				SetSwitchState(true);
			}
			else if (AngleSpeed < 10 && GetSwitchState() == true)
			{
				SE_Togle.Play(false);
				SetSwitchState(false);
			}
			// AngleSpeed never goes negative, so Angle stays within 0 to 360.
			Angle = (Angle + AngleSpeed) % 360;
		}
		
		public bool TouchToWind()
		{
			CollisionObject[] HitObjects = null;
			ObjectAttribute attribute = default(ObjectAttribute);
			attribute.Team = Team.Team0;
			attribute.TeamMask = Team.Team0;
			attribute.TypeGroup = (ushort)Common.CollisionBits.Sensor;
			attribute.TypeMask = (ushort)Common.CollisionBits.Wind;

			// Checks its own 32×32 area for Wind-type sensors, skipping its own shape.
			HitObjects = this.GetHitRectangleObjects(this.body.GetPosition(), new Vector2D(32, 32), attribute, this.body.GetShape(), true);

			if (HitObjects.Length > 0)
			{
				return true;
			}
			return false;
		}
		
		protected bool GetSwitchState()
		{
			// The state lives in the stage params rather than in this actor, so anything that
			// reads SwitchFlag[SwitchID] sees it; SwitchID must be a valid index into that array.
			return (Scene as EntityStageScene).GetStageparams().SwitchFlag[SwitchID];
		}

		protected void SetSwitchState(bool State)
		{
			(Scene as EntityStageScene).GetStageparams().SwitchFlag[SwitchID] = State;
		}

		/// <summary>
		/// Damage is passed on to SensorTouch with no toucher.
		/// </summary>
		public override void Damage()
		{
			this.SensorTouch(null);
		}
	}
}
