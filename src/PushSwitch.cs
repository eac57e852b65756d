/*
 * Floor switch that mirrors its on/off state into the stage's SwitchFlag entry at its ID. Each
 * update it queries for a player, enemy attack or rigid object overlapping it. It plays a sound
 * only when that result changes and shows sprite frame 1 while pressed, frame 0 otherwise.
 */
using Collision2D;
using umw;

namespace FENNOVEL
{
	class PushSwitch : BodyActor2D
	{
		private int SwitchID;
		private StaticSound SE_ON;
		private StaticSound SE_OFF;

		private bool SwitchState;
		
		public PushSwitch(Vector2D pos,int id)
		{
			// Shifted down 24 px from the given position before it is stored as the start
			// position.
			pos += new Vector2D(0,24);
			SwitchID = id;
			Position = pos;
			InitPosition = Position;
			SetInitData(Common.DrawingPriority.Gimmick,Common.ActorType.Gimmick,"PushSwitch");
		}
		
		public override void OnStart()
		{
			SE_ON = SoundManager.CreateStaticSound("se/gimmick/PushSwitchON.wav",5,Option.MaxSEVolume,false);
			SE_OFF = SoundManager.CreateStaticSound("se/gimmick/PushSwitchOFF.wav",5,Option.MaxSEVolume,false);

			DrawingPriority = (int)Common.DrawingPriority.Gimmick;
			CanPlayerControlThisActor = false;
			IsFlying = false;
			Texture = umw.GraphicsManager.CreateTexture("gfx/gimmick/pushswitch.dds");
			
			Position = InitPosition;
			
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle Col = world.manager.CreateRectangle(55,16,(ushort)Common.CollisionBits.Sensor,(ushort)(Common.CollisionBits.Player | Common.CollisionBits.EnemyAttack | Common.CollisionBits.RigidObject));
			Col.PosX = Position.X;
			Col.PosY = Position.Y;
			// The shape's own collision is off; pressing is detected only by the query in
			// IsObjectOnMe.
			Col.IsHit = false;
			body = new Body(Col,world);
			body.EnableGravityEffect(false);
			body.SetActor(this);
			
			Position = body.GetPosition();
			
			Src = Common.CutTexture(0,0,64,16);
		} 
		
		public override void EnterRoom()
		{
			// Each room entry starts unpressed; the flag is written on the next update.
			SwitchState = false;
		}
		
		public override void OnUpdate()
		{	
			var IsHit = IsObjectOnMe();
			// Sounds play only on transitions, not while the state holds.
			if(!SwitchState)
			{
				if(IsHit)
				{
					SwitchState = true;
					SE_ON.Play(false);
					SetSwitchState(true);
				}
			}
			else
			{
				if(!IsHit)
				{
					SwitchState = false;
					SE_OFF.Play(false);
					SetSwitchState(false);
				}
			}

			// The flag is written on every update, not only on changes, so it matches SwitchState
			// each frame.
			if(!SwitchState)
			{
				Src = Common.CutTexture(0,0,64,16);
				SetSwitchState(false);
			}
			else
			{
				Src = Common.CutTexture(1,0,64,16);
				SetSwitchState(true);
			}
		}
		protected void SetSwitchState(bool State)
		{
			((EntityStageScene)Scene).GetStageparams().SwitchFlag[SwitchID] = State;
		}
		
		/// <summary>
		/// Queries a 55x16 area at the switch for the same three categories as its mask, leaving
		/// out its own shape.
		/// </summary>
		private bool IsObjectOnMe()
		{
			var attr = new ObjectAttribute();
			attr.Team = Team.NULL;
			attr.TeamMask = Team.NULL;
			attr.TypeGroup = (ushort)Common.CollisionBits.Sensor;
			attr.TypeMask = (ushort)(Common.CollisionBits.Player | Common.CollisionBits.EnemyAttack | Common.CollisionBits.RigidObject);
			var list = GetHitRectangleObjects(Position,new Vector2D(55,16),attr,body.GetShape(),true);
			if(list.Length > 0)
				return true;
			return false;
		}
	}
}
