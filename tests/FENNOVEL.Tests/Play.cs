using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using umw;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENNOVEL.Tests
{
    /// <summary>
    /// Runs the game as Program.Main does (its TheMain: settings, window, logo, frame loop), in a settings
    /// folder of its own, and plays a script against it: the script waits frames (yield return N), presses
    /// keys and looks at the scenes between them. When the script ends, the game is told to exit.
    /// </summary>
    static class Play
    {
        /// <summary>
        /// This field is static, as are Core and Keyborad. Tests therefore run one at a time, with
        /// parallelization turned off for the assembly.
        /// </summary>
        public static string Folder;

        /// <summary>A fresh settings and save folder; with a Setting.xml that does not ask the window size.</summary>
        public static void NewUser(bool askWindowSize = false)
        {
            // Each call makes a new folder named with a GUID, so no run sees another run's
            // settings or saves.
            Folder = Path.Combine(Path.GetTempPath(), "fennovel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            ReadWriteSettingFile.SettingFileDirectory = Folder;
            SaveDataManager.SettingFileDirectory = Folder;
            if (!askWindowSize)
            {
                File.WriteAllText(Path.Combine(Folder, "Setting.xml"),
                    "<Setting><MaxBGM>40</MaxBGM><MaxSE>0.4</MaxSE><JoyStickID>0</JoyStickID><JumpKey>0</JumpKey><AttackKey>1</AttackKey>" +
                    "<PauseKey>2</PauseKey><CameraKey>3</CameraKey><WindowSize>640 480</WindowSize><AskWindow>0</AskWindow></Setting>");
            }
        }

        /// <summary>True when the game ended by itself before the script did.</summary>
        public static bool Run(Func<IEnumerable<int>> script, int maxFrames = 20000)
        {
            if (Folder == null) NewUser();
            // All keys are released first, so no key held down by an earlier run carries over.
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) Keyborad.SetKey(k, false);
            IEnumerator<int> steps = script().GetEnumerator();
            int wait = 0, frames = 0;
            bool scriptEnded = false;
            // Runs once per game frame.
            Core.AfterFrame = () =>
            {
                // This exception is thrown inside the frame loop. It comes out of Invoke as a
                // TargetInvocationException and is unwrapped below.
                if (++frames > maxFrames) throw new TimeoutException("the script did not end in " + maxFrames + " frames");
                // yield return N resumes the script N frames later. For example, 1 means the next
                // frame and 3 means three frames later; 0 or less behaves like 1.
                if (--wait > 0) return;
                if (steps.MoveNext()) wait = steps.Current;
                else
                {
                    scriptEnded = true;
                    Core.Exit();
                }
            };
            try
            {
                // TheMain is private and static, so it is reached by reflection.
                typeof(Program).GetMethod("TheMain", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the inner exception with its own stack trace, so the failing assertion
                // is what gets reported.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                // These resets are in finally, so a failed test leaves no hook, core, folder or
                // save behind for the next test.
                Core.AfterFrame = null;
                Core.FinalizeCore();
                Folder = null;
                Common.CurrentSaveData = null;
            }
            // Returns false only when the script reached its end and asked the game to exit.
            return !scriptEnded;
        }

        /// <summary>Down and up within one frame: the game sees its first frame down.</summary>
        public static void Press(KeyCode key)
        {
            Keyborad.SetKey(key, true);
            Keyborad.SetKey(key, false);
        }

        public static T Scene<T>() where T : Scene2D
        {
            // Returns the newest living scene of the type, ignoring any that have died.
            return Core.AllScenes.OfType<T>().LastOrDefault(s => s.IsAlive);
        }

        /// <summary>A save written by the game's own SaveDataManager, with these (world, stage) cleared.</summary>
        public static SaveData Save(params int[] clearedWorldStage)
        {
            SaveData save = SaveDataManager.CreateNewSaveData();
            for (int i = 0; i < clearedWorldStage.Length; i += 2)
            {
                // The arguments are read as pairs. An odd count leaves the last world without a
                // stage and throws on i + 1.
                save.SetStageClearFlag(clearedWorldStage[i], clearedWorldStage[i + 1], true);
            }
            SaveDataManager.SaveSaveData(save, "save1.nbs");
            return save;
        }

        /// <summary>From the title (cursor on Continue), to the item: 0 New Game, 1 Continue, 2 Setting, 3 End.</summary>
        public static IEnumerable<int> ToTitleItem(int item)
        {
            while (Scene<Title>() == null || !Scene<Title>().IsUpdated) yield return 5;
            yield return 15;
            // Item 1 needs no press because the cursor starts on Continue. Item 2 takes one Down,
            // item 3 takes two, and item 0 takes one Up.
            for (int i = 1; i < item; i++)
            {
                Press(KeyCode.KEY_DOWN);
                yield return 2;
            }
            if (item == 0)
            {
                Press(KeyCode.KEY_UP);
                yield return 2;
            }
            Press(KeyCode.KEY_Z);
            yield return 2;
        }

        public static IEnumerable<string> Texts(Scene2D scene)
        {
            return scene.AllActors.OfType<Actor2DText>().Where(t => t.IsShown).Select(t => t.Text);
        }
    }
}
