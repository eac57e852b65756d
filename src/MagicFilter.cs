/*
 * A fixed 64x64 block that a magic stream meets as a mirror-type object but that does not turn the
 * stream: GetNextDirection hands back the incoming direction unchanged. Its color picks the
 * texture frame and is exposed through GetPassColor so callers can compare it with the stream.
 */
using Collision2D;
using umw;

namespace FENNOVEL
{
    class MagicFilter : BodyActor2D, MirrorInterface
    {
        public enum MagicColor
        {
            RED = 0,
            GREEN = 1,
            BLUE = 2
        }
        MagicColor PassColor;
        
        public MagicFilter(Vector2D SetPos, MagicColor color)
        {
            InitPosition = SetPos;
            Position = InitPosition;
            PassColor = color;
            
            SetInitData(Common.DrawingPriority.MagicStreamObject, Common.ActorType.Mirror, "MagicFilter");
        }
        public override void OnStart()
        {
            Position = InitPosition;
            Texture = GraphicsManager.CreateTexture("gfx/gimmick/Filter.dds");
            // The color's number selects a 66-pixel frame, so RED takes the first one.
            Src = Common.CutTexture((int)(PassColor), 0, 66, 66);


            world = (Scene as EntityStageScene).GetWorld();

            ObjectRectangle Filter = world.manager.CreateRectangle(64, 64, 0x0010, 0x213);
            Filter.PosX = Position.X;
            Filter.PosY = Position.Y;
            Filter.IsHit = true;
            body = new Body(Filter, world);
            // Fixed and without gravity, so the block stays where it was placed.
            body.IsFixed = true;
            body.EnableGravityEffect(false);
            body.SetActor(this); 
        }

        public MagicStream.MS_Direct GetNextDirection(Vector2D Pos, MagicStream.MS_Direct Current)
        {
            return Current;
        }

        public MagicColor GetPassColor()
        {
            return PassColor;
        }
    }
}
