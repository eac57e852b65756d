/*
 * A menu item sprite. When selected it grows to 1.2 times size, shows in full color and can
 * wobble; when not selected it returns to normal size, a gray tint and its original position.
 * Kettei starts a 30-frame blink, and KetteiFinish reports true once when that countdown reaches
 * 0.
 */
using System;
using umw;
using Collision2D;
namespace FENNOVEL
{
    class MenuActor : Actor2DSprite
    {
        public bool IsSelected;
        public int KetteiTimer;
        Vector2D Pos;
        bool Rotate;
        public MenuActor(Vector2D Position, Texture texture, bool rotate = false)
        {
            Rotate = rotate;
            Pos = Position;
            Texture = texture;
            IsSelected = true;
            this.Position = Position;
            DrawingPriority = 17;
            IsSelected = false;
            KetteiTimer = -1;
        }
        public override void OnUpdate()
        {
            if (IsSelected) { Scale = new Vector2D(1.2f, 1.2f); Color = Color.White;
                if (Rotate)
                {
                    // Angle swings between -2 and 2, and a full cycle takes 60 Time units.
                    Angle = 2 * (float)Math.Cos(Time / 30.0f * Math.PI);
                    
                }
            }
            else { Scale = new Vector2D(1f, 1f); Angle = 0; float gray = 0.7f; Color = new Color(gray, gray, gray, 1.0f);

                // Restores the position saved in the constructor.
                Position = Pos;
            }
            if (KetteiTimer > -1)
            {
                // Visibility flips every 4 frames. Timer values 31 to 28 give 7 (hidden), 27 to 24
                // give 6 (shown), and 0 gives 0 (shown).
                if ((KetteiTimer/4) % 2 == 0)
                    IsShown = true;
                else
                    IsShown = false;
                KetteiTimer--;
            }
        }
        public void Kettei() { KetteiTimer = 30; }
        /// <summary>
        /// Returns true only on the call where the timer sits at 0. It then moves the timer to -1,
        /// so later calls return false and the blink stops.
        /// </summary>
        public bool KetteiFinish() { if (KetteiTimer == 0) { KetteiTimer--; return true; } return false; }
    }
}
