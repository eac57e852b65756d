/*
 * Tests the window size dialog of the first start by answering it from an Application.Idle handler
 * while Play.Run drives the game. Answer must be called before Run, since the dialog opens during
 * it. WindowIs then checks the window's client size and that the logo scene is up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class StartTests
    {
        /// <summary>Answers the StartSetting dialog once it shows: a size (index), "ask again", then OK or Cancel.</summary>
        static void Answer(int size, bool askAgain, string button)
        {
            // idle is declared before it is assigned so that the lambda can unsubscribe itself.
            // Idle fires again and again, but the answer is given only once, on the first idle
            // with the dialog open.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                StartSetting dialog = Application.OpenForms.OfType<StartSetting>().FirstOrDefault();
                if (dialog == null) return;
                Application.Idle -= idle;
                dialog.Controls.OfType<ComboBox>().Single().SelectedIndex = size;
                dialog.Controls.OfType<CheckBox>().Single().Checked = askAgain;
                dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
            };
            Application.Idle += idle;
        }

        static IEnumerable<int> WindowIs(int width, int height)
        {
            yield return 5;
            Form window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "LANLETIX BOX");
            Assert.Equal(new System.Drawing.Size(width, height), window.ClientSize);
            Assert.NotNull(Play.Scene<Logo>());
        }

        [Fact]
        public void FirstStartAsksTheWindowSizeAndRemembersIt()
        {
            Play.NewUser(askWindowSize: true);
            string folder = Play.Folder;
            // Size index 1 gives 960 by 720. With ask again unchecked, the setting file records
            // AskWindow 0.
            Answer(1, false, "OK");
            Play.Run(() => WindowIs(960, 720));
            string setting = File.ReadAllText(Path.Combine(folder, "Setting.xml"));
            Assert.Contains("<WindowSize>960 720</WindowSize>", setting);
            Assert.Contains("<AskWindow>0</AskWindow>", setting);

            // A second run on the same folder reads that setting, so no dialog opens and the size
            // is kept.
            Play.Folder = folder;
            ReadWriteSettingFile.SettingFileDirectory = folder;
            Play.Run(() => WindowIs(960, 720));
            Assert.Empty(Application.OpenForms.OfType<StartSetting>());
        }

        [Fact]
        public void CancelAtFirstStartEndsTheProgram()
        {
            Play.NewUser(askWindowSize: true);
            Answer(0, true, "キャンセル");
            Assert.True(Play.Run(() => WindowIs(640, 480)));
            Assert.Empty(Application.OpenForms.Cast<Form>());
        }
    }
}
