/*
 * A small beam segment that travels 10 units per update in one of four directions, tinted by its
 * color and grown from nothing to half scale in its first 5 updates. Contacts decide its fate: a
 * MagicFilter of another color or an unrelated object ends it, while a mirror moves it toward the
 * mirror's center and asks the mirror for a new direction. It is removed off the map, after Time
 * 450, or after more than 10 reflections.
 */
using umw;
using umw.Extension;
using Collision2D;

namespace FENNOVEL
{
	class MagicStream : BodyActor2D
	{
		public enum MS_Direct : int
		{
			UP = 0 ,
			RIGHT ,
			DOWN ,
			LEFT ,
		}

		public enum MagicColor : int
		{
			RED = 0 ,
			GREEN ,
			BLUE ,
		}

		/// <summary>
		/// Starts as the object passed at construction and becomes the last mirror that reflected
		/// the stream, so a mirror still overlapping it does not reflect it twice.
		/// </summary>
		BodyActor2D IgnoreObject;
		MS_Direct msDirect;
		public MagicColor magicColor;
		int ReflectionCount;
		bool VanishFlag;

		public MagicStream(Vector2D InitPos , MS_Direct direct , MagicColor color , BodyActor2D ignoreObject = null)
		{
			IgnoreObject = ignoreObject;
			magicColor = color;

			InitPosition = InitPos;
			msDirect = direct;
			SetInitData(Common.DrawingPriority.MagicStream , Common.ActorType.MagicStream ,
				"MagicStream");

			Position = InitPosition;

			Texture = GraphicsManager.CreateTexture("gfx/gimmick/MagicStream.dds");
		}

		public override void OnStart()
		{
			CanTake = false;
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle rect =
				world.manager.CreateRectangle(
				10f, 10f,
				(ushort)Common.CollisionBits.MagicStream, 80);
			rect.PosX = Position.X;
			rect.PosY = Position.Y;

			rect.IsHit = true;
			body = new Body(rect, world);
			body.EnableGravityEffect(false);
			body.SetActor(this);

			AlphaBlend = AlphaBlend.ADD;

			switch (magicColor)
			{
				case MagicColor.RED:
					Color = Color.Red;
					break;
				case MagicColor.GREEN:
					Color = Color.Green;
					break;
				case MagicColor.BLUE:
					Color = Color.Blue;
					break;
			}

			Scale = new Vector2D( 0, 0 );
		}

		public override void EnterRoom()
		{
			BeVanished();
		}

		public override void ExitRoom()
		{
			IsShown = false;
		}

		void Move()
		{
			Vector2D Vel = new Vector2D();

			// Speed is fixed at 10 units per update along one axis.
			var p = 10f;

			switch(msDirect)
			{
				case MS_Direct.UP:
					Vel = new Vector2D(0 , -p);
					break;

				case MS_Direct.RIGHT:
					Vel = new Vector2D(+p , 0);
					break;

				case MS_Direct.DOWN:
					Vel = new Vector2D(0 , +p);
					break;

				case MS_Direct.LEFT:
					Vel = new Vector2D(-p , 0);
					break;
			}

			body.SetVelocity(Vel);

			Position = body.GetPosition();
		}

		void CollisionCheck()
		{
			foreach(var collision in CollisionObjectList)
			{
				// Colors are compared as integers, so the MagicColor values RED 0, GREEN 1 and
				// BLUE 2 must match the filter's pass colors; a filter with another color ends the
				// stream.
				if(Expand.GetBodyActor2D(collision).GetType() == typeof(MagicFilter) &&
					(int)magicColor != (int)((MagicFilter)Expand.
						GetBodyActor2D(collision)).GetPassColor())
				{
					VanishFlag = true;
					break;
				}
				else if( Expand.GetBodyActor2D(collision).actorType ==
						 Common.ActorType.Mirror)
				{
					var Mirror = Expand.GetBodyActor2D(collision) as MirrorInterface;
					if(Mirror == null)
						continue;
					if(Expand.GetBodyActor2D(collision) == IgnoreObject)
						continue;

					// Moves the stream halfway toward the mirror's center, and the mirror chooses
					// the new direction from that point.
					var Dist = Expand.GetBodyActor2D(collision).GetBody().GetPosition()
					           - body.GetPosition();
					body.SetPosition(body.GetPosition() + (Dist / 2f));
					msDirect = Mirror.GetNextDirection(body.GetPosition() , msDirect);
					IgnoreObject = Expand.GetBodyActor2D(collision);
					++ReflectionCount;
				}
				else
				{
					// Any other contact ends the stream unless it is the ignored object.
					if(Expand.GetBodyActor2D(collision) != IgnoreObject)
					{
						VanishFlag = true;
						break;
					}
				}
			}
		}

		public override void OnUpdate()
		{
			Move();

			if(Time < 5)
			{
				// Grows from scale 0 to 0.5 over the first 5 updates; at Time 2 the scale is 0.2.
				var scale = 0.5f * Time / 5f;
				Scale = new Vector2D(scale , scale);
			}
			else
			{
				var scale = 0.5f;
				Scale = new Vector2D(scale , scale);
			}

			CollisionCheck();

			Vector2D MapSize =
				((EntityStageScene)Scene).GetMapSizeCount()*64;

			if(Position.X > MapSize.X+64 || Position.X < -64 ||
				Position.Y > MapSize.Y+64 || Position.Y < -64)
			{
				BeVanished();
			}
			else
			{
				// Inside the map the stream still ends after a blocking hit, once Time passes 450,
				// or on its eleventh reflection.
				if(VanishFlag == true || Time > 450 ||
				   ReflectionCount > 10)
				{
					BeVanished();
				}
			}

		}

	}
}
