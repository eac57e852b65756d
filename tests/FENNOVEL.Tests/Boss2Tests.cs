using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Boss2Tests
    {
        static StageManagerScene Manager() { return Play.Scene<StageManagerScene>(); }
        static EntityStageScene Stage() { return Manager() == null ? null : Manager().GetCurrentStageScene(); }

        static object Field(Stage2_aya boss, Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);
        }
        static int HP(Stage2_aya boss) { return (int)Field(boss, typeof(BossBase), "HP"); }
        static bool Blinking(Stage2_aya boss) { return (bool)Field(boss, typeof(BossBase), "IsInvincible"); }
        static string State(Stage2_aya boss) { return Field(boss, typeof(Stage2_aya), "CurrentState").ToString(); }

        [Fact]
        public void AyaIsBeatenWithThrownBlocksThenConversationTwoTwoAndWorldSelect()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 6, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5);
            Play.Run(Boss, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(2, 6));
        }

        static IEnumerable<int> Boss()
        {
            // Continue, Right to world 2, Up from Stage1 to the BOSS plate, Z: conversation 2-1, then the boss stage.
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            yield return 15;
            Play.Press(KeyCode.KEY_RIGHT);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ChooseStageScene>() == null || !Play.Scene<ChooseStageScene>().IsUpdated) yield return 5;
            Play.Press(KeyCode.KEY_UP);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ConversationScene>() == null) yield return 5;
            yield return 40;
            Assert.Contains("取材させてもらいますよ", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            while (Stage() == null || !Stage().IsUpdated)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.Equal(Common.WorldList.World2, Manager().ThisWorld);
            Assert.Equal(Common.StageList.StageBoss, Manager().ThisStage);
            EntityStageScene stage = Stage();
            Stage2_aya boss = stage.AllActors.OfType<Stage2_aya>().Single();
            Player player = stage.player;

            // Four blocks: catch the nearest one behind (X), turn, and when she hovers level with it and
            // has stopped blinking, throw it (X). Each hit knocks her further right, where she waits again.
            for (int hp = 4; hp > 0; hp--)
            {
                Assert.Equal(hp, HP(boss));
                float x = stage.AllActors.OfType<Block>().Where(b => b.Position.X < player.Position.X).Max(b => b.Position.X);
                Keyborad.SetKey(KeyCode.KEY_LEFT, true);
                while (player.Position.X > x + 62) yield return 1;
                Keyborad.SetKey(KeyCode.KEY_LEFT, false);
                yield return 3;
                Play.Press(KeyCode.KEY_X);
                yield return 15;
                Assert.Contains(stage.AllActors.OfType<Block>(), b => b.IsTaking);
                Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
                yield return 2;
                Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
                while (Blinking(boss) || Math.Abs(player.Position.Y - 10 - boss.Position.Y) > 30) yield return 1;
                Play.Press(KeyCode.KEY_X);
                for (int i = 0; i < 150 && HP(boss) == hp; i++) yield return 1;
                Assert.True(HP(boss) < hp);
            }
            Assert.Equal("Dead", State(boss));

            // Her fall clears the stage; conversation 2-2 follows, then the world select.
            while (Play.Scene<ConversationScene>() == null) yield return 10;
            Assert.True(Common.CurrentSaveData.IsStageCleared(2, 6));
            yield return 40;
            Assert.Contains("いい記事になりそうです", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            Assert.Null(Manager());
            while (Play.Scene<ChooseWorldScene>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.True(Common.CurrentSaveData.IsStageCleared(2, 6));
        }
    }
}
