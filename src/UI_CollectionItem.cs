/*
 * HUD counter for collected items out of 30. The shown MyCount climbs one step every 4 frames
 * toward the current stage's count while CanAdd is set, and snaps down if the stage count falls
 * below it. A wooden gear turns to 12 degrees per item. When the count reaches 30, the gear gives
 * one eased spin and then stops. OnStart creates the label, gear and dark backdrop, and OnVanish
 * removes them along with the counter.
 */
using System;
using umw;

namespace FENNOVEL
{
    class UI_CollectionItem : Actor2DSprite
    {
        Actor2DText text;
        StageManagerScene SMS;

        public int MyCount;
        UI_GEAR KeyGear;
        Actor2DSprite back;
        /// <summary>
        /// Set by an arriving UI_CollectionItemMover and cleared here once MyCount catches up.
        /// </summary>
        public bool CanAdd;
        int GearAngle;

        bool Complete;
        int CompleteTimer;

        public UI_CollectionItem(StageManagerScene sms)
        {
            SMS = sms;
            DrawingPriority = (int)Common.DrawingPriority.UI_Front;
        }


        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/ui/neji.dds");
            Position = new Vector2D(548, 460);

            Src = Common.CutTexture(1, 0, 32, 32);

            text = new Actor2DText();
            text.Font = Common.UzuraFont_mini;
            text.Position = Position + new Vector2D(40, 0);
            text.DrawingPriority = (int)Common.DrawingPriority.UI_Front;
            Scene.AddActor(text);

            KeyGear = new UI_GEAR(new Vector2D(580, 490), 0, new Vector2D(0.6f, 0.6f), GraphicsManager.CreateTexture("gfx/ui/WoodGear_50.dds"));
            KeyGear.Angle = 6;
            Scene.AddActor(KeyGear);

            back = new Actor2DSprite();
            back.Texture = GraphicsManager.CreateTexture("gfx/ui/UI_CharactorBack.dds");
            back.Color = Color.Black;
            back.Color.A = 0.3f;
            back.Scale = new Vector2D(0.85f, 0.2f);
            back.Position = new Vector2D(580, 467);
            back.DrawingPriority = (int)Common.DrawingPriority.UI_Middle;
            Scene.AddActor(back);
            

        }

        public override void OnUpdate()
        {
            
            // Example: with a stage count of 3, MyCount 0 and CanAdd true, the display reaches 3
            // after three steps on frames divisible by 4, then CanAdd is cleared.
            if (Time % 4 == 0 && SMS.GetCurrentStageParams().GetCollectItemCount() > MyCount&&CanAdd)
            {
                MyCount++;
            }
            if (SMS.GetCurrentStageParams().GetCollectItemCount() == MyCount)
            {
                CanAdd = false;
            }
            if (SMS.GetCurrentStageParams().GetCollectItemCount() < MyCount)
            {
                MyCount = SMS.GetCurrentStageParams().GetCollectItemCount();
            }

            // Counts above 30 also show as 30/30 in green.
            if (MyCount < 30)
            {
                text.Color = Color.White;
                text.Text = String.Format("{0:D2}/30", MyCount);
            }
            else
            {
                text.Color = Color.Green;
                text.Text = String.Format("30/30");
            }

            if (MyCount == 30)
            {
                if (!Complete)
                {
                    Complete = true;
                    CompleteTimer = 0;
                }
                // Speed follows 7·sin(π·t/60) for t from 0 to 59, rising to 7 at t=30 and falling
                // back near 0, after which it is held at 0. Complete keeps this from restarting
                // while the count stays at 30.
                if (CompleteTimer < 60)
                {
                    KeyGear.SetSpeed(7.0f * (float)Math.Sin(2 * Math.PI * CompleteTimer / 60 / 2));
                    CompleteTimer++;
                }
                else
                    KeyGear.SetSpeed(0);
            }
            else
            {
                Complete = false;
                // The target angle is 12 degrees per item, so 5 items give 60. The gear steps 2
                // degrees per frame toward it, clamps on reaching it, and snaps straight down if
                // already past it.
                GearAngle = MyCount * 12;
                if (GearAngle >= 360)
                    GearAngle = 0;
                if (KeyGear.Angle < GearAngle)
                    KeyGear.Angle += 2;
                if (KeyGear.Angle >= GearAngle)
                    KeyGear.Angle = GearAngle;
            }
        }

        public override void OnDraw()
        {
            base.OnDraw(); 
        }

        public override void OnVanish(Actor2DReasonForVanished reason)
        {
            text.BeVanished();
            KeyGear.BeVanished();
            back.BeVanished();
            base.OnVanish(reason);
        }

    }
}
