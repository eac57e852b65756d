/*
 * A signpost whose text opens in a SignScene when the player stands within 32 units and presses
 * up. A balloon sprite shows when the sign can be read; it is created hidden in the constructor
 * and added to the scene in OnStart.
 */
using System;
using System.Linq;
using umw;
using umw.Math;
using Collision2D;



namespace FENNOVEL
{
    class Sign : BaseActor2D
    {

        string text;

        Actor2DSprite balloon;
        public Sign(Vector2D Pos, string text)
        {
           
            this.Position = Pos;

            this.text = text;

            this.SetInitData(Common.DrawingPriority.Gimmick, Common.ActorType.Gimmick, "Sign");

            balloon = new Actor2DSprite();

            balloon.Texture = GraphicsManager.CreateTexture("gfx/gimmick/Balloon.dds");

            balloon.Position = this.Position + new Vector2D(0, -42);

            balloon.DrawingPriority = 11;
            balloon.IsShown = false;

        }

        public override void OnStart()
        {
            this.Texture = GraphicsManager.CreateTexture("gfx/gimmick/Sign.dds");
            this.CenterOffset = new Vector2D(0, -12);

            //文字変形メソッド
            string sendText = "";

            // The text is split on "/br" markers, each piece is passed through
            // Expand.substringAtCount with 20, and the results are joined back into the stored
            // text.
            string[] strArray = text.Split(new[] { "/br" }, StringSplitOptions.None);

            foreach (string item in strArray)
            {
                sendText += Expand.substringAtCount(item, 20);
            }

     

            text = sendText;

            Scene.AddActor(balloon);
           
        }

        public override void OnUpdate()
        {
            if ((this.Position - ((EntityStageScene)this.Scene).player.Position).Length() < 32.0f)
            {
                if (((EntityStageScene)this.Scene).player.CanPlayerControll)
                {
                    // The balloon goes 52 units above where the player will be next frame,
                    // position plus velocity. It only moves and shows while the player can act,
                    // and is hidden once the player leaves the range.
                    balloon.Position = ((EntityStageScene)this.Scene).player.Position + ((EntityStageScene)this.Scene).player.GetBody().GetVelocity() + new Vector2D(0, -52);
                
                    balloon.IsShown = true;

                    // Each up-arrow click in range adds a new SignScene on top of this one.
                    if (IO.GetArrowUp() == KeyState.CLICKED)
                    {
                        SignScene ss = new SignScene(((EntityStageScene)this.Scene),text);
                        Core.AddScene(ss);
                    }
                }
            }
            else
            {
                balloon.IsShown = false;
            }
                

        }
    }
}
