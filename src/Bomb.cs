/*
 * A bomb enemy that the player can carry, throw or step on, counting down from a given number and
 * exploding when the count drops below zero or when a hit sets its vanish flag. Each OnUpdate
 * first runs the sensor and enemy hit checks. It then either pins the bomb above the player while
 * held, or applies gravity and CollisionControl, before syncing Position from the physics body and
 * ticking the countdown. CollisionControl has two modes chosen by FixRightLeftPosition: a
 * floor-only probe, and a four-sided probe that Throw switches to, and each mode can switch back
 * to the other. CatchActor, Throw and Step set the IsTaking, IsFlying, DropTimer and
 * FixRightLeftPosition state that later updates read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENNOVEL
{
    class Bomb:BodyActor2D
    {
        /// <summary>
        /// Counts down once per update while the bomb is not held. While it is above zero, every
        /// CollisionControl probe skips the player as floor, wall or ceiling. Throw and Step set it
        /// to 20.
        /// </summary>
        private int DropTimer;
        /// <summary>
        /// Rebuilt on each CollisionControl call: it is set when a wind-tagged object is met, and
        /// OnUpdate then applies an upward impulse for that update only.
        /// </summary>
        private bool InAir;

        /// <summary>
        /// Shown in the label above the bomb. It drops by one each update where Time is a multiple
        /// of 25, and the bomb explodes once it goes below zero.
        /// </summary>
        private int Count;

        /// <summary>
        /// Added to the scene in OnStart. Every path that removes the bomb also vanishes this label
        /// so it does not stay behind.
        /// </summary>
        private umw.Actor2DText cntString;
        /// <summary>
        /// Set by hits, switches, Damage and Explosion. OnUpdate reads it after CollisionControl in
        /// the same update, so a flag set during collision explodes the bomb in that update.
        /// </summary>
        private bool vanishFlag;
        private umw.StaticSound SE;

        /// <summary>
        /// Built once at the starting position. Its Position is moved to the bomb's current
        /// position just before it is added to the scene.
        /// </summary>
        private ExplosionBig exp;

        /// <summary>
        /// While positive, it is decremented instead of running the two hit checks.
        /// </summary>
        private int IgnoreTimer;

        /// <summary>
        /// Only sets up drawing, sound and the explosion actor; the physics body and count label
        /// need the scene and world, so OnStart creates them. cnt becomes the starting Count.
        /// </summary>
        public Bomb(umw.Vector2D pos,int cnt)
        {
            Count = cnt;

            InitPosition = pos;
            Position = InitPosition;

            actorType = Common.ActorType.Enemy;
            CanTake = true;
            IsFlying = false;
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            ActorName = "Bomb";

            Texture = umw.GraphicsManager.CreateTexture("gfx/enemy/ShanghaiDoll/bomb32.dds");

            // This 42 by 42 source rectangle is replaced on every update by a 32 by 32 animation
            // frame.
            Src = new umw.RectF(0, 0, 42, 42);

            exp = new ExplosionBig(Position);

            SE = umw.SoundManager.CreateStaticSound("se/enemy/bomb/countdown.wav", 50, Option.MaxSEVolume*0.4f, false);

        }

        public override void OnStart()
        {
            world = GetScene().GetWorld();
            // The 32 by 32 body matches the probe size used by both hit checks, and its Width and
            // Height feed the gap maths in CollisionControl through MyCollision.
            Collision2D.ObjectRectangle objectrectangle = world.manager.CreateRectangle(32, 32, (ushort)Common.CollisionBits.Enemy, 240);
            objectrectangle.PosX = Position.X;
            objectrectangle.PosY = Position.Y;
            objectrectangle.IsHit = true;
            body = new Body(objectrectangle,world);
            body.SetActor(this);
            // Every CollisionControl probe uses this attribute, built from the body's own type
            // group and group.
            HitAttribute = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, 82, Collision2D.Team.NULL, Collision2D.Team.NULL, body.GetShape().Group);

            IsTaking = false;
            body.SetVelocityZero();
            Position = InitPosition;

            // A new bomb starts in the floor-only collision mode.
            FixRightLeftPosition = true;

            // While this list stays empty, the loop at the top of CollisionControl does nothing.
            CollisionObjectList = new Collision2D.CollisionObject[] { };


            cntString = new umw.Actor2DText();
            cntString.Font = Common.UzuraFont_mini;
            cntString.Text = String.Format("{0}", Count);
            // Sharing the bomb's drawing priority keeps the label on the same layer.
            cntString.DrawingPriority = DrawingPriority;
            Scene.AddActor(cntString);
        }

        /// <summary>
        /// Entering or leaving a room removes the bomb and its label without any explosion.
        /// </summary>
        public override void EnterRoom()
        {
            cntString.BeVanished();
            base.BeVanished();
        }
        public override void ExitRoom()
        {
            cntString.BeVanished();
            base.BeVanished();
        }

        public override void OnUpdate()
        {
            // The hit checks run before movement, so they use the flags and velocity left by the
            // previous update.
            if (IgnoreTimer > 0)
            {
                IgnoreTimer--;
            }
            else
            {
                CheckHitSensor();
                CheckHitAnotherEnemy();
            }

            // While held, gravity is off and the body is forced 64 units above the player every
            // update. DropTimer, the flying state and CollisionControl are all skipped.
            if (IsTaking)
            {
                body.EnableGravityEffect(false);
                var playerpos = GetScene().player.Position;
               
                body.SetPosition(playerpos + new umw.Vector2D(0, -64));
            }
            else
            {
                if (DropTimer > 0)
                {
                    DropTimer--;
                }
                // FlyingTimer counts flying updates after its last reset. CheckHitSensor needs it
                // above 1; after a Throw, the check first passes on the third update, because the
                // timer is raised only after the checks have run.
                if (IsFlying)
                {
                    body.EnableGravityEffect(false);
                    FlyingTimer++;
                }
                else
                {
                    FlyingTimer = 0;
                    body.EnableGravityEffect(true);
                }

                CollisionControl();

                if (InAir)
                {
                    // InAir was rebuilt by the CollisionControl call just above. The impulse is
                    // minus half the gravity's Y; for example, a gravity Y of 0.8 gives an impulse
                    // of -0.4.
                    body.ApplyImpulseForce(new umw.Vector2D(0, -world.GetGravity().Y / 2));
                }
            }

            // Outside the world bounds the bomb is removed without an explosion, and the return
            // skips the countdown.
            if (body.GetPosition().X < world.Upper.X || body.GetPosition().Y < world.Upper.Y || body.GetPosition().X > world.Lower.X || body.GetPosition().Y > world.Lower.Y)
            {
                cntString.BeVanished();
                base.BeVanished();
                return;
            }

            // Position copies the body only when they differ by more than 1 unit; SetPositionToInt
            // at the end snaps it to whole values.
            if ((Position - body.GetPosition()).Length() > 1)
            {
                Position = body.GetPosition();
            }

            // Starting from Count 3, the bomb beeps as the count becomes 2, 1 and 0, then becomes
            // -1 silently and explodes at the next check in the same update.
            if (Time % 25 == 0)
            {
                Count--;
                if (Count >= 0)
                {
                    SE.Play();
                }
            }

            if(Count<0 || vanishFlag == true)
            {
                // Both the countdown and vanishFlag end here: the explosion is placed and added,
                // then the bomb and its label are removed.
                exp.Position = Position;
                Scene.AddActor(exp);

                base.BeVanished();
                cntString.BeVanished();
                return;
            }

            cntString.Position = Position + new umw.Vector2D(0, -26);
            cntString.Text = String.Format("{0}", Count);

            // The frame column toggles every 20 updates: Time 0 to 19 gives column 0, and 20 to 39
            // gives column 1.
            Src = Common.CutTexture((Time / 20) % 2, 0, 32, 32);

            // Map size in tiles times 64 gives the map's extent, with a 64-unit margin past each
            // edge. For example, a map 20 tiles wide allows X from -64 to 1344. Leaving it removes
            // the bomb without an explosion.
            umw.Vector2D MapSize = GetScene().GetMapSizeCount() * 64;
            if (Position.X > MapSize.X + 64 || Position.X < -64 || Position.Y > MapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
                cntString.BeVanished();
            }

            SetPositionToInt();
            return;
        }

        /// <summary>
        /// Clears the contact flags, then rebuilds OnFloor, OnMovingFloor, InAir and IsFlying from
        /// rectangle probes around MyPosition. It moves the body out of any overlap and can flip
        /// FixRightLeftPosition for the next call. Positive Y is down, matching the floor probes at
        /// +14 and +15.
        /// </summary>
        public override void CollisionControl()
        {
            Collision2D.ObjectRectangle MyCollision = (Collision2D.ObjectRectangle)body.GetShape();

            OnFloor = false;
            OnRoof = false;
            OnMovingFloor = false;
            InAir = false;

            // The bomb's own shape is always excluded from probes, and so is any TogleBlock whose
            // HitObjects contain this bomb.
            HashSet<Collision2D.CollisionObject> ignoreobj = new HashSet<Collision2D.CollisionObject>();
            ignoreobj.Add(body.GetShape());

            umw.Vector2D MyPosition = Position;

            foreach (var item in CollisionObjectList)
            {
                // Every sensor object is skipped; wind-tagged ones also set InAir first.
                if ((item.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                {
                    if ((item.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                    {
                        InAir = true;
                        continue;
                        
                    }
                    else if ((item.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                    {
                        continue;
                    }
                }
                // This is an exact type match, so subclasses of TogleBlock are not handled here.
                if (item.GetBodyActor2D().GetType() == typeof(TogleBlock))
                {
                    TogleBlock block = (TogleBlock)item.GetBodyActor2D();
                    foreach (BodyActor2D Obj in block.HitObjects)
                    {
                        if (Obj == this)
                        {
                            ignoreobj.Add(block.GetBody().GetShape());
                        }
                    }
                }
                // While flying, each listed object's actor takes damage. Touching any actor that
                // is itself flying marks the bomb to explode.
                if (IsFlying)
                {
                    item.GetBodyActor2D().Damage(this);
                }
                if (item.GetBodyActor2D().GetIsFlying())
                {
                    vanishFlag = true;
                }
            }

            #region "FixRightLeftPosition"
            if (FixRightLeftPosition)
            {
                // Floor-only mode probes a 28 by 4 strip centred 14 below the bomb's centre, just
                // under its 32-tall body.
                Collision2D.CollisionObject[] floors = GetHitRectangleObjects(MyPosition + new umw.Vector2D(0, 14), new umw.Vector2D(28, 4), HitAttribute, ignoreobj.ToArray(), true);
                umw.Vector2D Penetration = MyPosition;

                if (floors.Length > 0)
                {
                    //空中に乗った時に少しだけ浮かせる処理。地面に降りたときの位置調節。
                    
                    bool collision_flag = false;

                    foreach (Collision2D.CollisionObject CO in floors)
                    {
                        if (CO != null)
                        {

                            if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                continue;
                            }
                            // Landing on a switch marks the bomb to explode and returns before the
                            // position write and before IsFlying is cleared.
                            if (CO.GetBodyActor2D().actorType == Common.ActorType.Switch)
                            {
                                vanishFlag = true;
                                return;
                            }

                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;
                                Body jiku = (Body)obj.UserData;
                                // Only floors with zero horizontal speed, or whose actor is on a
                                // moving floor, count as ground; other objects in the strip are
                                // passed over.
                                float kankaku = jiku.GetVelocity().X;
                                kankaku = Expand.abs(kankaku);

                                if (kankaku <= 0 || jiku.GetActor().OnMovingFloor)
                                {
                                    // diff is the gap between the bomb's bottom and the floor's
                                    // top, and it is negative when they overlap. For example, a
                                    // bomb at Y 100 (height 32) over a 32-tall floor at Y 130
                                    // gives 130 - 100 - 32 = -2.
                                    float diff = obj.PosY - MyPosition.Y - (obj.Height / 2 + MyCollision.Height / 2);
                                    // If a floor in the strip is more than 21 units away, the next
                                    // call switches to four-sided mode.
                                    if (Expand.abs(diff) > 21)
                                    {
                                        FixRightLeftPosition = false;
                                    }
                                    else
                                    {
                                        // This adjusts the bomb only on overlap. Continuing the
                                        // example, Y becomes 100 - 2 + 1 = 99, which leaves the
                                        // bomb 1 unit inside the floor.
                                        if (Penetration.Y > MyPosition.Y + diff)
                                        {
                                            Penetration.Y = MyPosition.Y + diff + 1;
                                        }
                                        OnFloor = true;
                                        IsFlying = false;

                                        bool movingfloor = ((Body)CO.UserData).GetActor().OnMovingFloor;
                                        collision_flag = true;


                                        if (movingfloor)
                                        {
                                            umw.Vector2D floorvelo = CO.GetBodyActor2D().GetVelocityForMovingFloor();

                                            // On a floor moving right, a 4 by 30 strip 19 units to
                                            // the right checks for a wall. With no wall, the bomb
                                            // takes the floor's velocity; with a wall, it stops.
                                            // Either way, the loop ends at this floor.
                                            if (floorvelo.X > 0)
                                            {
                                                Collision2D.CollisionObject[] CO2 = GetHitRectangleObjects(MyPosition + new umw.Vector2D(19, 0), new umw.Vector2D(4, 30), HitAttribute, ignoreobj.ToArray(), true);
                                                if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                                                {
                                                    continue;
                                                }
                                                if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                                                {
                                                        InAir = true;
                                                        continue;
                                                }

                                                if (CO2.Length == 0)
                                                {
                                                        OnMovingFloor = true;
                                                        Penetration += floorvelo;
                                                        body.SetVelocity(floorvelo);
                                                        break;
                                                }
                                                else
                                                {
                                                    body.SetVelocityZero();
                                                    break;
                                                }
                                            }
                                            else if (floorvelo.X < 0)
                                            {
                                                // The mirror case for a floor moving left probes 19
                                                // units to the left.
                                                Collision2D.CollisionObject[] CO2 = GetHitRectangleObjects(MyPosition + new umw.Vector2D(-19, 0), new umw.Vector2D(4, 30), HitAttribute, ignoreobj.ToArray(), true);
                                                if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                                                {
                                                    continue;
                                                }
                                                if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                                                {
                                                        InAir = true;
                                                        continue;
                                                }
                                                
                                                if (CO2.Length == 0)
                                                {
                                                    OnMovingFloor = true;
                                                    Penetration += floorvelo;
                                                    body.SetVelocity(floorvelo);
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
                                                // A moving floor with zero X velocity is ridden
                                                // without a wall probe.
                                                OnMovingFloor = true;
                                                Penetration += floorvelo;
                                                body.SetVelocity(floorvelo);
                                                break;
                                            }
                                            
                                        }
                                        else
                                        {
                                            // On a stationary floor the bomb stops.
                                            body.SetVelocityZero();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The body is moved only if at least one floor passed the distance test.
                    if (collision_flag == true)
                    {
                        body.SetPosition(Penetration);
                    }
                }

                // Floor-only mode always clears IsFlying. After Step, which keeps this mode,
                // flight therefore lasts only until the first call; Throw turns this mode off so
                // the flight continues.
                IsFlying = false;
            }
            #endregion
            #region "!FixRightLeftPosition"
            else
            {
                // Sleft probes the +X side and Sright the -X side, each with a 4 by 40 strip 14
                // units from the centre. A horizontal correction happens only when exactly one
                // side touches.
                Collision2D.CollisionObject[] Sleft = GetHitRectangleObjects(MyPosition + new umw.Vector2D(14, 0), new umw.Vector2D(4, 40), HitAttribute, ignoreobj.ToArray(), true);
                Collision2D.CollisionObject[] Sright = GetHitRectangleObjects(MyPosition + new umw.Vector2D(-14, 0), new umw.Vector2D(4, 40), HitAttribute, ignoreobj.ToArray(), true);

                umw.Vector2D Penetration = MyPosition;

                if (Sleft.Length > 0 && Sright.Length == 0)
                {
                    bool collisionflag = false;

                    foreach (Collision2D.CollisionObject CO in Sleft)
                    {
                        if (CO != null)
                        {
                            if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                continue;
                            }
                            if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                            {
                                    InAir = true;
                                    continue;
                                
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                            {
                                continue;
                            }
                            // Only rigid objects stop the bomb sideways.
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.RigidObject) == 0)
                            {
                                continue;
                            }


                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;

                                // diff is the gap to a wall on the +X side. For example, bomb X
                                // 200 (width 32) and a 20-wide wall at X 223 gives 223 - 200 - 26
                                // = -3, so X becomes 198, leaving a 1-unit overlap.
                                float diff = obj.PosX - MyPosition.X - (obj.Width / 2 + MyCollision.Width / 2);
                                if (!OnFloor)
                                {
                                    if (Penetration.X > MyPosition.X + diff)
                                    {
                                        Penetration.X = MyPosition.X + diff + 1;
                                        collisionflag = true;
                                    }
                                    IsFlying = false;
                                }
                                // Touching a rigid wall returns the bomb to floor-only mode for
                                // the next call.
                                FixRightLeftPosition = true;

                            }
                        }
                    }
                    if (collisionflag)
                    {
                        MyPosition.X = Penetration.X;
                        body.SetPosition(MyPosition);
                        body.SetVelocityZero();

                    }

                }
                else if (Sleft.Length == 0 && Sright.Length > 0)
                {
                    bool collisionflag = false;

                    foreach (Collision2D.CollisionObject CO in Sright)
                    {
                        if (CO != null)
                        {
                            if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                continue;
                            }

                            if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                            {
                                    InAir = true;
                                    continue;
                                
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                            {
                                continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.RigidObject) == 0)
                            {
                                continue;
                            }


                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;

                                // This mirrors the +X case. For example, bomb X 200 and a 20-wide
                                // wall at X 177 gives 200 - 177 - 26 = -3, so X becomes 202.
                                float diff = MyPosition.X - obj.PosX - (obj.Width / 2 + MyCollision.Width / 2);
                                if (!OnFloor)
                                {
                                    if (Penetration.X < MyPosition.X - diff)
                                    {
                                        Penetration.X = MyPosition.X - diff - 1;
                                        collisionflag = true;
                                    }
                                }
                                IsFlying = false;
                                FixRightLeftPosition = true;

                            }
                        }
                    }
                    if (collisionflag)
                    {
                        MyPosition.X = Penetration.X;
                        body.SetPosition(MyPosition);
                        body.SetVelocityZero();

                    }
                }

                // Two 24 by 2 strips, 15 units below and 15 units above the centre, find floors
                // and ceilings after the horizontal correction.
                Collision2D.CollisionObject[] Sdown = GetHitRectangleObjects(MyPosition + new umw.Vector2D(0, 15), new umw.Vector2D(24, 2), HitAttribute, ignoreobj.ToArray(), true);
                Collision2D.CollisionObject[] Sup = GetHitRectangleObjects(MyPosition + new umw.Vector2D(0, -15), new umw.Vector2D(24, 2), HitAttribute, ignoreobj.ToArray(), true);

                Penetration = MyPosition;

                // Floor only: this uses the same gap maths and 1-unit overlap as floor-only mode.
                if (Sdown.Length > 0 && Sup.Length == 0)
                {
                    bool collisionflag = false;

                    foreach (Collision2D.CollisionObject CO in Sdown)
                    {
                        if (CO != null)
                        {
                            if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                continue;
                            }
                            if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                            {
                                InAir = true;
                                continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                            {
                                continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.RigidObject) == 0)
                            {
                                continue;
                            }
                            if (CO.GetBodyActor2D().actorType == Common.ActorType.Switch)
                            {
                                vanishFlag = true;
                                return;
                            }
                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;

                                float diff = obj.PosY - MyPosition.Y - (obj.Height / 2 + MyCollision.Height / 2);
                                if (Penetration.Y > MyPosition.Y + diff)
                                {
                                    Penetration.Y = MyPosition.Y + diff + 1;
                                    collisionflag = true;
                                }
                                OnFloor = true;

                                bool movingfloor = ((Body)CO.UserData).GetActor().OnMovingFloor;

                                // For a moving floor, the loop breaks before IsFlying is cleared
                                // and before floor-only mode is restored.
                                if (movingfloor)
                                {
                                    OnMovingFloor = true;
                                    Penetration += CO.GetBodyActor2D().GetVelocityForMovingFloor();
                                    break;
                                }
                                IsFlying = false;
                                FixRightLeftPosition = true;
                            }
                        }
                    }
                    if (collisionflag)
                    {
                        MyPosition.Y = Penetration.Y;
                        body.SetPosition(MyPosition);
                        body.SetVelocityZero();
                    }
                }
                else if (Sup.Length > 0 && Sdown.Length == 0)
                {
                    // Ceiling only: the bomb is pushed down out of the ceiling and stopped, and
                    // floor-only mode is restored.
                    bool collisionflag = false;

                    foreach (Collision2D.CollisionObject CO in Sup)
                    {
                        if (CO != null)
                        {
                            if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                            {
                                    InAir = true;
                                
                                continue;
                            }
                            else if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                        continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                            {
                                continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.RigidObject) == 0)
                            {
                                continue;
                            }

                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;
                                FixRightLeftPosition = true;

                                // diff is the gap between the bomb's top and the ceiling's bottom;
                                // on overlap the bomb moves down by the overlap minus 1.
                                float diff = MyPosition.Y - obj.PosY - (obj.Height / 2 + MyCollision.Height / 2);
                                if (Penetration.Y < MyPosition.Y - diff)
                                {
                                    Penetration.Y = MyPosition.Y - diff - 1;
                                    collisionflag = true;
                                }
                                body.SetVelocityZero();
                            }


                        }

                    }
                    if (collisionflag)
                    {
                        MyPosition.Y = Penetration.Y;
                        body.SetPosition(MyPosition);
                        
                    }
                }
                else if (Sup.Length > 0 && Sdown.Length > 0)
                {
                    // When both strips touch, only the floor list is handled. There is no switch
                    // check and no 1-unit overlap here.
                    bool collisionflag = false;

                    foreach (Collision2D.CollisionObject CO in Sdown)
                    {
                        if (CO != null)
                        {
                            if (DropTimer > 0 && CO.GetBodyActor2D() == GetPlayer())
                            {
                                continue;
                            }

                            if ((CO.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.Wind) != 0)
                            {
                                    InAir = true;
                                
                                continue;
                            }
                            if ((CO.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) != 0)
                            {
                                continue;
                            }
                            if((CO.GetTypeGroup() & (ushort)Common.CollisionBits.RigidObject) == 0)
                            {
                                continue;
                            }
                            if (CO.GetType() == typeof(Collision2D.ObjectRectangle))
                            {
                                Collision2D.ObjectRectangle obj = (Collision2D.ObjectRectangle)CO;

                                float diff = obj.PosY - MyPosition.Y - (obj.Height / 2 + MyCollision.Height / 2);
                                if (Penetration.Y > MyPosition.Y + diff)
                                {
                                    Penetration.Y = MyPosition.Y + diff;
                                    collisionflag = true;
                                }
                                OnFloor = true;
                                IsFlying = false;
                            }
                            // This is set for every non-null object that passes the filters, even
                            // one that is not a rectangle.
                            FixRightLeftPosition = true;
                        }
                    }
                    if (collisionflag)
                    {
                        MyPosition.Y = Penetration.Y;
                        body.SetPosition(MyPosition);

                        body.SetVelocityZero();
                    }
                }
            }
            #endregion
                
        }

        /// <summary>
        /// Reads the actor through the Body stored in UserData, the same cast CollisionControl
        /// uses.
        /// </summary>
        public BodyActor2D GetBodyActor2DFromCollisionObject(Collision2D.CollisionObject CO)
        {

            return ((Body)CO.UserData).GetActor();
        }

        /// <summary>
        /// Marks the bomb as held, so OnUpdate pins it above the player until Throw or Step.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            IsTaking = true;
            return this;
        }

        /// <summary>
        /// Launches the bomb sideways at 7 units per update from 10 units above the player.
        /// Four-sided mode keeps IsFlying set until the bomb meets a rigid surface.
        /// </summary>
        public override bool Throw()
        {
            DropTimer = 20;
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;

            // Only the Right and Left directions are handled; any other direction still sets the
            // flight flags but leaves position and velocity as they were.
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, -10));
                body.SetVelocity(new umw.Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, -10));
                body.SetVelocity(new umw.Vector2D(-7, 0));
            }


            return true;
        }

        /// <summary>
        /// Drops the bomb straight down from the player's position at 7 units per update and lets
        /// the player float. Because it keeps floor-only mode, IsFlying is cleared on the next
        /// CollisionControl call.
        /// </summary>
        public override bool Step()
        {
            DropTimer = 20;
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = true;
            GetPlayer().SetPlayerCanFloating();

            body.SetPosition(GetPlayer().Position + new umw.Vector2D(0, 0));
            body.SetVelocity(new umw.Vector2D(0, 7));


            return true;
        }

        public override bool IsHeavy()
        {
            return false;
        }

        /// <summary>
        /// Damage and Explosion both only set the flag; the bomb explodes at the next OnUpdate
        /// check.
        /// </summary>
        public override void Damage()
        {
            vanishFlag = true;
        }

        public void Explosion()
        {
            vanishFlag = true;
        }

        /// <summary>
        /// While flying for more than one update and moving faster than 1 unit per update, the
        /// first sensor in a 32 by 32 box at the next-step position (Position plus velocity) is
        /// triggered, and the bomb is marked to explode.
        /// </summary>
        public void CheckHitSensor()
        {
            Collision2D.ObjectAttribute HitSquare = new Collision2D.ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Sensor, Collision2D.Team.NULL, Collision2D.Team.NULL, body.GetShape().Group);

            Collision2D.CollisionObject[] SquareObjList = GetHitRectangleObjects(Position + body.GetVelocity(), new umw.Vector2D(32,32), HitSquare, body.GetShape(), true);

            if (IsFlying && FlyingTimer > 1)
            {
                foreach (Collision2D.CollisionObject CO in SquareObjList)
                {
                    if (CO != null)
                    {
                        if (body.GetVelocity().Length() > 1)
                        {

                            // A TogleSwitch is damaged; any other sensor receives SensorTouch.
                            if (CO.GetBodyActor2D().GetType() == typeof(TogleSwitch))
                            {
                                CO.GetBodyActor2D().Damage(this);
                            }
                            else
                            {
                                CO.GetBodyActor2D().SensorTouch(this);
                            }
                            vanishFlag = true;
                            // Only the first qualifying sensor is handled.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks a 32 by 32 box at the next-step position for enemies. The first one found is
        /// damaged, and the bomb is marked to explode.
        /// </summary>
        public void CheckHitAnotherEnemy()
        {
            Collision2D.ObjectAttribute HitSquare = new Collision2D.ObjectAttribute((ushort)Common.CollisionBits.Sensor, (ushort)Common.CollisionBits.Enemy, Collision2D.Team.NULL, Collision2D.Team.NULL, body.GetShape().Group);

            Collision2D.CollisionObject[] SquareObjList = GetHitRectangleObjects(Position + body.GetVelocity(), new umw.Vector2D(32, 32), HitSquare, body.GetShape(), true);
            

            foreach (Collision2D.CollisionObject CO in SquareObjList)
            {
                if (CO != null)
                {
                    // This hits if the bomb is flying, its vertical speed is above 1, the other
                    // actor is flying, or the other actor's direct base type is BossBase. A class
                    // deriving from a subclass of BossBase does not match the last test.
                    if (IsFlying || Expand.abs(body.GetVelocity().Y) > 1 || CO.GetBodyActor2D().GetIsFlying() || CO.GetBodyActor2D().GetType().BaseType == typeof(BossBase))
                    {
                        CO.GetBodyActor2D().Damage(this);
                        vanishFlag = true;
                        break;
                    }
                }
            }
        }
        
    }
}
