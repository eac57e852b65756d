/*
 * Plays a full save through to the EX world and its sound room. Every stage of worlds 1 to 5 is
 * marked cleared with 30 items, and the game is started from Continue. The script then plays the
 * first EX stage in time attack, leaves it, and opens the sound room from the EX stage menu,
 * checking scenes between key presses. Finally the test reads save1.nbs back to see that a time
 * attack time was written.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class ExTests
    {
        [Fact]
        public void ExStageInTimeAttackThenTheSoundRoom()
        {
            Play.NewUser();
            SaveData save = SaveDataManager.CreateNewSaveData();
            for (int w = 1; w <= 5; w++)
            {
                for (int s = 1; s <= 6; s++)
                {
                    // The loops run 1 to 5 and 1 to 6, so all 30 stages get the clear flag and 30
                    // items.
                    save.SetStageClearFlag(w, s, true);
                    save.SetStageCollectItems(w, s, 30);
                }
            }
            SaveDataManager.SaveSaveData(save, "save1.nbs");
            Play.Run(Ex);
            // Run's finally sets Common.CurrentSaveData to null, so this value comes from the file
            // written during play, not from memory.
            Assert.NotEqual(0u, SaveDataManager.LoadSaveData("save1.nbs").GetTimeAttackTime(Common.WorldList.EX, Common.StageList.Stage1));
        }

        static IEnumerable<int> Ex()
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            yield return 15;
            // From world select, Left, Down and Z lead to ChooseEXStageScene, which the loop below
            // waits for; each press gets 3 frames.
            foreach (KeyCode k in new[] { KeyCode.KEY_LEFT, KeyCode.KEY_DOWN, KeyCode.KEY_Z })
            {
                Play.Press(k);
                yield return 3;
            }
            while (Play.Scene<ChooseEXStageScene>() == null || !Play.Scene<ChooseEXStageScene>().IsUpdated) yield return 5;
            Assert.All(Play.Scene<ChooseEXStageScene>().AllActors.OfType<StagePlateEX>(), p => Assert.True(p.canPlay));
            Play.Press(KeyCode.KEY_Z);
            while (StageTests.Stage() == null || !StageTests.Stage().IsShown) yield return 5;
            yield return 60;
            StageManagerScene sms = Play.Scene<StageManagerScene>();
            Assert.True(sms.TimeAttackMode);
            Assert.Equal(Common.WorldList.EX, sms.ThisWorld);
            // 15 * 64 - 8 is x 952; the Up press after the walk leaves the stage, and the loop
            // waits for the EX menu to come back.
            foreach (int w in StageTests.WalkTo(15 * 64 - 8)) yield return w;
            yield return 20;
            Play.Press(KeyCode.KEY_UP);
            while (Play.Scene<ChooseEXStageScene>() == null || !Play.Scene<ChooseEXStageScene>().IsUpdated) yield return 10;
            uint saved = Common.CurrentSaveData.GetTimeAttackTime(Common.WorldList.EX, Common.StageList.Stage1);
            // The stored time must be nonzero and no larger than the timer of the stage scene kept
            // in sms.
            Assert.InRange(saved, 1u, sms.TimeAttackTime);

            foreach (KeyCode k in new[] { KeyCode.KEY_DOWN, KeyCode.KEY_DOWN, KeyCode.KEY_Z })
            {
                Play.Press(k);
                yield return 3;
            }
            while (Play.Scene<SoundRoom>() == null || !Play.Scene<SoundRoom>().IsUpdated) yield return 5;
            Play.Press(KeyCode.KEY_DOWN);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            yield return 3;
            Assert.True(Common.BGM.isPlaying());
            Assert.Contains(Play.Texts(Play.Scene<SoundRoom>()), t => t.StartsWith("曲名「"));
            Play.Press(KeyCode.KEY_X);
            yield return 60;
            Assert.Null(Play.Scene<SoundRoom>());
            Assert.NotNull(Play.Scene<ChooseEXStageScene>());
        }
    }
}
