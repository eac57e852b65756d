/*
 * Drives the settings screen, reached from title item 2, with key presses and gamepad buttons. It
 * checks Option values and the Setting.xml left in the user folder. OK writes the changed volumes,
 * which a second start of the game reads back; cancel leaves the file exactly as NewUser wrote it.
 * With a pad attached, its buttons are assigned one after another and a repeated button is
 * refused; a saved pad number beyond the attached pad must still let the keyboard reach the
 * screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class SettingTests
    {
        static IEnumerable<int> ToSetting()
        {
            foreach (int w in Play.ToTitleItem(2)) yield return w;
            while (Play.Scene<NewSettingScene>() == null || !Play.Scene<NewSettingScene>().IsUpdated) yield return 5;
        }

        /// <summary>
        /// Presses each key with 3 frames after it, so one screen step settles before the next.
        /// </summary>
        static IEnumerable<int> Keys(params KeyCode[] keys)
        {
            foreach (KeyCode k in keys)
            {
                Play.Press(k);
                yield return 3;
            }
        }

        static string Notification()
        {
            return string.Join("|", Play.Texts(Play.Scene<NewSettingScene>()));
        }

        [Fact]
        public void VolumesChangeAndOkWritesTheSettingThatTheNextStartReads()
        {
            Play.NewUser();
            string folder = Play.Folder;
            Play.Run(OkScript);
            string setting = File.ReadAllText(Path.Combine(folder, "Setting.xml"));
            Assert.Contains("<MaxBGM>60</MaxBGM>", setting);
            Assert.Contains("<MaxSE>0.5</MaxSE>", setting);

            // Run cleared Play.Folder, so the folder is set back by hand; resetting to 40 makes
            // the 60 below come only from reading the file at start.
            Option.MaxBGMVolume = 40;
            Play.Folder = folder;
            ReadWriteSettingFile.SettingFileDirectory = folder;
            // A single step of 5 frames: the game starts, reads its settings, and the script ends.
            Play.Run(() => new[] { 5 });
            Assert.Equal(60, Option.MaxBGMVolume);
        }

        static IEnumerable<int> OkScript()
        {
            foreach (int w in ToSetting()) yield return w;
            // Starting from NewUser's 40 and 0.4, two Right presses on the first row give BGM 60
            // and one on the next gives SE 0.5, so a step is 10 and 0.1.
            foreach (int w in Keys(KeyCode.KEY_RIGHT, KeyCode.KEY_RIGHT, KeyCode.KEY_DOWN, KeyCode.KEY_RIGHT, KeyCode.KEY_DOWN)) yield return w;
            Assert.Contains("ゲームパッドが接続されていません", Notification());
            foreach (int w in Keys(KeyCode.KEY_Z)) yield return w;
            // With no pad attached, Z on the pad row only keeps the notice up; Down then Z picks
            // OK.
            Assert.Contains("ゲームパッドが接続されていません", Notification());
            foreach (int w in Keys(KeyCode.KEY_DOWN, KeyCode.KEY_Z)) yield return w;
            yield return 30;
            Assert.NotNull(Play.Scene<Title>());
            Assert.Equal(60, Option.MaxBGMVolume);
            Assert.Equal(0.5f, Option.MaxSEVolume);
        }

        [Fact]
        public void CancelKeepsTheSettingsAsTheyWere()
        {
            Play.NewUser();
            string setting = Path.Combine(Play.Folder, "Setting.xml");
            string before = File.ReadAllText(setting);
            Play.Run(CancelScript);
            Assert.Equal(before, File.ReadAllText(setting));
        }

        static IEnumerable<int> CancelScript()
        {
            foreach (int w in ToSetting()) yield return w;
            // Right changes a value before Up and Z, so an unchanged file and a BGM of 40 show the
            // change was dropped.
            foreach (int w in Keys(KeyCode.KEY_RIGHT, KeyCode.KEY_UP, KeyCode.KEY_Z)) yield return w;
            yield return 30;
            Assert.NotNull(Play.Scene<Title>());
            Assert.Equal(40, Option.MaxBGMVolume);
        }

        [Fact]
        public void PadButtonsAreSetOneAfterAnotherWithAPadAttached()
        {
            Play.NewUser();
            string folder = Play.Folder;
            // Detach runs in finally, so later tests see no pad even if this one fails.
            Joystick.Attach();
            try
            {
                Play.Run(PadScript);
            }
            finally
            {
                Joystick.Detach();
            }
            // Buttons 5, 6, 7 and 8 went to jump, attack, camera and pause in that order, so the
            // screen asks for camera before pause.
            Assert.Contains("<JumpKey>5</JumpKey><AttackKey>6</AttackKey><PauseKey>8</PauseKey><CameraKey>7</CameraKey>",
                File.ReadAllText(Path.Combine(folder, "Setting.xml")));
        }

        [Fact]
        public void APadSavedAsTheSecondOneWithOnlyOneConnectedLeavesTheKeysWorking()
        {
            Play.NewUser();
            string setting = Path.Combine(Play.Folder, "Setting.xml");
            // The saved pad number is 1 while only one pad is attached; the test passes if the
            // keyboard still reaches the settings screen within Run's frame limit.
            File.WriteAllText(setting, File.ReadAllText(setting).Replace("<JoyStickID>0</JoyStickID>", "<JoyStickID>1</JoyStickID>"));
            Joystick.Attach();
            try
            {
                Play.Run(ToSetting);
            }
            finally
            {
                Joystick.Detach();
            }
        }

        static IEnumerable<int> PadScript()
        {
            foreach (int w in ToSetting()) yield return w;
            foreach (int w in Keys(KeyCode.KEY_DOWN, KeyCode.KEY_DOWN)) yield return w;
            Assert.Contains("ゲームパッドの設定ができます", Notification());
            foreach (int w in Keys(KeyCode.KEY_Z)) yield return w;
            Assert.Contains("決定・ジャンプに使うボタン", Notification());
            // Each button is held 3 frames and released for 3; the second 5 repeats the jump
            // button and is refused, so 6, 7 and 8 fill the next three slots.
            foreach (int button in new[] { 5, 5, 6, 7, 8 })
            {
                Joystick.SetButton(0, button, true);
                yield return 3;
                Joystick.SetButton(0, button, false);
                yield return 3;
            }
            Assert.Contains("キーが重複しています", string.Join("|", Play.Scene<NewSettingScene>().AllActors.OfType<PopUpActor>().Select(p => p.Text)));
            Assert.Equal(5, Option.JoyPadKeySet.JumpKey);
            foreach (int w in Keys(KeyCode.KEY_DOWN, KeyCode.KEY_Z)) yield return w;
            yield return 30;
            Assert.NotNull(Play.Scene<Title>());
        }
    }
}
