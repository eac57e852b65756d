/*
 * Moves in a straight line by Vel each update, drawn with additive blending, and drops a
 * KagomeBullet with the given color and count each time it has travelled IntervalLength from the
 * last drop point. No bullet is dropped while the generator is within 64 units of the player, and
 * the old drop point is kept, so it tries again on the next update.
 */
using umw;
using Collision2D;

using FENNOVEL;

namespace FENNOVEL
{
	class KagomeBulletGenerator : BaseActor2D
	{
		Vector2D Vel;
		float IntervalLength;
		Vector2D OldPos;

		int CountTime;

		KagomeBullet.BulletColor BC;

		bool OutSide = false;

		StaticSound SE_Shoot1;
		Player player;

		/// <summary>
		/// Shared by every generator: each constructor resets it and each update of each generator
		/// adds one, so the shoot sound plays at most once per 60 combined updates.
		/// </summary>
		static int SECount;

		public KagomeBulletGenerator(Vector2D InitPos , KagomeBullet.BulletColor bc ,
			Vector2D vel , float Interval , int count) : base()
		{
			BC = bc;

			InitPosition = InitPos;
			Position = InitPosition;
			this.Vel = vel;
			IntervalLength = Interval;
			CountTime = count;

			OldPos = Position;
			Scale = new Vector2D(0.7f , 0.7f);
			Texture = GraphicsManager.CreateTexture("effect/Texture/Particle02.dds");
			AlphaBlend = AlphaBlend.ADD;

			SetInitData(Common.DrawingPriority.Enemy ,
				Common.ActorType.Enemy , "KagomeGem");

			new EffectActor("effect/Smoke.efk");

			SE_Shoot1 = SoundManager.CreateStaticSound("se/Boss/Shoot1.wav" ,
				50 , Option.MaxSEVolume , false);

			SECount = 0;
		}

		public override void EnterRoom()
		{
			BeVanished();
		}

		public override void OnUpdate()
		{
			Position += Vel;
			++SECount;

			Vector2D MapSize =
				((EntityStageScene)Scene).GetMapSizeCount() * 64;

			// OutSide turns true once the generator has been inside the map with Time at most 300;
			// only after that does leaving the map or passing Time 300 remove it, so one spawned
			// outside keeps flying inward.
			if(Position.X > MapSize.X + 64 || Position.X < -64 ||
				Position.Y > MapSize.Y + 64 || Position.Y < -64 ||
				Time > 300)
			{
				if(OutSide == true)
				{
					BeVanished();
					return;
				}
			}
			else
			{
				OutSide = true;

				player = ((EntityStageScene)Scene).player;
				if(Expand.LengthLessThanValue(Position ,
					OldPos , IntervalLength) == false)
				{
					if(Expand.LengthLessThanValue(Position , player.Position ,
						64) == false)
					{
						OldPos = Position;

						KagomeBullet kag =
							new KagomeBullet(Position , BC , CountTime);
						Scene.AddActor(kag);

						if(SECount >= 60)
						{
							SE_Shoot1.Play( false );
							SECount = 0;
						}
					}
				}
			}
		}
	}
}
