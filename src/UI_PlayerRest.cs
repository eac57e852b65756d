/*
 * HUD counter for remaining player lives: a hat icon, a translucent black backing strip drawn
 * beneath it, and the text "X" followed by the count. The text is rebuilt every frame from the
 * current scene's player data held by the StageManagerScene.
 */
using System;
using umw;
namespace FENNOVEL
{
    class UI_PlayerRest : Actor2DSprite
    {
        Actor2DText text;
        StageManagerScene SMS;
        public UI_PlayerRest(StageManagerScene sms)
        {
            SMS = sms;
            DrawingPriority = (int)Common.DrawingPriority.UI_Front;

        }
        /// <summary>
        /// The text and backing sprite are created here, in OnStart, and added to the scene, so
        /// OnUpdate must not run before it.
        /// </summary>
        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/ui/hat-a.dds");
            Position = new Vector2D(158, 20);
            text = new Actor2DText();
            text.Font = Common.UzuraFont_mini;
            text.Position = Position + new Vector2D(32,-4);
            text.DrawingPriority = (int)Common.DrawingPriority.UI_Front;
            Scene.AddActor(text );

            Actor2DSprite Back = new Actor2DSprite();
            Back.Texture = GraphicsManager.CreateTexture("gfx/ui/UI_CharactorBack.dds");
            Back.Color = umw.Color.Black;
            Back.Color.A = 0.3f;
            Back.Scale = new Vector2D(0.75f, 0.2f);
            Back.Position = new Vector2D(179, 27);
            Back.DrawingPriority = (int)Common.DrawingPriority.UI_Middle;
            Scene.AddActor(Back);

        }
        public override void OnUpdate()
        {
            // D2 pads to two digits: 5 lives shows "X05", while 100 or more shows all digits.
            text.Text = String.Format("X{0:D2}",SMS.GetCurrentScenePlayerData().PlayerRest);

        }
       
    }
}
