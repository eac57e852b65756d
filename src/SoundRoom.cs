/*
 * Music-room scene: OnStart builds a background, a 14-entry track grid, title labels, a star
 * cursor and a volume bar. OnUpdated reads input each frame to move the selection, change volume
 * while the camera key is held, play the selected track with the jump key, or leave with the
 * attack key. The selection is the Names enum, whose integer value indexes BGMList, so the enum
 * order, the array and the hard-coded 14 in the modulo arithmetic must stay in step.
 */
using umw;

namespace FENNOVEL
{
    class SoundRoom : Scene2D
    {
        /// <summary>
        /// Declared in the same order as BGMList, so each value's integer equals its track's index.
        /// </summary>
        enum Names
        {
            open,
            map,
            north,
            inline,
            pick,
            strike,
            universe,
            qute,
            vanilla,
            tea,
            knot,
            witch,
            xi,
            lazy,
        }

        Names currents;
        SR_BGM[] BGMList;
        SR_Star cursole;
        Actor2DSprite BGMBar;
        Actor2DSprite Triangle;
        int OldVolume;

        Actor2DText Name;
        Actor2DText OriginalName;
        float BGMVolume;
        public SoundRoom() : base(false)
        {
            Common.BGM.Clear();
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
        }

        public override void OnStart()
        {
            base.OnStart();
            // The volume when the room opened; leaving restores it, so changes made here do not
            // carry past the scene.
            OldVolume = (int)Option.MaxBGMVolume;
            MoyoActorGen moyoactor = new MoyoActorGen(new Vector2D(-0.5f, 0.5f));
            AddActor(moyoactor);
            var groundActor = new Actor2DSprite();
            groundActor.Texture = GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            groundActor.CenterPosition = CenterPosition.LeftTop;
            AddActor(groundActor);
            var canvas = new Actor2DSprite();
            canvas.Texture = GraphicsManager.CreateTexture("gfx/StageChose/ui_canvas.dds");
            canvas.CenterPosition = CenterPosition.LeftTop;
            canvas.Position = new Vector2D(30, 0);
            canvas.DrawingPriority = 15;
            AddActor(canvas);


            BGMList = new SR_BGM[14];
            BGMList[0] = new SR_BGM("open", "music/open.ogg", 12.631f, 110.075f, "タイトル画面", "タイトル曲");
            BGMList[1] = new SR_BGM("map", "music/map.ogg", 16.5f, 64.5f, "ステージ選択画面", "神々が恋した幻想郷");
            BGMList[2] = new SR_BGM("north", "music/north.ogg", 5.666f, 61.666f, "会話シーン 通常", "神々が恋した幻想郷");
            BGMList[3] = new SR_BGM("inline", "music/inline.ogg", 10.102f, 108.061f, "渓谷", "神々が恋した幻想郷");
            BGMList[4] = new SR_BGM("pick", "music/pick.ogg", 13.018f, 97.547f, "vs霧雨魔理沙", "恋色マスタースパーク");
            BGMList[5] = new SR_BGM("strike", "music/strike.ogg", 32.5f, 176.5f, "妖怪の山", "妖怪の山～Mysterious Mountain");
            BGMList[6] = new SR_BGM("universe", "music/universe.ogg", 9.047f, 119.523f, "vs射命丸文", "東の国の眠らない夜");
            BGMList[7] = new SR_BGM("qute", "music/qute.ogg", 22.615f, 155.538f, "天界", "有頂天変～Wonderful Heaven");
            BGMList[8] = new SR_BGM("vanilla", "music/vanilla.ogg", 22.727f, 117.272f, "vs比那名居天子", "有頂天変～Wonderful Heaven");
            BGMList[9] = new SR_BGM("tea", "music/tea.ogg", 13.928f, 178.5f, "紅魔館", "亡き王女の為のセプテット");
            BGMList[10] = new SR_BGM("knot", "music/knot.ogg", 19.872f, 108.152f, "vsフランドール・スカーレット", "U.N.オーエンは彼女なのか?");
            BGMList[11] = new SR_BGM("witch", "music/witch.ogg", 17.454f, 279.272f, "魔法の森", "オリエンタルダークフライト");
            BGMList[12] = new SR_BGM("xi", "music/xi.ogg", 39.196f, 115.56f, "vs霧雨魔理沙 2", "星の器～Casket of Star");
            BGMList[13] = new SR_BGM("lazy", "music/lazy.ogg", 15.671f, 166.119f, "EX", "芥川龍之介の河童～Candid Friend");

            for (int i = 0; i < 14; i++)
            {
                // Five rows per column: index i goes to column i/5 and row i%5, giving X 120, 235
                // and 380 for columns 0 to 2 and Y from 190 in steps of 40.
                BGMList[i].Position = new Vector2D(120 + (100 + 15 * (i / 5)) * (i / 5), 190 + (i % 5) * 40);
                AddActor(BGMList[i]);
            }

            BGMVolume = Option.MaxBGMVolume;
            Name = new Actor2DText();
            Name.Font = Common.UzuraFont;
            Name.Text = "曲名「---」";
            Name.CenterPosition = CenterPosition.LeftCenter;
            Name.DrawingPriority = 17;
            OriginalName = new Actor2DText();
            OriginalName.Font = Common.UzuraFont_mini;
            OriginalName.Text = "原曲:";
            OriginalName.CenterPosition = CenterPosition.LeftCenter;
            OriginalName.DrawingPriority = 17;
            Name.Position = new Vector2D(110, 110);
            OriginalName.Position = new Vector2D(110, 140);
            AddActor(Name);
            AddActor(OriginalName);
            // currents starts at its default, the first track, so the cursor begins on BGMList[0].
            cursole = new SR_Star(BGMList[(int)(currents)].Position);
            AddActor(cursole);

            this.Triangle = new Actor2DSprite();
            Triangle.Texture = GraphicsManager.CreateTexture("gfx/ui/sankaku.dds");
            Triangle.DrawingPriority = 16;
            Triangle.CenterPosition = CenterPosition.LeftCenter;
            Triangle.Position = new Vector2D(350, 350);
            AddActor(Triangle);

            Actor2DText text = new Actor2DText();
            text.Font = Common.UzuraFont_mini;
            text.DrawingPriority = 17;
            text.Text = "音量";
            text.Position = Triangle.Position + new Vector2D(84, 30);
            AddActor(text);
            BGMBar = new Actor2DSprite();
            // The bar's offset from the triangle is volume * 168 / 100, so 100 is 168 pixels to
            // the right and 50 is 84.
            BGMBar.Position = Triangle.Position + new Vector2D(BGMVolume * 168 / 100, 0);
            BGMBar.Scale = new Vector2D(1, 0.7f);
            BGMBar.Texture = GraphicsManager.CreateTexture("gfx/setting/Bar.dds");
            BGMBar.DrawingPriority = 17;
            AddActor(BGMBar);

            NotificationActor notify = new NotificationActor();
            AddActor(notify);

            var operation = new Actor2DText();
            operation.Font = Common.UzuraFont_mini;
            operation.Position = new Vector2D(320, 460);
            operation.DrawingPriority = 17;
            operation.CenterPosition = CenterPosition.Center;
            operation.Text = "カメラキーを押しながら左右で音量調整ができます";
            AddActor(operation);
        }

        public override void OnUpdated()
        {
            if (IO.GetAttackKeyState() == KeyState.CLICKED)
            {
				// Restores the starting volume, stops the music, then switches to
				// ChooseEXStageScene with a 30-frame transition.
				Option.MaxBGMVolume = OldVolume;
				Common.BGM.SetVolume(OldVolume);
                Common.BGM.Clear();
                ChooseEXStageScene next = new ChooseEXStageScene(2, false);
                Core.AddScene(next);
                Common.sceneManager.CreateSceneChanger(this, next, 30, true);
            }
            if (IO.GetArrowUp() == KeyState.CLICKED)
            {
                // Adding 13 modulo 14 steps back by one with wraparound, so up from index 0
                // selects index 13.
                currents = (Names)(((int)currents + 13) % 14);
            }
            if (IO.GetArrowDown() == KeyState.CLICKED)
            {
                currents = (Names)(((int)currents + 1) % 14);
            }
            if (IO.GetCameraState() == KeyState.PRESSED)
            {
                if (IO.GetArrowRight() == KeyState.CLICKED)
                {
                    BGMVolume += 10;
                    if (BGMVolume > 100)
                    { BGMVolume = 100; }
                    // Clamps to 0..100 and then rounds down to a multiple of 10; from 75, pressing
                    // right gives 85 and then 80.
                    BGMVolume = (int)(BGMVolume / 10) * 10;
                    Option.MaxBGMVolume = BGMVolume;
                    Common.BGM.SetVolume(BGMVolume);
                }
                if (IO.GetArrowLeft() == KeyState.CLICKED)
                {
                    BGMVolume -= 10;
                    if (BGMVolume < 0)
                    { BGMVolume = 0; }
                    BGMVolume = (int)(BGMVolume / 10) * 10;
                    Option.MaxBGMVolume = BGMVolume;
                    Common.BGM.SetVolume(BGMVolume);
                }
                BGMBar.Position = Triangle.Position + new Vector2D(BGMVolume * 168 / 100, 0);

                
            }
            else
            {
                if (IO.GetArrowRight() == KeyState.CLICKED)
                {
                    // Right adds 5 (one column over) and left adds 9, which is minus 5 modulo 14;
                    // from index 12, right gives 3 because the last column holds only four
                    // entries.
                    currents = (Names)(((int)currents + 5) % 14);
                }
                if (IO.GetArrowLeft() == KeyState.CLICKED)
                {
                    currents = (Names)(((int)currents + 9) % 14);
                }
                
            }
            // Called every frame, even without a change, re-aiming the cursor at the current
            // entry.
            cursole.MoveTarget(BGMList[(int)currents].Position);
            if (IO.GetJumpKeyState() == KeyState.CLICKED)
            {
                // Only the jump key starts playback, and the title labels change only then, so
                // they show the last played track rather than the highlighted one.
                BGMList[(int)currents].Play();
                Name.Text = "曲名「" + BGMList[(int)currents].Name + "」";
                OriginalName.Text = "原曲：" + BGMList[(int)currents].OriginalName;
            }
        }
    }
    /// <summary>
    /// A grid entry that shows its short name and keeps the file path, start and end points and
    /// description used for playback.
    /// </summary>
    class SR_BGM : Actor2DText
    {
        string filepath;
        float StartPoint;
        float EndPoint;
        string UsePoint;
        public readonly string OriginalName;
        public readonly string Name;
        public SR_BGM(string name, string path, float StartPoint, float EndPoint, string usepoint, string Original) : base()
        {
            Name = name;
            filepath = path;
            this.StartPoint = StartPoint;
            this.EndPoint = EndPoint;
            UsePoint = usepoint;
            OriginalName = Original; Font = Common.UzuraFont_Black;
            Text = Name;
            DrawingPriority = 15;
            CenterPosition = CenterPosition.LeftCenter;
        }
        public override void OnStart()
        {
            base.OnStart();
            
        }

        public void  Play()
        {
            // Hands the path and the two time points to the shared BGM player, with false as the
            // final flag.
            Common.BGM.SetBGM(filepath, StartPoint, EndPoint, false);
            
        }
    }

    class SR_Star : Actor2DSprite
    {
        public SR_Star(Vector2D setpos) : base()
        {
            this.Position = setpos;
            Texture = GraphicsManager.CreateTexture("gfx/setting/Dammaku.dds");
            this.Src = Common.CutTexture(1, 1, 16, 16);
            this.Scale = new Vector2D(1, 1);
            DrawingPriority = 17;
        }

        public override void OnUpdate()
        {
            // Spins 2 degrees per tick, completing a turn every 180 ticks.
            Angle = (Time * 2) % 360;
        }
        public void MoveTarget(Vector2D tar)
        {
            // Eases toward a point 10 pixels left and 5 down from the entry's anchor.
            AddMover(Actor2DMover.EasePositionTo(tar + new Vector2D(-10, 5), EasingStart.StartRapidly2, EasingEnd.EndSlowly2), 0, 5);
        }
    }
}
