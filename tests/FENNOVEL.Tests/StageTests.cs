/*
 * Holds the shared navigation helpers and the stage 1-1 tests. ToStage goes from the title through
 * Continue, world select and stage select into a running stage. Stage finds the current stage
 * scene through the StageManagerScene. WalkTo and PauseAndChoose are frame scripts that other
 * scripts splice in with foreach and yield. Each test here calls NewUser and Save, then Play.Run
 * drives a script that asserts on the live scenes between waits.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class StageTests
    {
        /// <summary>Continue, world 1, the plate of the stage (0-based), Z: until the player stands in the stage.</summary>
        public static IEnumerable<int> ToStage(int plate)
        {
            // Title item 1 is Continue. Without a save it stays on the title, as
            // TitleTests.ContinueNoSave checks, so callers save first.
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            // The world scene can exist before it updates, so the wait also checks IsUpdated. 15
            // more frames then pass before Z picks the first world.
            yield return 15;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ChooseStageScene>() == null || !Play.Scene<ChooseStageScene>().IsUpdated) yield return 5;
            for (int i = 0; i < plate; i++)
            {
                Play.Press(KeyCode.KEY_DOWN);
                yield return 3;
            }
            Play.Press(KeyCode.KEY_Z);
            while (Stage() == null || !Stage().IsUpdated || !Stage().IsShown) yield return 5;
            // The stage must exist, update and be shown, and 60 more frames pass before the caller
            // starts moving.
            yield return 60;
        }

        internal static EntityStageScene Stage()
        {
            // Returns null while no StageManagerScene exists, so loops that poll Stage test for
            // null first.
            StageManagerScene sms = Play.Scene<StageManagerScene>();
            return sms == null ? null : sms.GetCurrentStageScene();
        }

        /// <summary>Holds an arrow until the player passes x (or the frames run out).</summary>
        public static IEnumerable<int> WalkTo(float x, int maxFrames = 600)
        {
            // The direction is fixed once, from the start position. A target equal to the player's
            // x picks Left, and the loop then ends at once. Example: from 390 to 240, Left is held
            // until x is at most 240.
            KeyCode key = Stage().player.Position.X < x ? KeyCode.KEY_RIGHT : KeyCode.KEY_LEFT;
            Keyborad.SetKey(key, true);
            for (int i = 0; i < maxFrames && (key == KeyCode.KEY_RIGHT ? Stage().player.Position.X < x : Stage().player.Position.X > x); i++)
            {
                yield return 1;
            }
            // The key is released and 10 frames pass before the next step or assertion.
            Keyborad.SetKey(key, false);
            yield return 10;
        }

        [Fact]
        public void ClearingAStageSavesItAndOpensTheNextPlate()
        {
            Play.NewUser();
            Play.Save();
            Play.Run(Clear);
            // The save file is read back from disk after the run, so the clear and its 30 items
            // must have been written, not only held in memory.
            SaveData saved = SaveDataManager.LoadSaveData("save1.nbs");
            Assert.True(saved.IsStageCleared(1, 1));
            Assert.Equal(30, saved.GetStageCollectedItems(1, 1));
        }

        static IEnumerable<int> Clear()
        {
            foreach (int w in ToStage(0)) yield return w;
            // Stage 1-1 begins with 3 HP. The walk to 1336 (21*64-8) collects all 30 items and the
            // goal key.
            Assert.Equal(3, Stage().GetPlayerdata().GetHP());
            foreach (int w in WalkTo(21 * 64 - 8)) yield return w;
            Assert.True(Stage().GetStageparams().GetGoalKeyFlag());
            Assert.Equal(30, Stage().GetStageparams().GetCollectItemCount());
            yield return 20;
            // Up at the goal stops the stage updating. The script then waits for stage select, its
            // autosave pop-up and a playable second plate.
            Play.Press(KeyCode.KEY_UP);
            yield return 5;
            Assert.False(Stage().IsUpdated);
            while (Play.Scene<ChooseStageScene>() == null) yield return 10;
            ChooseStageScene select = Play.Scene<ChooseStageScene>();
            Assert.Contains(select.AllActors.OfType<PopUpActor>(), p => p.Text == "オートセーブ中");
            Assert.True(select.AllActors.OfType<StagePlate>().ElementAt(1).canPlay);
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 1));
        }

        [Fact]
        public void ASignShowsItsTextLineByLine()
        {
            Play.NewUser();
            Play.Save();
            Play.Run(Signs);
        }

        static IEnumerable<int> Signs()
        {
            foreach (int w in ToStage(0)) yield return w;
            // The added sign sits at x 512, and its /br marks are expected as line breaks, each
            // line ending in a newline. The loop first reads the stage's own sign at x 256.
            Stage().AddActor(new Sign(new umw.Vector2D(8 * 64, 8 * 64), "Bring a box/brto the door"));
            foreach (int x in new[] { 4, 8 })
            {
                foreach (int w in WalkTo(x * 64)) yield return w;
                // Up at a sign opens a SignScene and pauses the stage, and Z closes it so that the
                // stage updates again.
                Play.Press(KeyCode.KEY_UP);
                yield return 30;
                Assert.False(Stage().IsUpdated);
                Assert.Contains(x == 4 ? "ネジを30個あつめよう\n" : "Bring a box\nto the door\n", Play.Texts(Play.Scene<SignScene>()));
                Play.Press(KeyCode.KEY_Z);
                yield return 5;
                Assert.True(Stage().IsUpdated);
            }
        }

        [Fact]
        public void DyingOnSpikesRestartsTheAreaWithFullHearts()
        {
            Play.NewUser();
            Play.Save();
            Play.Run(Die);
        }

        static IEnumerable<int> Die()
        {
            foreach (int w in ToStage(0)) yield return w;
            foreach (int w in WalkTo(5 * 64)) yield return w;
            Assert.Equal(5, Stage().GetStageparams().GetCollectItemCount());
            // The walk to 320 has collected 5 items. Holding left then leads to the player's
            // death, and HP, checked every 5 frames, must never rise.
            Keyborad.SetKey(KeyCode.KEY_LEFT, true);
            int hp = 3;
            while (!Stage().GetPlayerdata().IsPlayerDead())
            {
                Assert.True(Stage().GetPlayerdata().GetHP() <= hp);
                hp = Stage().GetPlayerdata().GetHP();
                yield return 5;
            }
            Keyborad.SetKey(KeyCode.KEY_LEFT, false);
            while (Stage().GetPlayerdata().IsPlayerDead()) yield return 5;
            // Once the player is alive again, the area has restarted: 3 HP, x 192 (3*64) and the
            // collected items back to 0.
            yield return 40;
            Assert.Equal(3, Stage().GetPlayerdata().GetHP());
            Assert.Equal(3 * 64, Stage().player.Position.X);
            Assert.Equal(0, Stage().GetStageparams().GetCollectItemCount());
        }
    
        /// <summary>A opens the pause; Down to the item, Z, and Yes to its question.</summary>
        static IEnumerable<int> PauseAndChoose(int item)
        {
            Play.Press(KeyCode.KEY_A);
            yield return 5;
            Assert.NotNull(Play.Scene<PauseScene>());
            Assert.False(Stage().IsUpdated);
            for (int i = 0; i < item; i++)
            {
                Play.Press(KeyCode.KEY_DOWN);
                yield return 3;
            }
            Play.Press(KeyCode.KEY_Z);
            yield return 40;
            // Item 0 continues without a question, so the script ends after 40 frames. The other
            // items ask a question, and Left then Z picks Yes.
            if (item == 0) yield break;
            Assert.NotNull(Play.Scene<QuestionScene>());
            Play.Press(KeyCode.KEY_LEFT);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            yield return 100;
        }

        [Fact]
        public void PauseContinuesRestartsTheAreaOrTheStageAndGivesUp()
        {
            Play.NewUser();
            Play.Save();
            Play.Run(Pause);
        }

        static IEnumerable<int> Pause()
        {
            foreach (int w in ToStage(0)) yield return w;
            foreach (int w in WalkTo(8 * 64)) yield return w;
            float x = Stage().player.Position.X;
            foreach (int w in PauseAndChoose(0)) yield return w;
            Assert.Null(Play.Scene<PauseScene>());
            Assert.True(Stage().IsUpdated);
            Assert.Equal(x, Stage().player.Position.X);

            // Item 1 restarts the area, which puts the player back at 192.
            foreach (int w in PauseAndChoose(1)) yield return w;
            Assert.Equal(3 * 64, Stage().player.Position.X);
            Assert.True(Stage().IsUpdated);

            foreach (int w in WalkTo(6 * 64)) yield return w;
            // Item 2 restarts the stage and replaces the StageManagerScene. The old one is kept to
            // check that it died and that the items reset.
            StageManagerScene first = Play.Scene<StageManagerScene>();
            foreach (int w in PauseAndChoose(2)) yield return w;
            Assert.False(first.IsAlive);
            Assert.NotSame(first, Play.Scene<StageManagerScene>());
            Assert.Equal(0, Stage().GetStageparams().GetCollectItemCount());

            // Item 3 gives up: the stage manager goes, stage select shows, and 1-1 stays
            // uncleared.
            foreach (int w in PauseAndChoose(3)) yield return w;
            Assert.Null(Play.Scene<StageManagerScene>());
            Assert.NotNull(Play.Scene<ChooseStageScene>());
            Assert.False(Common.CurrentSaveData.IsStageCleared(1, 1));
        }
    }
}
