/*
 * Base sprite for stage actors. It holds a type, a name and an initial position, and has empty
 * hooks for entering and leaving a room. Map dimensions come from the owning EntityStageScene,
 * where the map size count is scaled by 64 to give pixel extents.
 */
using System;
using umw;

namespace FENNOVEL
{
    class BaseActor2D : Actor2DSprite
    {
        /// <summary>アクターの種類です</summary>
        public Common.ActorType actorType;
        /// <summary>アクターの名前です</summary>
        public String ActorName="NoName";

        protected Vector2D InitPosition;
        public Font font;

        public virtual void EnterRoom()
        {

        }
        public virtual void ExitRoom()
        {

        }

        /// <summary>
        /// Sets drawing priority, type and name in one call, and stores the priority enum as its
        /// int value.
        /// </summary>
        public void SetInitData(Common.DrawingPriority drawingPriority, Common.ActorType ActorType, String actorName)
        {
            this.DrawingPriority = (int)drawingPriority;
            this.actorType = ActorType;
            this.ActorName = actorName;
        }

        /// <summary>
        /// Gives the position as a fraction of the map's pixel size. For example, a 20×10 count
        /// gives 1280×640, so position (640, 320) yields (0.5, 0.5). The Scene cast throws if the
        /// actor is not in an EntityStageScene.
        /// </summary>
        public Vector2D GetPositionRate()
        {
            Vector2D mapSize = ((EntityStageScene)Scene).GetMapSizeCount() * 64.0f;
            return new Vector2D(Position.X / mapSize.X, Position.Y / mapSize.Y);
        }
        public Vector2D GetMapSize()
        {
            return ((EntityStageScene)Scene).GetMapSizeCount() * 64.0f;
        }
        protected EntityStageScene GetScene()
        {
            return (EntityStageScene)Scene;
        }

        public void SetPositionToInt()
        {
            Expand.ToInteger(this.Position);
        }
    }
}
