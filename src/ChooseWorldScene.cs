/*
 * World-selection screen. It lays out stage photos in a three-by-two grid and moves a highlighted
 * selection among unlocked photos with the arrow keys. On the jump key it blinks the chosen photo,
 * then switches to that world's stage-select scene. The attack key asks through QuestionScene
 * whether to return to the title, and the answer comes back via GetQuestionResult. Photos are
 * indexed by the integer value of Common.WorldList, so the enum order and the photo order must
 * match. When built with DoSave, OnStart saves the current data and shows a popup.
 */
using System;

using umw;

namespace FENNOVEL
{
    class ChooseWorldScene : Scene2DPlus
    {
        /// <summary>
        /// One photo per world, sized from the WorldList value count minus one; PutStagePhoto fills
        /// indices 0 to 5.
        /// </summary>
        StagePhoto[] Photos;
        Common.WorldList CurrentPhoto;
        System.Random rnd;
        /// <summary>
        /// Frames since the scene started or since the return-to-title prompt closed; key presses
        /// count only after 10 frames.
        /// </summary>
        int Time;
        /// <summary>
        /// Frames left in the confirm blink, counting down from 60 once KetteiFlag is set.
        /// </summary>
        int KetteiTimer = 60;

        StaticSound SE_kettei;
        StaticSound SE_Cursole;

        bool KetteiFlag;
        bool doSave;

        public ChooseWorldScene(bool DoSave = false)
        {
            doSave = DoSave;

            Photos = new StagePhoto[System.Enum.GetValues(typeof(Common.WorldList)).Length-1];
            CurrentPhoto = Common.WorldList.World1;
            rnd = new Random();

            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
        }

        public override void OnStart()
        {
            Common.BGM.SetBGM("music/map.ogg", 16.5f, 64.5f);

            Actor2DSprite back = new Actor2DSprite();
            back.Texture = GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            back.CenterPosition = CenterPosition.LeftTop;
            AddActor(back);
            
            MoyoActorGen MoyoG = new MoyoActorGen(new Vector2D(-1, 1.0f));
            AddActor(MoyoG);


            Actor2DSprite cv = new Actor2DSprite();
            cv.Texture = GraphicsManager.CreateTexture("gfx/StageChose/ui_canvas.dds");
            cv.CenterPosition = CenterPosition.LeftTop;
            cv.Position = new Vector2D(30, 0);
            cv.DrawingPriority = 15;
            AddActor(cv);

            Actor2DText StageFont = new Actor2DText();
            StageFont.Text = "マップ選択";
            StageFont.Position = new Vector2D(320, 100);
            StageFont.Font = Common.UzuraFont_Black;
            StageFont.DrawingPriority = 17;
            AddActor(StageFont);


            SE_kettei = SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, Option.MaxSEVolume, false);
            SE_Cursole = SoundManager.CreateStaticSound("se/ui/cursor.wav", 10, Option.MaxSEVolume, false);

            PutStagePhoto();

            // Saving happens once, at scene start, with a popup telling the player.
            if (doSave)
            {
                SaveDataManager.SaveCurrentSaveData();
                PopUpActor popUp = new PopUpActor("オートセーブ中");
                AddActor(popUp);
            }
        }

        public void PutStagePhoto()
        {
            // Photo 0 is always selectable. Photo i (1 to 5) becomes selectable only when
            // IsWorldCleared returns true for index i. Placement uses i % 3 as column and i / 3 %
            // 2 as row, so i=1 sits at (320, 180), i=4 at (320, 310) and i=5 at (470, 310).
            // Texture files are numbered i+1.
            Photos[0] = new StagePhoto(new Vector2D(170, 180), 0, GraphicsManager.CreateTexture("gfx/StageChose/1.dds"));
            AddActor(Photos[0]);
            Photos[0].IsCanChose = true;
            for (int i = 1; i < 6; i++)
            {
                Photos[i] = new StagePhoto(new Vector2D(170 + 150 * (i % 3), 180 + 130 * (i / 3 % 2)), 0, GraphicsManager.CreateTexture(String.Format("gfx/StageChose/{0}.dds", i + 1)));
                AddActor(Photos[i]);
                if(SaveDataManager.IsWorldCleared(Common.CurrentSaveData, i)) Photos[i].IsCanChose = true;
            }

            // Labels are set after the photos are added. They still appear because StagePhoto
            // copies its text into the label on each update.
            Photos[0].text = "渓谷";
            Photos[1].text = "妖怪の山";
            Photos[2].text = "天界";
            Photos[3].text = "紅魔館";
            Photos[4].text = "魔法の森";
            Photos[5].text = "おまけ";
        }
        public override void OnUpdated()
        {
            Time++;

            // While confirming, input is ignored and the chosen photo blinks, with visibility set
            // by KetteiTimer / 8 % 2. Timer values 60 to 56 give 7 (hidden) and 55 to 48 give 6
            // (shown).
            if (KetteiFlag)
            {
                if (KetteiTimer > 0)
                {
                    if (KetteiTimer / 8 % 2 == 0)
                    {
                        Photos[(int)CurrentPhoto].IsShown = true;
                    }
                    else
                    {
                        Photos[(int)CurrentPhoto].IsShown = false;
                    }
                }
                // At 0 the scene stops updating before ChoiceStage runs, so the hand-over starts
                // only once.
                if (--KetteiTimer == 0)
                {
                    IsUpdated = false;
                    ChoiceStage();
                }
                return;
            }



            // Selection is recomputed every frame, and only the photo whose index equals
            // CurrentPhoto gets Current set.
            CurrentPhoto = GetNext();
            for (int i = 0; i < Photos.Length; i++)
            {
                if (CurrentPhoto == (Common.WorldList)i)
                {
                    Photos[i].Current = true;
                }
                else
                {
                    Photos[i].Current = false;
                }
            }
            // The Time > 10 guard ignores presses in the first 10 frames. Confirming returns at
            // once, so the same frame cannot also open the prompt.
            if (IO.GetJumpKeyState() == KeyState.CLICKED && Time > 10 && !KetteiFlag)
            {
                SE_kettei.Play();
                KetteiFlag = true;
                return;
            }
            if (IO.GetAttackKeyState() == KeyState.CLICKED && Time > 10)
            {
                // This scene pauses its own updates until GetQuestionResult resumes it, and plays
                // a newly created cancel sound.
                QuestionScene ask = new QuestionScene("タイトルにもどる？", 0, this);
                Core.AddScene(ask);
                IsUpdated = false;
                Time = 0;

                SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, Option.MaxSEVolume, false).Play();
            }
        }

        /// <summary>
        /// Maps this frame's arrow presses to the next selection. Left and right move along a row
        /// and wrap, and up and down switch rows. Most moves check IsCanChose, so a locked photo is
        /// skipped or the selection stays put. Checks run in the order written, so the first
        /// matching key wins. Example: on World2, Right goes to World3 if photo 2 is selectable,
        /// otherwise it wraps to World1. With no matching key, the current selection is returned.
        /// </summary>
        private Common.WorldList GetNext()
        {
            bool UpKey, DownKey, LeftKey, RightKey;
            if (IO.GetArrowRight() == KeyState.CLICKED)
                RightKey = true;
            else RightKey = false;
            if (IO.GetArrowLeft() == KeyState.CLICKED)
                LeftKey = true;
            else LeftKey = false;
            if (IO.GetArrowUp() == KeyState.CLICKED)
                UpKey = true;
            else UpKey = false;
            if (IO.GetArrowDown() == KeyState.CLICKED)
                DownKey = true;
            else DownKey = false;

            // The cursor sound plays on any arrow press, even when the selection does not change.
            if (UpKey || LeftKey || RightKey || DownKey)
                SE_Cursole.Play();


            switch (CurrentPhoto)
            {
                case Common.WorldList.World1:
                    if (RightKey && Photos[1].IsCanChose)
                        return Common.WorldList.World2;
                    if ((UpKey || DownKey) && Photos[3].IsCanChose)
                        return Common.WorldList.World4;
                    if (LeftKey && Photos[2].IsCanChose)
                        return Common.WorldList.World3;
                    break;

                case Common.WorldList.World2:
                    if (RightKey)
                    {
                        if(Photos[2].IsCanChose)
                        return Common.WorldList.World3;
                        return Common.WorldList.World1;
                    }

                    if ((UpKey || DownKey) && Photos[4].IsCanChose)
                        return Common.WorldList.World5;
                    if (LeftKey)
                        return Common.WorldList.World1;
                    break;

                case Common.WorldList.World3:
                    if (RightKey)
                        return Common.WorldList.World1;
                    if ((UpKey || DownKey) && Photos[5].IsCanChose)
                        return Common.WorldList.EX;
                    if (LeftKey)
                        return Common.WorldList.World2;
                    break;

                case Common.WorldList.World4:
                    if (RightKey)
                    {
                        if (Photos[4].IsCanChose)
                            return Common.WorldList.World5;
                        return Common.WorldList.World4;
                    }
                    if (LeftKey)
                    {
                        if (Photos[5].IsCanChose)
                            return Common.WorldList.EX;
                        if (Photos[4].IsCanChose)
                            return Common.WorldList.World5;
                        return Common.WorldList.World4;
                    }
                    if ((UpKey || DownKey) && Photos[0].IsCanChose)
                        return Common.WorldList.World1;
                    break;

                case Common.WorldList.World5:
                    if (RightKey)
                    {
                        if (Photos[5].IsCanChose)
                            return Common.WorldList.EX;
                        return Common.WorldList.World4;
                    }
                    if (DownKey && Photos[1].IsCanChose)
                        return Common.WorldList.World2;
                    if (LeftKey && Photos[3].IsCanChose)
                        return Common.WorldList.World4;
                    if (UpKey && Photos[1].IsCanChose)
                        return Common.WorldList.World2;
                    break;

                case Common.WorldList.EX:
                    if (RightKey)
                        return Common.WorldList.World4;
                    if (LeftKey)
                        return Common.WorldList.World5;
                    if (UpKey)
                        return Common.WorldList.World3;
                    if (DownKey)
                        return Common.WorldList.World3;
                    break;
            }

            return CurrentPhoto;
        }

        /// <summary>質問の答えを受け取るやつ</summary>
        public override void GetQuestionResult(int QuestionID, bool Result)
        {
            // Yes builds the title scene and hands over through the scene changer, leaving this
            // scene paused. No resets Time, so the closing key press is not read as input, and
            // resumes updating.
            if (Result)
            {
                Title TitleScene = new Title();
                Core.AddScene(TitleScene);
                Common.sceneManager.CreateSceneChanger(this, TitleScene, 30);
                IsUpdated = false;
            }else{
                Time = 0;
                IsUpdated = true;
            }
        }
        private void ChoiceStage()
        {
            // EX opens ChooseEXStageScene with 0 instead of the per-world ChooseStageScene. Either
            // way the new scene is added and then switched to through the scene manager.
            if (CurrentPhoto != Common.WorldList.EX)
            {
                ChooseStageScene ChoSta = new ChooseStageScene(CurrentPhoto);
                Core.AddScene(ChoSta);
                Common.sceneManager.CreateSceneChanger(this, ChoSta, 30);
            }
            else
            {
                ChooseEXStageScene ChoSta = new ChooseEXStageScene(0);
                Core.AddScene(ChoSta);
                Common.sceneManager.CreateSceneChanger(this, ChoSta, 30);
            }
        }

        public override void OnVanish()
        {

            base.OnVanish(); 
        }


    }
}
