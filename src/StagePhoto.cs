/*
 * Selectable world photo with a text label 55 pixels below it. Each update hides the photo and
 * label when not selectable. When it is the Current selection, it is drawn white and rocks back
 * and forth.
 */
using System;
using umw;

namespace FENNOVEL
{
    class StagePhoto : Actor2DSprite
    {
        public bool IsCanChose;
        public bool Current;

        Actor2DText textAct;
        public string text;

        public StagePhoto(Vector2D Pos, float BaseAngle, Texture texture)
        {
            text = "";
            Position = Pos;
            Angle = BaseAngle;
            Texture = texture;
            DrawingPriority = 17;
        }

        public override void OnStart()
        {
            textAct = new Actor2DText();
            textAct.Position = Position + new Vector2D(0,55);
            textAct.Text = text;
            textAct.Font = Common.UzuraFont_Black;
            textAct.DrawingPriority = 17;
            Scene.AddActor(textAct);

        }


        public override void OnUpdate()
        {
            if (IsCanChose)
            {
                IsShown = true;
                textAct.IsShown = true;
                // The text is recopied on each update, so a label set after OnStart still shows.
                textAct.Text = text;
            }
            else
            {
                IsShown = false;
                textAct.IsShown = false;
            }

            if (Current)
            {
                Color = Color.White;
                // Swings ±5 degrees. cos(Time/30·π) repeats every 60 frames, so at Time 15 the
                // angle is 0 and at Time 30 it is −5.
                Angle = 5*(float)Math.Cos(Time / 30.0*Math.PI);
            }
            else
            {
                Angle =0;
                Color = Color.Gray;
            }
        }
    }
}
