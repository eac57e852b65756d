/*
 * Starts the game. Main runs TheMain, which reads settings, can ask for a window size, starts the
 * engine, loads fonts and shared managers into Common, and runs the frame loop until the window
 * closes. Outside a debugger, any exception that escapes is written to error.txt. Title is the
 * menu scene: it locks input briefly, moves a cursor over four items and, once the chosen item's
 * plate finishes, hands over to the next scene. Background_Back is a parallax backdrop tied to a
 * camera, and VolumeSettingActor shows a named three-digit volume.
 */
using System;
using System.Text;
using umw;
using System.Windows.Forms;
using System.IO;
namespace FENNOVEL
{
    class Program
    {
        static void Main(string[] args)
        {
            // With a debugger attached, exceptions are left unhandled so they break there instead
            // of going to the log.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                TheMain();
            }
            else
            {
                try
                {
                    TheMain();
                }
                catch (Exception ex)
                {
                    WriteErrorLog(ex);
                    return;
                }
            }

        }

        static void WriteErrorLog(Exception ex)
        {
            // false overwrites the file, so only the latest crash is kept. Encoding.Unicode writes
            // UTF-16.
            System.IO.StreamWriter r = new System.IO.StreamWriter("error.txt", false, Encoding.Unicode);
            r.WriteLine(ex.ToString());
            r.Close();
        }

        static void TheMain()
        {
            // Shared values go into Common first. Title reads GameResolution and
            // CurrentSaveFileName from here.
            Common.GameResolution = new Vector2D(640, 480);
            Common.CurrentSaveFileName = "save1.nbs";
            Common.random = new System.Random();
            Point2D WindowSize = new Point2D(640, 480);
            ReadWriteSettingFile.ReadSetting();

            if (ReadWriteSettingFile.AskWindowSize)
            {
                StartSetting s = new StartSetting();
                s.ShowDialog();
                // Cancelling the dialog ends the program before the engine starts.
                if (!s.OK)
                {
                    return;
                }
                ReadWriteSettingFile.WindowSize = s.WindowSize;
                WindowSize = s.WindowSize;
                ReadWriteSettingFile.AskWindowSize = s.AskWindowsSize;
                // The settings file is written only when the user turns asking off. Otherwise the
                // chosen size applies to this run only.
                if (!s.AskWindowsSize)
                {
                    ReadWriteSettingFile.WriteSetting();
                }
            }
            else
            {
                WindowSize = ReadWriteSettingFile.WindowSize;
            }


            // If the engine fails to start, the program ends.
            if (!Core.Initialize("LANLETIX BOX", WindowSize, false))
            {
                return;
            }
            // The root is set before any of the asset loads below.
            FileManager.SetRootDirectories("Data.pack");
            Common.UzuraFont = umw.GraphicsManager.CreateFont("font/uzura/uzura_size26.sff");
            Common.UzuraFont_mini = GraphicsManager.CreateFont("font/uzura/uzura_size20.sff");
            Common.UzuraFont_Black = GraphicsManager.CreateFont("font/uzura/Uzura_size26_Black.sff");
            Common.Uzura_Big = GraphicsManager.CreateFont("font/uzura/Uzura_size32.sff");
            Common.sceneManager = new SceneManager();
            umw.Core.AddScene(Common.sceneManager);
            Common.BGM = new BGMManager();
            SoundManager.MasterVolume = 0.4f;

            // The game starts on an empty Scene2D, which the scene manager swaps for Logo over 60.
            Scene2D ss = new Scene2D(false);
            umw.Core.AddScene(ss);
            Core.TargetFPS = 60;
			Logo l=new Logo();
			umw.Core.AddScene(l);
			Common.sceneManager.CreateSceneChanger(ss,l, 60);

            JoystickEX.init();
            // Joystick state is refreshed before each Core.Update so that scenes read this frame's
            // input. FinalizeCore runs once DoEvent returns false.
            while (Core.DoEvent())
            {
                JoystickEX.Update();
                Core.Update();
            }
            Core.FinalizeCore();
        }
    }

    class Title : Scene2DPlus
    {
        enum MenuItem
        {
            NewGame,
            Continue,
            Setting,
			End
        }

        private PopUpActor Pop;
        private MenuItem CurrentMenuItem;
        private MenuActor[] menu;
        private Vector2D[] ItemPosition;
        private int Time;
        private MenuBarActor menuBar;//カーソル枠
        private StaticSound SE_ItemChange;
        private StaticSound SE_Kettei;

        /// <summary>
        /// IsDecided blocks any further confirm after the first one. Kettei makes OnUpdated do
        /// nothing but poll Check.
        /// </summary>
        private bool IsDecided;

        /// <summary>
        /// Updates of input lockout after Reset.
        /// </summary>
        int NanimoSinaiTimer;

        bool Kettei;

        public Title()
        {
            ItemPosition = new Vector2D[4];

            for (int i = 0; i < 4; i++)
            {
                // Each item sits 56 lower and 6 further left than the one before, so item 3 is at
                // (129, 438).
                ItemPosition[i] = new Vector2D(147 - 6 * i, 270 + 56 * i);
            }
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
        }

        public override void OnStart()
        {
            MoyoActorGen m = new MoyoActorGen(new Vector2D(1, 1));
            AddActor(m);
            Actor2DSprite s = new Actor2DSprite();
            s.Texture = umw.GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            s.CenterPosition = CenterPosition.LeftTop;
            AddActor(s);
            Actor2DSprite s2 = new Actor2DSprite();
            s2.Texture = umw.GraphicsManager.CreateTexture("gfx/title/NewTitle2.dds");
            s2.CenterPosition = CenterPosition.LeftTop;
            AddActor(s2);

            menu = new MenuActor[4];
            menu[0] = new MenuActor(ItemPosition[0], umw.GraphicsManager.CreateTexture("gfx/title/titleplate-01.dds"), false);
            menu[1] = new MenuActor(ItemPosition[1], umw.GraphicsManager.CreateTexture("gfx/title/titleplate-02.dds"), false);
            menu[2] = new MenuActor(ItemPosition[2], umw.GraphicsManager.CreateTexture("gfx/title/titleplate-03.dds"), false);
            menu[3] = new MenuActor(ItemPosition[3], umw.GraphicsManager.CreateTexture("gfx/title/titleplate-04.dds"), false);
            foreach (var m1 in menu)
            {
                AddActor(m1);
            }

            menuBar = new MenuBarActor(ItemPosition[0], GraphicsManager.CreateTexture("gfx/title/BackBar.dds"));
            menuBar.Color.A = 0.7f;
            menuBar.Scale = new Vector2D(0.7f, 0.7f);
            AddActor(menuBar);
            Common.BGM.SetBGM("music/open.ogg", 12.631f, 110.075f,false,-1);
            Actor2DText t = new Actor2DText();
            t.Font = Common.UzuraFont_Black;
            t.Text = "Ver. 1.0.0";
            t.CenterPosition = CenterPosition.BottomRight;
            t.Position = new Vector2D(630, 480);
            t.DrawingPriority = 17;
            AddActor(t);
            Reset();
            SaveData d;
            if ((d = SaveDataManager.LoadSaveData(Common.CurrentSaveFileName)) != null)
            {
                Common.CurrentSaveData = d;//ロードする
            }
            else
            {
                //ニューゲーム選んでね
                Common.CurrentSaveData = null;
            }
        }

        public void Reset()
        {
            System.GC.Collect();
            // The cursor starts on Continue.
            CurrentMenuItem = MenuItem.Continue;
            SetSE();
            NanimoSinaiTimer = 10;
        }

        public void SetSE()
        {
            SE_ItemChange = SoundManager.CreateStaticSound("se/ui/cursor.wav", 20, Option.MaxSEVolume, false);
            SE_Kettei = SoundManager.CreateStaticSound("se/ui/kettei.wav", 5,Option.MaxSEVolume,false);
        }

        public override void OnUpdated()
        {
            if (Kettei)
            {
                Check();
                return;
            }
            Time++;
            for (int i = 0; i < 4; i++)
            {
                // Exactly one plate, the one matching CurrentMenuItem, is marked selected.
                if ((int)CurrentMenuItem == i)
                    menu[i].IsSelected = true;
                else
                    menu[i].IsSelected = false;
            }

            if (NanimoSinaiTimer == 0)
            {
                ChangeCursor();
                if (IO.GetJumpKeyState() == KeyState.CLICKED && !IsDecided)
                {
                    // Choosing Continue without a save plays a cancel sound and shows a pop-up,
                    // which replaces any earlier pop-up.
                    if (CurrentMenuItem == MenuItem.Continue && Common.CurrentSaveData == null)
                    {
                        StaticSound SE = SoundManager.CreateStaticSound("se/ui/cancel.wav", 10,Option.MaxSEVolume,false);
                        SE.Play(false);
                        if (Pop != null)
                        {
                            Pop.BeVanished();
                        }
                        Pop = new PopUpActor("セーブデータがありません");
                        this.AddActor(Pop);
                    }
                    else if (CurrentMenuItem == MenuItem.NewGame && Common.CurrentSaveData!=null)
                    {
                        // Starting a new game over an existing save asks first. Setting IsUpdated
                        // to false pauses this scene until GetQuestionResult turns it back on.
                        QuestionScene QS = new QuestionScene("セーブデータが既に存在します\n新しく始めると上書きされますがよろしいですか？", 0, this);
                        Core.AddScene(QS);
                        IsUpdated = false;
                    }
                    else
                    {
                        SE_Kettei.Play(false);
                        menu[(int)CurrentMenuItem].Kettei();
                        Kettei = true;
                        IsDecided = true;
                    }
                }
            }

            // The countdown happens after the input check, so with the timer at 10, input is first
            // read on the 11th update.
            if (NanimoSinaiTimer > 0)
            {
                NanimoSinaiTimer--;
            }

            menuBar.SetTarget(ItemPosition[(int)CurrentMenuItem]);
            Check();
        }

        public override void GetQuestionResult(int QuestionID, bool Result)
        {
            // A yes confirms the same way as a direct choice. Either answer resumes updates.
            if (Result)
            {
                menu[(int)CurrentMenuItem].Kettei();
                Kettei = true;
                IsDecided = true;
            }
            IsUpdated = true;
        }

        private void ChangeCursor()
        {
            if (IO.GetArrowUp() == KeyState.CLICKED)
            {
                // Adding 3 modulo 4 steps up and wraps, so from NewGame (0) the cursor goes to End
                // (3).
                CurrentMenuItem = (MenuItem)(((int)CurrentMenuItem + 3) % 4);
                SE_ItemChange.Play(false);
            }
            if (IO.GetArrowDown() == KeyState.CLICKED)
            {
                CurrentMenuItem = (MenuItem)(((int)CurrentMenuItem + 1) % 4);
                SE_ItemChange.Play(false);
            }
        }

        public void Check()
        {
            // Nothing happens until the chosen plate's confirm animation is done.
            if (!menu[(int)CurrentMenuItem].KetteiFinish())
            {
                return;
            }
            switch (CurrentMenuItem)
            {
                case MenuItem.NewGame:
                    ConversationScene Cnv;
                    // The current save data is replaced before the opening conversation, and that
                    // conversation then chains into ChooseWorldScene.
                    Common.CurrentSaveData = SaveDataManager.CreateNewSaveData();//新規作成も上書きするので注意
                    Cnv = new ConversationScene("conv/1-1.csv", null);
                    Cnv.SetEndAction(() =>
                    {
                        ChooseWorldScene CW;
                        CW = new ChooseWorldScene(false);
                        umw.Core.AddScene(CW);
						Common.sceneManager.CreateSceneChanger(Cnv, CW, 30);
                    });
                    umw.Core.AddScene(Cnv);
					Common.sceneManager.CreateSceneChanger(this,Cnv, 30);
                    break;
                case MenuItem.Continue:
                    //ロード版
                    Common.CurrentSaveData = SaveDataManager.LoadSaveData(Common.CurrentSaveFileName);
                    ChooseWorldScene CW2;
                    CW2 = new ChooseWorldScene(false);
                    umw.Core.AddScene(CW2);
					Common.sceneManager.CreateSceneChanger(this,CW2, 30);
                    break;
                case MenuItem.Setting:
                    NewSettingScene ns = new NewSettingScene();
                    umw.Core.AddScene(ns);
					Common.sceneManager.CreateSceneChanger(this,ns, 10);
                    break;
				case MenuItem.End:
					umw.Core.Exit();break;
            }
        }
    }

    class Background_Back : BaseActor2D
    {
        readonly MapData MD;
        readonly Camera cam;

        public Background_Back(Camera cam, Texture texture, MapData MD)
        {
            this.cam = cam;
            Texture = texture;
            DrawingPriority = (int)Common.DrawingPriority.BackGround_1;
            CenterPosition = CenterPosition.Center;
            Scale = new Vector2D(1.1f, 1.1f);
            this.MD = MD;
        }

        public override void EnterRoom()
        {
            Position = cam.Position;
        }

        public override void OnUpdate()
        {
            Vector2D interval = new Vector2D();
            // The camera position as a fraction of the map in pixels, 64 per cell, shifted to lie
            // between -0.5 and 0.5 while the camera is inside the map. The backdrop then moves up
            // to 50 against the camera. At the map centre it sits at the camera plus (0, 50), and
            // at the right edge it sits 50 to the left of that.
            interval.X = cam.Position.X / (MD.Width * 64);
            interval.Y = cam.Position.Y / (MD.Height * 64);
            interval -= new Vector2D(0.5f, 0.5f);
            Position = cam.Position - interval * 100 + new Vector2D(0, 50);
        }
    }

    class VolumeSettingActor : Actor2DText
    {
        public int Volume;

        string VolumeName;

        public VolumeSettingActor(int InitVolume, string VolumeName)
        {
            Font = Common.UzuraFont;
            Volume = InitVolume;
            this.VolumeName = VolumeName;
            DrawingPriority = 17;
        }

        public override void OnUpdate()
        {
            // D3 pads to three digits, so a Volume of 7 shows as 007. The text is rebuilt every
            // update, so a change to the public Volume appears on the next frame.
            Text = VolumeName + "  " + string.Format("{0:D3}", Volume);
        }
    }
}
