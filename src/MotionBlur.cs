/*
 * Fading afterimage that draws a texture region at a fixed position, angle and color and lowers
 * its alpha on each update until it vanishes.
 */
using umw;

namespace FENNOVEL
{
	class MotionBlur : BaseActor2D
	{
		int VanishTimer;
		readonly float Ration;
		public MotionBlur(Vector2D pos, Texture texture, RectF src, float Angle, int drawingPriority, Color col, int vanishTime =30)
		{
			this.DrawingPriority = drawingPriority;
			this.Position = pos;
			this.Texture = texture;
			this.Src = src;
			this.VanishTimer = vanishTime;
			this.Angle = Angle;
			// Ration is the alpha lost per update; from alpha 1.0 with the default 30 it reaches 0
			// after 30 updates.
			this.Ration = 1.0f / VanishTimer;
			this.Color = col;
		}

		public override void EnterRoom()
		{
			this.IsShown = false;
			this.BeVanished();
		}

		public override void OnUpdate()
		{
			this.Color.A -= Ration;
			if (this.Color.A <= 0.0f)
			{
				this.IsShown = false;
				this.BeVanished();
			}
		}

	}
}
