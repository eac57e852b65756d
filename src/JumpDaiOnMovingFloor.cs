/*
 * A 64x32 rigid platform that shuttles between InitPosition and TargetPosition at a fixed speed,
 * pausing Wait updates at each end, and carries a JumpDai kept 40 units above it. OnStart must run
 * before updates because it creates the body and adds the pad to the scene. Each update first
 * places the pad, then checks for blocking objects ahead, then runs a two-direction state machine
 * built from SwitchBackFlag, WaitingTime and the sign of CurrentSpeed. EnterRoom puts the platform
 * back at its start.
 */
using System;

using umw;
using umw.Extension;
using Collision2D;

namespace FENNOVEL
{
	class JumpDaiOnMovingFloor : BodyActor2D
	{
		Vector2D TargetPosition;
		Vector2D Velocity;
		
		float CurrentSpeed;
		float MaxSpeed;

		Vector2D Offset;


		int Wait;
		/// <summary>
		/// True while heading for TargetPosition and false while returning to InitPosition;
		/// WaitingTime of -1 means moving, and any other value counts down a pause.
		/// </summary>
		bool SwitchBackFlag = true;
		int WaitingTime = -1;

		JumpDai JD;


		public JumpDaiOnMovingFloor(Vector2D InitPosition, Vector2D TargetPosition,
			float Speed, int Wait, Texture texture)
		{
			this.TargetPosition = TargetPosition;
			this.InitPosition = InitPosition;
			Position = InitPosition;
			actorType = Common.ActorType.MovingFloor;
			OnMovingFloor = true;
			MaxSpeed = Speed;
			this.Wait = Wait;
			if(this.Wait < 0)
			{
				this.Wait = 0;
			}
			Texture = texture;
			ActorName = "MovingFloor";
			Offset = new Vector2D(0f , -40f);

			JD = new JumpDai(Position + Offset);
		}

		public override void OnStart()
		{
			DrawingPriority = (int)Common.DrawingPriority.Gimmick;

			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle rect =
				world.manager.CreateRectangle(
				64f , 32f ,
				(ushort)Common.CollisionBits.RigidObject , 275);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;

			CenterOffset = new Vector2D(0f , 10f);

			rect.IsHit = true;
			body = new Body(rect , world);
			body.EnableGravityEffect( false );
			body.SetActor(this);

			SetStartPoint();
			Scene.AddActor(JD);
		}

		public void SetStartPoint()
		{
			SwitchBackFlag = true;
			WaitingTime = -1;

			body.SetPosition( InitPosition );

			CurrentSpeed = MaxSpeed;
			// Velocity stays a unit vector from start to target, and the sign of CurrentSpeed
			// picks the direction of travel.
			Velocity = TargetPosition - InitPosition;
			Velocity.Normalize();
		}

		public override void EnterRoom()
		{
			SetStartPoint();
			CollisionObjectList = new CollisionObject[]{};
		}

		public bool CheckStop()
		{
			bool RightFlag = false;
			bool LeftFlag = false;
			bool DownFlag = false;

			// Probes only the sides the platform moves toward, right, left or below; upward motion
			// is never probed, and a stopped platform checks nothing.
			Vector2D CurrentVelocity = Velocity * CurrentSpeed;

			if(CurrentVelocity.X > 0)
			{
				RightFlag = true;
			}
			if(CurrentVelocity.X < 0)
			{
				LeftFlag = true;
			}
			if(CurrentVelocity.Y > 0)
			{
				DownFlag = true;
			}

			var Attrib =
				new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup ,
									19 ,
									Team.ALL , Team.ALL ,
									body.GetShape().Group);
			if(RightFlag == true)
			{
				var CollisionObjects =
					GetHitRectangleObjects( body.GetPosition() + new Vector2D(32f , 0f) ,
											new Vector2D(10f , 20f) ,
											Attrib , body.GetShape() , true);

				if(CollisionObjects.Length > 0)
					return true;
			}
			if(LeftFlag == true)
			{
				var CollisionObjects =
					GetHitRectangleObjects( body.GetPosition() + new Vector2D(-32f , 0f) ,
											new Vector2D(10f , 20f) ,
											Attrib , body.GetShape() , true);
				if(CollisionObjects.Length > 0)
					return true;
			}
			if(DownFlag == true)
			{
				var CollisionObjects =
					GetHitRectangleObjects( body.GetPosition() + new Vector2D(0f , 21f) ,
											new Vector2D(58f , 10f) ,
											Attrib , body.GetShape() , true);
				if(CollisionObjects.Length > 0)
					return true;
			}

			return false;
		}

		public override void OnUpdate()
		{
			// The jump pad goes 40 units above the platform plus one step of the platform's
			// current velocity.
			JD.GetBody().SetPosition(body.GetPosition() + Offset +
			                         body.GetVelocity());

			// A platform whose two end points match just stays where it is.
			if(InitPosition == TargetPosition)
			{
				Position = body.GetPosition();
				return;
			}

			// A blocked probe starts a pause just as reaching an end point does, so the platform
			// turns back after waiting.
			if(CheckStop())
			{
				WaitingTime = Wait;
				CurrentSpeed = 0;
			}

			if (SwitchBackFlag == true)
			{
				if (WaitingTime == -1)
				{
					Vector2D Dist = body.GetPosition() - TargetPosition;
					// Within 2 units of the target, the body snaps onto it and the pause begins.
					if(Dist.Length() < 2f)
					{
						body.SetPosition( TargetPosition );
						WaitingTime = Wait;
						CurrentSpeed = 0;
					}

					body.SetVelocity(Velocity * CurrentSpeed);
				}
				else
				{
					// For Wait = 30 the platform halts on the arrival update, the next 30 updates
					// count from 29 down to 0, the 31st sets the reverse speed, and motion resumes
					// on the update after that.
					WaitingTime = WaitingTime - 1;
					if(WaitingTime > -1)
					{
						CurrentSpeed = 0;
						body.SetVelocity(Velocity * CurrentSpeed);
					}
					else
					{
						SwitchBackFlag = false;
						CurrentSpeed = -MaxSpeed;
					}
				}
			}
			else
			{
				if (WaitingTime == -1)
				{
					Vector2D Dist = body.GetPosition() - InitPosition;
					if(Dist.Length() < 2f)
					{
						body.SetPosition( InitPosition );
						WaitingTime = Wait;
						CurrentSpeed =  0;
					}

					body.SetVelocity(Velocity * CurrentSpeed);
				}
				else
				{
					WaitingTime = WaitingTime - 1;
					if(WaitingTime > -1)
					{
						CurrentSpeed = 0;
						body.SetVelocity(Velocity * CurrentSpeed);
					}
					else
					{
						SwitchBackFlag = true;
						CurrentSpeed = MaxSpeed;
					}
				}
			}

			Position = body.GetPosition();
			Position.ToInteger();
		}
	}
}
