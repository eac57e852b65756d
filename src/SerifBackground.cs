/*
 * Draws a half-transparent black band, 200 px wider than the game resolution and 250 px high, one
 * priority above the sprite, then draws the sprite.
 */
using umw;
using Collision2D;

namespace FENNOVEL
{
	class SerifBackground : Actor2DSprite
	{
		public override void OnDraw()
		{
			DrawRectangle(new Vector2D(-100, -10), new Vector2D(0,0),CenterPosition.Center,
				0, new Vector2D(1,1), new RectF(0,0,Common.GameResolution.X + 200, 250),
				                null, new Color(0,0,0,0.5f), AlphaBlend.NULL, DrawingPriority + 1);
            base.OnDraw();
		}
	}
}
