/*
 * Time-attack clock for the stage UI. It shows the StageManagerScene's elapsed time as minutes,
 * seconds and hundredths, and turns red once the time reaches the saved record for this world and
 * stage.
 */
using System;
using umw;

namespace FENNOVEL
{
    class UI_Time : Actor2DSprite
    {
        Actor2DText text;
        StageManagerScene SMS;
        public int MyCount = 0;
        UI_GEAR KeyGear;
        public bool CanAdd = false;

        uint OldTime;

        public UI_Time(StageManagerScene sms)
        {
            SMS = sms;

            this.DrawingPriority = (int)Common.DrawingPriority.UI_Front;
        }

        public override void OnStart()
        {
            Texture = GraphicsManager.CreateTexture("gfx/ui/neji.dds");

            Position = new Vector2D(548, 460);
            
            IsShown = false;
            
            Src = Common.CutTexture(1, 0, 32, 32);

            text = new Actor2DText();
            text.Font = Common.UzuraFont_mini;
            text.Position = Position + new Vector2D(30, 0);
            text.DrawingPriority = (int)Common.DrawingPriority.UI_Front;
            this.Scene.AddActor(text);


            KeyGear = new UI_GEAR(new Vector2D(580,490),1, new Vector2D(0.6f, 0.6f),GraphicsManager.CreateTexture("gfx/ui/WoodGear_50.dds"));
            KeyGear.Angle = 6;
            this.Scene.AddActor(KeyGear);

            var UI_CharactorBack = new Actor2DSprite();

            UI_CharactorBack.Texture = GraphicsManager.CreateTexture("gfx/ui/UI_CharactorBack.dds");
            UI_CharactorBack.Color = Color.Black;
            UI_CharactorBack.Color.A = 0.3f;

            UI_CharactorBack.Scale = new Vector2D(0.85f, 0.2f);
            UI_CharactorBack.Position = new Vector2D(580, 467);

            UI_CharactorBack.DrawingPriority = (int)Common.DrawingPriority.UI_Middle;


            this.Scene.AddActor(UI_CharactorBack);


            text.Color = Color.White;

            // A saved time of 0 is treated as no record, which keeps the clock white.
            OldTime = Common.CurrentSaveData.GetTimeAttackTime(SMS.ThisWorld, SMS.ThisStage);
        }
        public override void OnUpdate()
        {
            // The counter plus one becomes hundredths by multiplying by 100 and dividing by 60. A
            // counter of 3659 gives 6100, shown as "01:01.00": 6100/6000 is 1 minute, 61 % 60 is 1
            // second, and 6100 % 100 is 0.
            uint uTimeNow = 100 * (SMS.TimeAttackTime+1) / 60;

            int Sec = (int)((uTimeNow / 100) % 60);

            int Min = (int)(uTimeNow / (100 * 60)); 
       

            text.Text = String.Format("{0:D2}:{1:D2}.{2:D2}", Min,Sec, uTimeNow % 100);

            // White while the run is still below the saved record or there is none; red once it
            // ties or passes the record.
            if (SMS.TimeAttackTime+1 < OldTime||OldTime == 0)
            {
                text.Color = Color.White;
            }
            else
            {
                text.Color = Color.Red;
            }
            
        }

        public override void OnDraw()
        {
            base.OnDraw();
        }

    }
}
