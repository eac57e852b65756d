/*
 * Runs a boss fight as a per-frame state machine. NewOnUpdate calls CollisionControl when
 * CheckCollision is set, dispatches to the handler for CurrentState, then picks the sprite frame.
 * Each handler does one-time setup when its fresh TimeCounter reports its init flag, works every
 * frame, and on TerminalCount stores the next state together with a new counter. HP chooses the
 * attack: flying runs at 5 and 3, grenade volleys at 4 and the wall-to-wall beam at 2 and 1.
 * Damage lowers HP, vanishes every live star bullet this boss fired and leads through Damaged and
 * SummonHoming back to Stand_Wait.
 */
using System;
using System.Collections.Generic;
using Collision2D;
using umw;

namespace FENNOVEL
{
	internal class Stage5_Marisa : BossBase
	{
		/// <summary>
		/// Selects which handler NewOnUpdate calls and which sprite row ChangeAnimation shows;
		/// every transition also replaces cTimer, so the new state starts with its own init flag
		/// and count.
		/// </summary>
		private ActionState CurrentState;
		
		private StaticSound SE_BulletVanish;
		
		/// <summary>
		/// Taken from the scene in EnterRoom; most handlers read its position, so no handler may
		/// run before EnterRoom.
		/// </summary>
		private Player player;
		
		/// <summary>
		/// Passes left in the current flying run: 7 at HP 3, otherwise 3, counted down once per
		/// FlyingAttack pass.
		/// </summary>
		private int AttackCount;
		
		private EffectActor BlazingStar;
		
		private EffectActor Effect_MasterSpark;
		
		private EffectActor Effect_Guard;
		
		private StaticSound SE_Maspa;
		
		private StaticSound SE_Guard;
		
		/// <summary>
		/// Tick period between grenades in ActionFireAttack; starts at 70, drops by 10 per volley
		/// and also sizes the next volley's counter.
		/// </summary>
		private int interval;
		
		/// <summary>
		/// Kedama throws left before returning to Stand_Wait; ActionFireAttack sets it to 1, so
		/// each sequence ends with one throw.
		/// </summary>
		private int ThrowCount;
		
		/// <summary>
		/// When false, NewOnUpdate skips CollisionControl; the three flying states clear it, while
		/// Jump, Dead, Stand_Wait setup, Damage and EnterRoom set it again.
		/// </summary>
		private bool CheckCollision = true;
		
		/// <summary>
		/// Every star bullet fired by SpreadStarBullet, so Damage can vanish the ones still alive;
		/// entries are dropped only when EnterRoom replaces the list.
		/// </summary>
		private List<Bullet> bulletList = new List<Bullet>();
		
		public Stage5_Marisa(Vector2D SetPos) : base(SetPos, 5)
		{
			base.MAXNejiTimer = 10;
			SE_BulletVanish = SoundManager.CreateStaticSound("se/Boss/TamaKieru.wav", 30, Option.MaxSEVolume, false);
			SE_Maspa = SoundManager.CreateStaticSound("se/Boss/Maspa.wav", 2, Option.MaxSEVolume * 1.5f, false);
			SE_Guard = SoundManager.CreateStaticSound("se/Boss/gakin.wav", 5, Option.MaxSEVolume, false);
		}
		
		protected override void SetTexture()
		{
			base.Texture = GraphicsManager.CreateTexture("gfx/char/marisa/marisa.dds");
			// One slot per animations value, filled below; ChangeAnimation indexes each frame
			// array with a tick-derived modulo, so the frame counts here must match it (3
			// standing, 2 laser and flying).
			this.animationsTextures = new RectF[Enum.GetValues(typeof(animations)).Length][];
			this.animationsTextures[(int)animations.StandLeft] = new RectF[]
			{
				Common.CutTexture(0, 1, 42, 70),
				Common.CutTexture(1, 1, 42, 70),
				Common.CutTexture(2, 1, 42, 70)
			};
			this.animationsTextures[(int)animations.StandRight] = new RectF[]
			{
				Common.CutTexture(0, 0, 42, 70),
				Common.CutTexture(1, 0, 42, 70),
				Common.CutTexture(2, 0, 42, 70)
			};
			this.animationsTextures[(int)animations.LaserAttackRight] = new RectF[]
			{
				Common.CutTexture(4, 0, 42, 70),
				Common.CutTexture(5, 0, 42, 70)
			};
			this.animationsTextures[(int)animations.LaserAttackLeft] = new RectF[]
			{
				Common.CutTexture(4, 1, 42, 70),
				Common.CutTexture(5, 1, 42, 70)
			};
			// Flying frames use explicit 64 by 64 regions instead of the 42 by 70 grid cells:
			// right-facing in the row at y 140, left-facing at y 204.
			this.animationsTextures[(int)animations.FlyingAttackRight] = new RectF[]
			{
				new RectF(0f, 140f, 64f, 64f),
				new RectF(64f, 140f, 64f, 64f)
			};
			this.animationsTextures[(int)animations.FlyingAttackLeft] = new RectF[]
			{
				new RectF(0f, 204f, 64f, 64f),
				new RectF(64f, 204f, 64f, 64f)
			};
			this.animationsTextures[(int)animations.DamagedRight] = new RectF[]
			{
				Common.CutTexture(4, 2, 42, 70)
			};
			this.animationsTextures[(int)animations.DamagedLeft] = new RectF[]
			{
				Common.CutTexture(4, 3, 42, 70)
			};
			this.animationsTextures[(int)animations.ThrowReadyLeft] = new RectF[]
			{
				Common.CutTexture(6, 2, 42, 70)
			};
			this.animationsTextures[(int)animations.ThrowLeft] = new RectF[]
			{
				Common.CutTexture(7, 2, 42, 70)
			};
			this.animationsTextures[(int)animations.ThrowReadyRight] = new RectF[]
			{
				Common.CutTexture(6, 3, 42, 70)
			};
			this.animationsTextures[(int)animations.ThrowRight] = new RectF[]
			{
				Common.CutTexture(7, 3, 42, 70)
			};
			base.Src = this.animationsTextures[(int)animations.StandLeft][0];
		}

		public override void EnterRoom()
		{
			// BlazingStar is created in Init, so Init must have run first; this stops any trail
			// still playing.
			this.BlazingStar.Stop();
			this.player = ((EntityStageScene)base.Scene).player;
			this.CurrentState = ActionState.Stand_Wait;
			// The first Stand_Wait gets a 4000 counter, longer than the 3000, 2000 or 1000 used on
			// later returns.
			this.cTimer = new TimeCounter(4000);
			this.HP = this.BossMAXHP;
			this.body.SetPosition(this.InitPosition);
			this.body.SetVelocityZero();
			this.body.EnableGravityEffect(true);
			this.CheckCollision = true;
			// A fresh list drops references to bullets from earlier entries, so Damage only
			// vanishes bullets fired since this one.
			this.bulletList = new List<Bullet>();
		}
		
		protected override void Init()
		{
			// The effect actors are created and added to the scene once here; later code only
			// replays, rotates and moves them.
			this.Effect_MasterSpark = new EffectActor("effect/MasterSpark.efk");
			this.Effect_MasterSpark.SetSize(new Vector2D(10f, 10f));
			base.Scene.AddActor(this.Effect_MasterSpark);
			this.body.EnableGravityEffect(true);
			this.BlazingStar = new EffectActor("effect/BlazingStar.efk");
			this.BlazingStar.SetSize(new Vector2D(5f, 5f));
			base.Scene.AddActor(this.BlazingStar);
			new EffectActor("effect/Flan_Fire.efk");
			this.Effect_Guard = new EffectActor("effect/Tenshi_Guard.efk");
			this.Effect_Guard.SetSize(new Vector2D(5f, 5f));
			base.Scene.AddActor(this.Effect_Guard);
		}

		protected override void ChangeAnimation()
		{
			// While Damaged, alpha toggles every 5 ticks (Time 0 to 4 at 0.2, 5 to 9 opaque) to
			// flash the sprite; all other states force full opacity so the flash never carries
			// over.
			if (this.CurrentState == ActionState.Damaged)
			{
				if (base.Time / 5 % 2 == 0)
				{
					this.Color.A = 0.2f;
				}
				else
				{
					this.Color.A = 1f;
				}
			}
			else
			{
				this.Color.A = 1f;
			}
			switch (this.CurrentState)
			{
				case ActionState.Stand_Wait:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						// Time / 10 % 3 steps through the three standing frames, one per 10 ticks:
						// Time 25 gives frame 2.
						base.Src = this.animationsTextures[(int)animations.StandRight][base.Time / 10 % 3];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.StandLeft][base.Time / 10 % 3];
					}
					break;
				// Jump reuses the standing frames.
				case ActionState.Jump:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.StandRight][base.Time / 10 % 3];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.StandLeft][base.Time / 10 % 3];
					}
					break;
				case ActionState.Attack_Laser:
				case ActionState.MasterSparkCharge:
				case ActionState.FireAttack:
				case ActionState.SummonHoming:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.LaserAttackRight][base.Time / 10 % 2];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.LaserAttackLeft][base.Time / 10 % 2];
					}
					break;
				case ActionState.MasterSpark:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						// During the beam the two frames alternate every 5 ticks, twice as fast as
						// in the charging and attack states.
						base.Src = this.animationsTextures[(int)animations.LaserAttackRight][base.Time / 5 % 2];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.LaserAttackLeft][base.Time / 5 % 2];
					}
					break;
				case ActionState.GranadeReady:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.ThrowReadyRight][0];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.ThrowReadyLeft][0];
					}
					break;
				case ActionState.GranadeThrow:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.ThrowRight][0];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.ThrowLeft][0];
					}
					break;
				case ActionState.FlyingToOut:
				case ActionState.FlyingAttack:
				case ActionState.FlyingBack:
				// MasterSparkReady uses the flying pose because she glides horizontally to a wall
				// in that state.
				case ActionState.MasterSparkReady:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.FlyingAttackRight][base.Time / 10 % 2];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.FlyingAttackLeft][base.Time / 10 % 2];
					}
					break;
				case ActionState.Damaged:
				case ActionState.Dead:
					if (this.EnemyDirection == Common.Direction.Right)
					{
						base.Src = this.animationsTextures[(int)animations.DamagedRight][0];
					}
					else
					{
						base.Src = this.animationsTextures[(int)animations.DamagedLeft][0];
					}
					break;
			}
		}

		public override void NewOnUpdate()
		{
			// The flag is read before the switch, so it still holds the value left by the previous
			// frame; on the first flying frame collision handling runs once more.
			if (this.CheckCollision)
			{
				this.CollisionControl();
			}
			switch (this.CurrentState)
			{
				case ActionState.Stand_Wait:
					this.ActionWait();
					break;
				case ActionState.MasterSparkReady:
					this.ActionMasterSparkReady();
					break;
				case ActionState.MasterSparkCharge:
					this.ActionMasterSparkCharge();
					break;
				case ActionState.MasterSpark:
					this.ActionMasterSpark();
					break;
				case ActionState.Jump:
					// Jump and Dead set the flag so CollisionControl runs again from the next
					// frame after the flying states turned it off.
					this.CheckCollision = true;
					this.Jump();
					break;
				case ActionState.FlyingToOut:
					// The flying states go past the map edges, so collision handling is skipped
					// while they run.
					this.CheckCollision = false;
					this.FlyingOut();
					break;
				case ActionState.FlyingAttack:
					this.CheckCollision = false;
					this.FlyingAttack();
					break;
				case ActionState.FlyingBack:
					this.CheckCollision = false;
					this.FlyingBack();
					break;
				case ActionState.GranadeReady:
					this.ActionGranadeReady();
					break;
				case ActionState.GranadeThrow:
					this.ActionGranadeThrow();
					break;
				case ActionState.Damaged:
					this.ActionDamage();
					break;
				case ActionState.FireAttack:
					this.ActionFireAttack();
					break;
				case ActionState.SummonHoming:
					this.SummonHomingCircle();
					break;
				case ActionState.Dead:
					this.CheckCollision = true;
					this.ActionDead();
					break;
			}
			// Animation is chosen after the handler so the sprite matches any state change made
			// this frame.
			this.ChangeAnimation();
		}
		
		private void SummonHomingCircle()
		{
			// Charge effect and sound play once as the state begins.
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.ChargeY.Play(this.Position, false);
				this.SE_Charge.Play(false);
			}
			if (this.cTimer.TerminalCount())
			{
				Vector2D PosBuf = new Vector2D(0f, 0f);
				PosBuf.X = this.Position.X;
				// Spawn point for the circle: her X, 128 above the bottom edge of the map.
				PosBuf.Y = this.GetMapSize().Y - 128f;
				float FirstAngle = 0f;
				// FirstAngle is 5 minus HP for HP 1 to 5 (HP 4 gives 1); any other HP keeps 0.
				switch (this.HP)
				{
					case 5:
						FirstAngle = 0f;
						break;
					case 4:
						FirstAngle = 1f;
						break;
					case 3:
						FirstAngle = 2f;
						break;
					case 2:
						FirstAngle = 3f;
						break;
					case 1:
						FirstAngle = 4f;
						break;
				}
				LaserCircleHoming ReflectLaserT = new LaserCircleHoming(PosBuf, FirstAngle);
				base.Scene.AddActor(ReflectLaserT);
				// Back to waiting with a 2000 counter.
				this.CurrentState = ActionState.Stand_Wait;
				this.cTimer = new TimeCounter(2000);
			}
		}

		private void ActionWait()
		{
			// On entry she is grounded normally: collision on, motion stopped, gravity back on.
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.CheckCollision = true;
				this.body.SetVelocityZero();
				this.body.EnableGravityEffect(true);
			}
			// She turns toward the player every frame while waiting.
			if (this.player.Position.X > this.Position.X)
			{
				this.EnemyDirection = Common.Direction.Right;
			}
			else
			{
				this.EnemyDirection = Common.Direction.Left;
			}
			if (this.cTimer.TerminalCount())
			{
				// HP picks the next attack: 5 and 3 start a flying run, 4 the grenade volleys, 2
				// and 1 the beam; any other HP makes no change here.
				switch (this.HP)
				{
					case 5:
					case 3:
						this.CurrentState = ActionState.FlyingToOut;
						this.cTimer = new TimeCounter(3000);
						break;
					case 4:
						this.CurrentState = ActionState.FireAttack;
						this.cTimer = new TimeCounter(7000);
						// Interval 70 with a 7000 counter starts the first of the volleys traced
						// in ActionFireAttack.
						this.interval = 70;
						break;
					case 2:
					case 1:
						this.CurrentState = ActionState.MasterSparkReady;
						this.cTimer = new TimeCounter(1000);
						break;
				}
			}
		}

		private void ActionMasterSparkReady()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				// She heads for the far wall: from the left half (rate below 0.5) she faces and
				// pushes right, from the right half left.
				if (this.GetPositionRate().X < 0.5)
				{
					this.EnemyDirection = Common.Direction.Right;
				}
				else
				{
					this.EnemyDirection = Common.Direction.Left;
				}
				this.SE_Charge.Play(false);
			}
			// With gravity off a 0.1 impulse is applied every frame, so she gathers horizontal
			// speed at a fixed height until a wall is touched.
			if (this.EnemyDirection == Common.Direction.Right)
			{
				this.body.EnableGravityEffect(false);
				this.body.ApplyImpulseForce(new Vector2D(0.1f, 0f));
			}
			else
			{
				this.body.EnableGravityEffect(false);
				this.body.ApplyImpulseForce(new Vector2D(-0.1f, 0f));
			}
			// Touching either wall ends the glide; gravity returns, motion stops and the 3000
			// charge begins.
			if (this.TouchToLeftWall || this.TouchToRightWall)
			{
				this.body.EnableGravityEffect(true);
				this.body.SetVelocityZero();
				this.CurrentState = ActionState.MasterSparkCharge;
				this.cTimer = new TimeCounter(3000);
			}
		}

		private void ActionMasterSparkCharge()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.ChargeY.Play(this.Position, false);
				this.ChargeR.Play(this.Position, false);
				this.ChargeG.Play(this.Position, false);
				this.ChargeB.Play(this.Position, false);
				this.SE_Charge3.Play(false);
			}
			// Facing comes from position, so at the right wall (rate above 0.5) she faces left,
			// back across the room.
			if (this.GetPositionRate().X < 0.5)
			{
				this.EnemyDirection = Common.Direction.Right;
			}
			else
			{
				this.EnemyDirection = Common.Direction.Left;
			}
			if (this.cTimer.TerminalCount())
			{
				this.CurrentState = ActionState.MasterSpark;
				// The beam lasts a 10000 counter.
				this.cTimer = new TimeCounter(10000);
			}
		}

		private void ActionMasterSpark()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.SE_Maspa.Play(false);
				// Rotation 0 aims the effect right and 180 left; it starts 10 units ahead of her
				// in that direction.
				if (this.GetPositionRate().X < 0.5)
				{
					this.EnemyDirection = Common.Direction.Right;
					this.Effect_MasterSpark.SetRotation(0f, 0f, 0f);
					this.Effect_MasterSpark.Play(this.Position + new Vector2D(10f, 0f), false);
				}
				else
				{
					this.Effect_MasterSpark.SetRotation(0f, 0f, 180f);
					this.EnemyDirection = Common.Direction.Left;
					this.Effect_MasterSpark.Play(this.Position + new Vector2D(-10f, 0f), false);
				}
			}
			// Sign mirrors the forward offsets of the hit boxes for a left-facing beam.
			float Sign = 1f;
			if (this.EnemyDirection == Common.Direction.Left)
			{
				Sign = -1f;
			}
			// The damaging area grows as GetCurrentState passes 0.1, 0.15 and 0.2: a 400 by 80 box
			// at her side, then a 2000 by 170 box from 160 ahead, then 2000 by 220 from 400 ahead;
			// each reached box is tested every frame.
			if (this.cTimer.GetCurrentState() > 0.1) {
				this.Maspa(this.EnemyDirection, new Vector2D(0f, 0f), new Vector2D(400f, 80f));
			}
			if (this.cTimer.GetCurrentState() > 0.15) {
				this.Maspa(this.EnemyDirection, new Vector2D(Sign * 160f, 0f), new Vector2D(2000f, 170f));
			}
			if (this.cTimer.GetCurrentState() > 0.2) {
				this.Maspa(this.EnemyDirection, new Vector2D(Sign * 400f, 0f), new Vector2D(2000f, 220f));
			}
			// Between 0.2 and 0.99, every 60 ticks an 11-star ring is fired at the player; at HP 1
			// a 10-star ring in the next colour is added, whose directions fall between those of
			// the first ring.
			if (this.cTimer.GetCurrentState() > 0.2 && 
				this.cTimer.GetCurrentState() < 0.99 && 
				base.Time % 60 == 0) {
				this.SpreadStarBullet(this.Position, this.player.Position, 11, 36f, 3f, (Bullet.BulletColor)(base.Time / 20 % 4));
				if (this.HP == 1) {
					this.SpreadStarBullet(this.Position, this.player.Position, 10, 36f, 3f, (Bullet.BulletColor)((base.Time / 20 + 1) % 4));
				}
			}
			// After the beam she waits 3000 before choosing again.
			if (this.cTimer.TerminalCount()) {
				this.SE_Charge.Play(false);
				this.CurrentState = ActionState.Stand_Wait;
				this.cTimer = new TimeCounter(3000);
			}
		}
		private void Maspa(Common.Direction Dir, Vector2D Offset, Vector2D size) {
			int Sign = 1;
			if (Dir == Common.Direction.Left) {
				Sign = -1;
			}
			// The query looks for objects in the player collision bit; only the actor of the first
			// non-null hit is damaged, so one call hurts at most one object.
			ObjectAttribute Attribute = new ObjectAttribute(this.body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.ALL, Team.ALL, this.body.GetShape().Group);
			// The box centre is shifted half its width in the facing direction, so the box starts
			// at Offset and extends forward: facing right with offset 160 and width 2000, it spans
			// 160 to 2160 from her position.
			CollisionObject[] Colls = base.GetHitRectangleObjects(this.Position + Offset + new Vector2D(Sign * size.X / 2f, 0f), new Vector2D(size.X, size.Y), Attribute, this.body.GetShape(), true);
			CollisionObject[] array = Colls;
			for (int i = 0; i < array.Length; i++) {
				CollisionObject ObjBuf = array[i];
				if (ObjBuf != null) {
					Expand.GetBodyActor2D(ObjBuf).Damage(this);
					break;
				}
			}
		}
		
		private void ActionFireAttack()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.ChargeR.Play(this.Position, false);
				this.SE_Charge3.Play(false);
			}
			if (this.player.Position.X > this.Position.X)
			{
				this.EnemyDirection = Common.Direction.Right;
			}
			else
			{
				this.EnemyDirection = Common.Direction.Left;
			}
			// Once GetCurrentState passes 0.04, a grenade is thrown at the player with the
			// GetVectorToTarget result scaled by 5 whenever Time is a multiple of interval.
			if (this.cTimer.GetCurrentState() > 0.04f && base.Time % this.interval == 0)
			{
				this.SE_Pan.Play(false);
				Vector2D VThrow = Expand.GetVectorToTarget(this.Position, this.player.Position, true);
				MarisaGranade EnemyGranadeT = new MarisaGranade(this.Position, VThrow * 5f, false);
				base.Scene.AddActor(EnemyGranadeT);
			}
			if (this.cTimer.TerminalCount())
			{
				// Volley chain: interval 70 with 7000, then 60 with 6000, then 50 with 5000; at 50
				// the test fails and she moves on to a single kedama throw.
				if (this.interval > 50)
				{
					this.interval -= 10;
					this.CurrentState = ActionState.FireAttack;
					this.cTimer = new TimeCounter(this.interval * 100);
				}
				else
				{
					this.ThrowCount = 1;
					this.CurrentState = ActionState.GranadeReady;
					this.cTimer = new TimeCounter(2000);
				}
			}
		}
		
		private void ActionGranadeReady()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				this.ChargeR.Play(this.Position, false);
				this.SE_Charge2.Play(false);
				// Facing is fixed once at the start, so the throw goes the way the player was when
				// the wind-up began.
				if (this.player.Position.X > this.Position.X)
				{
					this.EnemyDirection = Common.Direction.Right;
				}
				else
				{
					this.EnemyDirection = Common.Direction.Left;
				}
			}
			if (this.cTimer.TerminalCount())
			{
				this.CurrentState = ActionState.GranadeThrow;
				// The throw pose lasts a short 100 counter.
				this.cTimer = new TimeCounter(100);
			}
		}
		
		private void ActionGranadeThrow()
		{
			if (this.cTimer.GetInitFlagStateAndSetFlagFalse())
			{
				// The kedama is spawned once at the start of the throw and launched in the facing
				// chosen by ActionGranadeReady.
				EnemyKedama TKedama = new EnemyKedama(this.Position, true);
				base.Scene.AddActor(TKedama);
				TKedama.ThrowByMarisa(this.Position, this.EnemyDirection);
			}
			if (this.cTimer.TerminalCount())
			{
				// ThrowCount counts down; starting at 1, the first throw ends the sequence, while
				// a larger count would loop through GranadeReady with a 1000 counter.
				this.ThrowCount--;
				if (this.ThrowCount == 0)
				{
					this.CurrentState = ActionState.Stand_Wait;
					this.cTimer = new TimeCounter(3000);
				}
				else
				{
					this.CurrentState = ActionState.GranadeReady;
					this.cTimer = new TimeCounter(1000);
				}
			}
		}
		
		private void FlyingOut()
		{
			if (this.cTimer.InitFlag)
			{
				this.cTimer.InitFlag = false;
				// From the right half she flies left and from the left half right, crossing the
				// room with gravity off.
				if (this.GetPositionRate().X > 0.5f)
				{
					this.EnemyDirection = Common.Direction.Left;
				}
				else
				{
					this.EnemyDirection = Common.Direction.Right;
				}
				this.body.EnableGravityEffect(false);
			}
			if (this.EnemyDirection == Common.Direction.Right)
			{
				this.body.ApplyImpulseForce(new Vector2D(0.2f, 0f));
			}
			else
			{
				this.body.ApplyImpulseForce(new Vector2D(-0.2f, 0f));
			}
			// She moves on only once fully outside the map horizontally (rate below 0 or above 1)
			// and the 3000 counter has expired.
			if ((this.GetPositionRate().X < 0f || this.GetPositionRate().X > 1f) && this.cTimer.TerminalCount())
			{
				this.CurrentState = ActionState.FlyingAttack;
				if (this.HP != 3)
				{
					this.AttackCount = 3;
				}
				else
				{
					this.AttackCount = 7;
				}
				this.cTimer = new TimeCounter(3000);
			}
		}
		
		private void FlyingAttack()
		{
			if (this.cTimer.InitFlag)
			{
				this.cTimer.InitFlag = false;
				this.SE_Charge.Play(false);
				// She starts just outside an edge, so rate above 0.5 means the right side: she
				// faces left and crosses to the other side.
				if (this.GetPositionRate().X > 0.5f)
				{
					this.EnemyDirection = Common.Direction.Left;
				}
				else
				{
					this.EnemyDirection = Common.Direction.Right;
				}
				this.body.EnableGravityEffect(false);
				this.body.SetVelocityZero();
				// Map size in pixels is the tile count times 64; she is placed 64 beyond the edge
				// she is on, so each pass starts offscreen.
				Vector2D MapSize = ((EntityStageScene)base.Scene).GetMapSizeCount() * 64f;
				float BasePosX = 0f;
				if (this.GetPositionRate().X < 0f)
				{
					BasePosX = -64f;
				}
				else
				{
					BasePosX = MapSize.X + 64f;
				}
				// At HP 3 each pass comes at the player's current height; otherwise at a random
				// height of 0.15 to 0.25 of the map height (NextDouble in 0 to 1, times 0.1, plus
				// 0.15).
				if (this.HP == 3)
				{
					this.body.SetPosition(new Vector2D(BasePosX, this.player.Position.Y));
				}
				else
				{
					this.body.SetPosition(new Vector2D(BasePosX, ((float)Common.random.NextDouble() * 0.1f + 0.15f) * MapSize.Y));
				}
			}
			// Each pass lasts one counter, 2000 at HP 3 and 3000 otherwise; the trail stops, and
			// after the last pass she flies back.
			if (this.cTimer.TerminalCount())
			{
				this.BlazingStar.Stop();
				this.AttackCount--;
				if (this.AttackCount <= 0)
				{
					this.CurrentState = ActionState.FlyingBack;
				}
				else
				{
					this.CurrentState = ActionState.FlyingAttack;
				}
				if (this.HP == 3)
				{
					this.cTimer = new TimeCounter(2000);
					return;
				}
				this.cTimer = new TimeCounter(3000);
				return;
			}
			else
			{
				if (this.EnemyDirection == Common.Direction.Right)
				{
					// HP 3 passes push twice as hard (0.2) and add a MotionBlur ghost every frame,
					// drawn one priority below her.
					if (this.HP == 3)
					{
						MotionBlur Zone = new MotionBlur(this.body.GetPosition(), base.Texture, base.Src, 0f, this.DrawingPriority - 1, Color.White, 10);
						base.Scene.AddActor(Zone);
						this.body.ApplyImpulseForce(new Vector2D(0.2f, 0f));
					}
					else
					{
						this.body.ApplyImpulseForce(new Vector2D(0.1f, 0f));
					}
					// Stars fire every 10 ticks, only while she is inside the map horizontally.
					if (base.Time % 10 == 0 && this.GetPositionRate().X > 0f && this.GetPositionRate().X < 1f)
					{
						this.BlazingBullet();
					}
					// Once playing, the trail follows her, rotated 180 when moving right and 0
					// when moving left.
					if (this.BlazingStar.IsPlaying())
					{
						this.BlazingStar.SetRotation(0f, 0f, 180f);
						this.BlazingStar.SetBasePosition(this.Position);
					}
					else
					{
						this.BlazingStar.Play(this.Position, false);
					}
				}
				else
				{
					if (this.HP == 3)
					{
						MotionBlur Zone2 = new MotionBlur(this.body.GetPosition(), base.Texture, base.Src, 0f, this.DrawingPriority - 1, Color.White, 10);
						base.Scene.AddActor(Zone2);
						this.body.ApplyImpulseForce(new Vector2D(-0.2f, 0f));
					}
					else
					{
						this.body.ApplyImpulseForce(new Vector2D(-0.1f, 0f));
					}
					if (base.Time % 10 == 0 && this.GetPositionRate().X > 0f && this.GetPositionRate().X < 1f)
					{
						this.BlazingBullet();
					}
					if (this.BlazingStar.IsPlaying())
					{
						this.BlazingStar.SetRotation(0f, 0f, 0f);
						this.BlazingStar.SetBasePosition(this.Position);
						return;
					}
					this.BlazingStar.Play(this.Position, false);
				}
				return;
			}
		}
		
		private void BlazingBullet()
		{
			if (this.HP == 3)
			{
				// At HP 3 one star is aimed from Position toward a point one velocity step behind
				// the body; the negative speed flips it, and this branch returns before the shoot
				// sound.
				this.SpreadStarBullet(this.Position, this.body.GetPosition() - this.body.GetVelocity(), 1, 0f, -5f, (Bullet.BulletColor)(base.Time / 15 % 4));
				return;
			}
			// Otherwise the ring size alternates between calls: Time / 10 % 2 flips every 10 ticks
			// and calls come every 10 ticks, giving 11 then 10 stars whose directions interleave.
			if (base.Time / 10 % 2 == 0)
			{
				this.SpreadStarBullet(this.Position, this.player.Position, 11, 36f, 3f, (Bullet.BulletColor)(base.Time / 15 % 4));
			}
			else
			{
				this.SpreadStarBullet(this.Position, this.player.Position, 10, 36f, 3f, (Bullet.BulletColor)(base.Time / 15 % 4));
			}
			this.SE_Shoot2.Play(false);
		}
		
		private void FlyingBack() {
			// She is snapped 64 beyond the edge she is on at her current height, then given
			// velocity 7 toward the map centre with gravity off.
			if (this.cTimer.InitFlag) {
				this.cTimer.InitFlag = false;
				if (this.GetPositionRate().X > 0.5f) {
					this.EnemyDirection = Common.Direction.Left;
				}
				else {
					this.EnemyDirection = Common.Direction.Right;
				}
				this.body.EnableGravityEffect(false);
				Vector2D MapSize = ((EntityStageScene)base.Scene).GetMapSizeCount() * 64f;
				float BasePosX = 0f;
				if (this.GetPositionRate().X < 0f) {
					BasePosX = -64f;
				}
				else {
					BasePosX = MapSize.X + 64f;
				}
				this.body.SetPosition(new Vector2D(BasePosX, this.body.GetPosition().Y));
				Vector2D Goal = MapSize / 2f;
				Vector2D V = Goal - this.body.GetPosition();
				V.Normalize();
				this.body.SetVelocity(7f * V);
			}
			// Inside 40 to 60 percent of the width she falls with gravity into Jump for 3500.
			if (this.GetPositionRate().X > 0.4f && this.GetPositionRate().X < 0.6f) {
				this.CurrentState = ActionState.Jump;
				this.body.EnableGravityEffect(true);
				this.cTimer = new TimeCounter(3500);
			}
		}
		
		private void Jump()
		{
			if (this.cTimer.InitFlag)
			{
				// OnFloor is cleared at entry so a landing flag from earlier frames does not
				// count.
				this.OnFloor = false;
				this.cTimer.InitFlag = false;
				this.CheckCollision = true;
			}
			// Once grounded, horizontal speed is zeroed and she faces the player until the counter
			// ends.
			if (this.OnFloor)
			{
				if (this.Position.X > this.player.Position.X)
				{
					this.EnemyDirection = Common.Direction.Left;
				}
				else
				{
					this.EnemyDirection = Common.Direction.Right;
				}
				this.body.SetVelocity(new Vector2D(0f, this.body.GetVelocity().Y));
			}
			if (this.cTimer.TerminalCount())
			{
				this.CurrentState = ActionState.Stand_Wait;
				this.cTimer = new TimeCounter(1000);
			}
		}
		
		private void SpreadStarBullet(Vector2D StartPosition, Vector2D TargetDirection, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletColor BulletColor)
		{
			// The target point becomes a centre angle in degrees; it is negated here and negated
			// again in the other overload, so the middle direction points from StartPosition at
			// the target.
			Vector2D TargetVector = TargetDirection - StartPosition;
			float CenterAngle = -(float)Math.Atan2(TargetVector.Y, TargetVector.X);
			this.SpreadStarBullet(StartPosition, Expand.Rad2Deg(CenterAngle), BulletCount, EachAngle, BulletSpeed, BulletColor);
		}
		
		private void SpreadStarBullet(Vector2D StartPosition, float CenterAngle, int BulletCount, float EachAngle, float BulletSpeed, Bullet.BulletColor BulletColor)
		{
			// Fires BulletCount stars at BulletSpeed, EachAngle degrees apart around CenterAngle,
			// and records each in bulletList; counts below 1 fire nothing.
			if (BulletCount < 1)
			{
				return;
			}
			if (BulletCount % 2 == 1)
			{
				for (int i = 0; i < BulletCount; i++)
				{
					// For odd counts k runs from -n/2 to n/2, so one star flies along the centre:
					// 11 stars at 36 degrees span -180 to +180, where the two end stars share a
					// direction.
					int k = i - BulletCount / 2;
					Vector2D VBullet = default(Vector2D);
					VBullet.X = (float)Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * k);
					VBullet.Y = (float)Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * k);
					VBullet = BulletSpeed * VBullet;
					Bullet EnemyBulletT = new Bullet(StartPosition, VBullet, 1f, true, Bullet.BulletType.Star, BulletColor, true);
					base.Scene.AddActor(EnemyBulletT);
					this.bulletList.Add(EnemyBulletT);
				}
				return;
			}
			// Even counts shift by half the total spread so no star is on the centre: 10 at 36
			// degrees gives an offset of 162, so directions -162 to +162 in 36-degree steps, 18
			// degrees off the 11-star ring.
			float OffsetD = Expand.Deg2Rad(EachAngle * ((BulletCount - 1f) / 2f));
			for (int j = 0; j < BulletCount; j++)
			{
				Vector2D V = default(Vector2D);
				V.X = (float)Math.Cos(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * j - OffsetD);
				V.Y = (float)Math.Sin(-Expand.Deg2Rad(CenterAngle) + Expand.Deg2Rad(EachAngle) * j - OffsetD);
				V = BulletSpeed * V;
				Bullet EnemyBulletT2 = new Bullet(StartPosition, V, 1f, true, Bullet.BulletType.Star, BulletColor, true);
				base.Scene.AddActor(EnemyBulletT2);
				this.bulletList.Add(EnemyBulletT2);
			}
		}
		
		public void ActionDamage()
		{
			// Holds her still under gravity for the 2000 counter set by Damage, then summons the
			// homing circle and lets contact hurt the player again.
			this.body.ApplyConstantForce(default(Vector2D));
			this.body.SetVelocityZero();
			this.body.EnableGravityEffect(true);
			if (this.cTimer.TerminalCount())
			{
				this.CurrentState = ActionState.SummonHoming;
				this.cTimer = new TimeCounter(1000);
				this.IsHitToPlayer = true;
			}
		}
		
		public override void Damage()
		{
			// During the beam hits are blocked with the guard effect and sound, and HP stays
			// unchanged.
			if (this.CurrentState == ActionState.MasterSpark)
			{
				this.SE_Guard.Play(false);
				this.Effect_Guard.Play(this.Position, false);
				return;
			}
			// No hit lands while already Damaged, so the 2000 counter acts as invulnerability.
			if (this.CurrentState  == ActionState.Damaged)
			{
				return;
			}
			// Hits are ignored while she is outside the map horizontally, as between flying
			// passes.
			if (this.GetPositionRate().X > 1f || this.GetPositionRate().X < 0f)
			{
				return;
			}
			this.Effect_Damage.Play(this.Position, false);
			if (this.OnFloor)
			{
				this.body.SetVelocity(new Vector2D(0f, this.body.GetVelocity().Y));
			}
			this.body.EnableGravityEffect(true);
			// All motion is cancelled and collision turned back on, since a hit may interrupt a
			// flying state.
			this.body.ApplyConstantForce(default(Vector2D));
			this.body.SetVelocityZero();
			this.Position = this.body.GetPosition();
			this.CheckCollision = true;
			this.BlazingStar.Stop();
			// Contact damage stays off until ActionDamage finishes.
			this.IsHitToPlayer = false;
			if (this.Position.X > this.player.Position.X)
			{
				this.EnemyDirection = Common.Direction.Left;
			}
			else
			{
				this.EnemyDirection = Common.Direction.Right;
			}
			this.HP--;
			// After dropping to 3 or 1 a heart is spawned, except in time attack mode.
			if (this.HP == 3 || this.HP == 1)
			{
				if (!((EntityStageScene)base.Scene).ParentStageManager.TimeAttackMode)
				{
					Hart HartT = new Hart(this.Position, (EntityStageScene)base.Scene, true);
					base.Scene.AddActor(HartT);
				}
			}
			// HP at or below 0 leads to Dead; otherwise she enters Damaged for 2000.
			if (this.HP <= 0)
			{
				this.CurrentState = ActionState.Dead;
				this.cTimer = new TimeCounter(2000);
				this.SE_Dead.Play(false);
			}
			else
			{
				this.CurrentState = ActionState.Damaged;
				this.cTimer = new TimeCounter(2000);
				this.SE_Damage.Play(false);
			}
			// Every bullet from this boss still alive is vanished; the sound plays once, only if
			// at least one was.
			bool PlayBulletVanish = false;
			foreach (Bullet BulletBuf in this.bulletList)
			{
				if (BulletBuf != null && BulletBuf.IsAlive)
				{
					PlayBulletVanish = true;
					BulletBuf.BeVanished();
				}
			}
			if (PlayBulletVanish)
			{
				this.SE_BulletVanish.Play(false);
			}
		}

		private enum ActionState
		{
			Stand_Wait,
			Jump,
			Attack_Danmaku,
			Attack_Laser,
			FlyingToOut,
			FlyingAttack,
			FlyingBack,
			MasterSparkReady,
			MasterSpark,
			MasterSparkCharge,
			FireAttack,
			SummonHoming,
			GranadeReady,
			GranadeThrow,
			Damaged,
			Dead
		}
		/// <summary>
		/// Indexes into animationsTextures; its value count sets the outer array length in
		/// SetTexture.
		/// </summary>
		private enum animations
		{
			StandLeft,
			StandRight,
			FlyingAttackRight,
			FlyingAttackLeft,
			LaserAttackRight,
			LaserAttackLeft,
			DamagedRight,
			DamagedLeft,
			ThrowReadyLeft,
			ThrowReadyRight,
			ThrowRight,
			ThrowLeft
		}
	}
}
