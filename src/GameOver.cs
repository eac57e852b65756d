/*
 * Shows the game-over picture and sound over a darkened screen, then after 180 updates calls the
 * stage manager's StageExit with false and removes itself.
 */
using umw;
namespace FENNOVEL
{
	class GameOver : Scene2D
	{
		Actor2DSprite back;
		int time;

		StageManagerScene SMS;

		public GameOver(StageManagerScene sms) : base(false)
		{
			SMS = sms;
			Priority = (int)Common.ScenePriority.GameOver;
			VirtualScreen = new umw.RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
		}

		public override void OnStart()
		{
			back = new Actor2DSprite();
			back.Texture = GraphicsManager.CreateTexture("gfx/GameOver.dds");
			back.Position = new Vector2D(320, 240);
			back.DrawingPriority = 17;
			AddActor(back);

			SoundManager.CreateStaticSound("se/gameover.wav", 1, Option.MaxSEVolume).Play();
		}

		public override void OnUpdated()
		{
			time++;
			// Tested with == so the exit runs only once; setting IsUpdated to false afterwards
			// also stops the counter from advancing.
			if(time == 180)
			{
				SMS.StageExit(false);

				BeVanished();

				IsUpdated = false;
			}
		}

		public override void OnDraw()
		{
			// Black at 0.8 alpha over the whole 640x480 screen at priority 15, so it sits beneath
			// the picture drawn at priority 17.
			DrawRectangle(new Vector2D(0, 0), new Vector2D(), CenterPosition.LeftTop, 0, new Vector2D(1.0f, 1.0f), new umw.RectF(0, 0, 640, 480), null, new Color(0.0f, 0.0f, 0.0f, 0.8f), AlphaBlend.Trans, 15);
			base.OnDraw();
		}
	}
}
