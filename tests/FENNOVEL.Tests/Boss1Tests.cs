/*
 * Plays world 1's boss from a fresh user with stages 1-1 to 1-5 saved as cleared. The script walks
 * from the title to the boss, catches and throws three blocks at Marisa, and follows conversation
 * 1-3 to the world select. The test then reads save1.nbs back to check that stage 1/6 is cleared.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Boss1Tests
    {
        [Fact]
        public void MarisaIsBeatenWithThrownBlocksThenConversationOneThreeAndWorldSelect()
        {
            Play.NewUser();
            // Pairs of world and stage: clearing 1-1 to 1-5 opens world 1's BOSS plate.
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5);
            Play.Run(Boss, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(1, 6));
        }

        static IEnumerable<int> Boss()
        {
            foreach (int w in Bosses.ToBossStage("ここから先は通さないぜ")) yield return w;
            Marisa1st boss = StageTests.Stage().AllActors.OfType<Marisa1st>().Single();

            // Three blocks: when she stands, throw each from the top of a jump (Z, then X).
            for (int hp = 3; hp > 0; hp--)
            {
                Assert.Equal(hp, Bosses.HP(boss));
                foreach (int w in Bosses.CatchBlockBehind()) yield return w;
                while (Bosses.State(boss) != "Stand_Wait") yield return 1;
                Play.Press(KeyCode.KEY_Z);
                yield return 13;
                Play.Press(KeyCode.KEY_X);
                // Waits up to 100 frames for the thrown block to reach her; the next assert fails
                // if her HP has not dropped by then.
                for (int i = 0; i < 100 && Bosses.HP(boss) == hp; i++) yield return 1;
                Assert.True(Bosses.HP(boss) < hp);
            }
            Assert.Equal("Dead", Bosses.State(boss));

            // Her fall clears the stage; conversation 1-3 follows, then the world select.
            while (!Common.CurrentSaveData.IsStageCleared(1, 6)) yield return 10;
            foreach (int w in Bosses.ThroughConversationTo<ChooseWorldScene>("先へ進みな")) yield return w;
        }
    }
}
