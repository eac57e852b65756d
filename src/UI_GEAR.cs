/*
 * Spinning UI gear: each update turns it by a fixed step and copies the angle onto a black,
 * half-transparent shadow offset by (2, 2). OnStart creates the shadow, so OnUpdate, OnVanish and
 * SetAlpha need it to have run.
 */
using umw;

namespace FENNOVEL
{
    class UI_GEAR : Actor2DSprite
    {
        float ASP;
        Actor2DSprite shadow;

        public UI_GEAR(Vector2D Pos, float AngleSpeed,Vector2D Scale,Texture texture)
        {
            this.Scale = Scale;
            Position = Pos;
            ASP = AngleSpeed;
            Texture = texture;
            DrawingPriority = (int)Common.DrawingPriority.UI_Back;
        }

        public override void OnStart()
        {
            shadow = new Actor2DSprite();
            shadow.Texture = Texture;
            shadow.Scale = Scale;
            shadow.DrawingPriority = 14;
            shadow.Position = Position + new Vector2D(2, 2);
            shadow.Color = umw.Color.Black;
            shadow.Color.A = 0.5f;
            Scene.AddActor(shadow);
        }

        public override void OnUpdate()
        {
            float ang = Angle + ASP;
            // Wraps into 0 to 360 for steps within one turn: 350 + 15 gives 365, then 725 % 360 =
            // 5; 5 − 10 gives −5, then 355.
            ang = (ang + 360.0f) % 360.0f;
            Angle = ang;
            shadow.Angle = Angle;
        }

        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            shadow.BeVanished();
        }

        public void SetSpeed(float speed)
        {
            ASP = speed;
        }

        public float GetSpeed()
        {
            return ASP;
        }

        public void SetAlpha(float A)
        {
            if (A < 0.0f) A = 0.0f;
            if (A > 1.0f) A = 1.0f;
            // Shadow keeps half the gear's opacity, matching the 0.5 set in OnStart at full alpha.
            shadow.Color.A = A * 0.5f;
            Color.A = A;
        }
    }
}
