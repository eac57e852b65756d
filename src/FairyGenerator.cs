/*
 * Spawns EnemyFairy actors that fly from a start point toward a target for a set time, using the
 * maid variant when the world is World4. GenerateEnemy adds a new fairy to the scene and resets
 * the inherited spawn timer, while InitGen builds one fairy at (-100, -100) and vanishes it at
 * once.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
	class FairyGenerator : EnemyGeneratorSuper
	{
		Vector2D TargetPosition;
		int flyingtime;
		bool IsMaidFairy;

		Common.WorldList thisWorld;

		public FairyGenerator(Vector2D InitPos , Vector2D Tar , int FlyingTime , Common.WorldList thisworld)
		{
			thisWorld = thisworld;

			// Flying times of zero or less fall back to 150.
			if(FlyingTime > 0)
				flyingtime = FlyingTime;
			else
				flyingtime = 150;

			TargetPosition = Tar;
			InitPosition = InitPos;

			actorType = Common.ActorType.Enemy;
			ActorName = "FairyGenerator";

			if(thisWorld == Common.WorldList.World4)
			{
				GraphicsManager.CreateTexture("gfx/enemy/Fairy/MaidFairy.dds");
				IsMaidFairy = true;
			}
			else
			{
				IsMaidFairy = false;
				GraphicsManager.CreateTexture("gfx/enemy/Fairy/Fairy.dds");
			}
		}

		protected override void InitGen()
		{
			var fairy =
				new EnemyFairy(new Vector2D(-100f , -100f) , TargetPosition ,
							   IsMaidFairy , flyingtime);
			fairy.BeVanished();

		}

		public override BodyActor2D GenerateEnemy()
		{
			var Fairy =
				new EnemyFairy(InitPosition , TargetPosition ,
							   IsMaidFairy , flyingtime);

			Scene.AddActor( Fairy );

			GenerateTimer = 0;

			return Fairy;
		}

		public override BodyActor2D CatchActor()
		{
			if(ChildIsAlive == false)
			{
				ChildIsAlive = true;
				Child = GenerateEnemy();
				// The catch passes straight to the new fairy, so grabbing the generator yields a
				// fresh fairy; while a child is alive it returns null.
				return Child.CatchActor();
			}
			return null;
		}
	}
}
