/*
 * Shows the menu for the extra world: a background, three wooden plates for two stages and a sound
 * room, a cursor actor that glides to the selected plate, and the total neji count out of 900.
 * ChooseEXStageScene reads the save data once in OnStart and gives each StagePlateEX its own best
 * time and the shared neji total. Each plate then decides in its own OnStart whether it is
 * unlocked. On every update the scene reads keys, moves CurrentChoice over unlocked plates only
 * and marks the selected plate, which the plate uses to tint itself. Confirming waits a fixed
 * delay and then asks the chosen plate to switch scenes, while cancelling returns to world
 * selection.
 */
using System;
using Collision2D;
using umw;


namespace FENNOVEL
{
    class ChooseEXStageScene : Scene2DPlus
    {
        /// <summary>
        /// The values double as indexes into plates, so their order must match the array filled in
        /// OnStart; ChoiceCount is also taken from this enum's size.
        /// </summary>
        public enum ExChoice
        {
            Stage1 = 0,
            Stage2 = 1,
            SoundRoom = 2
        }

        public StaticSound SE_Kettei;
        public StaticSound SE_Cancel;
        public StaticSound SE_Select;
        /// <summary>
        /// Set once the jump key confirms a choice; from then on OnUpdated only counts down
        /// KetteiTimer and ignores all input.
        /// </summary>
        bool Kettei;
        bool DoSave;
        /// <summary>
        /// Updates to wait after confirming before the chosen plate starts its scene: 40
        /// decrements, then the switch happens on the next update.
        /// </summary>
        int KetteiTimer = 40;
        readonly int ChoiceCount;
        StagePlateEX[] plates;
        /// <summary>
        /// Index into plates. The constructor takes the caller's value as given, and cursor moves
        /// keep it within 0 to ChoiceCount-1.
        /// </summary>
        int CurrentChoice;
        StageLanletixActor lanletix;

        /// <summary>
        /// doSave makes OnStart write the current save data and show a pop-up.
        /// </summary>
        public ChooseEXStageScene(int CurrentChoice, bool doSave = false)
        {
            DoSave = doSave;
            this.VirtualScreen = new umw.RectF(0.0f, 0.0f, Common.GameResolution.X, Common.GameResolution.Y);
            this.CurrentChoice = CurrentChoice;
            // Three here, one per ExChoice value; it sizes plates and bounds every cursor wrap.
            ChoiceCount = Enum.GetValues(typeof(ExChoice)).Length;

            SE_Cancel = SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, Option.MaxSEVolume, false);
            SE_Kettei = SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, Option.MaxSEVolume, false);
            SE_Select = SoundManager.CreateStaticSound("se/ui/cursor.wav", 10, Option.MaxSEVolume, false);
        }

        public override void OnStart()
        {
            Actor2DSprite TitleBack = new Actor2DSprite();
            TitleBack.Texture = GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            TitleBack.CenterPosition = CenterPosition.LeftTop;
            this.AddActor(TitleBack);


            MoyoActorGen moyo = new MoyoActorGen(new Vector2D(0, -2));
            AddActor(moyo);


            Actor2DSprite UI_Canvas = new Actor2DSprite();
            UI_Canvas.Texture = GraphicsManager.CreateTexture("gfx/StageChose/ui_canvas.dds");
            UI_Canvas.CenterPosition = CenterPosition.LeftTop;
            UI_Canvas.Position = new Vector2D(30, 0);
            UI_Canvas.DrawingPriority = 15;
            this.AddActor(UI_Canvas);


            plates = new StagePlateEX[ChoiceCount];

            // Computed once, so the plates and the counter text all show this same snapshot.
            int AllNejiCount = Common.CurrentSaveData.GetAllNejiCount();


            const int PosX = 200;
            const int PosY = 110;
            const int Spacing = 49;

            // Plates sit 49 pixels apart starting at y 110, so the third is at y 208. The
            // SoundRoom plate is given the stored time of StageList.Stage3.
            plates[0] = new StagePlateEX(new Vector2D(PosX, PosY), ExChoice.Stage1, AllNejiCount, Common.CurrentSaveData.GetTimeAttackTime(Common.WorldList.EX, Common.StageList.Stage1));
            plates[1] = new StagePlateEX(new Vector2D(PosX, PosY + Spacing), ExChoice.Stage2, AllNejiCount, Common.CurrentSaveData.GetTimeAttackTime(Common.WorldList.EX, Common.StageList.Stage2));
            plates[2] = new StagePlateEX(new Vector2D(PosX, PosY + Spacing * 2), ExChoice.SoundRoom, AllNejiCount, Common.CurrentSaveData.GetTimeAttackTime(Common.WorldList.EX, Common.StageList.Stage3));


            for (int i = 0; i < ChoiceCount; i++)
            {
                AddActor(plates[i]);
            }

            lanletix = new StageLanletixActor();
            // Starts the cursor already on the plate for the initial choice instead of gliding
            // there.
            lanletix.Position = plates[CurrentChoice].Position;
            AddActor(lanletix);

            Common.BGM.SetBGM("music/map.ogg", 16.5f, 64.5f);

            //オートセーブ
            if (DoSave)
            {
                // Runs only when the scene was created with doSave; the pop-up is added after the
                // save call returns.
                SaveDataManager.SaveCurrentSaveData();
                PopUpActor pua = new PopUpActor("オートセーブ中");
                AddActor(pua);
            }


            Actor2DSprite neji = new Actor2DSprite();
            neji.DrawingPriority = 17;
            neji.Texture = GraphicsManager.CreateTexture("gfx/item/neji.dds");
            neji.Src = Common.CutTexture(1, 0, 32, 32);
            neji.Position = new Vector2D(430, 370);
            AddActor(neji);

            Actor2DText AllNejiCountText = new Actor2DText();
            // {0,3} right-aligns the count in three characters, so 45 shows as " 45/900".
            AllNejiCountText.Text = String.Format("{0,3}/{1}", AllNejiCount, 900);
            AllNejiCountText.Font = Common.UzuraFont_mini;
            AllNejiCountText.DrawingPriority = 17;
            AllNejiCountText.Position = neji.Position + new Vector2D(50, 0);
            AddActor(AllNejiCountText);
        }

        public override void OnUpdated()
        {
            // The confirmed state is checked before any input, so once a choice is made neither
            // cancel nor the cursor keys do anything.
            if (Kettei)
            { 
                if (KetteiTimer > 0)
                {
                    KetteiTimer--;
                    return;
                }
                else
                {
                    // The timer has reached 0. The plate builds and switches to its scene, and
                    // setting IsUpdated to false stops this scene from calling StartThisStage
                    // again.
                    plates[CurrentChoice].StartThisStage();
                    IsUpdated = false;
                    return;
                }
            }
            else if (IO.GetJumpKeyState() == KeyState.CLICKED)
            {
                Kettei = true;
                SE_Kettei.Play();
                // Freezes the cursor actor on the chosen plate during the delay.
                lanletix.IsUpdated = false;
                return;
            }
            else if (IO.GetAttackKeyState() == KeyState.CLICKED)
            {
                SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, Option.MaxSEVolume, false).Play();
                // Leaves for world selection with a 30-step transition. Setting IsUpdated to false
                // keeps later updates from reading keys or starting a second transition.
                ChooseWorldScene Next = new ChooseWorldScene(false);
                Core.AddScene(Next);
                Common.sceneManager.CreateSceneChanger(this, Next, 30, true);
                IsUpdated = false;
                return;
            }

            // カーソル移動
            if (IO.GetArrowUp() == KeyState.CLICKED)
            {
                do
                {
                    // Adding ChoiceCount before subtracting keeps the value non-negative: from 0
                    // with three choices, (0+3-1)%3 = 2. The loop skips locked plates, so if 2 and
                    // 1 are both locked it steps on to 0. Stage1 always sets canPlay, so the loop
                    // stops there at the latest.
                    CurrentChoice = (CurrentChoice + ChoiceCount - 1) % ChoiceCount;
                } while (!plates[CurrentChoice].canPlay);
                SE_Select.Play();
            }
            if (IO.GetArrowDown() == KeyState.CLICKED)
            {
                do
                {
                    // The same skip over locked plates in the downward direction, wrapping from 2
                    // back to 0.
                    CurrentChoice = (CurrentChoice + 1) % ChoiceCount;
                } while (!plates[CurrentChoice].canPlay);
                SE_Select.Play();
            }

            // Called on every update, so the cursor keeps following the selection even when it has
            // not changed.
            lanletix.move(plates[CurrentChoice].Position);

            // Exactly one plate is marked; StagePlateEX.OnUpdate reads this to choose white or
            // gray.
            for (int i = 0; i < ChoiceCount; i++)
            {
                if (i == CurrentChoice)
                    plates[i].IsChose = true;
                else
                    plates[i].IsChose = false;
            }
        }
    }

    /// <summary>
    /// One menu entry. OnStart decides its lock state and labels from the neji total, OnUpdate
    /// restyles it every frame, and StartThisStage opens the scene for its choice.
    /// </summary>
    class StagePlateEX : Actor2DSprite
    {
        bool isTimeAttackMode;
        Texture TX_TimeAttack;

        Actor2DText text_StageName;
        Actor2DText text_Neji;
        Actor2DText text_TimeAttack;

        /// <summary>
        /// Read by the scene's cursor loop to skip this plate; set in OnStart from the unlock
        /// thresholds.
        /// </summary>
        public bool canPlay;
        ChooseEXStageScene.ExChoice exChoice;

        uint TATime;
        public bool IsChose;
        int allNejiCount;

        string NoCanPlayText;

        public StagePlateEX(Vector2D Pos, ChooseEXStageScene.ExChoice ExChoice, int AllNejiCount, uint TimeAttackTime)
        {
            allNejiCount = AllNejiCount;
            TX_TimeAttack = GraphicsManager.CreateTexture("gfx/ui/WoodP2.dds");
            DrawingPriority = 16;
            Texture = TX_TimeAttack;
            Position = Pos;
            // Always true here, so both stages open in time attack mode.
            isTimeAttackMode = true;
            TATime = TimeAttackTime;
            exChoice = ExChoice;
        }
        public override void OnStart()
        {
            text_StageName = new Actor2DText();
            text_StageName.Font = Common.UzuraFont_Black;
            text_StageName.FontSize = 25;
            text_StageName.Position = Position + new Vector2D(0, 0);
            Scene.AddActor(text_StageName);

            text_Neji = new Actor2DText();
            text_Neji.Font = Common.UzuraFont_mini;
            text_Neji.Position = Position + new Vector2D(135, 0);
            Scene.AddActor(text_Neji);

            text_TimeAttack = new Actor2DText();
            text_TimeAttack.Font = Common.UzuraFont_mini;
            switch (exChoice)
            {
                case ChooseEXStageScene.ExChoice.Stage1:
                    text_StageName.Text = "Stage1";
                    canPlay = true;
                    break;
                case ChooseEXStageScene.ExChoice.Stage2:
                    text_StageName.Text = "Stage2";
                    // Stage2 unlocks at 450 neji; with 300 collected, the message asks for 150
                    // more.
                    if (allNejiCount >= 450)
                    {
                        canPlay = true;
                    }
                    else
                    {
                        canPlay = false;
                        NoCanPlayText = String.Format("あとネジが{0,3}コ必要です", 450 - allNejiCount);
                    }
                    break;
                case ChooseEXStageScene.ExChoice.SoundRoom:
                    text_StageName.Text = "SoundRoom";
                    // SoundRoom needs all 900 neji; with 899, the message reports "  1", padded to
                    // three characters.
                    if (allNejiCount >= 900)
                    {
                        canPlay = true;
                    }
                    else
                    {
                        canPlay = false;
                        NoCanPlayText = String.Format("あとネジが{0,3}コ必要です", 900 - allNejiCount);
                    }
                    break;
            }
            // 0 means no time has been recorded, shown as dashes.
            if (TATime == 0)
            {
                text_TimeAttack.Text = "--分--秒--";
            }
            else
            {
                // Converts the stored value, counted at 60 per second, into hundredths. For
                // example, 3723 gives 6205, so 62 seconds become 1 minute 2 seconds with 05 left
                // over, shown as 01分02秒05.
                uint seiko = TATime * 100 / 60;
                int second = ((int)seiko / 100) % 60;
                int minute = ((int)seiko / 100) / 60;

                text_TimeAttack.Text = String.Format("{0:D2}分{1:D2}秒{2:D2}", minute, second, seiko % 100);
            }
            text_TimeAttack.Position = Position + new Vector2D(250, 0);
            Scene.AddActor(text_TimeAttack);

            text_TimeAttack.DrawingPriority = 17;
            text_StageName.DrawingPriority = 17;
            text_Neji.DrawingPriority = 17;
        }
        public override void OnUpdate()
        {
            // White for the selected plate, gray for the rest.
            if (IsChose)
                Color = Color.White;
            else
                Color = Color.Gray;
            if (canPlay)
            {
                // An unlocked sound room shows no time, only a note that music can be heard, and
                // returns before the speedrun styling below.
                if (exChoice == ChooseEXStageScene.ExChoice.SoundRoom)
                {
                    text_TimeAttack.IsShown = false;
                    text_Neji.Position = Position + new Vector2D(200, 0);
                    text_Neji.Text = String.Format("BGMが聴けます");
                    return;
                }
                Texture = TX_TimeAttack;
                text_Neji.Position = Position + new Vector2D(135, 0);
                text_Neji.Text = String.Format("Speedrun! ");
                text_Neji.Color = Color.Red;
            }
            else
            {
                // Locked plates show how many neji are missing in place of the time.
                text_Neji.Text = NoCanPlayText;
                text_Neji.Color = Color.White;
                text_TimeAttack.IsShown = false;
                text_Neji.Position = Position + new Vector2D(200, 0);
            }
        }
        public void StartThisStage()
        {

            switch (exChoice)
            {
                case ChooseEXStageScene.ExChoice.Stage1:
                case ChooseEXStageScene.ExChoice.Stage2:
                    // The stage number passed is the choice plus one, and the StageList value is
                    // the choice's number cast directly. So Stage1 gives 1 and value 0, and Stage2
                    // gives 2 and value 1.
                    StageManagerScene sms = CreateStageManagerFromMapData.CreateStageManagerScene(6, (int)exChoice + 1, Common.WorldList.EX, (Common.StageList)exChoice, isTimeAttackMode);
                    Core.AddScene(sms);
                    Common.sceneManager.CreateSceneChanger(Scene, sms, 30, true);
                    break;
                case ChooseEXStageScene.ExChoice.SoundRoom:
                    // The sound room is a separate scene, reached with the same 30-step
                    // transition.
                    SoundRoom sr = new SoundRoom();
                    Core.AddScene(sr);
                    Common.sceneManager.CreateSceneChanger(Scene, sr, 30, true);
                    break;
            }


        }
    }
}
