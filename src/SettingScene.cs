/*
 * Builds a settings screen scene that starts hidden and not updated. The constructor fixes the
 * layout positions. OnStart then creates, at those positions, a background, a decorative
 * generator, a menu bar, BGM and SE volume controls, a key-config label, a back label, and three
 * key-binding actors for jump, attack and pause. Each control is seeded from the current Option
 * values. The selection starts on BGM, and both OnStart and Start set it there.
 */
using System;
using umw;
namespace FENNOVEL
{
    /// <summary>
    /// 設定シーン.
    /// </summary>
    internal class SettingScene : Scene2D
    {

        /// <summary>
        /// メインメニューのシーン.
        /// </summary>
        private Title TitleScene;

        /// <summary>
        /// フォント.
        /// </summary>
        private Font font;

        /// <summary>
        /// Values 0 to 3 double as indexes into ItemPosition; Back gets 3 implicitly.
        /// </summary>
        private enum MenuItem
        {
            BGM = 0,
            SE = 1,
            KeySetting = 2,
            Back
        }

        /// <summary>
        /// Jump, Attack and Pause are 0, 1 and 2, the same order as KeySettingPosition and the JA,
        /// AA and PA actors.
        /// </summary>
        private enum KeySettingItem
        {
            Jump,
            Attack,
            Pause
        }

        private KeySettingItem CurrentKeySetting;

        /// <summary>
        /// 現在の箇所.
        /// </summary>
        private MenuItem CurrentMenuItem;

        /// <summary>
        /// キー設定しているかどうか.
        /// </summary>
        private Boolean IsKeySetting;

        /// <summary>
        /// アイテムの座標.
        /// </summary>
        private Vector2D[] ItemPosition;

        private Vector2D[] KeySettingPosition;

        private VolumeSettingActor SE;

        private VolumeSettingActor BGM;

        private MenuBarActor menuBar;

        private KeySettingActor JA;
        private KeySettingActor AA;
        private KeySettingActor PA;

        private int BackTimer = -1;
        /// <summary>
        /// コンストラクト.
        /// ここでシーンの動作設定（停止等）を行います.
        /// </summary>
        public SettingScene(Title title) : base(false)
        {
            TitleScene = title;
            IsShown = false;
            IsUpdated = false;

            // The first three rows step 50 down and 20 right from (120,100); the Back row sits at
            // half the game width, at y 400.
            ItemPosition = new Vector2D[4];
            ItemPosition[0] = new Vector2D(120, 100);
            ItemPosition[1] = new Vector2D(140, 150);
            ItemPosition[2] = new Vector2D(160, 200);
            ItemPosition[3] = new Vector2D(Common.GameResolution.X / 2, 400);

            CurrentMenuItem = MenuItem.BGM;

            KeySettingPosition = new Vector2D[3];
            KeySettingPosition[0] = new Vector2D(240, 250);
            KeySettingPosition[1] = new Vector2D(240, 300);
            KeySettingPosition[2] = new Vector2D(240, 350);

            // The virtual screen spans the full game resolution.
            VirtualScreen = new RectF(0, 0, Common.GameResolution.X, Common.GameResolution.Y);
        }
        public override void OnStart()
        {
            font = Common.UzuraFont;

            Actor2DSprite actor = new Actor2DSprite();
            actor.Texture = GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            actor.CenterPosition = CenterPosition.LeftTop;
            AddActor(actor);

            MoyoActorGen MoyoGen = new MoyoActorGen(new Vector2D(1.0f, -1.0f));
            AddActor(MoyoGen);

            // The bar starts on row 0, the BGM row, which matches the initial selection.
            menuBar = new MenuBarActor(ItemPosition[0], GraphicsManager.CreateTexture("gfx/title/BackBar.dds"));
            AddActor(menuBar);

            // The SE volume is scaled by 100 and truncated, so 0.75 becomes 75; the same value
            // seeds both the constructor and Volume.
            SE = new VolumeSettingActor((Int32)(Option.MaxSEVolume * 100), "SE");
            SE.Position = ItemPosition[1];
            SE.CenterPosition = CenterPosition.LeftCenter;
            SE.Volume = (Int32)(Option.MaxSEVolume * 100);
            AddActor(SE);

            // The BGM value is only truncated to Int32, not multiplied by 100: 64.9 becomes 64.
            BGM = new VolumeSettingActor((Int32)Option.MaxBGMVolume, "BGM");
            BGM.Position = ItemPosition[0];
            BGM.Volume = (Int32)Option.MaxBGMVolume;
            BGM.CenterPosition = CenterPosition.LeftCenter;
            AddActor(BGM);

            Actor2DText KeySettingText = new Actor2DText();
            KeySettingText.Font = Common.UzuraFont; ;
            KeySettingText.Text = "Key Config";
            KeySettingText.CenterPosition = CenterPosition.LeftCenter;
            KeySettingText.Position = ItemPosition[2];
            // Both labels are drawn at the Enemy drawing priority.
            KeySettingText.DrawingPriority = (Int32)Common.DrawingPriority.Enemy;
            AddActor(KeySettingText);

            Actor2DText back = new Actor2DText();
            back.Font = Common.UzuraFont;
            back.Text = "おっけー";
            back.Position = ItemPosition[3];
            back.DrawingPriority = (Int32)Common.DrawingPriority.Enemy;
            AddActor(back);

            // Each key actor starts from the current binding in Option.JoyPadKeySet, placed at its
            // KeySettingPosition row.
            JA = new KeySettingActor(KeySettingPosition[0], "Jump", Option.JoyPadKeySet.JumpKey);
            AddActor(JA);
            AA = new KeySettingActor(KeySettingPosition[1], "Attack", Option.JoyPadKeySet.AttackKey);
            AddActor(AA);
            PA = new KeySettingActor(KeySettingPosition[2], "Pause", Option.JoyPadKeySet.PauseKey);
            AddActor(PA);

            CurrentMenuItem = MenuItem.BGM;
        }
        /// <summary>
        /// 設定シーンを起動する.
        /// </summary>
        public void Start()
        {
            // Start changes only the selected item; it does not rebuild the actors.
            CurrentMenuItem = SettingScene.MenuItem.BGM;
        }
    }
}
