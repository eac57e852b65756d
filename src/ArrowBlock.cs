/*
 * Defines a 42-unit box that the player can pick up, throw and stand on. Its sprite is rotated to
 * one of four arrow directions. When an explosion actor touches it, it spawns an ExplosionMove
 * travelling that way and deactivates. The constructor only records data; OnStart builds the body
 * and HitAttribute that OnUpdate and CollisionControl use, so it must run before them. Each frame
 * OnUpdate picks a carried, flying or resting branch, then calls CollisionControl, which probes
 * thin rectangles around the body to settle floor, wall and ceiling contact. CatchActor, Throw and
 * Step switch the shared IsTaking, IsFlying, DropTimer and FixRightLeftPosition flags that steer
 * those branches.
 */
using System.Collections.Generic;
using System.Linq;

namespace FENNOVEL
{
	/// <summary>
	/// 矢印箱アクター
	/// </summary>
	class ArrowBlock : BodyActor2D
    {
        #region データ類
		/// <summary>
		/// 投擲の持続時間
		/// </summary>
		int DropTimer;

		/// <summary>
		/// 空中(天井)に浮いているか
		/// </summary>
		bool InAir;

		/// <summary>
		/// Cleared once an explosion sets off the arrow; the next OnUpdate then hides the box,
		/// disables its hit and stops updating it until EnterRoom sets it again.
		/// </summary>
		bool IsActive;
		/// <summary>
		/// Drives both the sprite rotation and the axis of the ExplosionMove spawned in OnUpdate.
		/// </summary>
		Common.ArrowBOXDirection Direction;
		#endregion

        #region 初期化
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="pos">アクター初期座標</param>
		/// <param name="Dir">矢印の向き</param>
		public ArrowBlock(umw.Vector2D pos, Common.ArrowBOXDirection Dir)
		{
			Direction = Dir;
			this.InitPosition = pos;
			this.Position = pos;
			this.actorType = Common.ActorType.BOX;
			this.CanTake = true;
			this.IsFlying = false;
			this.DrawingPriority = (int)Common.DrawingPriority.Object;
			this.ActorName = "ArrowBox";

			// テクスチャ読み込み
			this.Texture = umw.GraphicsManager.CreateTexture("gfx/Objects/Blocks.dds");
			// Rotates the single sprite cell by a quarter turn per step of the direction enum's
			// integer value.
			this.Angle = (int)Direction*90;
			this.Src = Common.CutTexture(1, 0, 42, 42);
			IsActive=true;
		}
		#endregion

		#region OnStart
		public override void OnStart()
		{
            world = ((EntityStageScene)Scene).GetWorld();
            // A 42x42 shape matching the sprite cell, in the RigidObject collision group.
            Collision2D.ObjectRectangle boxShape = world.manager.CreateRectangle(42, 42,
            (ushort)Common.CollisionBits.RigidObject, (ushort)1011);
			
			IsActive=true;
            boxShape.PosX = Position.X;

            boxShape.PosY = Position.Y;
            boxShape.IsHit = true;

            body = new Body(boxShape, world);
            body.SetActor(this);

			// The filter passed to every GetHitRectangleObjects probe in CollisionControl: it
			// keeps this shape's type group, looks for RigidObject shapes and uses 255 for both
			// team and team mask.
			HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, (Collision2D.Team)255, (Collision2D.Team)255, body.GetShape().Group);
        }

		#endregion

		#region ステージに入ったら呼ばれる
		public override void EnterRoom()
		{
			this.IsTaking = false;
			this.IsFlying = false;
            
			// Entering a room puts the box back at its start, still, solid and visible, undoing
			// carrying, throwing, an explosion or leaving the world bounds.
			body.SetPosition(InitPosition);
			body.SetVelocityZero();
			this.Position = InitPosition;

			// Start in floor-only mode, so CollisionControl probes only below the box until
			// something knocks it out of that mode.
			this.FixRightLeftPosition = true;

			IsActive=true;
			
			if(IsActive)
			{
				IsUpdated = true;
			}
            body.EnableGravityEffect(true);
			IsShown=true;
			body.GetShape().IsHit=true;
		}

		public override void ExitRoom()
		{
			// Updates stop here and resume when EnterRoom sets the flag again.
			IsUpdated = false;
		}
		#endregion

		#region 約束事項
		public override void OnUpdate()
		{
			// アクティブではないときは表示更新しない
			if (!IsActive)
			{
				// A box that fires while carried is first taken out of the player's hands, so the
				// player is not left holding a hidden box.
				if (IsTaking == true)
				{
					this.GetPlayer().DropObject();
					this.IsTaking = false;
				}

				IsShown=false;
				body.GetShape().IsHit=false;
				IsUpdated = false;

				return;
			}

			body.GetShape().IsHit=true;
			IsShown=true;

			// 拾われている場合は座標をプレイヤー上に
			if (IsTaking == true)
			{
				// While carried, gravity is off and the body is pinned 64 units above the player
				// each frame, with no collision resolution.
				body.EnableGravityEffect(false);
                umw.Vector2D plyPos = ((EntityStageScene)Scene).player.Position;
				body.SetPosition(plyPos + new umw.Vector2D(0, -64));
			}
			else
			{
				if (DropTimer > 0)
				{
					DropTimer--;
				}

				if (IsFlying == true)
				{
					// A flying box ignores gravity and keeps the velocity Throw or Step gave it
					// until CollisionControl clears IsFlying on contact.
					this.FlyingTimer++;
					body.EnableGravityEffect(false);
				}
				else
				{
					this.FlyingTimer = 0;
					body.EnableGravityEffect(true);
					var velocity = body.GetVelocity();
					// Falling speed is capped at 12 per frame; e.g. a velocity of (3, 15) becomes
					// (3, 12), with the horizontal part untouched.
					if (velocity.Y > 12)
					{
						velocity.Y = 12;
						body.SetVelocity(velocity);
					}
				}
				// Runs after the gravity choice so the OnFloor, InAir and IsFlying values it sets
				// belong to this frame.
				CollisionControl();

				// An upward impulse of half the world's gravity is applied each frame
				// CollisionControl found a wind sensor.
				if (InAir)
				{
					// 滞空
					body.ApplyImpulseForce(new umw.Vector2D(0, -world.GetGravity().Y / 2));
				}
			}
            
            // Outside the world rectangle the box is stopped, hidden and made non-solid, and the
            // explosion check and position sync are skipped. It stays active, so this repeats each
            // frame while it is outside.
            if( body.GetPosition().X < world.Upper.X
				|| body.GetPosition().Y < world.Upper.Y
				|| body.GetPosition().X > world.Lower.X
				|| body.GetPosition().Y > world.Lower.Y
				)
            {
				body.SetVelocityZero();

				IsShown=false;
				body.GetShape().IsHit=false;
				return;
			}

			foreach (var o in CollisionObjectList)
			{
				// Any explosion touching the box sets off the arrow. An ExplosionMove starts at
				// the box's position with a 32-unit step along Direction, e.g. LEFT gives (-32,
				// 0). The box then deactivates, so the next frame hides it.
				if (((Body)o.UserData).GetActor().actorType == Common.ActorType.Explosion)
				{
					umw.Vector2D direction=new umw.Vector2D();
					switch (Direction)
					{
						case Common.ArrowBOXDirection.UP:
							direction = new umw.Vector2D(0, -32);
							break;
						case Common.ArrowBOXDirection.DOWN:
							direction = new umw.Vector2D(0, 32);
							break;
						case Common.ArrowBOXDirection.RIGHT:
							direction = new umw.Vector2D(32, 0);
							break;
						case Common.ArrowBOXDirection.LEFT:
							direction = new umw.Vector2D(-32, 0);
							break;
						// An unlisted direction leaves the step at the zero vector.
						default:
							break;
					}
					var arrow=new ExplosionMove(Position,direction,5);

					Scene.AddActor(arrow);

					IsActive = false;
					return;
				}
			}


			// ボディの位置に合わせる
			if ((Position - body.GetPosition()).Length() > 1)
			{
				Position = body.GetPosition();
			}

			SetPositionToInt();
		}
		#endregion

        #region 拾う前提の衝突判定
		/// <summary>
		/// 衝突判定
		/// </summary>
		public override void CollisionControl()
		{
			// 箱を宣言
			Collision2D.ObjectRectangle boxShape = (Collision2D.ObjectRectangle)body.GetShape();

			// 判定外とするオブジェクト
			HashSet<Collision2D.CollisionObject> ignoreList = new HashSet<Collision2D.CollisionObject>();
			// The box's own shape is excluded from every probe below; the loop adds the shapes of
			// actors that list this box in HitObjects.
			ignoreList.Add(body.GetShape());

			umw.Vector2D pos = body.GetPosition();
			umw.Vector2D newPos;

			// 垂直方向の速度
			float yAdd;

			// 空中判定を初期化
			OnFloor = false;
			OnRoof = false;
			// These flags are rebuilt on each call. OnFloor stays false through the whole contact
			// loop below, so its damage test depends only on IsFlying and vertical speed.
			InAir = false;

			// 衝突しているオブジェクトを検出
			foreach (Collision2D.CollisionObject o in CollisionObjectList)
			{
				// Contacts without a live actor are ignored.
				if (Expand.GetBodyActor2D(o) == null || Expand.GetBodyActor2D(o).IsAlive == false)
				{
					continue;
				}

				if ((o.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
				{
					// A sensor is told the box touched it only while the box moves faster than 1
					// unit per frame and is not riding a moving floor. OnMovingFloor still holds
					// last frame's value here, because it is reset after this loop.
					if (body.GetVelocity().Length() > 1 && OnMovingFloor == false)
					{
						GetBodyActor2DFromCollisionObject(o).SensorTouch(this);
					}

					if ((o.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
					{
						InAir = true;
						continue;
					}

					// Every sensor contact ends here, so sensors are never damaged by the box.
					if ((o.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
					{
						continue;
					}
				}

				// If that actor lists this box among its HitObjects, its shape is left out of this
				// call's probes only.
				if (Expand.GetBodyActor2D(o).HaveIgnoreList == true)
				{
					var port = Expand.GetBodyActor2D(o);

					// 1フレーム分のみ無視するコレ
					foreach (var a in port.HitObjects)
					{
						if (a == this)
						{
							ignoreList.Add(port.GetBody().GetShape());
						}
					}

				}

				// 投擲中かもしくは滞空中の場合はダメージを与える
				if (IsFlying == true || (OnFloor == false && Expand.abs(body.GetVelocity().Y) > 3))
				{
					if (Expand.GetBodyActor2D(o) == GetPlayer())
					{
						continue;
					}
					Expand.GetBodyActor2D(o).Damage(this);
				}
			}

			// Reset after the sensor test above; the floor probes below set it again when the box
			// rides a moving floor.
			OnMovingFloor = false;

			#region Y軸方向の衝突判定
			// 左右方向の位置を固定する場合は，下方向の衝突のみでいい
			if (FixRightLeftPosition == true)
			{
				// In floor-only mode, a 38x4 strip centred 19 below the centre, just inside the
				// box's bottom edge, finds what the box stands on.
				var element = GetHitRectangleObjects(pos + new umw.Vector2D(0, 19), new umw.Vector2D(38, 4), HitAttribute, ignoreList.ToArray());

				newPos = pos;

				if (element.Length > 0)
				{
					bool yJudge = false;
					foreach (var ele in element)
					{
						if (ele == null) { continue; }
						if (Expand.GetBodyActor2D(ele).actorType == Common.ActorType.MoveArea) continue;
						
						// Move areas are not floors, and during the throw grace period neither is
						// the player.
						if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
						{
							continue;
						}

						if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
						{
							var rec = (Collision2D.ObjectRectangle)ele;

							Body objBody = (Body)rec.UserData;
							float objVelocityX = Expand.abs(objBody.GetVelocity().X);
							// Another object sliding sideways is not taken as floor unless it is
							// itself riding a moving floor.
							if (objVelocityX > 0 && objBody.GetActor().OnMovingFloor == false) {continue;}
							
							// yAdd is the gap between the box's bottom and the object's top,
							// negative on overlap; e.g. box at y=100 on a 42-high block at y=140
							// gives 140-100-(21+21) = -2.
							yAdd = rec.PosY - pos.Y - (rec.Height / 2 + boxShape.Height / 2);
							// A gap or overlap beyond 21 (half the box height) means this is not a
							// floor under the box, so floor-only mode is dropped and the next call
							// uses all four probes.
							if (Expand.abs(yAdd) > 21)
							{
								FixRightLeftPosition = false;
								continue;
							}

							// Lifts the box so it overlaps the floor by 1 unit, keeping the floor
							// inside the probe strip; in the example newPos.Y becomes 99. Flush
							// contact (yAdd 0) leaves it in place.
							if (newPos.Y > pos.Y + yAdd)
							{
								newPos.Y = pos.Y + yAdd + 1;
							}
							OnFloor = true;
							IsFlying = false;

							bool IsMovingFloor = ((Body)ele.UserData).GetActor().OnMovingFloor;
							yJudge = true;

							// On a moving floor the box takes the floor's velocity, after a 4x30
							// strip just past its leading side confirms that side is clear; if
							// that side is blocked the box is stopped instead. The break ends the
							// scan after the first moving floor is handled.
							if (IsMovingFloor)
							{
								umw.Vector2D objVelocity = Expand.GetBodyActor2D(ele).GetVelocityForMovingFloor();

								if (objVelocity.X > 0)
								{
									var otherObj = GetHitRectangleObjects(pos + new umw.Vector2D(19, 0), new umw.Vector2D(4, 30), HitAttribute, ignoreList.ToArray());
									if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer()) continue;
									if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
									{
										InAir = true;
										continue;
									}
									if (otherObj.Length == 0)
									{
										OnMovingFloor = true;
										body.SetVelocity(objVelocity);
										break;
									}
									else
									{
										body.SetVelocityZero();																			
										break;
									}
								}

								else if (objVelocity.X < 0)
								{
									var hitRectangleObjects = GetHitRectangleObjects(pos + new umw.Vector2D(-19, 0), new umw.Vector2D(4, 30), HitAttribute, ignoreList.ToArray());
									if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer()) continue;
									if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
									{
										InAir = true;
										continue;
									}
									if (hitRectangleObjects.Length == 0)
									{
										OnMovingFloor = true;
										body.SetVelocity(objVelocity);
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
									// A floor with no horizontal speed is followed by shifting
									// newPos by its velocity as well as adopting that velocity.
									OnMovingFloor = true;
									newPos += objVelocity;
									body.SetVelocity(objVelocity);
									break;
								}
							}
						// Reached only for a floor that is not moving, which stops the box.
						body.SetVelocityZero();
						}
						
					} // foreach (o in element)

					// The position is written only when some floor was accepted.
					if (yJudge == true)
					{
						body.SetPosition(newPos);
					}
				} // if (element.Length > 0)

				// Floor-only mode never runs the side and ceiling probes.
				return;
			}
			#endregion
			#region 左右方向の衝突判定
			bool xJudge = false;
			bool yJudgeTemp = false;

			float DownWidth = 15;
			float UpWidth = 15;
			
			float RightHeight = 15;
			float LeftHeight = 15;


			// When flying with horizontal speed, the side strips grow to the full 42 height; when
			// flying without it, the top and bottom strips widen to 40.
			if(IsFlying)
			{
				if(body.GetVelocity().X > 0 || body.GetVelocity().X  < 0)
				{
					RightHeight = 42;
					LeftHeight = 42;
				}
				else
				{
					DownWidth = 40;
					UpWidth = 40;
				}
			}	

			// The side strips are 8 wide and centred 18 from the centre; the floor and ceiling
			// strips are 2 high and centred 20 out.
			var eleR = GetHitRectangleObjects(pos + new umw.Vector2D(18, 0), new umw.Vector2D(8, RightHeight), HitAttribute, ignoreList.ToArray());
			var eleL = GetHitRectangleObjects(pos + new umw.Vector2D(-18, 0), new umw.Vector2D(8, LeftHeight), HitAttribute, ignoreList.ToArray());
			var eleD = GetHitRectangleObjects(pos + new umw.Vector2D(0, 20), new umw.Vector2D(DownWidth, 2), HitAttribute, ignoreList.ToArray());
			var eleU = GetHitRectangleObjects(pos + new umw.Vector2D(0, -20), new umw.Vector2D(UpWidth, 2), HitAttribute, ignoreList.ToArray());
			
			newPos = pos;
			
			// Horizontal contact is resolved only when exactly one side touches; with both sides
			// touching, the box is not moved sideways.
			if (eleR.Length > 0 && (eleL.Length == 0))
			{
				foreach (var ele in eleR)
				{
					if (ele == null) { continue; }
						
					if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
					{
						continue;
					}

					if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
					{
						InAir = true;
						continue;
					}

					if ((ele.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
					{
						continue;
					}

					if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
					{
						var rec = (Collision2D.ObjectRectangle)ele;

						// xAdd is the gap from the box's right edge to the wall's left edge, and
						// zero becomes -1 so flush contact still counts. At x=100 against a
						// 42-wide wall at x=142, xAdd=-1 and newPos.X stays 100, but xJudge stops
						// the box. A wall at x=140 gives xAdd=-2 and moves the box to 99.
						float xAdd = rec.PosX - pos.X - (rec.Width / 2 + boxShape.Width / 2);

						if (xAdd == 0)
						{
							xAdd = -1;
						}

						// Touching a moving-floor rider sideways stops the box and ends its flight
						// without moving it.
						bool IsMovingFloor = ((Body)ele.UserData).GetActor().OnMovingFloor;
						if(IsMovingFloor)
						{
							xJudge=true;
							IsFlying=false;
							FixRightLeftPosition = true;
							body.SetVelocityZero();
						}

						if (!OnFloor && !IsMovingFloor)
						{
							if (newPos.X > pos.X + xAdd)
							{
								newPos.X = pos.X + xAdd+1;
								xJudge = true;
							}
							IsFlying = false;	
						}
						// Any rectangle contact on this side puts the box back into floor-only
						// mode for the next call.
						FixRightLeftPosition = true;
					}
				}
				if (xJudge == true)
				{
					pos.X = newPos.X;
					body.SetPosition(pos);
					body.SetVelocityZero();
				}
			}
			else if(eleR.Length == 0 && eleL.Length > 0)
			{
				foreach (var ele in eleL)
				{
					if (ele == null) { continue; }

					if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
					{
						continue;
					}

					if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
					{
						InAir = true;
						continue;
					}

					if ((ele.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
					{
						continue;
					}

					if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
					{
						var rec = (Collision2D.ObjectRectangle)ele;

						// Mirror of the right side: at x=100 against a 42-wide wall at x=60, xAdd
						// = 100-60-42 = -2, and newPos.X becomes 101.
						float xAdd = pos.X - rec.PosX - (rec.Width / 2 + boxShape.Width / 2);

						if (xAdd == 0)
						{
							xAdd = -1;
						}

						bool IsMovingFloor = ((Body)ele.UserData).GetActor().OnMovingFloor;
						if(IsMovingFloor)
						{
							xJudge=true;
							IsFlying=false;
							FixRightLeftPosition = true;
							body.SetVelocityZero();
						}

						if (!OnFloor && !IsMovingFloor)
						{
							if (newPos.X < pos.X - xAdd)
							{
								newPos.X = pos.X - xAdd - 1;
								xJudge = true;
							}
						}
						IsFlying = false;
						FixRightLeftPosition = true;
					}
				}
				if (xJudge == true)
				{
					pos.X = newPos.X;
					body.SetPosition(pos);
					body.SetVelocityZero();
				}
			}

            // Top and bottom are checked only while still flying, so a rectangle hit on either
            // side above, which clears IsFlying, skips them.
            if (IsFlying)
            {
                var pos2 = pos;
                var newPos2 = pos;

                // Landing uses the same gap and 1-unit overlap rule as floor-only mode. It ends
                // flight and switches to floor-only mode, and on a moving floor it shifts the box
                // by the floor's velocity.
                if (eleU.Length == 0 && eleD.Length > 0)
                {
                    foreach (var ele in eleD)
                    {
                        if (ele == null){ continue; }

						if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
						{
							continue;
						}

						if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
						{
							InAir = true;
							continue;
						}

						if ((ele.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
						{
							continue;
						}

                        if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            var rec = (Collision2D.ObjectRectangle)ele;
							
                            yAdd = rec.PosY - pos.Y - (rec.Height / 2 + boxShape.Height / 2);

                            if (newPos2.Y > pos.Y + yAdd)
                            {
                                newPos2.Y = pos.Y + yAdd + 1;
                                yJudgeTemp = true;
                            }
							OnFloor=true;

							bool IsMovingFloor = ((Body)ele.UserData).GetActor().OnMovingFloor;
							IsFlying=false;
							FixRightLeftPosition = true;

							if(IsMovingFloor)
							{
                                OnMovingFloor = true;
                                newPos2 += Expand.GetBodyActor2D(ele).GetVelocityForMovingFloor();
								break;
							}
                        }
                    }
                    if (yJudgeTemp == true)
                    {
                        pos2.Y = newPos2.Y;
                        body.SetPosition(pos2);
                        body.SetVelocityZero();
                    }
                }
                else if (eleD.Length == 0 && eleU.Length > 0)
                {
                    // Ceiling only: yAdd is the gap from the ceiling's bottom to the box's top.
                    // The box is pushed down to pos.Y - yAdd - 1, and its velocity is zeroed on
                    // each contact.
                    foreach (var ele in eleU)
                    {
                        if (ele == null) { continue; }

						if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
						{
							InAir = true;
							continue;
						}

						if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
						{
							continue;
						}

						if ((ele.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
						{
							continue;
						}

                        if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
                        {
                            var rec = (Collision2D.ObjectRectangle)ele;
							IsFlying=false;
							FixRightLeftPosition = true;

                            yAdd = pos.Y - rec.PosY - (rec.Height / 2 + boxShape.Height / 2);
                            if (newPos2.Y < pos.Y - yAdd)
                            {
                                newPos2.Y = pos.Y - yAdd - 1;
                                yJudgeTemp = true;
                            }

							body.SetVelocityZero();
                        }
                    }
                    if (yJudgeTemp == true)
                    {
                        pos2.Y = newPos2.Y;
                        body.SetPosition(pos2);
                    }
                }

				else if(eleU.Length > 0 && eleD.Length > 0)
				{
					foreach (var ele in eleD)
					{
						if (ele == null) { continue; }

						if(DropTimer > 0 && Expand.GetBodyActor2D(ele) == GetPlayer())
						{
							continue;
						}

						if ((ele.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
						{
							InAir = true;
							continue;
						}

						if ((ele.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
						{
							continue;
						}

						if (ele.GetType() == typeof(Collision2D.ObjectRectangle))
						{
							var rec = (Collision2D.ObjectRectangle)ele;
							yAdd = rec.PosY - pos.Y - (rec.Height / 2 + boxShape.Height / 2);

							if (newPos2.Y > pos.Y + yAdd)
							{
								newPos2.Y = pos.Y + yAdd;
								yJudgeTemp = true;
							}
							OnFloor=true;
							IsFlying=false;
						}
						FixRightLeftPosition = true;
					}
					if (yJudgeTemp == true)
					{
						pos2.Y = newPos2.Y;
						body.SetPosition(pos2);
						body.SetVelocityZero();
					}
				}
            }

			#endregion

		}
		#endregion

        #region 追加メソッド
        /// <summary>
        /// CollisionObjectから疑似継承BodyActor2Dを返す
        /// </summary>
        /// <param name="CO"></param>
        /// <returns></returns>
		public BodyActor2D GetBodyActor2DFromCollisionObject(Collision2D.CollisionObject CO)
		{
			// The cast throws unless UserData holds a Body.
			return ((Body)CO.UserData).GetActor();
		}

		/// <summary>
		/// 獲得時の動作
		/// </summary>
		/// <returns></returns>
		public override BodyActor2D CatchActor()
		{
			// Only raises the flag; OnUpdate then pins the box above the player each frame.
			this.IsTaking = true;

			return this;
		}

		/// <summary>
		/// 投擲時の動作
		/// </summary>
		/// <returns></returns>
		public override bool Throw()
		{
			//投擲持続時間セット
			this.DropTimer = 20;

			// For the next 20 frames the player is skipped by the probes. The box flies in full
			// mode from 10 units above the player at 7 units per frame toward the facing side;
			// with any other facing, only the flags change.
			this.IsFlying = true;
			this.IsTaking = false;
			this.FixRightLeftPosition = false;

			// プレイヤーの向きで速度の符合を変える
			if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
			{
				this.body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, -10));
				this.body.SetVelocity(new umw.Vector2D(7, 0));
			}
			if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
			{
				this.body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, -10));
				this.body.SetVelocity(new umw.Vector2D(-7, 0));
			}

			return true;
		}

		/// <summary>
		/// 踏みつけ時の動作
		/// </summary>
		/// <returns></returns>
		public override bool Step()
		{
			//投擲持続時間セット
			this.DropTimer = 20;

			this.IsFlying = true;
			this.IsTaking = false;

            // Unlike Throw, floor-only mode is kept, so the box moves straight down at 7 units per
            // frame from the player's position and only its floor probe runs.
            FixRightLeftPosition = true;

			GetPlayer().SetPlayerCanFloating();
			this.body.SetPosition(GetPlayer().Position);
			this.body.SetVelocity(new umw.Vector2D(0, 7));
			return true;
		}
        #endregion

		/// <summary>
		/// 重いもの確認用
		/// </summary>
		/// <returns></returns>
		public override bool IsHeavy()
		{
			return true;
		}

        #region リストに加えるもの
		/// <summary>
		/// Collects the actors resting on the box. A 30x4 strip centred 19 above the centre, near
		/// the top edge, finds rigid objects other than this shape, and the set drops duplicates.
		/// It uses the actor Position, which can trail the body by up to 1 unit.
		/// </summary>
		protected override HashSet<BodyActor2D> GetObjectOnThisActor()
		{
			HashSet<BodyActor2D> set = new HashSet<BodyActor2D>();

			var attr = new Collision2D.ObjectAttribute();
			attr.Team = (Collision2D.Team)255;
			attr.TeamMask = (Collision2D.Team)255;
			attr.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
			attr.TypeMask = 19;

            Collision2D.CollisionObject[] o = GetHitRectangleObjects(this.Position + new umw.Vector2D(0,  -19), new umw.Vector2D(30, 4), attr, body.GetShape());
			
			foreach (var p in o)
			{
				set.Add(Expand.GetBodyActor2D(p));
			}
			return set;
		}
		#endregion
	}
}
