/*
 * A settings scene for BGM volume, SE volume and gamepad button assignment, where OK saves and
 * Cancel restores. OnStart snapshots the current options into fields and builds position and hint
 * tables indexed by enum value, then creates the sprites. Each frame OnUpdated reads the arrows
 * once and works in one of two modes. In menu mode ChangeNextItem moves the selection and Action
 * handles the selected item. In key mode KeySettingAction captures buttons for Jump, Attack,
 * Camera and Pause in that order, writing each straight into Option.JoyPadKeySet. The key labels
 * are refreshed from Option every frame.
 */
using System;

namespace FENNOVEL {
    class NewSettingScene : umw.Scene2D {
        /// <summary>
        /// Each frame it is moved to either a MenuItemPosition or a KeySettingPosition entry,
        /// depending on KeyPadSetting.
        /// </summary>
        SettingCursole Cursole;

        /// <summary>
        /// The int values index MenuItemPosition and NotificationStrings. Both arrays are sized
        /// from Enum.GetValues, so adding a member also needs entries in OnStart.
        /// </summary>
        enum MenuItems : int {
            BGM, SE, KeySetting, OK, Cancel
        }

        enum KeyItems : int {
            Jump, Attack, Pause, Camera
        }

        /// <summary>
        /// NA means no arrow was clicked this frame, and ChangeNextItem then keeps the current
        /// item.
        /// </summary>
        enum nextArrow : int {
            NA, U, R, L, D
        }

        MenuItems CurrentItem;
        KeyItems CurrentKey;

        /// <summary>
        /// Both use a 0–100 scale. BGMVolume mirrors Option.MaxBGMVolume directly, while SEVolume
        /// is Option.MaxSEVolume times 100.
        /// </summary>
        int BGMVolume, SEVolume;
        int OldBGM, OldSE;

        umw.Actor2DSprite BGMBar;
        umw.Actor2DSprite SEBar;

        /// <summary>
        /// Snapshots of Option.JoyPadKeySet taken in OnStart, which Cancel writes back. OK
        /// refreshes JID, JK, AK and PK from Option.
        /// </summary>
        int JK, AK, PK, CK, JID;

        umw.Actor2DText NotificationText,JumpKey,AttackKey,PauseKey,CameraKey;

        PopUpActor pop;

        /// <summary>
        /// True while buttons are being captured. Action sets it from the KeySetting item; pressing
        /// X clears it, and so does assigning the Pause key.
        /// </summary>
        bool KeyPadSetting;

        umw.Vector2D[] MenuItemPosition;
        string[] NotificationStrings;
        umw.Vector2D[] KeySettingPosition;
        string[] KeySettingStrings;

        /// <summary>
        /// The scene starts with IsShown and IsUpdated both false.
        /// </summary>
        public NewSettingScene()
            : base(false) {
            IsShown = false;
            IsUpdated = false;
            VirtualScreen = new umw.RectF(0.0f, 0.0f, Common.GameResolution.X, Common.GameResolution.Y);
        }

        public override void OnStart() {
            BGMVolume = (int)Option.MaxBGMVolume;
            // The SE option is stored as a 0–1 float and converted to an int percent here, for
            // example 0.5 becomes 50.
            SEVolume = (int)(Option.MaxSEVolume * 100);
            OldBGM = BGMVolume;
            OldSE = SEVolume;
            JID = Option.JoyPadKeySet.JoyStickID;
            JK = Option.JoyPadKeySet.JumpKey;
            AK = Option.JoyPadKeySet.AttackKey;
            PK = Option.JoyPadKeySet.PauseKey;
            CK = Option.JoyPadKeySet.CameraKey;

            // The arrays are sized by enum count and filled by casting each enum value to int, so
            // lookups stay valid as long as every member gets an entry.
            MenuItemPosition = new umw.Vector2D[Enum.GetValues(typeof(MenuItems)).Length];
            MenuItemPosition[(int)MenuItems.BGM] = new umw.Vector2D(240, 164);
            MenuItemPosition[(int)MenuItems.SE] = new umw.Vector2D(240, 193);
            MenuItemPosition[(int)MenuItems.KeySetting] = new umw.Vector2D(131, 242);
            MenuItemPosition[(int)MenuItems.OK] = new umw.Vector2D(195, 360);
            MenuItemPosition[(int)MenuItems.Cancel] = new umw.Vector2D(358, 360);

            CurrentItem = MenuItems.BGM;

            KeySettingPosition = new umw.Vector2D[Enum.GetValues(typeof(KeyItems)).Length];
            KeySettingPosition[(int)KeyItems.Jump] = new umw.Vector2D(145, 277);
            KeySettingPosition[(int)KeyItems.Attack] = new umw.Vector2D(145, 303);
            KeySettingPosition[(int)KeyItems.Pause] = new umw.Vector2D(345, 303);
            KeySettingPosition[(int)KeyItems.Camera] = new umw.Vector2D(345, 277);

            NotificationStrings = new string[Enum.GetValues(typeof(MenuItems)).Length];
            NotificationStrings[(int)MenuItems.BGM] = "BGMの音量を調整することができます";
            NotificationStrings[(int)MenuItems.SE] = "SEの音量を調整することができます（反映に時間がかかります）";
            // The KeySetting hint is chosen once, from the joystick count at start. Action
            // rechecks JoystickCount live when the item is confirmed.
            if (umw.Joystick.JoystickCount > 0) {
                NotificationStrings[(int)MenuItems.KeySetting] = "ゲームパッドの設定ができます";
            } else {
                NotificationStrings[(int)MenuItems.KeySetting] = "ゲームパッドが接続されていません";
            }
            NotificationStrings[(int)MenuItems.OK] = "変更を保存して戻ります";
            NotificationStrings[(int)MenuItems.Cancel] = "変更を破棄して戻ります";

            KeySettingStrings = new string[Enum.GetValues(typeof(KeyItems)).Length];
            KeySettingStrings[(int)KeyItems.Jump] = "決定・ジャンプに使うボタン(Xで設定終了可能)";
            KeySettingStrings[(int)KeyItems.Attack] = "キャンセル・攻撃に使うボタン(Xで設定終了可能)";
            KeySettingStrings[(int)KeyItems.Pause] = "ボーズ画面を呼び出すボタン(Xで設定終了可能)";
            KeySettingStrings[(int)KeyItems.Camera] = "カメラ操作ボタン(Xで設定終了可能)";


            umw.Actor2DSprite back = new umw.Actor2DSprite();
            back.Texture = umw.GraphicsManager.CreateTexture("gfx/title/TitleBack.dds");
            back.CenterPosition = umw.CenterPosition.LeftTop;

            AddActor(back);

            MoyoActorGen mag = new MoyoActorGen(new umw.Vector2D(1, -1));
            AddActor(mag);

            umw.Actor2DSprite config = new umw.Actor2DSprite();
            config.Texture = umw.GraphicsManager.CreateTexture("gfx/setting/ui_config.dds");
            config.CenterPosition = umw.CenterPosition.LeftTop;
            config.Position = new umw.Vector2D(30, 0);
            config.DrawingPriority = 15;

            AddActor(config);

            Cursole = new SettingCursole(MenuItemPosition[(int)MenuItems.BGM]);
            AddActor(Cursole);

            BGMBar = new umw.Actor2DSprite();
            // The bar's x position runs from 306 at volume 0 to 476 at volume 100, computed with
            // integer math here. For example, 50 gives 306 + 85 = 391.
            BGMBar.Position = new umw.Vector2D((306 + 170 * BGMVolume / 100), 164);
            BGMBar.Scale = new umw.Vector2D(1, 0.7f);
            BGMBar.Texture = umw.GraphicsManager.CreateTexture("gfx/setting/Bar.dds");
            BGMBar.DrawingPriority = 17;

            AddActor(BGMBar);

            SEBar = new umw.Actor2DSprite();
            SEBar.Position = new umw.Vector2D((306 + 170 * SEVolume / 100), 195);
            SEBar.Scale = new umw.Vector2D(1, 0.7f);
            SEBar.Texture = umw.GraphicsManager.CreateTexture("gfx/setting/Bar.dds");
            SEBar.DrawingPriority = 17;

            AddActor(SEBar);


            NotificationActor no_act = new NotificationActor();
            AddActor(no_act);

            NotificationText = new umw.Actor2DText();
            NotificationText.Font = Common.UzuraFont_mini;
            NotificationText.Position = new umw.Vector2D(10, 460);
            NotificationText.DrawingPriority = 17;
            NotificationText.CenterPosition = umw.CenterPosition.LeftCenter;
            NotificationText.Text = "";

            AddActor(NotificationText);

            JumpKey = new umw.Actor2DText();
            JumpKey.Font = Common.UzuraFont_mini;
            JumpKey.Position = new umw.Vector2D(295, 276);
            JumpKey.DrawingPriority = 17;
            JumpKey.Text = string.Format("{0}", Option.JoyPadKeySet.JumpKey);

            AddActor(JumpKey);

            AttackKey = new umw.Actor2DText();
            AttackKey.Font = Common.UzuraFont_mini;
            AttackKey.Position = new umw.Vector2D(295, 300);
            AttackKey.DrawingPriority = 17;
            AttackKey.Text = string.Format("{0}", Option.JoyPadKeySet.AttackKey);

            AddActor(AttackKey);

            CameraKey = new umw.Actor2DText();
            CameraKey.Font = Common.UzuraFont_mini;
            CameraKey.Position = new umw.Vector2D(426, 276);
            CameraKey.DrawingPriority = 17;
            CameraKey.Text = string.Format("{0}", Option.JoyPadKeySet.CameraKey);

            AddActor(CameraKey);

            PauseKey = new umw.Actor2DText();
            PauseKey.Font = Common.UzuraFont_mini;
            PauseKey.Position = new umw.Vector2D(426, 300);
            PauseKey.DrawingPriority = 17;
            PauseKey.Text = string.Format("{0}", Option.JoyPadKeySet.PauseKey);

            AddActor(PauseKey);
        }

        public override void OnUpdated() {
            // Later checks overwrite earlier ones. If several arrows are clicked in the same
            // frame, Left beats Right, Right beats Up, and Up beats Down.
            nextArrow n_arrow = nextArrow.NA;
            if (IO.GetArrowDown() == umw.KeyState.CLICKED) n_arrow = nextArrow.D;
            if (IO.GetArrowUp() == umw.KeyState.CLICKED) n_arrow = nextArrow.U;
            if (IO.GetArrowRight() == umw.KeyState.CLICKED) n_arrow = nextArrow.R;
            if (IO.GetArrowLeft() == umw.KeyState.CLICKED) n_arrow = nextArrow.L;

            if (!KeyPadSetting) {
                CurrentItem = ChangeNextItem(CurrentItem, n_arrow);
                Action();
                Cursole.Position = MenuItemPosition[(int)CurrentItem];
                NotificationText.Text = NotificationStrings[(int)CurrentItem];
            } else {
                // X leaves key mode at any step. Buttons captured so far stay in Option, and the
                // early return delays the label refresh to the next frame.
                if (umw.Keyborad.GetState(umw.KeyCode.KEY_X) == umw.KeyState.CLICKED) {
                    KeyPadSetting = false;
                    // This sound plays at the local, not yet saved SEVolume, so it previews the
                    // volume being edited.
                    umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, SEVolume / 100.0f).Play(false);
                    CurrentItem = MenuItems.KeySetting;
                    return;
                }
                KeySettingAction();
                Cursole.Position = KeySettingPosition[(int)CurrentKey];
                NotificationText.Text = KeySettingStrings[(int)CurrentKey];
            }

            // The labels read Option rather than the snapshots, so each assignment made in
            // KeySettingAction shows on screen at once.
            JumpKey.Text = string.Format("{0}", Option.JoyPadKeySet.JumpKey);
            AttackKey.Text = string.Format("{0}", Option.JoyPadKeySet.AttackKey);
            PauseKey.Text = string.Format("{0}", Option.JoyPadKeySet.PauseKey);
            CameraKey.Text = string.Format("{0}", Option.JoyPadKeySet.CameraKey);
        }
        /// <summary>
        /// Up and down walk the cycle BGM, SE, KeySetting, OK and wrap around: up from BGM goes to
        /// Cancel, and down from OK or Cancel goes to BGM. Left and right only switch between OK
        /// and Cancel. BGM and SE ignore them here because Action uses them to change volume. With
        /// no move, the current item is returned unchanged.
        /// </summary>
        MenuItems ChangeNextItem(MenuItems current, nextArrow nA) {
            MenuItems next = current;
            switch (current) {
                case MenuItems.BGM:
                    switch (nA) {
                        case nextArrow.U:
                            next = MenuItems.Cancel;
                            break;
                        case nextArrow.D:
                            next = MenuItems.SE;
                            break;
                    }
                    break;
                case MenuItems.SE:
                    switch (nA) {
                        case nextArrow.U:
                            next = MenuItems.BGM;
                            break;
                        case nextArrow.D:
                            next = MenuItems.KeySetting;
                            break;
                    }
                    break;
                case MenuItems.KeySetting:
                    switch (nA) {
                        case nextArrow.U:
                            next = MenuItems.SE;
                            break;
                        case nextArrow.D:
                            next = MenuItems.OK;
                            break;
                    }
                    break;
                case MenuItems.OK:
                    switch (nA) {
                        case nextArrow.U:
                            next = MenuItems.KeySetting;
                            break;
                        case nextArrow.D:
                            next = MenuItems.BGM;
                            break;
                        case nextArrow.R:
                            next = MenuItems.Cancel;
                            break;
                        case nextArrow.L:
                            next = MenuItems.Cancel;
                            break;
                    }
                    break;
                case MenuItems.Cancel:
                    switch (nA) {
                        case nextArrow.U:
                            next = MenuItems.KeySetting;
                            break;
                        case nextArrow.D:
                            next = MenuItems.BGM;
                            break;
                        case nextArrow.R:
                            next = MenuItems.OK;
                            break;
                        case nextArrow.L:
                            next = MenuItems.OK;
                            break;
                    }
                    break;
            }
            // The garbage collection and cursor sound happen only when the selection actually
            // changes.
            if (next != current) {
                GC.Collect();
                umw.SoundManager.CreateStaticSound("se/ui/cursor.wav", 10, Option.MaxSEVolume).Play(false);
            }
            return next;
        }

        /// <summary>
        /// Each call polls buttons 0–31 through JoystickEX.GetJoyStickCount, and a count of exactly
        /// 1 is taken as the press that completes the current step. The Jump step scans every
        /// joystick and records the pressed one as JoyStickID. Later steps poll only that joystick
        /// and refuse any button already assigned in an earlier step.
        /// </summary>
        void KeySettingAction() {
            switch (CurrentKey) {
                case KeyItems.Jump:
                    for (int i = 0; i < umw.Joystick.JoystickCount; i++) {
                        for (uint k = 0; k < 32; k++) {
                            if(JoystickEX.GetJoyStickCount(i,(int)k) == 1) {
                                Option.JoyPadKeySet.JoyStickID = i;
                                Option.JoyPadKeySet.JumpKey = (int)k;
                                umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 30, Option.MaxSEVolume).Play(false);
                                CurrentKey = KeyItems.Attack;
                                break;
                            }
                        }    
                    }
                    break;
                case KeyItems.Attack:
                    for (uint k = 0; k < 32; k++) {
                        if (JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, (int)k) == 1) {
                            // k is compared against the Jump button just chosen, so the same
                            // button cannot serve both Jump and Attack.
                            if (k == Option.JoyPadKeySet.JumpKey) {
                                umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 30, Option.MaxSEVolume).Play(false);
                                // While an earlier popup is still alive, only the cancel sound
                                // plays and no second popup is stacked on top.
                                if (pop != null && pop.IsAlive) {
                                    return;
                                }
                                pop = new PopUpActor("キーが重複しています");
                                AddActor(pop);
                                return;
                            } else {
                                Option.JoyPadKeySet.AttackKey = (int)k;
                                // The cursor moves from Attack to Camera rather than Pause,
                                // matching the order the steps run in.
                                CurrentKey = KeyItems.Camera;
                                umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 30, Option.MaxSEVolume).Play(false);
                                return;
                            }
                        }
                    }
                    break;
                case KeyItems.Camera:
                    for (uint k = 0; k < 32; k++) {
                        if (JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, (int)k) == 1) {
                            if (k == Option.JoyPadKeySet.JumpKey || k == Option.JoyPadKeySet.AttackKey) {
                                umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 30, Option.MaxSEVolume).Play(false);
                                if (pop != null && pop.IsAlive) {
                                    return;
                                }
                                pop = new PopUpActor("キーが重複しています");
                                AddActor(pop);
                                return;
                            } else {
                                Option.JoyPadKeySet.CameraKey = (int)k;
                                CurrentKey = KeyItems.Pause;
                                umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 30, Option.MaxSEVolume).Play(false);
                                return;
                            }
                        }
                    }
                    break;
                case KeyItems.Pause:
                    for (uint k = 0; k < 32; k++) {
                        if (JoystickEX.GetJoyStickCount(Option.JoyPadKeySet.JoyStickID, (int)k) == 1) {
                            // Pause is checked against all three earlier assignments because it is
                            // captured last.
                            if (k == Option.JoyPadKeySet.JumpKey || k == Option.JoyPadKeySet.AttackKey || k == Option.JoyPadKeySet.CameraKey) {
                                umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 30, Option.MaxSEVolume).Play(false);
                                if (pop != null && pop.IsAlive) {
                                    return;
                                }
                                pop = new PopUpActor("キーが重複しています");
                                AddActor(pop);
                                return;
                            } else {
                                Option.JoyPadKeySet.PauseKey = (int)k;
                                umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 30, Option.MaxSEVolume).Play(false);
                                // Assigning Pause ends key mode. CurrentItem was never changed, so
                                // the menu cursor returns to KeySetting.
                                KeyPadSetting = false;
                                return;
                            }
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Handles input for the selected item. BGM changes are applied to the playing music at
        /// once. SE changes only play a preview sound until OK copies SEVolume into Option.
        /// </summary>
        void Action() {
            switch (CurrentItem) {
                case MenuItems.BGM:
                    if (IO.GetArrowRight() == umw.KeyState.CLICKED) {
                        GC.Collect();
                        BGMVolume += 10;
                        if (BGMVolume > 100) BGMVolume = 100;
                        Common.BGM.SetVolume(BGMVolume);
                        // The volume is rounded down to a multiple of 10. At 95, pressing right
                        // gives 105, which is clamped to 100 and stays 100.
                        BGMVolume = (BGMVolume / 10) * 10;
                        // For example, a volume of 30 gives x = 306 + 51 = 357.
                        BGMBar.Position = new umw.Vector2D(306 + 170 * BGMVolume / 100.0f, 164);
                    }
                    if (IO.GetArrowLeft() == umw.KeyState.CLICKED) {
                        GC.Collect();
                        BGMVolume -= 10;
                        if (BGMVolume < 0) BGMVolume = 0;
                        // Starting from 73, pressing left gives 63, which rounds down to 60.
                        BGMVolume = (BGMVolume / 10) * 10;
                        Common.BGM.SetVolume(BGMVolume);
                        BGMBar.Position = new umw.Vector2D(306 + 170 * BGMVolume / 100.0f, 164);
                    }
                    break;
                case MenuItems.SE:
                    GC.Collect();
                    if (IO.GetArrowRight() == umw.KeyState.CLICKED) {
                        SEVolume += 10;
                        if (SEVolume > 100) SEVolume = 100;
                        SEVolume = (SEVolume / 10) * 10;
                        umw.SoundManager.CreateStaticSound("se/ui/VolumeSet.wav", 10, SEVolume / 100.0f).Play(false);
                    }
                    if (IO.GetArrowLeft() == umw.KeyState.CLICKED) {
                        SEVolume -= 10;
                        if (SEVolume < 0) SEVolume = 0;
                        SEVolume = (SEVolume / 10) * 10;
                        umw.SoundManager.CreateStaticSound("se/ui/VolumeSet.wav", 10, SEVolume / 100.0f).Play(false);
                    }
                    // The SE bar is repositioned every frame while SE is selected, not only after
                    // a press.
                    SEBar.Position = new umw.Vector2D(306 + 170 * SEVolume / 100.0f, 195);
                    break;
                case MenuItems.KeySetting:
                    if (IO.GetJumpKeyState() == umw.KeyState.CLICKED) {
                        // Key mode starts only when a joystick is connected. Otherwise the cancel
                        // sound plays and the menu stays as it is.
                        if (umw.Joystick.JoystickCount > 0) {
                            // Resetting to Jump makes every capture session start at the first
                            // step.
                            CurrentKey = KeyItems.Jump;
                            KeyPadSetting = true;
                            umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, SEVolume / 100.0f).Play(false);
                        } else {
                            umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 10, SEVolume / 100.0f).Play(false);
                        }
                    }
                    break;
                case MenuItems.OK:
                    // Commits the edited volumes to Option before WriteSetting, so the file
                    // receives the new values. It then adds a Title scene and hands over to it
                    // through the scene changer.
                    if (IO.GetJumpKeyState() == umw.KeyState.CLICKED) {
                        JID = Option.JoyPadKeySet.JoyStickID;
                        JK = Option.JoyPadKeySet.JumpKey;
                        AK = Option.JoyPadKeySet.AttackKey;
                        PK = Option.JoyPadKeySet.PauseKey;
                        Option.MaxBGMVolume = BGMVolume;
                        // Converts the percent back to the 0–1 scale used by Option, for example
                        // 70 becomes 0.7.
                        Option.MaxSEVolume = SEVolume/100.0f;
                        GC.Collect();
                        umw.SoundManager.CreateStaticSound("se/ui/kettei.wav", 10, SEVolume / 100.0f).Play(false);
                        ReadWriteSettingFile.WriteSetting();
                        Title title = new Title();
                        umw.Core.AddScene(title);
                        Common.sceneManager.CreateSceneChanger(this, title, 10, true);
                    }
                    break;
                // Button assignments were written to Option live during key mode, so they are
                // restored from the snapshots here. BGM was also applied live, so the saved
                // Option.MaxBGMVolume is reapplied. SEVolume never reached Option and needs no
                // restore.
                case MenuItems.Cancel:
                    if (IO.GetJumpKeyState() == umw.KeyState.CLICKED) {
                        GC.Collect();
                        umw.SoundManager.CreateStaticSound("se/ui/cancel.wav", 4, Option.MaxSEVolume).Play(false);
                        Option.JoyPadKeySet.JoyStickID = JID;
                        Option.JoyPadKeySet.JumpKey = JK;
                        Option.JoyPadKeySet.AttackKey = AK;
                        Option.JoyPadKeySet.PauseKey = PK;
                        Option.JoyPadKeySet.CameraKey = CK;
                        Common.BGM.SetVolume(Option.MaxBGMVolume);
                        Title title = new Title();
                        umw.Core.AddScene(title);
                        Common.sceneManager.CreateSceneChanger(this, title, 10, true);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
