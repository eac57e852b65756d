/*
 * Splash scene that shows one centred logo sprite, counts updates, and after 180 of them creates
 * the title scene and starts a 60-step scene change to it.
 */
using umw;

namespace FENNOVEL
{
    class Logo : Scene2D
    {
        int Time;

        Actor2DSprite back;

        public Logo()
            : base(false)
        {
            Time = 0; 
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
            Common.BGM.Clear();
        }

        public override void OnStart()
        {
            back = new Actor2DSprite();
            back.CenterPosition = CenterPosition.Center;
            back.Texture = umw.GraphicsManager.CreateTexture("gfx/FenveVo.dds");
            AddActor(back);
        }

        public override void OnUpdated()
        {
            // Time rises by one on every update, so this equality holds on one update only.
            if (Time == 180)
            {
                Title t = new Title();
                umw.Core.AddScene(t);
                Common.sceneManager.CreateSceneChanger(this, t, 60, true);
                IsUpdated = false;
            }

            Time++;
        }

    }
}
