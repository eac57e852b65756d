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
        public static string Folder;

        /// <summary>A fresh settings and save folder; with a Setting.xml that does not ask the window size.</summary>
        public static void NewUser(bool askWindowSize = false)
        {
            Folder = Path.Combine(Path.GetTempPath(), "fennovel-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            ReadWriteSettingFile.SettingFileDirectory = Folder;
            SaveDataManager.SettingFileDirectory = Folder;
            if (!askWindowSize)
            {
                File.WriteAllText(Path.Combine(Folder, "Setting.xml"),
                    "<Setting><MaxBGM>40</MaxBGM><MaxSE>0.4</MaxSE><WindowSize>640 480</WindowSize><AskWindow>0</AskWindow></Setting>");
            }
        }

        public static void Run(Func<IEnumerable<int>> script, int maxFrames = 20000)
        {
            if (Folder == null) NewUser();
            foreach (KeyCode k in Enum.GetValues(typeof(KeyCode))) Keyborad.SetKey(k, false);
            IEnumerator<int> steps = script().GetEnumerator();
            int wait = 0, frames = 0;
            Core.AfterFrame = () =>
            {
                if (++frames > maxFrames) throw new TimeoutException("the script did not end in " + maxFrames + " frames");
                if (--wait > 0) return;
                if (steps.MoveNext()) wait = steps.Current;
                else Core.Exit();
            };
            try
            {
                typeof(Program).GetMethod("TheMain", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                Core.AfterFrame = null;
                Core.FinalizeCore();
                Folder = null;
            }
        }

        /// <summary>Down and up within one frame: the game sees its first frame down.</summary>
        public static void Press(KeyCode key)
        {
            Keyborad.SetKey(key, true);
            Keyborad.SetKey(key, false);
        }

        public static T Scene<T>() where T : Scene2D
        {
            return Core.AllScenes.OfType<T>().LastOrDefault(s => s.IsAlive);
        }

        public static IEnumerable<string> Texts(Scene2D scene)
        {
            return scene.AllActors.OfType<Actor2DText>().Where(t => t.IsShown).Select(t => t.Text);
        }
    }
}
