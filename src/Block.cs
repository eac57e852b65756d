/*
 * Implements a box that the player can carry, throw or step off, and a prism variant of it that
 * sends a magic stream in a fixed direction. Each frame, OnUpdate either pins the box above the
 * player while it is carried, or lets physics run, caps the fall speed and calls CollisionControl.
 * CollisionControl probes thin rectangles around the box centre to snap it onto floors, stop it at
 * walls and let it ride moving floors. The fields FixRightLeftPosition, IsFlying, OnFloor,
 * OnMovingFloor and InAir are shared by the update, the collision pass and Throw/Step, and some
 * carry over into the next frame. OnStart must run before EnterRoom, because EnterRoom uses the
 * body that OnStart creates.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Collision2D;

namespace FENNOVEL
{
    class Block : BodyActor2D
    {
        /// <summary>
        /// Frames during which contacts with the player are ignored. Throw and Step set it to 20,
        /// and OnUpdate counts it down only while the box is not being carried.
        /// </summary>
        int DropTimer;
        /// <summary>
        /// Set by CollisionControl when any contact has the Wind bit, and cleared at the start of
        /// every CollisionControl call. While it is set, OnUpdate pushes the box upward.
        /// </summary>
        bool InAir;
        /// <summary>
        /// The spawn point is kept in InitPosition so that EnterRoom can put the box back there.
        /// The source rect takes a 42x42 cell, which matches the 42x42 collision rectangle built in
        /// OnStart.
        /// </summary>
        public Block(Vector2D pos)
        {
            this.InitPosition = pos;
            this.Position = pos;
            this.actorType = Common.ActorType.BOX;
            CanTake = true;
            IsFlying = false;
            this.DrawingPriority = (int)Common.DrawingPriority.Object;
            this.ActorName = "NormalBox";
            this.Texture = GraphicsManager.CreateTexture("gfx/Objects/Blocks.dds");
            this.Src = new umw.RectF(0, 0, 42, 42);
        }

        /// <summary>
        /// Builds a 42x42 RigidObject rectangle at the current position, wraps it in a Body linked
        /// back to this actor, and derives HitAttribute from the shape. Every
        /// GetHitRectangleObjects probe in CollisionControl filters with HitAttribute, so it has to
        /// exist before the first collision pass.
        /// </summary>
        public override void OnStart()
        {
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle sh = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.RigidObject, (ushort)979);
            sh.PosX = this.Position.X;
            sh.PosY = this.Position.Y;
            sh.IsHit = true;
            body = new Body(sh, this.world);
            body.SetActor(this);
            this.HitAttribute = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup,
                                            (ushort)Common.CollisionBits.RigidObject,
                                            Team.ALL,
                                            Team.ALL,
                                            body.GetShape().Group
                                            );
        }

        /// <summary>
        /// Resets the box to its spawn point whenever the room is entered. It is no longer carried
        /// or flying, has zero velocity and gravity on, and is visible and hittable again, which
        /// undoes the hide OnUpdate applies when the box leaves the world.
        /// </summary>
        public override void EnterRoom()
        {
            this.IsTaking = false;
            this.IsFlying = false;
            body.SetPosition(this.InitPosition);
            body.SetVelocityZero();
            this.Position = InitPosition;
            // Starting with FixRightLeftPosition true sends the first collision pass down the
            // floor-snap branch.
            FixRightLeftPosition = true;
            // Emptied so that contacts left from the previous room are not handled on the first
            // update.
            this.CollisionObjectList = new CollisionObject[0];
            body.EnableGravityEffect(true);
            this.IsShown = true;
            this.body.GetShape().IsHit = true;
        }

        public override void ExitRoom()
        {

        }

        public override void OnUpdate()
        {
            // While carried, gravity is off and the body is moved 64 units above the player each
            // frame. The DropTimer countdown and all collision handling are skipped.
            if (IsTaking)
            {
                body.EnableGravityEffect(false);
                var p = ((EntityStageScene)Scene).player.Position;
                body.SetPosition(p + new Vector2D(0, -64));
            }
            else
            {
                if (DropTimer > 0)
                {
                    DropTimer--;
                }
                if (IsFlying)
                    body.EnableGravityEffect(false);
                else
                {
                    body.EnableGravityEffect(true);

                    Vector2D v = body.GetVelocity();
                    // Caps downward speed at 12; positive Y points down here, since the floor
                    // probe sits at +19. For example, a velocity of (3, 15) becomes (3, 12), while
                    // upward speeds are left alone.
                    if (v.Y > 12)
                    {
                        v.Y = 12;
                        body.SetVelocity(v);
                    }
                }
                CollisionControl();

                if (InAir)
                {
                    // Applies an impulse equal to minus half of the world gravity's Y each frame,
                    // so with downward gravity a wind contact partly holds the box up.
                    body.ApplyImpulseForce(new Vector2D(0f, -world.GetGravity().Y / 2f));
                }
            }

            // Outside the rectangle spanned by world.Upper and world.Lower, the box is stopped,
            // hidden and made unhittable. Within this class only EnterRoom turns it back on. The
            // return skips the position sync below.
            if (body.GetPosition().X < world.Upper.X || body.GetPosition().Y < world.Upper.Y || body.GetPosition().X > world.Lower.X || body.GetPosition().Y > world.Lower.Y)
            {
                body.SetVelocityZero();
                this.IsShown = false;
                this.body.GetShape().IsHit = false;
                return;
            }
            else
            {
                // The drawn Position follows the body only when the two are more than 1 unit
                // apart, so sub-unit drift in the body does not move the sprite.
                if ((this.Position - body.GetPosition()).Length() > 1)
                {
                    this.Position = body.GetPosition();
                }
            }
            SetPositionToInt();
        }

        /// <summary>
        /// Works in two stages after clearing OnFloor, OnRoof and InAir. First it walks
        /// CollisionObjectList to report sensor touches, note wind, collect the shapes that probes
        /// must ignore, and deal damage. Then, if FixRightLeftPosition was set on entry, only the
        /// floor probe runs and the method returns. Otherwise the side probes run, and while the
        /// box is still flying the top and bottom probes run as well.
        /// </summary>
        public override void CollisionControl()
        {
            ObjectRectangle boxShape = (ObjectRectangle)body.GetShape();
            OnFloor = false;
            OnRoof = false;
            InAir = false;

            //自分を含めたシェイプ
            HashSet<CollisionObject> IncludingMyselfShape = new HashSet<CollisionObject>();
            // The exclusion set always holds the box's own shape, so no probe reports the box
            // hitting itself.
            IncludingMyselfShape.Add(body.GetShape());
            var CenterPos = body.GetPosition();

            foreach (var i in this.CollisionObjectList)
            {
                // Contacts with no actor, or with an actor that is no longer alive, are skipped
                // before anything else.
                if (Expand.GetBodyActor2D(i) == null)
                {
                    continue;
                }
                if (Expand.GetBodyActor2D(i).IsAlive == false)
                {
                    continue;
                }
                // For sensors, a touch is reported only while speed exceeds 1 and the box was not
                // riding a moving floor last frame. Wind sensors set InAir, and every sensor then
                // skips the rest of the loop, so it adds no ignore shapes and takes no damage.
                if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)
                {
                    if (body.GetVelocity().Length() > 1 && OnMovingFloor == false)
                    {
                        GetBodyActor2DFromCollisionObject(i).SensorTouch(this);
                    }
                    if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                    {
                        InAir = true;
                        continue;
                    }
                    if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)
                    {
                        continue;
                    }
                }
                // When an actor with an ignore list has this box in its HitObjects, that actor's
                // shape is added to the exclusion set, so every probe below passes through it.
                if (Expand.GetBodyActor2D(i).HaveIgnoreList == true)
                {
                    var ba2d = Expand.GetBodyActor2D(i);
                    foreach (var j in ba2d.HitObjects)
                    {
                        if (j == this)
                        {
                            IncludingMyselfShape.Add(ba2d.GetBody().GetShape());
                        }
                    }
                }

                // OnFloor is still false at this point because it was cleared above, so any
                // vertical speed above 3 counts, as does being thrown. For example, a box falling
                // at vy 5 damages every non-player actor in the list each frame.
                if (IsFlying == true || (OnFloor == false && Expand.abs(body.GetVelocity().Y) > 3))
                {
                    if (Expand.GetBodyActor2D(i) != this.GetPlayer())
                    {
                        Expand.GetBodyActor2D(i).Damage(this);
                    }
                }
            }

            // Cleared only after the contact loop, because the sensor check in that loop reads
            // last frame's value.
            OnMovingFloor = false;

            //地面
            if (FixRightLeftPosition)
            {
                // The floor probe is a 38x4 strip centred 19 below the centre, just inside the
                // bottom edge of the 42-tall box (half height 21).
                var CO2 = this.GetHitRectangleObjects(CenterPos + new Vector2D(0, 19), new Vector2D(38, 4), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                Vector2D newHitPos = CenterPos;
                if (CO2.Length > 0)
                {
                    bool verticalHit = false;
                    foreach (var i in CO2)
                    {
                        if (i == null)
                            continue;
                        // Area-change triggers never count as floor. For 20 frames after a throw
                        // or step, the player is not landed on either.
                        if (Expand.GetBodyActor2D(i).actorType == Common.ActorType.MoveArea)
                            continue;
                        if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                        {
                            continue;
                        }
                        if (i.GetType() == typeof(ObjectRectangle))
                        {
                            ObjectRectangle or = (ObjectRectangle)i;
                            var hitBody = (Body)or.UserData;
                            var OB_MovingDistance = Expand.abs(hitBody.GetVelocity().X);
                            // Floors moving sideways are stood on only if they report
                            // OnMovingFloor themselves; still floors are always accepted.
                            if (!(OB_MovingDistance > 0) || hitBody.GetActor().OnMovingFloor)
                            {
                                // Distance is the gap between the box's bottom and the floor's
                                // top. For example, with the box at Y 100 and a 42-tall floor at Y
                                // 137, Distance = 37 - 42 = -5, and newHitPos.Y becomes 96. The
                                // box then rests with its bottom 1 unit inside the floor, so the
                                // next probe still finds it.
                                var Distance = (or.PosY - CenterPos.Y) - (or.Height / 2 + boxShape.Height / 2);
                                // A gap or overlap beyond 21, which is half the box height, is not
                                // treated as standing. Clearing FixRightLeftPosition makes the
                                // next frame use the side and vertical probes.
                                if (Expand.abs(Distance) > 21)
                                {
                                    FixRightLeftPosition = false;
                                    continue;
                                }
                                if (newHitPos.Y > CenterPos.Y + Distance)
                                {
                                    newHitPos.Y = CenterPos.Y + Distance + 1f;
                                }
                                OnFloor = true;
                                IsFlying = false;

                                bool OnMFloor = hitBody.GetActor().OnMovingFloor;

                                verticalHit = true;
                                // On a moving floor, the 4x30 strip on the side toward which the
                                // floor moves is probed. If that strip is clear, the box takes the
                                // floor's velocity; if it is blocked, the box stops. The break
                                // ends the loop at the first moving floor, and the snap below
                                // still applies.
                                if (OnMFloor)
                                {
                                    var ob_speed = Expand.GetBodyActor2D(i).GetVelocityForMovingFloor();

                                    if (ob_speed.X > 0)
                                    {
                                        var RockLeft0 = this.GetHitRectangleObjects(CenterPos + new Vector2D(19, 0), new Vector2D(4, 30), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                                        if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                                        {
                                            continue;
                                        }
                                        if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                                        {
                                            InAir = true;
                                            continue;
                                        }

                                        if (RockLeft0.Length == 0)
                                        {
                                            OnMovingFloor = true;
                                            body.SetVelocity(ob_speed);
                                        }
                                        else
                                        {
                                            body.SetVelocityZero();
                                        }
                                        break;
                                    }
                                    else if (ob_speed.X < 0)
                                    {
                                        var RockRight0 = this.GetHitRectangleObjects(CenterPos + new Vector2D(-19, 0), new Vector2D(4, 30), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                                        if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                                        {
                                            continue;
                                        }
                                        if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                                        {
                                            InAir = true;
                                            continue;
                                        }

                                        if (RockRight0.Length == 0)
                                        {
                                            OnMovingFloor = true;
                                            body.SetVelocity(ob_speed);
                                        }
                                        else
                                        {
                                            body.SetVelocityZero();
                                        }
                                        break;
                                    }

                                    // A moving floor with no horizontal speed lends its velocity
                                    // to the box, and the snap target is also shifted by that
                                    // velocity.
                                    OnMovingFloor = true;
                                    newHitPos = newHitPos + ob_speed;
                                    body.SetVelocity(ob_speed);
                                    break;
                                }
                                else
                                {
                                    // Standing on a still floor zeroes both velocity components,
                                    // which stops any sideways slide.
                                    body.SetVelocityZero();
                                }
                            }
                        }
                    }
                    if (verticalHit == true)
                    {
                        body.SetPosition(newHitPos);
                    }
                }
                // Once the floor branch has run, the side and vertical probes are skipped for this
                // frame, even if the loop above cleared FixRightLeftPosition.
                return;
            }

            //左右
            {
                // The side strips are 8 wide and sit 18 from the centre; the top and bottom strips
                // are 2 tall and sit 20 from the centre; all are 15 long by default. While flying
                // with any horizontal speed, the side strips grow to 42, the full box height.
                // While flying with no horizontal speed, the top and bottom strips grow to 40.
                bool verticalHit = false;
                float DownWidth = 15;
                float UpWidth = 15;
                float RightHeight = 15;
                float LeftHeight = 15;
                if (IsFlying == true)
                {
                    if (body.GetVelocity().X > 0 || body.GetVelocity().X < 0)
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

                // RockLeft is the strip at +18 X and RockRight the strip at -18 X.
                var RockLeft = this.GetHitRectangleObjects(CenterPos + new Vector2D(18, 0), new Vector2D(8, RightHeight), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                var RockRight = this.GetHitRectangleObjects(CenterPos + new Vector2D(-18, 0), new Vector2D(8, LeftHeight), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                var Rock2 = this.GetHitRectangleObjects(CenterPos + new Vector2D(0, 20), new Vector2D(DownWidth, 2), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                var Rock1 = this.GetHitRectangleObjects(CenterPos + new Vector2D(0, -20), new Vector2D(UpWidth, 2), this.HitAttribute, IncludingMyselfShape.ToArray(), true);
                {
                    bool sideHit = false;
                    Vector2D newHitPos = CenterPos;
                    // A horizontal correction is made only when exactly one side strip hits
                    // something; contact on both sides, or on neither, leaves X unchanged.
                    if (RockLeft.Length > 0 && RockRight.Length == 0)
                    {
                        foreach (var i in RockLeft)
                        {
                            if (i == null)
                                continue;
                            if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                            {
                                continue;
                            }

                            if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                            {
                                InAir = true;
                                continue;
                            }

                            if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)//少し広めに判定とるためのスコープ
                                continue;

                            if (i.GetType() != typeof(ObjectRectangle))
                            {
                                continue;
                            }
                            ObjectRectangle or = (ObjectRectangle)i;
                            // Distance is the gap from the box's +X edge to the obstacle's near
                            // edge. For example, with the box at X 200 and a 42-wide wall at X
                            // 240, Distance = 40 - 42 = -2, and newHitPos.X becomes 199. An exact
                            // touch gives 0, which is forced to -1; X then stays at 200, but
                            // sideHit is still set and the box stops.
                            var Distance = (or.PosX - CenterPos.X) - (or.Width / 2 + boxShape.Width / 2);

                            if (Distance == 0)
                                Distance = -1;
                            var isMovingFloor = ((Body)i.UserData).GetActor().OnMovingFloor;

                            // Touching a moving floor from the side stops the box without moving
                            // it.
                            if (isMovingFloor)
                            {
                                sideHit = true;
                                IsFlying = false;
                                FixRightLeftPosition = true;
                                body.SetVelocityZero();
                            }

                            // The box is pushed out only while airborne and only from still
                            // obstacles, and it stops flying only in that case.
                            if (OnFloor == false && isMovingFloor == false)
                            {
                                if (newHitPos.X > CenterPos.X + Distance)
                                {
                                    newHitPos.X = CenterPos.X + Distance + 1f;
                                    sideHit = true;
                                }
                                IsFlying = false;
                            }

                            FixRightLeftPosition = true;
                        }
                        // CenterPos takes the corrected X, so the vertical stage below starts from
                        // the pushed-out position.
                        if (sideHit)
                        {
                            CenterPos.X = newHitPos.X;
                            body.SetPosition(CenterPos);
                            body.SetVelocityZero();
                        }
                    }
                    else if (RockLeft.Length == 0 && RockRight.Length > 0)
                    {
                        foreach (var i in RockRight)
                        {
                            if (i == null)
                                continue;
                            if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                            {
                                continue;
                            }

                            if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                            {
                                InAir = true;
                                continue;
                            }
                            if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)//少し広めに判定とるためのスコープ
                                continue;

                            if (i.GetType() != typeof(ObjectRectangle))
                            {
                                continue;
                            }
                            ObjectRectangle or = (ObjectRectangle)i;
                            // This mirrors the other side: Distance is the gap from the box's -X
                            // edge to the obstacle. Here the push-out does not check for a moving
                            // floor, and IsFlying is cleared for every obstacle that is counted.
                            var Distance = (CenterPos.X - or.PosX) - (or.Width / 2 + boxShape.Width / 2);

                            if (Distance == 0)
                                Distance = -1;

                            var isMovingFloor = ((Body)i.UserData).GetActor().OnMovingFloor;

                            if (isMovingFloor)
                            {
                                sideHit = true;
                                IsFlying = false;
                                FixRightLeftPosition = true;
                                body.SetVelocityZero();
                            }

                            if (OnFloor == false)
                            {
                                if (newHitPos.X < CenterPos.X - Distance)
                                {
                                    newHitPos.X = CenterPos.X - Distance - 1f;
                                    sideHit = true;
                                }
                            }
                            IsFlying = false;
                            FixRightLeftPosition = true;
                        }
                        if (sideHit)
                        {
                            CenterPos.X = newHitPos.X;
                            body.SetPosition(CenterPos);
                            body.SetVelocityZero();
                        }
                    }

                    //上下
                    if (IsFlying == false)
                        return;

                    newHitPos = CenterPos;

                    // When there is floor below and nothing above, the box uses the same
                    // 1-unit-overlap snap as the floor branch. Setting FixRightLeftPosition makes
                    // the next frame use that branch. A moving floor shifts the target by the
                    // floor's velocity and ends the loop.
                    if (Rock1.Length == 0 && Rock2.Length > 0)
                    {
                        foreach (var i in Rock2)
                        {
                            if (i == null)
                                continue;
                            if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                            {
                                continue;
                            }

                            if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                            {
                                InAir = true;
                                continue;
                            }

                            if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)//少し広めに判定とるためのスコープ
                                continue;

                            if (i.GetType() != typeof(ObjectRectangle))
                            {
                                continue;
                            }
                            ObjectRectangle or = (ObjectRectangle)i;
                            var Distance = (or.PosY - CenterPos.Y) - (or.Height / 2 + boxShape.Height / 2);
                            if (newHitPos.Y > CenterPos.Y + Distance)
                            {
                                newHitPos.Y = CenterPos.Y + Distance + 1f;
                                verticalHit = true;
                            }

                            OnFloor = true;
                            bool isMovingFloor = ((Body)i.UserData).GetActor().OnMovingFloor;

                            IsFlying = false;
                            FixRightLeftPosition = true;
                            if (isMovingFloor)
                            {
                                OnMovingFloor = true;
                                newHitPos = newHitPos + Expand.GetBodyActor2D(i).GetVelocityForMovingFloor();
                                break;
                            }
                        }

                        if (verticalHit)
                        {
                            CenterPos.Y = newHitPos.Y;
                            body.SetPosition(CenterPos);
                            body.SetVelocityZero();
                        }
                        return;
                    }
                    else if (Rock1.Length > 0 && Rock2.Length == 0)
                    {
                        foreach (var i in Rock1)
                        {
                            if (i == null)
                                continue;

                            if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                            {
                                InAir = true;
                                continue;
                            }
                            if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                            {
                                continue;
                            }

                            if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) > 0)//少し広めに判定とるためのスコープ
                                continue;

                            if (i.GetType() != typeof(ObjectRectangle))
                            {
                                continue;
                            }
                            ObjectRectangle or = (ObjectRectangle)i;
                            IsFlying = false;
                            FixRightLeftPosition = true;
                            var Distance = (CenterPos.Y - or.PosY) - (or.Height / 2 + boxShape.Height / 2);
                            if (newHitPos.Y < CenterPos.Y - Distance)
                            {
                                newHitPos.Y = CenterPos.Y - Distance - 1f;
                                verticalHit = true;
                            }
                            body.SetVelocityZero();
                        }
                        if (verticalHit)
                        {
                            CenterPos.Y = newHitPos.Y;
                            body.SetPosition(CenterPos);
                        }
                    }
                    else if (Rock1.Length > 0 && Rock2.Length > 0)
                    {
                        foreach (var i in Rock2)
                        {
                            if (i == null)
                                continue;
                            if (DropTimer > 0 && Expand.GetBodyActor2D(i) == GetPlayer())
                            {
                                continue;
                            }
                            if ((Extension_Collision.GetAttribute(i).TypeGroup & (ushort)Common.CollisionBits.Wind) > 0)
                            {
                                InAir = true;
                            }
                            else if ((i.GetTypeGroup() & (ushort)Common.CollisionBits.Sensor) == 0)//少し広めに判定とるためのスコープ
                            {
                                if (i.GetType() == typeof(ObjectRectangle))
                                {
                                    ObjectRectangle or = (ObjectRectangle)i;
                                    var Distance = (or.PosY - CenterPos.Y) - (or.Height / 2 + boxShape.Height / 2);
                                    if (newHitPos.Y > CenterPos.Y + Distance)
                                    {
                                        newHitPos.Y = CenterPos.Y + Distance;
                                        verticalHit = true;
                                    }
                                    OnFloor = true;
                                    IsFlying = false;
                                }
                                FixRightLeftPosition = true;
                            }
                        }
                        if (verticalHit)
                        {
                            CenterPos.Y = newHitPos.Y;
                            body.SetPosition(CenterPos);
                            body.SetVelocityZero();
                        }
                    }
                }
            }

        }

        public BodyActor2D GetBodyActor2DFromCollisionObject(CollisionObject CO)
        {
            // This expects UserData to hold a Body; any other object makes the cast throw
            // InvalidCastException.
            return ((Body)CO.UserData).GetActor();
        }

        /// <summary>
        /// Marks the box as carried, so that OnUpdate pins it above the player, and returns the box
        /// as the caught actor.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            this.IsTaking = true;
            return this;
        }

        /// <summary>
        /// Launches the box from 10 units above the player at speed 7 in the direction the player
        /// faces. IsFlying turns gravity off and makes the box damage what it touches. Clearing
        /// FixRightLeftPosition selects the side and vertical probes, and DropTimer keeps the
        /// player out of the collision checks for 20 frames. For any other facing, the flags change
        /// but position and velocity do not.
        /// </summary>
        public override bool Throw()
        {
            this.DropTimer = 20;
            this.IsFlying = true;
            this.IsTaking = false;
            FixRightLeftPosition = false;
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(0, -10));
                body.SetVelocity(new Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(0, -10));
                body.SetVelocity(new Vector2D(-7, 0));
            }
            return true;
        }

        /// <summary>
        /// Drops the box from the player's position at +7 Y, which is downward, with
        /// FixRightLeftPosition set so the floor-snap branch catches it, and lets the player float.
        /// </summary>
        public override bool Step()
        {
            this.DropTimer = 20;
            this.IsFlying = true;
            this.IsTaking = false;
            FixRightLeftPosition = true;
            GetPlayer().SetPlayerCanFloating();
            body.SetPosition(GetPlayer().Position + new Vector2D(0, 0));
            body.SetVelocity(new Vector2D(0, 7));
            return true;
        }

        public override bool IsHeavy()
        {
            return true;
        }

        /// <summary>
        /// Mirrors the floor probe: a 38x4 strip 19 units above Position finds the rigid objects
        /// resting on the box, with the box's own shape excluded. The HashSet removes actors found
        /// more than once.
        /// </summary>
        protected override HashSet<BodyActor2D> GetObjectOnThisActor()
        {
            var temp = new HashSet<BodyActor2D>();
            ObjectAttribute AT = default(ObjectAttribute);
            AT.Team = Team.ALL;
            AT.TeamMask = Team.ALL;
            AT.TypeGroup = (ushort)Common.CollisionBits.RigidObject;
            AT.TypeMask = (ushort)19;

            var v = this.GetHitRectangleObjects(this.Position + new Vector2D(0, -19), new Vector2D(38, 4), AT, body.GetShape(), true);

            if (v != null)
            {
                foreach (var i in v)
                {
                    temp.Add(Expand.GetBodyActor2D(i));
                }
            }

            return temp;
        }
    }

    /// <summary>
    /// Collides and moves exactly like Block. It draws the prism sheet cell that matches its
    /// direction, and always sends the stream in that fixed direction.
    /// </summary>
    class MirrorBOX_TypeB : Block, MirrorInterface
    {
        MS_Direct msDirect;
        public MirrorBOX_TypeB(Vector2D pos, MS_Direct direct) :
            base(pos)
        {
            SetInitData(Common.DrawingPriority.MagicStreamObject, Common.ActorType.Mirror, "MirrorBox_B");
            msDirect = direct;
        }


        public override void OnStart()
        {
            base.OnStart();
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Prism.dds");
            // The direction's integer value (UP 0 through LEFT 3) is passed to CutTexture to
            // choose the 44x44 cell.
            Src = Common.CutTexture((int)msDirect, 0, 44, 44);
        }

        /// <summary>
        /// The order of these members matters: the value is cast to MagicStream.MS_Direct by number
        /// and is also used as the texture cell index.
        /// </summary>
        public enum MS_Direct
        {
            UP,
            RIGHT,
            DOWN,
            LEFT
        }

        public MagicStream.MS_Direct GetNextDirection(Vector2D Pos, MagicStream.MS_Direct Current)
        {
            // Both arguments are ignored. The cast is by integer value, so RIGHT (1) becomes
            // whichever MagicStream.MS_Direct member has the value 1.
            return (MagicStream.MS_Direct)msDirect;
        }
    }
}
