/*
 * Runs a rising gust gimmick: a gravity-free body moving up at speed 10. It is removed when it
 * touches a rigid object or leaves the map by more than one tile.
 */
using Collision2D;
using umw;

namespace FENNOVEL
{
    internal class Wind : BodyActor2D
    {
        /// <summary>
        /// Chooses which leaf frame is drawn; -1 leaves the gust undrawn.
        /// </summary>
        private int LeafID;

        public Wind(Vector2D Position, int Leaf)
        {
            LeafID = Leaf;
            this.Position = Position;
            actorType = Common.ActorType.Gimmick;
            ActorName = "Wind";
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;
        }

        public override void OnStart()
        {
            CanTake = false;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Wind.dds");
            world = ((EntityStageScene)Scene).GetWorld();
            ObjectRectangle r = world.manager.CreateRectangle(42, 42, (ushort)Common.CollisionBits.Wind, 80);
            r.PosX = Position.X;
            r.PosY = Position.Y;
            r.IsHit = true;
            body = new Body(r, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
        }

        public override void OnUpdate()
        {
            // While Time is below 3 the sprite is hidden. After that it is shown only when LeafID
            // is not -1, so a LeafID of -1 is never drawn but still moves and collides.
            if (Time < 3)
            {
                IsShown = false;
            }
            else if (LeafID != -1)
            {
                IsShown = true;
                Src = Common.CutTexture(LeafID % 3, 0, 64, 32);
            }

            if (CollisionObjectList.Length > 0)
            {
                foreach (CollisionObject r in CollisionObjectList)
                {
                    // Touching any object with the RigidObject bit removes the wind, whatever else
                    // it touches.
                    if ((r.GetAttribute().TypeGroup & (ushort)Common.CollisionBits.RigidObject) != 0)
                    {
                        BeVanished();
                        return;
                    }
                }
            }

            // Velocity is set again every update, so the gust keeps rising at a constant 10.
            // Position is read back from the body so the bounds check uses the body's location.
            body.SetVelocity(new Vector2D(0, -10));
            Position = body.GetPosition();
            Vector2D mapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64;
            if (Position.X > mapSize.X + 64 || Position.X < -64 || Position.Y > mapSize.Y + 64 || Position.Y < -64)
            {
                BeVanished();
            }
        }
    }
}
