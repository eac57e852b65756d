/*
 * Flying pickup icon that moves 20 pixels per frame toward the HUD counter. On arrival it sets
 * CanAdd on the stage UI's UI_CollectionItem so the counter starts climbing, then vanishes.
 */
using System;
using umw;

namespace FENNOVEL
{
    class UI_CollectionItemMover : Actor2DSprite
    {
        Vector2D tarPos;
        StageManagerScene SMS;
        bool big;
        public UI_CollectionItemMover(Vector2D InitPos, Vector2D TarPos,StageManagerScene sms,bool big)
        {
            Position = InitPos;
            SMS = sms;
            this.big = big;
            this.tarPos = TarPos;
            // Movement always targets (550, 460), whatever TarPos was passed.
            tarPos = new Vector2D(550, 460);
            
            Texture = GraphicsManager.CreateTexture("gfx/item/neji.dds");

            // A big pickup uses cell 0 of the texture and a small one uses cell 1.
            if(big)
            Src = Common.CutTexture(0, 0, 32, 32);
            else
            Src = Common.CutTexture(1, 0, 32, 32);

            DrawingPriority = (int)Common.DrawingPriority.UI_Front;
        }

        public override void OnUpdate()
        {
            Vector2D UnitVec;
            // Example: from 50 pixels away it moves 20, then 20; at 10 pixels it stops moving,
            // triggers the counter and vanishes.
            if ((tarPos - Position).Length() > 20)
            {
                UnitVec = tarPos - Position;
                UnitVec.Normalize();

                if ((tarPos - Position).Length() > 20)
                    UnitVec *= 20.0f;

                Position += UnitVec;

                

            }
            else
            {
                UI_CollectionItem UCI = SMS.GetStageUIScene().UCI;
                if (big)
                    UCI.CanAdd = true;
                else
                    UCI.CanAdd = true;

                BeVanished();

            }

        }
    }
}
