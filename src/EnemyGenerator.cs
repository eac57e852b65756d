/*
 * Spawns enemies from a fixed point in a stage room. A base generator tracks at most one child and
 * counts frames while it has no live child and no rigid object covers it. When the count is
 * reached it calls GenerateEnemy, which its two subclasses override to create a Shanghai doll or
 * an Inaba enemy. Those subclasses can also create a child immediately when caught. The file also
 * holds a chain of explosions that steps along a direction, and a flying projectile that damages
 * the player until it leaves the map.
 */
using Collision2D;
using umw;

namespace FENNOVEL
{
	class EnemyGeneratorSuper : BodyActor2D
	{
		/// <summary>
		/// Number of childless, uncovered updates before a child is made; once GenerateTimer
		/// reaches 150 it resets to 0 and GenerateEnemy runs.
		/// </summary>
		protected const int Wait = 150;
		
		/// <summary>
		/// The current spawned enemy, or null; cleared on entering a room and vanished on leaving
		/// it.
		/// </summary>
		protected BodyActor2D Child;
		protected int GenerateTimer;
		/// <summary>
		/// Recomputed from Child at the start of each OnUpdate; the subclasses' CatchActor also
		/// sets it directly.
		/// </summary>
		protected bool ChildIsAlive;
		private EffectActor EnemyGenerateEffect;

		/// <summary>
		/// Hook run at the end of OnStart, after the world, body and spawn effect exist.
		/// </summary>
		protected virtual void InitGen(){}
		
		public override void OnStart()
		{
			CanTake = true;
			Texture = umw.GraphicsManager.CreateTexture("gfx/enemy/EnemyGenerator.dds");
			Position = InitPosition;

			world = ((EntityStageScene)Scene).GetWorld();
			// A 64x64 sensor rectangle with Enemy, Arm and Explosion as its mask bits.
			ObjectRectangle Col = world.manager.CreateRectangle(64,64,(ushort)Common.CollisionBits.Sensor,(ushort)(Common.CollisionBits.Enemy | Common.CollisionBits.Arm | Common.CollisionBits.Explosion));
			Col.PosX = Position.X;
			Col.PosY = Position.Y;
			Col.IsHit = true;
			body = new Body(Col,world);
			body.EnableGravityEffect(false);
			body.SetActor(this);
			
			IsShown = false;
			Src = Common.CutTexture(0,0,128,128);
			
			Scale = new Vector2D(1.2f,1.2f);
			AlphaBlend = umw.AlphaBlend.ADD;
			DrawingPriority = (int)Common.DrawingPriority.Enemy;
			
			// The spawn effect is added to the scene once here and replayed by OnUpdate whenever
			// it stops during a countdown.
			EnemyGenerateEffect = new EffectActor("effect/AddEnemy.efk");
			EnemyGenerateEffect.SetSize(new Vector2D(1.5f,1.5f));
			Scene.AddActor(EnemyGenerateEffect);
			InitGen();
		}
		
		public override void EnterRoom()
		{
			GenerateTimer = 0;
			CollisionObjectList = new CollisionObject[0];
			Child = null;
		}
		
		public override void ExitRoom()
		{
			// Leaving the room removes any child still tracked, so the next entry starts with no
			// child.
			if(Child != null)
			{
				Child.BeVanished();
				Child = null;
			}

            EnemyGenerateEffect.Stop();
		}

		public override void OnUpdate()
		{
			
			//Childが死んだかどうか確認する
			if(Child == null || !Child.IsAlive)
				ChildIsAlive = false;
			else
				ChildIsAlive = true;

            //子が死んだらタイマーを進める
            //子が死んだとたんに作ろうとすると、再度作れる状況でなかったときにCollObjが配列の範囲外へ飛んで初めてしまう。
		
			if(!ChildIsAlive)
			{

				//リジットオブジェクトの上にいるか調べる
				if(!CheckHitRigidObject())
				{
					// The sensor is on only while uncovered; the covered branch below turns it
					// off.
					body.GetShape().IsHit = true;
					
					// Example: the timer counts 0 to 149 over 150 updates while the effect is kept
					// playing; on the next update it is 150, so it resets and GenerateEnemy runs.
					if(GenerateTimer < Wait)
					{
						if(!EnemyGenerateEffect.IsPlaying())
						{
							EnemyGenerateEffect.Play(Position);
						}
						GenerateTimer++;
					}
					else
					{
						GenerateTimer = 0;
						Child = GenerateEnemy();
						// Set at once so ChangeAnimation later in this update stops the effect
						// instead of choosing a countdown frame.
						ChildIsAlive = true;
					}
				}
				else
				{
					// Being covered restarts the countdown from zero rather than pausing it.
					GenerateTimer = 0;
					body.GetShape().IsHit = false;
                    EnemyGenerateEffect.Stop();
				}
			}

				ChangeAnimation();
			// The actor's position follows the physics body every update.
			Position = body.GetPosition();
		}
		
		public void ChangeAnimation()
		{
			if(!ChildIsAlive)
			{
				// Cells are 5 columns by 7 rows of 128x128; e.g. timer 37 gives column 37 % 5 = 2
				// and row 7 % 7 = 0.
				Src = Common.CutTexture(GenerateTimer % 5, GenerateTimer / 5 % 7,128,128);
			}
			else
			{
                EnemyGenerateEffect.Stop();
			}
		
		}
		
		/// <summary>
		/// The base returns null; a null child keeps ChildIsAlive false, so the countdown simply
		/// repeats every 150 updates.
		/// </summary>
		public virtual BodyActor2D GenerateEnemy()
		{
			return null;
		}
		
		public bool CheckHitRigidObject()
		{
			// Keeps the shape's own type group and filter group but masks only RigidObject, so
			// only rigid objects count as covering.
			var attr = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup,(ushort)Common.CollisionBits.RigidObject,Team.NULL,Team.NULL, body.GetShape().Group);
			// Searches a 32x32 area at the generator's position, leaving out its own shape.
			var list = GetHitRectangleObjects(Position,new Vector2D(32,32),attr,body.GetShape(),true);
			if(list.Length > 0)
				return true;
			return false;
		}
	}
	class ShanghaiDollGenerator : EnemyGeneratorSuper
	{
		private int Count;
		private Explosion exp;
		private bool turn;
		public ShanghaiDollGenerator(Vector2D InitPos,int count,bool Turn = false)
		{
			turn = Turn;
			// A count of 0 is replaced by 3 before it is passed to every spawned doll.
			if(count == 0)
				count = 3;
			Count = count;
			InitPosition = InitPos;
			actorType = Common.ActorType.Enemy;
			ActorName = "ShanghaiDollGenerator";
			exp = new Explosion(Position,true);
			GraphicsManager.CreateTexture("gfx/enemy/ShanghaiDoll/doll42.dds");
			Texture = GraphicsManager.CreateTexture("gfx/enemy/ShanghaiDoll/bomb32.dds");
			var Se1 = new EffectActor("effect/BreakUnit.efk");
			var A = new ShanghaiDoll(default(Vector2D),0,this,false);
			SoundManager.CreateStaticSound("se/enemy/EnemyVanish.wav",10,Option.MaxSEVolume,false);
			SoundManager.CreateStaticSound("se/explosion/explosion.wav",60,Option.MaxSEVolume,false);
			SoundManager.CreateStaticSound("se/enemy/bomb/countdown.wav",50,Option.MaxSEVolume * 0.4f,false);

			new ShanghaiDoll(Position,0,this,true);
			new Bomb(Position,0);
		}
		
		public override BodyActor2D GenerateEnemy()
		{
			var D = new ShanghaiDoll(InitPosition,Count,this,turn);
			Scene.AddActor(D);
			GenerateTimer = 0;
			return D;
		}
		
		protected override void InitGen()
		{
			// Built far off at (-200,-200) and vanished at once without being added to the scene.
			var A_2 = new ShanghaiDoll(new Vector2D(-200,-200),Count,this,turn);
			A_2.BeVanished();
		}
		
		public override BodyActor2D CatchActor()
		{
			// With no live child, a child is created now and the result of its CatchActor is
			// returned; otherwise the catch yields null.
			if(ChildIsAlive == false)
			{
				ChildIsAlive = true;
				Child = GenerateEnemy();
				return Child.CatchActor();
			}
			return null;
		}
		
		/// <summary>
		/// Lets another actor replace the tracked child, so later liveness checks follow the
		/// replacement.
		/// </summary>
		public void ChildOverride(BodyActor2D newChild)
		{
			Child = newChild;
		}
	}

	class InabaGenerator : EnemyGeneratorSuper
	{
        private readonly int WaitCount;
		private readonly int ShootingCount;
		/// <summary>
		/// ShootCount and WaitCount are handed unchanged to each spawned EnemyInaba.
		/// </summary>
		public InabaGenerator(Vector2D InitPos,int ShootCount,int WaitCount)
		{
			ShootingCount = ShootCount;
            this.WaitCount = WaitCount;
			InitPosition = InitPos;
			actorType = Common.ActorType.Enemy;
			ActorName = "InabaGenerator";
			var Texture = GraphicsManager.CreateTexture("gfx/enemy/Inaba/Inaba.dds");
			var se = SoundManager.CreateStaticSound("se/enemy/Impact2.wav",10,Option.MaxSEVolume,false);
			SoundManager.CreateStaticSound("se/enemy/Ninjin.wav",10,Option.MaxSEVolume * 0.5f,false);
			new EnemyInaba(Position,0,0);
			new CarrotBullet(Position,default(Vector2D));
		}
		
		protected override void InitGen()
		{
			var A_3 = new EnemyInaba(new Vector2D(-100,-100),0,0);
			A_3.BeVanished();
		}
		
		public override BodyActor2D GenerateEnemy()
		{
			var I = new EnemyInaba(InitPosition,ShootingCount,WaitCount);
			Scene.AddActor(I);
			GenerateTimer = 0;
			return I;
		}
		
		public override BodyActor2D CatchActor()
		{
			if(ChildIsAlive == false)
			{
				ChildIsAlive = true;
				Child = GenerateEnemy();
				return Child.CatchActor();
			}
			return null;
		}
	}

	/// <summary>
	/// Invisible actor that, when Time equals 8, adds an explosion, adds another mover one Dir step
	/// further with count one lower if count is above 0, and then vanishes; a count of N therefore
	/// gives N+1 explosions in a line.
	/// </summary>
	class ExplosionMove : BaseActor2D
	{
		private int count;
		private Vector2D Dir;
		
		public ExplosionMove(Vector2D Pos,Vector2D Dir,int Count)
		{
			this.Dir = Dir;
			InitPosition = Pos;
			Position = Pos;
			actorType = Common.ActorType.Explosion;
			ActorName = "Explosion";
			DrawingPriority = (int)Common.DrawingPriority.Effect_Front;
			count = Count;
			IsShown = false;
		}
		
        public override void EnterRoom()
        {
            // Vanishes on any room entry, so a chain does not carry into the next room.
            this.BeVanished();
        }
        
		public override void OnUpdate()
		{
			if(Time == 8)
			{
				var E = new Explosion(Position,true);
				Scene.AddActor(E);
				if(count > 0)
				{
					var Ex = new ExplosionMove(Position + Dir,Dir,count-1);
					Scene.AddActor(Ex);
				}
				BeVanished();
			}
		}
		
		
	}

	/// <summary>
	/// Projectile that moves 15 px per update along the x axis, carries a fire effect with it and
	/// calls player.Damage whenever it is close enough to the player.
	/// </summary>
	class Leavatein : BaseActor2D
	{
		#region Field
		private Common.Direction Dir;
		private Vector2D vel;
		private Vector2D MapSize;
		private Player player;
		private EffectActor effect;
		#endregion 
        #region Method
        public Leavatein(Vector2D InitPos,Common.Direction dir)
		{
			Dir = dir;
			SetInitData(Common.DrawingPriority.Enemy,Common.ActorType.Enemy,"Leavatein");
			Position = InitPos;
			Texture = GraphicsManager.CreateTexture("gfx/char/flan/Leavatein.dds");
			
			// Left gives +15 px per update with angle 0; any other direction gives -15 px with
			// angle 180.
			if(dir == Common.Direction.Left)
			{
				vel = new Vector2D(15,0);
				Angle = 0;
			}
			else
			{
				vel = new Vector2D(-15,0);
				Angle = 180;
			}
			effect = new EffectActor("effect/Flan_Fire.efk");
			effect.SetSize(new Vector2D(5,5));
		}
		
        public override void OnStart()
        {
            // Map bounds in pixels, from the map size count times 64.
            MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            player = ((EntityStageScene)Scene).player;
            Scene.AddActor(effect);
            effect.Play(Position,true);
        }

        public override void EnterRoom()
        {
            BeVanished();
        }
        
		public override void OnUpdate()
		{
			Position += vel;
            // Damage is called on every update this check passes, with 64 as the distance
            // threshold.
            if(Expand.LengthLessThanValue(Position,player.Position,64))
            {
                player.Damage();
            }
            effect.SetBasePosition(Position);
			// Vanishes once it is more than 64 px beyond any edge of the map.
			if(Position.X > MapSize.X + 64 || Position.X < -64 || Position.Y > MapSize.Y + 64 || Position.Y < -64)
			{
				BeVanished();
			}
		}
		
		/// <summary>
		/// The attached effect is stopped and removed before the base vanish handling.
		/// </summary>
		public override void OnVanish(umw.Actor2DReasonForVanished reason)
		{
			effect.Stop();
			effect.BeVanished();
			base.OnVanish(reason);
		}
        #endregion
    }

}
