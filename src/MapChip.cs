/*
 * Textured map tile: a FixedObject drawn at the back map-chip priority, whose update copies the
 * body position without snapping it to integers.
 */
using umw;
using Collision2D;


namespace FENNOVEL
{
    class MapChip : FixedObject
    {
        public MapChip(Vector2D pos,Vector2D BodySize,Texture texture)
            :base(pos,BodySize)
        {

            Texture = texture;
            DrawingPriority = (int)Common.DrawingPriority.Mapchip_Back;

            ActorName = "Fixed";
        }

        public override void OnUpdate()
        {
            Position = body.GetPosition();
        }
    }
}
