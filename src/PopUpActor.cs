/*
 * Two overlay actors. PopUpActor shows a centered message on a half-transparent black box and
 * removes itself after 60 frames. NotificationActor draws a translucent strip across the bottom 40
 * pixels of a 640-wide screen.
 */
namespace FENNOVEL {
    class PopUpActor : umw.Actor2DText{
        public PopUpActor(string Text) {
            this.Text = Text;
        }
        public override void OnStart() {
            DrawingPriority = (int)Common.DrawingPriority.All_Front;
            Font = Common.UzuraFont;
            Position = new umw.Vector2D(320, 240);
        }
        public override void OnUpdate() {
            // Time past 60 makes the popup vanish, which is also when callers that test IsAlive
            // may show a new one.
            if (Time > 60) BeVanished();
        }
        public override void OnDraw() {
            // The box is 30 pixels wide per character and 100 pixels tall, centered on the text.
            // For example, 10 characters give a 300-wide box starting at x -150 and y -50.
            DrawRectangle(new umw.Vector2D(-Text.Length * 30 / 2, -50), new umw.Vector2D(), umw.CenterPosition.LeftTop, 0.0f, new umw.Vector2D(1, 1), new umw.RectF(0, 0, Text.Length * 30, 100), null, new umw.Color(0, 0, 0, 0.5f), umw.AlphaBlend.Trans, 17);
            base.OnDraw();
        }
    }

    public class NotificationActor : umw.Actor2D {
        public override void OnStart() {
            DrawingPriority = 16;
        }

        public override void OnDraw() {
            DrawRectangle(new umw.Vector2D(0, 440), new umw.Vector2D(), umw.CenterPosition.LeftTop, 0.0f, new umw.Vector2D(1, 1), new umw.RectF(0, 0, 640, 40), null, new umw.Color(0, 0, 0, 0.5f), umw.AlphaBlend.Trans, 16);
            base.OnDraw();
        }
    }
}
