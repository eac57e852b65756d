/*
 * A floor that fades away a while after a character stands on it, then comes back. OnUpdate drives
 * a countdown: standing on the floor sets VanishTimer to 280. The floor stays solid while fading
 * out for about 60 updates, is non-solid for the next 190, and fades back in over the last 30. It
 * turns solid again once the timer is 0. EnterRoom resets the timer.
 */
using Collision2D;
using umw;


namespace FENNOVEL
{
    class VanishFloor_Big : BodyActor2D
    {
        int VanishTimer;


        public VanishFloor_Big(Vector2D InitPosition)
        {
            this.InitPosition = InitPosition;
            Position = InitPosition;
            actorType = Common.ActorType.Gimmick;
            OnMovingFloor = false;
            ActorName = "VanishFloor big";
        }

        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/VanishFloorBig.dds");
            DrawingPriority = (int)Common.DrawingPriority.Gimmick;
            world = (Scene as EntityStageScene).GetWorld();

            ObjectRectangle floor = world.manager.CreateRectangle(64, 30, 0x0010, 0x213);
            floor.PosX = Position.X;
            floor.PosY = Position.Y;
            floor.IsHit = true;
            body = new Body(floor, world);
            body.EnableGravityEffect(false);
            body.SetActor(this);
        }

        public override void EnterRoom()
        {
            VanishTimer = 0;
            CollisionObjectList = new CollisionObject[0];
        }

        public override void OnUpdate()
        {
            if (VanishTimer == 0)
            {
                Color.A = 1;
                body.GetShape().IsHit = true;
                if (CharacterOnThis())
                {
                    // Set and then decremented in the same update, since the block below also
                    // runs.
                    VanishTimer = 28 * 10;
                }
            }
            if (VanishTimer > 0)
            {
                VanishTimer--;
                if (VanishTimer > 220)
                {
                    // At 279 the alpha is 59/60 and at 221 it is 1/60; collision stays on
                    // throughout this phase.
                    float Rest = ((float)VanishTimer - 220) / (6 * 10);
                    Color.A = Rest;
                }
                else if (VanishTimer <= 30)
                {
                    // Alpha rises as the timer falls: 15 gives 0.5 and 0 gives 1.
                    float Rest = ((float)VanishTimer) / (3 * 10);
                    Color.A = 1 - Rest;
                    body.GetShape().IsHit = false;
                }
                else
                {
                    body.GetShape().IsHit = false;
                }
            }
        }


        bool CharacterOnThis()
        {
            ObjectAttribute attr;
            attr.Team = Team.ALL;
            attr.TeamMask = Team.ALL;
            attr.TypeGroup = 0x0040;
            attr.TypeMask = 0x13;
            // Probes a 56x3 strip 15 pixels above the center, along the top of the 30-pixel-high
            // body, and passes its own shape to the query.
            CollisionObject[] OnFloorObjects = GetHitRectangleObjects(Position + new Vector2D(0, -15), new Vector2D(56, 3), attr, body.GetShape());
            if (OnFloorObjects.Length > 0)
                return true;
            else
                return false;
        }
    }
}
