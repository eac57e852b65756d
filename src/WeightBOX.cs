/*
 * Pushable heavy box with a physics body, in a small or a big variant that differ in texture,
 * collision size, probe rectangles and push speed. OnStart creates a rectangle body in the stage
 * world, and EnterRoom puts it back at its start position with gravity on. On each update it is
 * either carried above the player, or it runs gravity and speed limits and then CollisionControl;
 * it is hidden and stops hitting once the body leaves the world bounds. CollisionControl reads
 * contacts to set the floor and wind state, damage what the box flies or falls into, snap it onto
 * floors, let it ride moving floors and slide it away from a player pushing on one side.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;

namespace FENNOVEL
 {
	class WeightBOX : BodyActor2D
	{
		/// <summary>
		/// Counts down by one per update while the box is not carried; while it is positive, the
		/// moving-floor branches skip a player floor.
		/// </summary>
		int DropTimer;
		/// <summary>
		/// Recomputed by each CollisionControl call when the box touches wind; OnUpdate then adds
		/// an upward impulse.
		/// </summary>
		bool InAir;

		protected Point2D BOXSize;
		/// <summary>
		/// Probe rectangles relative to Position: Down finds floors, while Right and Left find
		/// walls or a pushing player at the sides.
		/// </summary>
		protected Vector2D DownOffset;
		protected Vector2D DownSize;
		protected Vector2D RightOffset;
		protected Vector2D RightSize;
		protected Vector2D LeftOffset;
		protected Vector2D LeftSize;

		/// <summary>
		/// Horizontal step and velocity given to the box when the player pushes it from one side.
		/// </summary>
		protected float PushSpeed;
		/// <summary>
		/// Chooses the width and offset of the on-top probe in GetObjectOnThisActor.
		/// </summary>
		bool IsBig;

		public WeightBOX( Vector2D pos, bool IsBigSize)
		{
			this.IsBig = IsBigSize;
			this.InitPosition = pos;
			this.Position = pos;
			this.actorType = Common.ActorType.BOX;
			this.CanTake = false;
			this.IsFlying = false;
			this.DrawingPriority = (int)Common.DrawingPriority.Object;
			// Side probes sit just inside the box edges: ±19 for the 42-wide box and ±28 for the
			// 62-wide box, each 4 wide.
			if( IsBigSize == false )
			{
				this.ActorName = "WeightBox_mini";
				this.Texture = GraphicsManager.CreateTexture("gfx/Objects/Weight.dds");

				this.BOXSize = new Point2D(42, 42);
				this.DownOffset = new Vector2D(0, 16);
				this.DownSize = new Vector2D(40, 10);
				this.RightOffset = new Vector2D(19, 0);
				this.RightSize = new Vector2D(4, 30);
				this.LeftOffset = new Vector2D(-19, 0);
				this.LeftSize = new Vector2D(4, 30);
				this.PushSpeed = 1.1f;
			}

			else
			{
				this.ActorName = "WeightBox_big";
				this.Texture = GraphicsManager.CreateTexture("gfx/Objects/WeightBig.dds");

				this.BOXSize = new Point2D(62, 64);
				this.DownOffset = new Vector2D(0, 27);
				this.DownSize = new Vector2D(54, 10);
				this.RightOffset = new Vector2D(28, 0);
				this.RightSize = new Vector2D(4, 45);
				this.LeftOffset = new Vector2D(-28, 0);
				this.LeftSize = new Vector2D(4, 45);
				this.PushSpeed = 1.0001f;
			}
		}
		/// <summary>
		/// Needs the scene to be an EntityStageScene; it builds a RigidObject rectangle of BOXSize
		/// at the current position and links body and actor to each other.
		/// </summary>
		public override void OnStart()
		{
			world = (base.Scene as EntityStageScene).GetWorld();
			ObjectRectangle shape = world.manager.CreateRectangle(this.BOXSize.X, this.BOXSize.Y, (ushort)Common.CollisionBits.RigidObject, (ushort)(3 + 16 + 64 + 128 + 256 + 512));
			shape.PosX = this.Position.X;
			shape.PosY = this.Position.Y;
			shape.IsHit = true;
            this.body = new Body(shape, world);

			body.SetActor(this);
			// HitAttribute keeps the shape's type group and group, uses type mask 17 and team 0,
			// and is the filter for the three probes in CollisionControl.
			HitAttribute = new ObjectAttribute( body.GetShape().GetAttribute().TypeGroup, (ushort)17, Team.Team0, Team.Team0, body.GetShape().Group);
			return;
		}
		/// <summary>
		/// Restores the start state: it drops any carry, moves body and actor to InitPosition with
		/// zero velocity, clears stale contacts, and turns gravity, display and hits back on, which
		/// undoes the out-of-bounds hiding in OnUpdate.
		/// </summary>
		public override void EnterRoom()
		{
			this.IsTaking = false;
			this.body.SetPosition(this.InitPosition);
			this.body.SetVelocityZero();
			this.Position = this.InitPosition;
			this.FixRightLeftPosition = true;

			this.CollisionObjectList = new CollisionObject[0];
			this.body.EnableGravityEffect(true);
			this.IsShown = true;
			this.body.GetShape().IsHit = true;
			return;
		}
		public override void ExitRoom() { return; }

		public override void OnUpdate()
		{

			// While carried, gravity is off and the body is set 64 units above the player on each
			// update, and collision handling is skipped.
			if (this.IsTaking == true)
			{
				this.body.EnableGravityEffect(false);
				Vector2D PlayerPos = ((EntityStageScene)base.Scene).player.Position;
				this.body.SetPosition(PlayerPos + new Vector2D(0,-64));
			}
			else
			{
				if (DropTimer > 0)
				{
					DropTimer--;
				}
				// 空中なら重力のない動きに
				if (this.IsFlying == true)
				{
					this.body.EnableGravityEffect(false);
				}
				else // 空中でなければ基本その場にとどまる
				{
					this.body.EnableGravityEffect(true);
					if (this.OnFloor == false) // ただし地面にいなかったら横移動しない
					{
						Vector2D Vel = body.GetVelocity();
						Vel.X = 0;
						this.body.SetVelocity(Vel);
					}
					Vector2D v = this.body.GetVelocity();
					if (v.Y > 12) // すごい速さで落っこちてきたら横　下方向移動しない
					{
						v.Y = 12;
						this.body.SetVelocity(v);
					}
				}
				// CollisionControl must run before the InAir check, because it clears and then
				// sets InAir anew on each call.
				this.CollisionControl();
				if (InAir)
				{
					// Pushes up with half the magnitude of the world gravity's Y on each update
					// while in wind.
					this.body.ApplyImpulseForce(new Vector2D(0, 0 - this.world.GetGravity().Y / 2));
				}
			}

			// Outside the world's Upper–Lower box the body is stopped, hidden and made
			// non-hitting; only EnterRoom brings it back.
			if( body.GetPosition().X < this.world.Upper.X || body.GetPosition().Y < this.world.Upper.Y 
				|| body.GetPosition().X > this.world.Lower.X || body.GetPosition().Y > this.world.Lower.Y)
			{
				this.body.SetVelocityZero();
				this.IsShown = false;
				this.body.GetShape().IsHit = false;
			} 
			else
			{
				// The actor copies the body position only when the two are more than 1 unit apart,
				// and then snaps to whole coordinates.
				if ((this.Position - this.body.GetPosition()).Length() > 1.0f)
				{
					this.Position = this.body.GetPosition();
				}
				this.SetPositionToInt();
			}
			return;
	    }
		
		public override void CollisionControl()
		{
            
			ObjectRectangle shape = (ObjectRectangle)this.body.GetShape();
			this.OnFloor = false;
			this.OnRoof = false;
			this.InAir = false;
			// Probes skip this box's own shape and the shape of any actor whose HitObjects list
			// holds this box.
			HashSet<CollisionObject> IgnoreObjectSet = new HashSet<CollisionObject>();
			IgnoreObjectSet.Add(this.body.GetShape());
			// All three probes use the position captured here, so the moves made later in this
			// call do not shift them.
			var currentpos = this.Position;

			foreach (var col in this.CollisionObjectList)
			{
				if (col != null && col.GetBodyActor2D().IsAlive == true)
				{
					// A sensor contact is touched only while the box moves faster than 1 and is
					// not riding a moving floor; sensors never reach the ignore or damage steps,
					// and wind sensors also set InAir.
					if ((col.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
					{
						if (body.GetVelocity().Length() > 1 && OnMovingFloor == false)
						{
							GetBodyActor2DFromCollisionObject(col).SensorTouch(this);
						}
						if ((col.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
						{
							InAir = true;
							continue;
						}
						if ((col.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
						{
							continue;
						}
					}
					if (col.GetBodyActor2D().HaveIgnoreList == true)
					{
						foreach (var ao in col.GetBodyActor2D().HitObjects)
						{
							if (ao == this)
							{
								IgnoreObjectSet.Add(col.GetBodyActor2D().GetBody().GetShape());
							}
						}
					}
					// OnFloor was cleared at the top and is not set until the probes run, so here
					// any vertical speed above 3 counts, as does flying.
					if (this.IsFlying == true || ((this.OnFloor == false) && this.body.GetVelocity().Y.abs() > 3))
					{
						//hitした対象にダメージを与える
						if (col.GetBodyActor2D() != this.GetPlayer())
						{
							col.GetBodyActor2D().Damage(this);
						}
					}
				}
			}

            // Cleared before probing; only the riding and pushing branches below set it again.
            OnMovingFloor = false;
			var HitObjectsDown = this.GetHitRectangleObjects(currentpos + this.DownOffset, this.DownSize, this.HitAttribute, IgnoreObjectSet.ToArray(), true);
			var HitObjectsRight = this.GetHitRectangleObjects(currentpos + this.RightOffset, this.RightSize, this.HitAttribute, IgnoreObjectSet.ToArray(), true);
			var HitObjectsLeft = this.GetHitRectangleObjects(currentpos + this.LeftOffset, this.LeftSize, this.HitAttribute, IgnoreObjectSet.ToArray(), true);

            var pos = currentpos;

			if (HitObjectsDown.Length > 0)
			{
				bool f = false;
				foreach (var obj in HitObjectsDown)
				{
					// MoveArea actors never act as floors, and the next check lets only non-player
					// rectangles count.
					if (obj != null && obj.GetBodyActor2D().actorType != Common.ActorType.MoveArea)
					{
						if (DropTimer <= 0 || obj.GetBodyActor2D() != this.GetPlayer())
						{
							if (obj.GetBodyActor2D() != this.GetPlayer() && obj.GetType() == typeof(ObjectRectangle))
							{
								var rect = (ObjectRectangle)obj;
								var r = ((Body)rect.UserData);
								var speedX = r.GetVelocity().X.abs();
								// The floor must be still horizontally, or be riding a moving
								// floor itself.
								if (speedX <= 0 || r.GetActor().OnMovingFloor == true)
								{
									// floorpos is the gap between the floor's top and the box's
									// bottom: a 42-tall box over a 20-tall floor centred 31 below
									// gives 31 − (10 + 21) = 0.
									var floorpos = rect.PosY - currentpos.Y - (rect.Height / 2.0f + shape.Height / 2.0f);
									// A gap of more than 21 in either direction does not count as
									// standing and turns FixRightLeftPosition off.
									if (floorpos.abs() > 21)
									{
										this.FixRightLeftPosition = false;
									}
									else
									{
										// Only a box sitting below its resting height is moved,
										// and it goes to one unit past that height.
										if (pos.Y > currentpos.Y + floorpos)
										{
											pos.Y = currentpos.Y + floorpos + 1.0f;
										}
										this.OnFloor = true;
										IsFlying = false;

										var isMovingFloor = ((Body)obj.UserData).GetActor().OnMovingFloor;
										// f marks that pos must be written back to the body after
										// the loop.
										f = true;
										if (isMovingFloor == true)
										{
											// The box takes the floor's velocity and moves by it,
											// unless the side probe in the direction of motion
											// hits something, in which case it stops; handling a
											// moving floor ends the loop.
											var velocitydc = obj.GetBodyActor2D().GetVelocityForMovingFloor();
											//床が動いていたら
											if (velocitydc.X > 0)
											{
												//床が右に動いてたら
												HitObjectsRight = this.GetHitRectangleObjects(currentpos + this.RightOffset, this.RightSize, this.HitAttribute, IgnoreObjectSet.ToArray(), true);
												if ((this.DropTimer > 0 && obj.GetBodyActor2D() == this.GetPlayer()))
												{
													continue;
												}
												// A moving floor that has the Wind bit sets InAir
												// and is skipped instead of carrying the box.
												if ((obj.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
												{
													InAir = true;
													continue;
												}
												if (HitObjectsRight.Length == 0) //右に壁がなかったら
												{
													OnMovingFloor = true;
													pos = pos + velocitydc;
													this.body.SetVelocity(velocitydc);
													break;
												}
												else
												{
													this.body.SetVelocityZero();
													break;
												}
											}
											else if (velocitydc.X < 0) //床が左に動いていたら
											{
												HitObjectsLeft = this.GetHitRectangleObjects(currentpos + this.LeftOffset, this.LeftSize, this.HitAttribute, IgnoreObjectSet.ToArray(), true);
												if ((this.DropTimer > 0 && obj.GetBodyActor2D() == this.GetPlayer()))
												{
													continue;
												}

												if ((obj.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
												{
													InAir = true;
													continue;
												}
												if (HitObjectsLeft.Length == 0)
												{
													OnMovingFloor = true;
													pos += velocitydc;
													this.body.SetVelocity(velocitydc);
													break;
												}
												else
												{
													body.SetVelocityZero();
													break;
												}
											}
											else
											{
												// いつものように置く
												OnMovingFloor = true;
												pos += velocitydc;
												this.body.SetVelocity(velocitydc);
												break;
											}
										}
										else
										{ // 床が動いてなかったら
											// On a still floor the velocity is cleared so the box
											// rests.
											body.SetVelocityZero();
										}
									}
								}
							}
						}
					}
				}
				if (f)
				{
					this.body.SetPosition(pos);
				}
			}
			// A push needs exactly one side touched by the player while the box is on a floor: a
			// player on the right moves it left by PushSpeed, both as a step and as velocity, and
			// the reverse for the left. If both sides are touched there is no push.
			if (HitObjectsRight.Length > 0 && HitObjectsLeft.Length == 0)
			{
				foreach (var p in HitObjectsRight)
				{
					if (this.GetBodyActor2DFromCollisionObject(p) == this.GetPlayer() && this.OnFloor == true)
					{
						this.body.SetPosition(this.body.GetPosition() + new Vector2D(-PushSpeed, 0.0f));
						this.body.SetVelocity(new Vector2D(-PushSpeed, 0.0f));
						// Setting OnMovingFloor here also suppresses sensor touches in the next
						// CollisionControl call, because that check runs before the flag is
						// cleared.
						OnMovingFloor = true;
						return;
					}
				}
			}
			else if (HitObjectsLeft.Length > 0 && HitObjectsRight.Length == 0)
			{
				foreach (var p in HitObjectsLeft)
				{
					if (this.GetBodyActor2DFromCollisionObject(p) == this.GetPlayer() && this.OnFloor == true)
					{
						body.SetPosition(body.GetPosition() + new Vector2D(PushSpeed, 0.0f));
						body.SetVelocity(new Vector2D(PushSpeed, 0.0f));
						OnMovingFloor = true;
						return;
					}
				}
			}
			return;
		}

		/// <summary>
		/// Gets the actor through the Body stored in the object's UserData.
		/// </summary>
		public BodyActor2D GetBodyActor2DFromCollisionObject(CollisionObject CO)
		{
			return ((Body)CO.UserData).GetActor();
		}

		/// <summary>
		/// Collects actors resting on top using a 4-tall probe just above the box: 60 wide at −30
		/// for the big box and 38 wide at −19 for the small one. It checks rigid objects of team 0
		/// and skips the box's own shape; the set removes duplicates.
		/// </summary>
		protected override HashSet<BodyActor2D> GetObjectOnThisActor()
		{
			HashSet<BodyActor2D> Objectset = new HashSet<BodyActor2D>();
			ObjectAttribute attribute = default(ObjectAttribute);
			attribute.Team = Team.Team0;
			attribute.TeamMask = Team.Team0;
			attribute.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
			attribute.TypeMask = 19;

			CollisionObject[] HitObjects;
			if (IsBig == true)
			{
				HitObjects = this.GetHitRectangleObjects(this.Position + new Vector2D(0, -30), new Vector2D(60, 4), attribute, this.body.GetShape(), true);
			}
			else
			{
				HitObjects = this.GetHitRectangleObjects(this.Position + new Vector2D(0, -19), new Vector2D(38, 4), attribute, this.body.GetShape(), true);
			}
			if (HitObjects != null)
			{
				foreach (var a in HitObjects)
				{
					Objectset.Add(a.GetBodyActor2D());
				}
			}

			return Objectset;
		}

		/// <summary>
		/// Reports the box as heavy in both variants.
		/// </summary>
		public override bool IsHeavy()
		{
			return true;
		}
	}
}
