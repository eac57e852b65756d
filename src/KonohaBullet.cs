/*
 * A colored bullet that falls under one tenth of gravity and can be picked up when CanTake is set,
 * then thrown or stepped on to hit enemies. OnUpdate picks one of three modes. Falling, with
 * IsTaking and IsFlying both false, faces the direction of travel and hurts the player on contact.
 * Held, with IsTaking set, is pinned above the player. Flying, set by Throw or Step, spins and
 * damages the first enemy it touches. In every mode it is removed on touching a rigid object, when
 * that check is enabled, or on leaving the map.
 */
using umw;
using umw.Math;
using Collision2D;

namespace FENNOVEL
{
    class KonohaBullet:BodyActor2D
    {

        Vector2D InitVelocity;
        EffectActor vanishEffect;

        StaticSound SE_Vanish;

        bool IsCollisionToRigidObject;

        public enum BulletColor
        {
            Red,Blue,Green,Yellow
        }

        public KonohaBullet(Vector2D InitPos, Vector2D InitVelocity,bool CanTake,BulletColor BC,bool isCollisionToRigidObject = true)
        {
            IsCollisionToRigidObject = isCollisionToRigidObject;

            this.InitVelocity = InitVelocity; 
            this.InitPosition = InitPos;
            this.CanTake = CanTake;
            this.IsFlying = false;
            
            this.SetInitData(Common.DrawingPriority.Enemy, Common.ActorType.Enemy, "StarBullet");

            

            this.Texture = GraphicsManager.CreateTexture("gfx/char/Konoha.dds");
            // The enum value is passed as the first index to Common.CutTexture with 48-by-48
            // cells: Red 0, Blue 1, Green 2, Yellow 3. Reordering BulletColor therefore changes
            // which cell each color uses.
            this.Src = Common.CutTexture((int)BC, 0, 48, 48);

			SE_Vanish = SoundManager.CreateStaticSound("se/Boss/BulletVanished.wav",60,Option.MaxSEVolume * 0.3f, false);

            // Each color gets its matching vanish effect, and the switch covers all four enum
            // values.
            switch(BC)
            {
                case BulletColor.Red:

                    vanishEffect = new EffectActor("effect/RedBulletVanish.efk");
                    break;

                case BulletColor.Green:

                    vanishEffect = new EffectActor("effect/GreenBulletVanish.efk");
                    break;
                case BulletColor.Blue:

                    vanishEffect = new EffectActor("effect/BlueBulletVanish.efk");
                    break;
                case BulletColor.Yellow:

                    vanishEffect = new EffectActor("effect/YellowBulletVanish.efk");
                    break;
                    
            }
            Scale = new Vector2D(0.7f, 0.7f);
        }

        /// <summary>
        /// Any room change removes the bullet.
        /// </summary>
        public override void EnterRoom()
        {
            this.BeVanished();
        }

        public override void OnStart()
        {
          
            this.Position = InitPosition;

            world = ((EntityStageScene)this.Scene).GetWorld();

            ObjectRectangle rec = world.manager.CreateRectangle(32, 32,
                                                     (ushort)2,
                                                     (ushort)210);

            rec.PosX = Position.X;
            rec.PosY = Position.Y;
            rec.IsHit = true;

            body = new Body(rec, world);




            body.SetActor(this);

            body.EnableGravityEffect(true);

            body.SetVelocity(InitVelocity);

            // HitAttribute targets rigid objects, using the body's own type group and group.
            this.HitAttribute = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.RigidObject,
                    Team.ALL, Team.ALL, body.GetShape().Group);


            this.Scene.AddActor(this.vanishEffect);

            // Gravity stays on, but this constant force pushes against nine tenths of it, so the
            // net pull is one tenth; with a gravity Y of 10 the force is (0, -9).
            this.body.ApplyConstantForce(new Vector2D(0, -world.GetGravity().Y*9/10));
        }

        
        /// <summary>
        /// Probes a 5-by-5 area against rigid objects at the spot the bullet will reach next frame,
        /// its position plus velocity. The first non-null hit is damaged and the method returns
        /// true, which makes OnUpdate play the vanish sound and remove the bullet.
        /// </summary>
        public bool CheckAttachToRigidObject()
        {
            ObjectAttribute oc = new ObjectAttribute(Extension_Collision.GetAttribute(body.GetShape()).TypeGroup, (ushort)Common.CollisionBits.RigidObject,
                    Team.ALL, Team.ALL, body.GetShape().Group);

            CollisionObject[] Hits = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5.0f,5.0f),
             oc, body.GetShape(), true);

            foreach (var item in Hits)
            {
                if (item != null)
                {
                    item.GetBodyActor2D().Damage(this);

                    return true;
                }
            }

            return false;
        }
        public override void OnUpdate()
        {

            // This check runs before the mode handling, so a bullet that meets a rigid object is
            // removed even while flying or held.
            if (IsCollisionToRigidObject && CheckAttachToRigidObject())
            {
                SE_Vanish.Play(false);
                BeVanished();
                return;
            }
            
            if (IsFlying)
            {
                // Spins 5 degrees per frame while flying.
                this.Angle += 5.0f;

                if (this.CollisionObjectList.Length > 0)
                {

                    foreach (var item in this.CollisionObjectList)
                    {
                        // Damages only enemies whose exact type is not Bullet. After the first
                        // such hit it plays the vanish effect and returns, so one throw damages
                        // one enemy.
                        if (item.GetBodyActor2D().actorType == Common.ActorType.Enemy && item.GetBodyActor2D().GetType() != typeof(Bullet))
                        {
                            item.GetBodyActor2D().Damage(this);

                            vanishEffect.Play(Position, true);
                            BeVanished();
                            return;
                        }
                    }

                }

            }
            else
            {

                // While held, gravity is switched off and the body is pinned 48 units above the
                // player every frame.
                if (IsTaking)
                {
                    this.body.EnableGravityEffect(false);

                    Vector2D vector = ((EntityStageScene)this.Scene).player.Position;

                    this.body.SetPosition(vector + new Vector2D(0, -48.0f));

                    IsFlying = false;
                }
          
                else
                {
                   // Turns the sprite to face its velocity, with 90 degrees added to the computed
                   // angle.
                   this.Angle = Expand.Rad2Deg(Expand.GetRadAngle(body.GetVelocity()))+90.0f;

                    if (CheckPlayerHit())
                    {
                        BeVanished();
                        return;
                    }

                }
            }
                this.Position = this.body.GetPosition();

                // The map extent is the scene's map size count scaled by 64. The bullet is removed
                // once it is more than 64 past the left or right edge, or below the bottom.
                Vector2D MapSize = ((EntityStageScene)this.Scene).GetMapSizeCount() * 64.0f;

                if (this.Position.X > MapSize.X + 64.0f | this.Position.X < -64.0f  || this.Position.Y > MapSize.Y+64.0f)
                {
                	this.BeVanished();
                    return;

                }
          

                this.SetPositionToInt();

        }

        /// <summary>
        /// Stops the bullet; OnUpdate then keeps it above the player until Throw or Step is called.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            this.IsTaking = true;
            this.body.SetVelocityZero();

            return this;
        }

        /// <summary>
        /// Launches from 42 units ahead of the player and 10 up, at speed 7 in the facing
        /// direction. If the player faces neither Right nor Left, the body keeps its current
        /// position and velocity.
        /// </summary>
        public override bool  Throw()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;

            if (GetPlayer().GetPlayerDirection() == Common.Direction.Right)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(42, -10));
                body.SetVelocity(new Vector2D(7, 0));
            }
            if (GetPlayer().GetPlayerDirection() == Common.Direction.Left)
            {
                body.SetPosition(GetPlayer().Position + new Vector2D(-42, -10));
                body.SetVelocity(new Vector2D(-7, 0));
            }
            return true;
        }
        
        /// <summary>
        /// Sends the bullet from 32 units below the player straight down at speed 7, in flying
        /// mode.
        /// </summary>
        public override bool Step()
        {
            IsFlying = true;
            IsTaking = false;
            FixRightLeftPosition = false;

            this.body.SetPosition(GetPlayer().Position + new Vector2D(0,32));
            this.body.SetVelocity(new Vector2D(0, 7));

            return true;
        }


        /// <summary>
        /// Returns true, and damages the player with this bullet, when the two bodies' positions
        /// pass LengthLessThanValue with 10.
        /// </summary>
        public bool CheckPlayerHit()
        {
            if (((EntityStageScene)Scene).player.GetBody().GetPosition().LengthLessThanValue(body.GetPosition(), 10))
            {
                ((EntityStageScene)Scene).player.Damage(this);

              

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





    }
}
