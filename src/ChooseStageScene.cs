/*
 * Runs the stage-select screen for one world. OnStart builds the world background, six stage
 * plates and a cursor character on the starting plate, then optionally autosaves; each plate's
 * lock, clear flag, collected count and best time come from the current save data. Each OnUpdated
 * reads the keys to move the choice over unlocked plates, toggle a plate's time-attack mode, go
 * back to the world chooser, or confirm. Confirming waits out a countdown and then asks the chosen
 * StagePlate to start its stage. The IsChose flag, written to every plate on each update, drives
 * how each plate draws itself.
 */
using System.Windows.Forms;
using umw;

namespace FENNOVEL
{
    class ChooseStageScene : Scene2DPlus
    {
        /// <summary>
        /// World whose background, save data and plates this screen shows; it stays fixed for the
        /// scene's lifetime.
        /// </summary>
        Common.WorldList ThisWorld;
        public StaticSound SE_Kettei;
        public StaticSound SE_Cancel;
        public StaticSound SE_Select;
        /// <summary>
        /// Set once the jump key confirms a stage; from then on OnUpdated only counts KetteiTimer
        /// down and reads no input.
        /// </summary>
        private bool Kettei = false;
        /// <summary>
        /// Each update after confirmation decrements this once, so with 40 the stage starts on the
        /// 41st update after the confirming one.
        /// </summary>
        int KetteiTimer = 40;
        /// <summary>
        /// When true, OnStart writes the save data and adds an autosave pop-up.
        /// </summary>
        bool DoSave = false;
        /// <summary>
        /// CurrentChoice must be 0 to 5, because OnStart indexes the plates array with it to place
        /// the cursor; it is not checked against the plate's lock.
        /// </summary>
        public ChooseStageScene(Common.WorldList wl, int CurrentChoice = 0, bool doSave = false)
        {
            DoSave = doSave;
            ThisWorld = wl;
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
            this.CurrentChoice = CurrentChoice;

            // The cancel, confirm and cursor sounds are loaded once per scene at the option's
            // maximum effect volume.
            SE_Cancel = umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, Option.MaxSEVolume, false);
            SE_Kettei = umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, Option.MaxSEVolume, false);
            SE_Select = umw.SoundManager.CreateStaticSound("se/ui/cursor.wav", 10, Option.MaxSEVolume, false);
        }
        public override void OnStart()
        {
            //すべてのステージのベース
            Texture TX_ThisWorld = null;

            // Picks one of five background textures by world; any other world value leaves
            // TX_ThisWorld null, and the background sprite is given that null texture.
            switch (ThisWorld)
            {
                case Common.WorldList.World1:
                    TX_ThisWorld = GraphicsManager.CreateTexture(@"gfx/StageChose/back1.dds");
                    break;
                case Common.WorldList.World2:
                    TX_ThisWorld = GraphicsManager.CreateTexture(@"gfx/StageChose/back2.dds");
                    break;
                case Common.WorldList.World3:
                    TX_ThisWorld = GraphicsManager.CreateTexture(@"gfx/StageChose/back3.dds");
                    break;
                case Common.WorldList.World4:
                    TX_ThisWorld = GraphicsManager.CreateTexture(@"gfx/StageChose/back4.dds");
                    break;
                case Common.WorldList.World5:
                    TX_ThisWorld = GraphicsManager.CreateTexture(@"gfx/StageChose/back5.dds");
                    break;
            }
            // The background is drawn with its top-left corner at the scene origin, behind the
            // plates (priority 16) and the cursor (17).
            Actor2DSprite BG = new Actor2DSprite()
            {
                Texture = TX_ThisWorld,
                DrawingPriority = 15,
                CenterPosition = CenterPosition.LeftTop
            };
            AddActor(BG);

            //背景
            Actor2DSprite UICanvas = new Actor2DSprite()
            {
                Texture = GraphicsManager.CreateTexture(@"gfx/StageChose/ui_canvas.dds"),
                CenterPosition = CenterPosition.LeftTop,
                Position = new Vector2D(30, 0),
                DrawingPriority = 15
            };
            AddActor(UICanvas);

            //ステージ
            plates = new StagePlate[6];

            // Builds exactly six plates, with indices 0 to 5 cast to StageList, stacked 49 pixels
            // apart from y=110, so the last plate sits at y=355.
            for (int i = 0; i <= 5; i++)
            {
                bool CanPlay = false;
                // Unlock rule: the first stage is always playable, and each later stage only once
                // the previous stage of this world is cleared; for i=3 this checks stage index 2.
                // Because plate 0 is always unlocked, the selection loops in OnUpdated always find
                // a playable plate.
                if (i == 0 || Common.CurrentSaveData.IsStageCleared(ThisWorld, (Common.StageList)(i - 1)))
                {
                    CanPlay = true;
                }
                // Each plate receives its own clear flag, collected count and best time-attack
                // value, all read from the save data for this world and stage index.
                plates[i] = new StagePlate(new Vector2D(200, 110 + 49 * i), ThisWorld, (Common.StageList)i, CanPlay, Common.CurrentSaveData.IsStageCleared(ThisWorld, (Common.StageList)i), Common.CurrentSaveData.GetStageCollectedItems(ThisWorld, (Common.StageList)i), Common.CurrentSaveData.GetTimeAttackTime(ThisWorld, (Common.StageList)i));
                AddActor(plates[i]);
            }

            //ニトリ
            lanletix = new StageLanletixActor();
            // The cursor starts exactly on the plate given by the constructor's CurrentChoice;
            // later updates ease it between plates.
            lanletix.Position = plates[CurrentChoice].Position;
            AddActor(lanletix);

            Common.BGM.SetBGM("music/map.ogg", 16.5f, 64.5f);

            // Saving happens here in OnStart, so it runs once per scene; the pop-up is added only
            // in that case.
            if (DoSave)
            {
                SaveDataManager.SaveCurrentSaveData();
                PopUpActor pop = new PopUpActor("オートセーブ中");
                AddActor(pop);
            }
        }
        StagePlate[] plates;
        int CurrentChoice;

        StageLanletixActor lanletix;
        public override void OnUpdated()
        {
            // Confirmed state: counts KetteiTimer down to zero, then hands off to the chosen plate
            // and sets IsUpdated to false, so this scene stops updating and the stage is not
            // started a second time.
            if (Kettei)
            {
                if (KetteiTimer > 0)
                {
                    KetteiTimer--;
                    return;
                }
                plates[CurrentChoice].StartThisStage();

                IsUpdated = false;
                return;
            }

            // Confirm only sets the flag and plays the sound; the stage starts after the delay
            // above. It also stops the cursor actor's own updates.
            if (IO.GetJumpKeyState() == KeyState.CLICKED)
            {
                Kettei = true;
                SE_Kettei.Play();
                lanletix.IsUpdated = false;
                return;
            }

            // Back: plays a newly created cancel sound, adds a fresh world chooser, starts a
            // 30-long transition to it, and stops this scene's updates so no further keys are
            // handled here.
            if (IO.GetAttackKeyState() == KeyState.CLICKED)
            {
                umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, Option.MaxSEVolume, false).Play();

                ChooseWorldScene cws = new ChooseWorldScene(false);
                Core.AddScene(cws);
                Common.sceneManager.CreateSceneChanger(this, cws, 30);
                IsUpdated = false;
                return;
            }

            // Up steps backwards with wrap-around: adding 5 and then taking modulo 6 equals
            // subtracting 1, so 0 becomes 5 and 3 becomes 2. The loop keeps stepping past locked
            // plates, and because plate 0 is always playable it ends within six steps.
            if (IO.GetArrowUp() == KeyState.CLICKED)
            {
                do
                {
                    CurrentChoice += 6-1;
                    CurrentChoice %= 6;
                } while (!plates[CurrentChoice].canPlay);
                SE_Select.Play();
            }
            // Down steps forward with wrap-around, so 5 becomes 0, and skips locked plates the
            // same way.
            if (IO.GetArrowDown() == KeyState.CLICKED)
            {
                do
                {
                    CurrentChoice++;
                    CurrentChoice %= 6;
                } while (!plates[CurrentChoice].canPlay);
                SE_Select.Play();
            }
            // Either horizontal arrow asks the chosen plate to flip its time-attack mode; the
            // plate decides whether the flip is allowed.
            if (IO.GetArrowRight() == KeyState.CLICKED || IO.GetArrowLeft() == KeyState.CLICKED)
            {
                plates[CurrentChoice].ChangeTAMode();
            }

            // This is called on every update, not only when the choice changes, so the cursor
            // always heads for the current plate.
            lanletix.move(plates[CurrentChoice].Position);

            // Exactly one plate is marked as chosen. The others lose the flag, which also makes
            // them drop time-attack mode in their next OnUpdate.
            for (int i = 0; i < 6; i++)
            {
                if(i==CurrentChoice)
                {
                    plates[i].IsChose = true;
                    continue;
                }
                plates[i].IsChose = false;
            }
        }
    }
    /// <summary>
    /// One row of the stage list: a wood plate sprite that, in OnStart, adds text and icon actors
    /// showing the stage name, collected count and best time, and that can launch its stage.
    /// </summary>
    class StagePlate:Actor2DSprite
    {
        /// <summary>
        /// This is on only while the plate is chosen and the player has toggled it; OnUpdate clears
        /// it whenever IsChose is false and swaps the texture and text to match.
        /// </summary>
        bool isTimeAttackMode = false;
        #region プレートの値
        private Texture TX_Normal;
        private Texture TX_TimeAttack;

        private Actor2DText text_StageName;

        private Actor2DText text_Neji;
        private Actor2DText text_TimeAttack;

        private Actor2DSprite Neji;

        private readonly Common.WorldList ThisWorld;
        private readonly Common.StageList ThisStage;
        bool IsCleared;
        /// <summary>
        /// The lock state is fixed at construction; a locked plate hides every part and is skipped
        /// by the chooser's cursor.
        /// </summary>
        public readonly bool canPlay;

        int NejiCount;
        Actor2DSprite Arrow;
        /// <summary>
        /// Best time-attack value from the save data, where 0 means no record; OnStart treats the
        /// value as sixtieths of a second.
        /// </summary>
        uint TATime;
        #endregion
        /// <summary>
        /// Written on each update by the chooser; it decides the highlight colour, the arrow, and
        /// whether time-attack mode is kept.
        /// </summary>
        public bool IsChose;
        public StagePlate(Vector2D Pos, Common.WorldList world, Common.StageList stage, bool canPlay, bool isCleared, int NejiCount,uint TimeAttackTime)
        {
            this.NejiCount = NejiCount;
            // Both plate textures are loaded up front, so OnUpdate only has to swap references.
            TX_Normal = GraphicsManager.CreateTexture(@"gfx/ui/WoodP1.dds");
            TX_TimeAttack = GraphicsManager.CreateTexture(@"gfx/ui/WoodP2.dds");

            this.DrawingPriority = 16;

            this.Texture = TX_Normal;
            this.Position = Pos;
            ThisWorld = world;
            ThisStage = stage;
            this.canPlay = canPlay;

            this.IsCleared = isCleared;

            TATime = TimeAttackTime;
        }
        public override void OnStart()
        {
            text_StageName = new Actor2DText();
            text_StageName.Font = Common.UzuraFont_Black;
            // For the EX world the name text is left unset. Otherwise stage index n is shown as
            // Stage n+1 (index 2 gives "Stage3"), and the boss stage shows BOSS.
            if (ThisWorld != Common.WorldList.EX)
            {
                if (ThisStage != Common.StageList.StageBoss)
                {
                    text_StageName.Text = string.Format("Stage{0}", (int)ThisStage + 1);
                }
                else
                {
                    text_StageName.Text = "BOSS";
                }
            }
            text_StageName.Position = Position + new Vector2D(0, 0);
            Scene.AddActor(text_StageName);

            text_Neji = new Actor2DText();
            text_Neji.Font = Common.UzuraFont_mini;
            // Two-digit count out of 30; for example, 7 becomes "07/30".
            text_Neji.Text = string.Format("{0:D2}/30", NejiCount);
            text_Neji.Position = Position + new Vector2D(135, 0);
            Scene.AddActor(text_Neji);

            text_TimeAttack = new Actor2DText();
            text_TimeAttack.Font = Common.UzuraFont_mini;
            if(TATime==0)
            {
                text_TimeAttack.Text = "--分--秒--";
            }
            else
            {
                // Converts sixtieths of a second into hundredths and then splits the result.
                // Example: TATime 3725 gives ScoreInt 372500/60 = 6208 (integer division), which
                // is 62 whole seconds, shown as 01分02秒08.
                uint ScoreInt = (TATime * 100) / 60;
                int Seconds = (int)(ScoreInt / 100 % 60);
                int Minutes = (int)(ScoreInt / 100 / 60);
                text_TimeAttack.Text = string.Format("{0:D2}分{1:D2}秒{2:D2}", Minutes, Seconds, ScoreInt % 100);
            }
            text_TimeAttack.Position = Position + new Vector2D(250, 0);
            Scene.AddActor(text_TimeAttack);

            text_TimeAttack.DrawingPriority = 17;
            text_StageName.DrawingPriority = 17;
            text_Neji.DrawingPriority = 17;

            Neji = new Actor2DSprite();
            Neji.Position = Position + new Vector2D(95, 0);
            Neji.Texture = GraphicsManager.CreateTexture(@"gfx/item/neji.dds");
            Neji.Src = Common.CutTexture(1, 0, 32, 32);
            Neji.DrawingPriority = 16;
            Scene.AddActor(Neji);

            // On a locked plate the plate, its texts and its icon are hidden; the arrow below
            // starts hidden in every case.
            if (!canPlay)
            {
                IsShown = false;
                text_Neji.IsShown = false;
                text_StageName.IsShown = false;
                text_TimeAttack.IsShown = false;
                Neji.IsShown = false;
            }

            Arrow = new Actor2DSprite();
            Arrow.Texture = GraphicsManager.CreateTexture(@"gfx/ui/SwitchArrow.dds");
            Arrow.Position = Position;
            Arrow.DrawingPriority = 17;
            // The red arrow is shown only while the plate is chosen and all 30 items are
            // collected.
            Arrow.Color = Color.Red;
            Arrow.IsShown = false;
            Scene.AddActor(Arrow);
        }
        public override void OnUpdate()
        {
            // The chosen plate is drawn white. Unchosen plates are drawn gray and forced out of
            // time-attack mode, so moving the cursor away cancels it.
            if (IsChose)
            {
                Color = umw.Color.White;

                if(NejiCount==30)
                {
                    Arrow.IsShown = true;
                }
                else
                {
                    Arrow.IsShown = false;
                }
            }
            else
            {
                Color = umw.Color.Gray;
                isTimeAttackMode = false;
                Arrow.IsShown = false;
            }
            // Text, texture and icon are rewritten on every update rather than on change, so each
            // branch must restore everything the other branch alters.
            if (isTimeAttackMode)
            {
                Texture = TX_TimeAttack;
                Neji.IsShown = false;
                text_Neji.Text = @"Speedrun! ";
                text_Neji.Color = Color.Red;
            }
            else
            {
                text_Neji.Text = string.Format("{0:D2}/30", NejiCount);
                // Keeps the icon hidden on locked plates, matching OnStart.
                if (canPlay)
                {
                    Neji.IsShown = true;
                }
                else
                {
                    Neji.IsShown = false;
                }
                // The count turns green once all 30 items are collected.
                if (NejiCount == 30)
                {
                    text_Neji.Color = Color.Green;
                }
                else
                {
                    text_Neji.Color = Color.White;
                }
                Texture = TX_Normal;
            }
        }
        public void ChangeTAMode()
        {
            // The toggle is allowed only for a cleared stage with all 30 items; otherwise nothing
            // changes and no sound plays.
            if(IsCleared&&NejiCount==30)
            {
                isTimeAttackMode = !isTimeAttackMode;
                if(isTimeAttackMode)
                {
                    umw.SoundManager.CreateStaticSound("se/gimmick/PushSwitchON.wav", 5, Option.MaxSEVolume, false).Play(false);
                }
                else
                {
                    umw.SoundManager.CreateStaticSound("se/gimmick/PushSwitchOFF.wav", 5, Option.MaxSEVolume, false).Play(false);
                }
            }
        }
        public void StartThisStage()
        {
            // A normal boss run goes through a conversation first; the boss in time-attack mode
            // skips it and loads directly below.
            if (ThisStage == Common.StageList.StageBoss&&!isTimeAttackMode)
            {
                BossStage();
                return;
            }

            // Map numbers are 1-based: world index w loads world w+1 and stage index s loads stage
            // s+1. The boss gets one more, so if StageBoss has index 5 it loads map 7, the same
            // number BossStage uses.
            int BossAdd = 0;
            if (ThisStage == Common.StageList.StageBoss)
            {
                BossAdd = 1;
            }

            // The time-attack flag is passed on so the stage manager is built in that mode.
            StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene((int)ThisWorld + 1, (int)ThisStage + 1 + BossAdd, ThisWorld, ThisStage,isTimeAttackMode);

            Core.AddScene(smscene);
            Common.sceneManager.CreateSceneChanger(Scene, smscene, 30);
        }
        /// <summary>
        /// Each world case does three things: it creates that world's conversation, registers an
        /// end action that loads the world's boss map 7 in normal mode, and transitions from this
        /// plate's scene to the conversation.
        /// </summary>
        void BossStage()
        {
            switch (ThisWorld)
            {
                case Common.WorldList.World1:
                    ConversationScene cnv = new ConversationScene("conv/1-2.csv");
                    // The end action captures cnv, so the transition to the boss stage starts from
                    // the conversation scene, not from the chooser.
                    cnv.SetEndAction(() =>
                    {
                        StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene(1, 7, Common.WorldList.World1, Common.StageList.StageBoss, false);

                        Core.AddScene(smscene);
                        Common.sceneManager.CreateSceneChanger(cnv, smscene, 30);
                    });
                    Core.AddScene(cnv);
                    Common.sceneManager.CreateSceneChanger(Scene, cnv, 30);
                    break;
                case Common.WorldList.World2:
                    ConversationScene cnv2 = new ConversationScene("conv/2-1.csv");
                    cnv2.SetEndAction(() =>
                    {
                        StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene(2, 7, Common.WorldList.World2, Common.StageList.StageBoss, false);

                        Core.AddScene(smscene);
                        Common.sceneManager.CreateSceneChanger(cnv2, smscene, 30);
                    });
                    Core.AddScene(cnv2);
                    Common.sceneManager.CreateSceneChanger(Scene, cnv2, 30);
                    break;
                case Common.WorldList.World3:
                    ConversationScene cnv3 = new ConversationScene("conv/3-1.csv");
                    cnv3.SetEndAction(() =>
                    {
                        StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene(3, 7, Common.WorldList.World3, Common.StageList.StageBoss, false);

                        Core.AddScene(smscene);
                        Common.sceneManager.CreateSceneChanger(cnv3, smscene, 30);
                    });
                    Core.AddScene(cnv3);
                    Common.sceneManager.CreateSceneChanger(Scene, cnv3, 30);
                    break;
                case Common.WorldList.World4:
                    ConversationScene cnv4 = new ConversationScene("conv/4-1.csv");
                    cnv4.SetEndAction(() =>
                    {
                        StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene(4, 7, Common.WorldList.World4, Common.StageList.StageBoss, false);

                        Core.AddScene(smscene);
                        Common.sceneManager.CreateSceneChanger(cnv4, smscene, 30);
                    });
                    Core.AddScene(cnv4);
                    Common.sceneManager.CreateSceneChanger(Scene, cnv4, 30);
                    break;
                case Common.WorldList.World5:
                    ConversationScene cnv5 = new ConversationScene("conv/5-1.csv");
                    cnv5.SetEndAction(() =>
                    {
                        StageManagerScene smscene = CreateStageManagerFromMapData.CreateStageManagerScene(5, 7, Common.WorldList.World5, Common.StageList.StageBoss, false);

                        Core.AddScene(smscene);
                        Common.sceneManager.CreateSceneChanger(cnv5, smscene, 30);
                    });
                    Core.AddScene(cnv5);
                    Common.sceneManager.CreateSceneChanger(Scene, cnv5, 30);
                    break;

            }
        }
    }
    /// <summary>
    /// Cursor character that follows the chosen plate, animated from a sheet of 32x36 frames.
    /// </summary>
    class StageLanletixActor : Actor2DSprite
    {
        public StageLanletixActor()
        {
            DrawingPriority = 17;
        }
        public override void OnStart()
        {
            Texture = umw.GraphicsManager.CreateTexture("gfx/char/player/ntr32_36.dds");
            Src = Common.CutTexture(0, 0, 32, 36);
            // Shifts the drawn sprite by 85 pixels on X relative to Position, which is set to a
            // plate's position.
            CenterOffset = new Vector2D(85, 0);
        }
        public override void OnUpdate()
        {
            // The frame index advances every 20 updates through 0, 1, 2, 3; mapping 3 to 1 turns
            // the cycle into 0, 1, 2, 1, so the animation swings back and forth.
            int timer = Time/20 % 4;
            if (timer == 3) timer = 1;
            Src = Common.CutTexture(timer, 0, 32, 36);
        }
        public void move(Vector2D tar)
        {
            // Eases the position toward the target with a cubic start and a quadratic end.
            AddMover(Actor2DMover.EasePositionTo(tar, EasingStart.CUBIC, EasingEnd.Quad), 0, 3);
        }
    }
}
