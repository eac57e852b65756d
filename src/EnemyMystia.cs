/*
 * An enemy that turns to face the player and damages the player on contact. Damage puts it into
 * paralysis, and CatchActor calls Damage too. While paralysed it stops colliding and stops dealing
 * damage. OnStart builds a 20x20 body without gravity. OnUpdate sets collision from the paralysis
 * flag, animates, checks for player contact, keeps Position in step with the body, and removes the
 * actor once it is more than 64 pixels outside the map. EnterRoom clears paralysis, so a paralysed
 * enemy is restored when its room is entered again.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
    class EnemyMystia : BodyActor2D
    {
        Common.Direction EnemyDirect;
        /// <summary>
        /// Set by Damage and cleared only by EnterRoom.
        /// </summary>
        bool IsParalysis;
        public EnemyMystia(Vector2D InitPos)
        {
            InitPosition = InitPos;
            Position = InitPosition;
            actorType = Common.ActorType.Enemy;
            CanTake = true;
            IsFlying = false;
            EnemyDirect = Common.Direction.Left;
            DrawingPriority = (int)Common.DrawingPriority.Enemy;
            ActorName = "Mystia";
            Texture = GraphicsManager.CreateTexture("gfx/enemy/Mystia/Mystia.dds");
        }
        public override void OnStart()
        {
            Position = InitPosition;
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle rect = world.manager.CreateRectangle(20, 20, 2, 243);
            rect.PosX = Position.X;
            rect.PosY = Position.Y;
            rect.IsHit = true;
            body = new Body(rect, world);
            body.SetActor(this);
            body.EnableGravityEffect(false);
            this.HitAttribute = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.RigidObject, Team.ALL, Team.ALL, body.GetShape().Group);
            Src = Common.CutTexture(0, 0, 42, 64);
        }
        public override void EnterRoom()
        {
            IsParalysis = false;
        }

        public override void ExitRoom()
        {

        }
        public override void OnUpdate()
        {
            if (IsParalysis)
            {
                body.GetShape().IsHit = false;
            }
            else
            {
                body.GetShape().IsHit = true;
            }
            ChangeAnimation();
            CheckPlayerHit();
            // Position is snapped to the body only when the two differ by more than one pixel.
            if ((Position - body.GetPosition()).Length() > 1)
            {
                Position = body.GetPosition();
            }
            // The map size is counted in 64-pixel tiles. For example, a map 20 tiles wide is 1280
            // pixels, so the actor vanishes once X passes 1344.
            Vector2D MapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            if (Position.X > MapSize.X + 64 || Position.X < -64 || Position.Y > MapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
            }
        }
        
        public void CheckPlayerHit()
        {
            if (IsParalysis )
            {
                return;
            }
            ObjectAttribute attr = new ObjectAttribute(body.GetShape().GetAttribute().TypeGroup, (ushort)Common.CollisionBits.Player, Team.ALL, Team.ALL, body.GetShape().Group);
            // A 5x5 probe is placed at next frame's position (the current position plus velocity)
            // and checked against the Player group.
            CollisionObject[] HitObjArray = GetHitRectangleObjects(Position + body.GetVelocity(), new Vector2D(5, 5), attr, body.GetShape(), true);
            foreach (CollisionObject HitObj in HitObjArray)
            {
                if (HitObj != null)
                {
                    Expand.GetBodyActor2D(HitObj).Damage(this);
                    // Only the first non-null hit takes damage each frame.
                    break;
                }
            }
        }
        
        /// <summary>
        /// Catching does not pick this actor up. It paralyses it, and returning null means nothing
        /// is held.
        /// </summary>
        public override BodyActor2D CatchActor()
        {
            Damage();
            return null;
        }

        public void ChangeAnimation()
        {
            if (!IsParalysis)
            {
                CenterOffset = new Vector2D(0, 0);
                // Faces right when the player is to its right. An equal X counts as left.
                if (GetPlayer().Position.X - Position.X > 0)
                {
                    EnemyDirect = Common.Direction.Right;
                }
                else
                {
                    EnemyDirect = Common.Direction.Left;
                }
                if (EnemyDirect == Common.Direction.Right)
                {
                    // Time/15 % 2 alternates between columns 0 and 1 every 15 frames. Row 1 holds
                    // the right-facing frames and row 0 the left-facing ones.
                    Src = Common.CutTexture((base.Time / 15) % 2, 1, 42, 64);
                }
                else
                {
                    Src = Common.CutTexture((base.Time / 15) % 2, 0, 42, 64);
                }
            }
            else
            {
                // Paralysis shows column 2 in the last facing direction, raised by 3 pixels.
                CenterOffset = new Vector2D(0, -3);
                if (EnemyDirect == Common.Direction.Right)
                {
                    Src = Common.CutTexture(2, 1, 42, 64);
                }
                else
                {
                    Src = Common.CutTexture(2, 0, 42, 64);
                }
            }
        }
        public override void Damage()
        {
            IsParalysis = true;
        }
    }
}
