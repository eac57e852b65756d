/*
 * A spinning projectile that starts as an enemy shot with a fixed initial velocity and no gravity,
 * damages the player on contact, and can be caught by the player, held overhead, then thrown
 * sideways or dropped downward to hit enemies. The constructor picks texture, vanish effect and
 * source cell from type and color, while OnStart builds the 32x32 physics body from the scene's
 * world. Each update checks rigid-object contact first, then runs the flying, held or loose
 * branch, and finally syncs Position from the body and removes bullets that leave the map. The
 * static SpreadStarBullet overloads add a fan of such bullets to a scene.
 */
using System;

using umw;
using Collision2D;

namespace FENNOVEL
{
	class Bullet : BodyActor2D
	{
		public enum BulletColor : int
		{
			Red = 0 ,
			Blue = 1 ,
			Green = 2 ,
			Yellow = 3 ,
		}
		public enum BulletType : int
		{
			Star = 0 ,
			Maru = 1 ,
		}

		/// <summary>
		/// Added to Angle each update while loose, and twice over once thrown, so a flying bullet
		/// spins at double rate.
		/// </summary>
		float AngleVelocity;
		Vector2D InitVelocity;
		bool vanishFlag = false;

		StaticSound SE_Vanish;

		/// <summary>
		/// Chosen by color in the constructor and added to the scene in OnStart; played at the
		/// bullet's position on a rigid or enemy hit.
		/// </summary>
		EffectActor vanishEffect;

		/// <summary>
		/// When true, each update probes for rigid objects ahead; Throw and Step always turn it on.
		/// </summary>
		bool IsCollisionToRigidObject;

		public Bullet(Vector2D InitPos, Vector2D InitVelocity , float AngleVelocity,
			bool CanTake , BulletType BT , BulletColor BC , bool isCollisionToRigidObject = true)
		{
			this.IsCollisionToRigidObject = isCollisionToRigidObject;

			this.AngleVelocity = AngleVelocity;
			this.InitVelocity = InitVelocity;
			InitPosition = InitPos;
			this.CanTake = CanTake;
			// Starts as a loose enemy shot; only Throw or Step make it a flying player projectile.
			IsFlying = false;
			SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy,
				"StarBullet");

			switch(BT)
			{
				case BulletType.Star:
					Texture = GraphicsManager.
						CreateTexture("gfx/char/marisa/StarBullet.dds");
					break;
				case BulletType.Maru:
					Texture = GraphicsManager.
						CreateTexture("gfx/char/MaruDan.dds");
					break;
			}
			
			switch(BC)
			{
				case BulletColor.Red:
					vanishEffect =
						new EffectActor("effect/RedBulletVanish.efk");
					break;
				case BulletColor.Green:
					vanishEffect =
						new EffectActor("effect/GreenBulletVanish.efk");
					break;
				case BulletColor.Blue:
					vanishEffect =
						new EffectActor("effect/BlueBulletVanish.efk");
					break;
				case BulletColor.Yellow:
					vanishEffect =
						new EffectActor("effect/YellowBulletVanish.efk");
					break;
			}

			Src = Common.CutTexture((int)BC, 0, 48, 48);

			SE_Vanish = SoundManager.
				CreateStaticSound("se/Boss/BulletVanished.wav", 60,
				Option.MaxSEVolume * 0.3f, false);
		}

		/// <summary>
		/// Bullets do not survive a room change.
		/// </summary>
		public override void EnterRoom()
		{
			BeVanished();
		}
		
		public override void OnStart()
		{
			Position = InitPosition;
			world = ((EntityStageScene)Scene).GetWorld();
			ObjectRectangle attackRect =
				world.manager.CreateRectangle(
				32f, 32f,
				2, 210);

			attackRect.PosX = Position.X;
			attackRect.PosY = Position.Y;

			attackRect.IsHit = true;
			body = new Body(attackRect, world);
			body.SetActor(this);

			body.EnableGravityEffect( false );

			body.SetVelocity( InitVelocity );

			// Uses the same type group and RigidObject mask as the probe in
			// CheckAttachToRigidObject.
			HitAttribute = new
				ObjectAttribute(body.GetShape().GetAttribute().TypeGroup ,
					(ushort)Common.CollisionBits.RigidObject ,
					Team.ALL, Team.ALL,
					body.GetShape().Group);

			Scene.AddActor( vanishEffect );
		}

		/// <summary>
		/// Looks one step ahead with a 5x5 box at Position plus the current velocity, filtered to
		/// rigid objects. The first non-null result is damaged with this bullet as the source and
		/// the method returns true; an empty result gives false.
		/// </summary>
		public bool CheckAttachToRigidObject()
		{
			var attr = new
				ObjectAttribute(body.GetShape().GetAttribute().TypeGroup ,
				(ushort)Common.CollisionBits.RigidObject ,
				Team.ALL , Team.ALL,
				body.GetShape().Group);

			var CollisionObjects =
				GetHitRectangleObjects(Position + body.GetVelocity() ,
				new Vector2D(5f, 5f) , attr , body.GetShape() , true);

			foreach(var c in CollisionObjects)
			{
				if(c != null)
				{
					Expand.GetBodyActor2D(c).Damage(this);
					return true;
				}
			}

			return false;
		}

		public override void OnUpdate()
		{
			// Runs before the state branches, so when the flag is set even a held bullet is
			// destroyed on touching a rigid object. The vanish effect plays only once Time exceeds
			// 60, while the sound always plays.
			if(IsCollisionToRigidObject == true && CheckAttachToRigidObject())
			{
				if(Time > 60)
					vanishEffect.Play(Position , true);
				SE_Vanish.Play(false);
				BeVanished();
				return;
			}

			// Thrown or stepped: the first enemy in the contact list that is not itself a Bullet
			// is damaged and this bullet vanishes, so flying bullets pass through other bullets.
			if(IsFlying == true)
			{
				Angle += AngleVelocity * 2;
				if(CollisionObjectList.Length > 0)
				{
					foreach(var col in CollisionObjectList)
					{
						if(Expand.GetBodyActor2D(col).actorType
							== Common.ActorType.Enemy)
						{
							if(Expand.GetBodyActor2D(col).GetType() != typeof(Bullet))
							{
								Expand.GetBodyActor2D(col).Damage(this);
								vanishEffect.Play(Position , true);
								BeVanished();
								return;
							}
						}
					}
				}
			}
			else
			{
				// Held: gravity stays off and the body is pinned 48 units above the player on
				// every update.
				if(IsTaking == true)
				{
					body.EnableGravityEffect( false );
					var Player =
						((EntityStageScene)Scene).player.Position;
					body.SetPosition(Player + new
						Vector2D(0f, -48f));
					IsFlying = false;
				}
				else
				{
					Angle += AngleVelocity;
					// Loose: a body within 20 units of the player's body damages the player and
					// removes this bullet.
					if(CheckPlayerHit() == true)
					{
						BeVanished();
						return;
					}
				}
			}

			Position = body.GetPosition();

			// Map size comes in tiles of 64 units, and anything more than one tile outside the map
			// on any side is removed; for a 20x10 map, X must stay within -64 to 1344 and Y within
			// -64 to 704.
			Vector2D MapSize =
				((EntityStageScene)Scene).GetMapSizeCount() * 64;

			if(Position.X > MapSize.X + 64 || Position.X < -64 ||
				Position.Y > MapSize.Y + 64 || Position.Y < -64)
			{
				BeVanished();
				return;
			}
			else
				SetPositionToInt();
		}

		/// <summary>
		/// Called when the player grabs the bullet; stopping the body lets the held branch of
		/// OnUpdate take over.
		/// </summary>
		public override BodyActor2D CatchActor()
		{
			IsTaking = true;
			body.SetVelocityZero();
			return this;
		}

		/// <summary>
		/// Launches from 42 units ahead of the player and 10 up, at 7 units per update in the
		/// facing direction; a facing that is neither Right nor Left leaves position and velocity
		/// unchanged.
		/// </summary>
		public override bool Throw()
		{
			IsCollisionToRigidObject = true;

			IsFlying = true;
			IsTaking = false;
			FixRightLeftPosition = false;
			if(GetPlayer().GetPlayerDirection() ==
				Common.Direction.Right)
			{
				body.SetPosition(GetPlayer().Position + new Vector2D(42f, -10f));
				body.SetVelocity(new Vector2D(7f, 0));
			}
			if(GetPlayer().GetPlayerDirection() ==
				Common.Direction.Left)
			{
				body.SetPosition(GetPlayer().Position + new Vector2D(-42f, -10f));
				body.SetVelocity(new Vector2D(-7f, 0));
			}
			return true;
		}

		public override bool Step()
		{
			IsCollisionToRigidObject = true;

			IsFlying = true;
			IsTaking = false;
			FixRightLeftPosition = false;
			// Drops the bullet straight down from 32 units below the player at 7 units per update.
			body.SetPosition(GetPlayer().Position + new Vector2D(0, 32f));
			body.SetVelocity(new Vector2D(0, 7f));
			return true;
		}

		public bool CheckPlayerHit()
		{
			if(Expand.LengthLessThanValue(
				((EntityStageScene)Scene).player.GetBody().
				GetPosition(), body.GetPosition() , 20f))
			{
				((EntityStageScene)Scene).player.
					Damage(this);
				return true;
			}
			return false;
		}

		public void Erase()
		{
			BeVanished();
		}

		public override void Damage()
		{
			BeVanished();
		}

		public static void SpreadStarBullet(Scene2D scene , Vector2D StartPosition ,
			Vector2D TargetDirection , int BulletCount , float EachAngle ,
			float BulletSpeed , Bullet.BulletType BT ,
			Bullet.BulletColor BulletColor)
		{
			// Turns the target point into a center angle in degrees, negated so that the other
			// overload's own negation restores the true direction: a target straight along +Y
			// gives atan2 of 90, a CenterAngle of -90, and a fan centered on (0, 1).
			var Dist = TargetDirection - StartPosition;
			var angle = -(float)Math.Atan2(Dist.Y , Dist.X);
			Bullet.SpreadStarBullet(scene , StartPosition ,
				Expand.Rad2Deg(angle) , BulletCount , EachAngle ,
				BulletSpeed , BT , BulletColor);
		}

		public static void SpreadStarBullet(Scene2D scene , Vector2D StartPosition ,
			float CenterAngle , int BulletCount , float EachAngle , float BulletSpeed ,
			Bullet.BulletType BT , Bullet.BulletColor BulletColor)
		{
			// Zero or negative counts spawn nothing.
			if(BulletCount < 1)
				return;

			// Odd counts put one bullet on the center line: for 3 bullets at EachAngle 15, Index
			// runs -1, 0, 1, giving offsets of -15, 0 and 15 degrees.
			if(BulletCount % 2 == 1)
			{
				for(int i = 0; i < BulletCount; ++i)
				{
					int Index = i - (BulletCount / 2);

					Vector2D dir = new Vector2D();
					dir.X = (float)Math.Cos( - Expand.Deg2Rad(CenterAngle) +
						Expand.Deg2Rad((EachAngle * Index)));
					dir.Y = (float)Math.Sin( - Expand.Deg2Rad(CenterAngle) +
						Expand.Deg2Rad((EachAngle * Index)));
					dir *= BulletSpeed;

					// Every fanned bullet spins at 1, can be caught and collides with rigid
					// objects.
					var bullet = new Bullet(StartPosition, dir, 1,
						true , BT , BulletColor , true);
					scene.AddActor( bullet );
				}
			}
			else
			{
				// Even counts straddle the center line: for 4 bullets at EachAngle 10, HalfAngle
				// is 15 degrees and the offsets run -15, -5, 5 and 15.
				var HalfAngle = Expand.Deg2Rad(EachAngle * ((BulletCount-1)/2f));

				for(int i = 0; i < BulletCount; ++i)
				{
					Vector2D dir = new Vector2D();
					dir.X = (float)Math.Cos(-Expand.Deg2Rad(CenterAngle) +
						Expand.Deg2Rad((EachAngle * i)) - HalfAngle);
					dir.Y = (float)Math.Sin(-Expand.Deg2Rad(CenterAngle) +
						Expand.Deg2Rad((EachAngle * i)) - HalfAngle);
					dir *= BulletSpeed;

					var bullet = new Bullet(StartPosition, dir, 1, true,
						BT, BulletColor, true);
					scene.AddActor( bullet );
				}
			}
		}
	}
}
