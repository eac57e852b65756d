/*
 * HUD icon for one colored key. It flies from its start toward a target slot while spinning. It
 * vanishes as soon as the current stage's ColorKey entry for its color is false.
 */
using System;
using umw;

namespace FENNOVEL
{
    class UI_ColorKeys:Actor2DSprite
    {
        GimmickParams.KeysColor KeyColor;
        Vector2D tarPos;
        StageManagerScene SMS;

        public UI_ColorKeys(Vector2D InitPos, Vector2D TarPos, StageManagerScene sms, GimmickParams.KeysColor col)
        {
            Position = InitPos;
            SMS = sms;
            this.tarPos = TarPos;
            KeyColor = col;
            DrawingPriority = (int)Common.DrawingPriority.UI_Front;
        }
        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/item/Keys.dds");
            // Each color picks a 32×32 cell of the key texture: R uses 0, Y 1, B 2 and G 3.
            switch (KeyColor)
            {
                case GimmickParams.KeysColor.R:
                    Src = Common.CutTexture(0, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.G:
                    Src = Common.CutTexture(3, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.B:
                    Src = Common.CutTexture(2, 0, 32, 32);
                    break;
                case GimmickParams.KeysColor.Y:
                    Src = Common.CutTexture(1, 0, 32, 32);
                    break;
            }
        }
        public override void OnUpdate()
        {
            EntityStageScene ess = SMS.GetCurrentStageScene();
            if (!ess.GetStageparams().ColorKey[(int)KeyColor])
            {
                BeVanished();
                return;
            }
            Vector2D UnitVec;
            // Moves in steps of 10 pixels while more than 10 away, then in unit steps until within
            // 1. From 25 pixels it moves 10, then 10, then 1 per frame until 1 pixel remains.
            if ((tarPos - Position).Length() > 1)
            {
                UnitVec = tarPos - Position;
                UnitVec.Normalize();

                if ((tarPos - Position).Length() > 10)
                    UnitVec *= 10.0f;

                Position += UnitVec;
                this.Angle = (Angle + 36) % 360;

            }
            else
            {
                // Each frame adds 36 degrees, and after arrival the spin continues until it
                // reaches 0. From a multiple of 36 this takes at most ten frames, because 36
                // divides 360.
                if (Angle != 0)
                    Angle = (Angle + 36) % 360;
            }

        }
    }
}
