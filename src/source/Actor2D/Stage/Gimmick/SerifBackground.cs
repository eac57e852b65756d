using umw;
using Collision2D;

namespace FENNOVEL
{
	class SerifBackground : Actor2D
	{
		public override void OnDraw()
		{
			DrawRectangle(new Vector2D(-100, -10), new Vector2D(0,0),CenterPosition.CENTER,
				0, new Vector2D(1,1), new RectF(0,0,(float)CameraRoom.width + 200, 250),
				                null, new Common.Color4F(0,0,0,0.5f), AlphaBlend.NULL, DrawingPriority + 1);
            base.OnDraw();
		}
	}
}
