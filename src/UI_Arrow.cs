/*
 * Edge-of-screen pointer for a target actor. Each update converts the target's world position to
 * screen coordinates using the stage camera. When the target lies outside the 640x480 screen, the
 * arrow is rotated toward it and placed where the line from the screen centre to the target meets
 * a rectangle inset 30 pixels. An optional icon sprite follows the arrow, and the arrow is hidden
 * when disabled or when the target's scene is not the stage manager's current scene.
 */
using System;
using umw;

namespace FENNOVEL
{
    class UI_Arrow:Actor2DSprite
    {
        BaseActor2D TargetActor;

        Actor2DSprite Icon;
        Texture icon;
        public bool IsEnable=false;
        public UI_Arrow(BaseActor2D tarAct,Texture Icon=null,bool Red=false)
        {
            icon = Icon;
            TargetActor = tarAct;
            if (Red)
            {
                Texture = umw.GraphicsManager.CreateTexture("gfx/ui/ArrowR.dds");
            }
            else
            {
                Texture = umw.GraphicsManager.CreateTexture("gfx/ui/ArrowY.dds");
            }
            Color = umw.Color.Yellow;
            CenterOffset = new Vector2D(0, 20);
            DrawingPriority = (int)Common.DrawingPriority.UI_Front;
        }
        public override void OnStart()
        {
            if (icon != null)
            {
                Icon = new Actor2DSprite();
                Icon.Texture = icon;
                Icon.DrawingPriority = 18;
                Scene.AddActor(Icon);
            }
        }
        public override void OnUpdate()
        {
            // The icon copies the arrow's visibility and position before this update changes them,
            // so it lags the arrow by one update.
            if (Icon != null)
            {
                Icon.IsShown = IsShown;
                Icon.Position = Position;
            }

            if (TargetActor.Scene != ((EntityStageScene)TargetActor.Scene).ParentStageManager.GetCurrentStageScene() || !IsEnable)
            {
                IsShown = false;
                return;
            }

            // Converts to screen space: X becomes target.X minus camera.X plus half the screen
            // width, and Y becomes target.Y minus camera.Y plus 45% of the screen height, which
            // puts the camera at the horizontal centre, 45% of the way down.
            Vector2D TargetPoint = ((EntityStageScene)TargetActor.Scene).GetCamera().Position - TargetActor.Position;
            TargetPoint.X += Common.GameResolution.X * 0.5f;
            TargetPoint.X = Common.GameResolution.X - TargetPoint.X;

            TargetPoint.Y = Common.GameResolution.Y * 0.45f - TargetPoint.Y;

            Vector2D CameraPoint = new Vector2D(320, 240);

            if (!InVisibleArea(TargetPoint))
            {
                IsShown = true;

                float NoOut = 30;
                Vector2D NewPos = new Vector2D();
                // Each inset edge crossed by the segment between the centre and the target
                // overwrites NewPos, so the last matching edge in this order wins.
                if (Common.IsLineCrossed(TargetPoint, CameraPoint, new Vector2D(NoOut, NoOut), new Vector2D(640 - NoOut, NoOut)))
                {
                    NewPos = Common.GetCrossPoint(TargetPoint, CameraPoint, new Vector2D(NoOut, NoOut), new Vector2D(640 - NoOut, NoOut));
                }
                if (Common.IsLineCrossed(TargetPoint, CameraPoint, new Vector2D(NoOut, NoOut), new Vector2D(NoOut, 480 - NoOut)))
                {
                    NewPos = Common.GetCrossPoint(TargetPoint, CameraPoint, new Vector2D(NoOut, NoOut), new Vector2D(NoOut, 480 - NoOut));
                }
                if (Common.IsLineCrossed(TargetPoint, CameraPoint, new Vector2D(640 - NoOut, NoOut), new Vector2D(640 - NoOut, 480 - NoOut)))
                {
                    NewPos = Common.GetCrossPoint(TargetPoint, CameraPoint, new Vector2D(640 - NoOut, NoOut), new Vector2D(640 - NoOut, 480 - NoOut));
                }
                if (Common.IsLineCrossed(CameraPoint, TargetPoint, new Vector2D(640 - NoOut, 480 - NoOut), new Vector2D(NoOut, 480 - NoOut)))
                {
                    NewPos = Common.GetCrossPoint(TargetPoint, CameraPoint, new Vector2D(640 - NoOut, 480 - NoOut), new Vector2D(NoOut, 480 - NoOut));
                }
                Vector2D diff = TargetPoint - CameraPoint;
                // Angle in degrees from the screen centre toward the target, plus 90.
                Angle = (float)Math.Atan2(diff.Y, diff.X) * 180 / (float)Math.PI + 90;
                Position = NewPos;
            }
            else
            {
                IsShown = false;
            }
        }
        public bool InVisibleArea(Vector2D Pos)
        {
            // The bounds are inclusive, so a point exactly on the screen edge counts as visible.
            if (Pos.X < 0 || Pos.X > 640 || Pos.Y < 0 || Pos.Y > 480)
            {
                return false;
            }
            return true;
        }
        public Actor2DSprite GetIcon()
        {
            return Icon;
        }
    }
}
