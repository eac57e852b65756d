/*
 * Walks from the title through Continue to the world and stage menus and checks what a save opens.
 * It checks which world photos can be chosen, which stage plates can be played, the item counts
 * and best time shown, and where the arrow keys and X move the cursor. ToWorldSelect is the shared
 * lead-in, and each Fact writes the save before Play.Run starts the game.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class SelectTests
    {
        static IEnumerable<int> ToWorldSelect()
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            yield return 15;
        }

        static StagePhoto[] Photos()
        {
            // Photos are read fresh on each call, in AllActors order, which the index checks below
            // take as world order.
            return Play.Scene<ChooseWorldScene>().AllActors.OfType<StagePhoto>().ToArray();
        }

        [Fact]
        public void WorldsOpenAsTheOneBeforeIsClearedAndXAsksToGoBack()
        {
            Play.NewUser();
            // The arguments are pairs of (world, stage): all six stages of world 1 are cleared.
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 6);
            Play.Run(WorldSelect);
        }

        static IEnumerable<int> WorldSelect()
        {
            foreach (int w in ToWorldSelect()) yield return w;
            // With world 1 cleared, worlds 1 and 2 can be chosen and 3 to 6 cannot.
            Assert.Equal(new[] { true, true, false, false, false, false }, Photos().Select(p => p.IsCanChose));
            Play.Press(KeyCode.KEY_LEFT);
            yield return 3;
            Assert.True(Photos()[0].Current);
            Play.Press(KeyCode.KEY_RIGHT);
            yield return 3;
            Assert.True(Photos()[1].Current);
            Play.Press(KeyCode.KEY_X);
            yield return 3;
            QuestionScene ask = Play.Scene<QuestionScene>();
            Assert.Contains("タイトルにもどる？", Play.Texts(ask));
            // Right then Z answers the question; 100 frames later the title is back and world
            // select is gone.
            Play.Press(KeyCode.KEY_RIGHT);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            yield return 100;
            Assert.NotNull(Play.Scene<Title>());
            Assert.Null(Play.Scene<ChooseWorldScene>());
        }

        [Fact]
        public void StagePlatesOpenInOrderWithScrewsTimeAndTimeAttack()
        {
            Play.NewUser();
            SaveData save = SaveDataManager.CreateNewSaveData();
            save.SetStageClearFlag(1, 1, true);
            save.SetStageCollectItems(1, 1, 30);
            save.SetTimeAttackTime(Common.WorldList.World1, Common.StageList.Stage1, 90);
            save.SetStageClearFlag(1, 2, true);
            save.SetStageCollectItems(1, 2, 12);
            SaveDataManager.SaveSaveData(save, "save1.nbs");
            Play.Run(StageSelect);
        }

        static IEnumerable<int> StageSelect()
        {
            foreach (int w in ToWorldSelect()) yield return w;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ChooseStageScene>() == null || !Play.Scene<ChooseStageScene>().IsUpdated) yield return 5;
            ChooseStageScene select = Play.Scene<ChooseStageScene>();
            StagePlate[] plates = select.AllActors.OfType<StagePlate>().ToArray();
            // 1-1 and 1-2 are cleared, so 1-3 opens too, and plates 4 to 6 stay shut.
            Assert.Equal(new[] { true, true, true, false, false, false }, plates.Select(p => p.canPlay));
            string texts = string.Join("|", Play.Texts(select));
            Assert.Contains("30/30", texts);
            Assert.Contains("12/30", texts);
            // The texts are joined with | so Contains checks substrings: 30 and 12 items show
            // against 30, and the stored time 90 shows as 00分01秒50.
            Assert.Contains("00分01秒50", texts);

            Play.Press(KeyCode.KEY_RIGHT);
            yield return 3;
            // Contains here compares whole texts, so the trailing space must match. Right shows
            // the Speedrun! label on the cleared plate, but not on plate 2, stage 1-3, which is
            // not cleared.
            Assert.Contains("Speedrun! ", Play.Texts(select));
            Play.Press(KeyCode.KEY_UP);
            yield return 3;
            Assert.True(plates[2].IsChose);
            Play.Press(KeyCode.KEY_RIGHT);
            yield return 3;
            Assert.DoesNotContain("Speedrun! ", Play.Texts(select));
            Play.Press(KeyCode.KEY_DOWN);
            yield return 3;
            // Down from plate 2 lands on plate 0.
            Assert.True(plates[0].IsChose);
        }
    }
}
