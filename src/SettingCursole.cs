/*
 * Cursor sprite showing one 16×16 cell of a settings texture and turning 2 degrees per frame,
 * repeating every 180 frames.
 */
using umw;

namespace FENNOVEL
{
    class SettingCursole:Actor2DSprite
    {

        public SettingCursole(Vector2D pos)
        {
            Position = pos;
            DrawingPriority = 17;
        }
        public override void OnStart()
        {

            Texture = GraphicsManager.CreateTexture("gfx/setting/Dammaku.dds");
            Src = Common.CutTexture(1, 1, 16, 16);
            Scale = new Vector2D(1, 1);
        }
        public override void OnUpdate()
        {
            Angle = (Time * 2) % 360;

    }
    }
}
