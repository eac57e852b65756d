using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Boss2Tests
    {
        [Fact]
        public void AyaIsBeatenWithThrownBlocksThenConversationTwoTwoAndWorldSelect()
        {
            Play.NewUser();
            // These (world, stage) pairs clear all of world 1 and stages 1-5 of world 2.
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 6, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5);
            Play.Run(Boss, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(2, 6));
        }

        static IEnumerable<int> Boss()
        {
            foreach (int w in Bosses.ToBossStage("取材させてもらいますよ", KeyCode.KEY_RIGHT)) yield return w;
            Stage2_aya boss = StageTests.Stage().AllActors.OfType<Stage2_aya>().Single();
            Player player = StageTests.Stage().player;

            // Four blocks: when she hovers level with the block and has stopped blinking, throw it (X).
            // Each hit knocks her further right, where she waits again.
            for (int hp = 4; hp > 0; hp--)
            {
                Assert.Equal(hp, Bosses.HP(boss));
                foreach (int w in Bosses.CatchBlockBehind()) yield return w;
                while (Bosses.Field<bool>(boss, typeof(BossBase), "IsInvincible") || Math.Abs(player.Position.Y - 10 - boss.Position.Y) > 30) yield return 1;
                Play.Press(KeyCode.KEY_X);
                // The throw gets up to 150 frames to hit. The loop stops as soon as her HP drops.
                for (int i = 0; i < 150 && Bosses.HP(boss) == hp; i++) yield return 1;
                Assert.True(Bosses.HP(boss) < hp);
            }
            // Four hits take her from 4 HP to 0, and then she must be in the Dead state.
            Assert.Equal("Dead", Bosses.State(boss));

            // Her fall clears the stage; conversation 2-2 follows, then the world select.
            while (!Common.CurrentSaveData.IsStageCleared(2, 6)) yield return 10;
            foreach (int w in Bosses.ThroughConversationTo<ChooseWorldScene>("いい記事になりそうです")) yield return w;
        }
    }
}
