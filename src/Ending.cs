/*
 * Closing credits scene: one centred staff image fades in, holds, fades out, then hands over to a
 * new Logo scene. Each step is chained through a mover completion callback, so it starts only when
 * the previous one finishes.
 */
using System.Windows.Forms;

using System.Drawing;

using umw;

namespace FENNOVEL
{
    class Ending : Scene2D
    {
        Actor2DSprite Staff;

        public Ending(): base(false)
        {
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
        }

        public override void OnStart()
        {
            Staff = new Actor2DSprite();
            Staff.Texture = GraphicsManager.CreateTexture("gfx/staff.dds");
            Staff.CenterPosition = CenterPosition.Center;
            AddActor(Staff);

            Staff.Color.A = 0;
            Staff.AddMover(Actor2DMover.EaseAlphaTo(1, EasingStart.CUBIC, EasingEnd.CUBIC), 0, 180, (a) =>
            {
                // This is queued from the fade-in's callback with a 500 delay, while the music
                // fade below starts at once.
                a.AddMover(Actor2DMover.EaseAlphaTo(0, EasingStart.CUBIC, EasingEnd.CUBIC), 500, 180, (b) =>
                {
                    FENNOVEL.Logo nextScene = new FENNOVEL.Logo();
                    Core.AddScene(nextScene);
                    Common.sceneManager.CreateSceneChanger(this, nextScene, 180, true);
                });
                Common.BGM.FadeOut(10);
            });

        }
    }
}
