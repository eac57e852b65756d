using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Boss1Tests
    {
        static StageManagerScene Manager() { return Play.Scene<StageManagerScene>(); }
        static EntityStageScene Stage() { return Manager() == null ? null : Manager().GetCurrentStageScene(); }

        static object Field(Marisa1st boss, System.Type type, string name)
        {
            return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(boss);
        }
        static int HP(Marisa1st boss) { return (int)Field(boss, typeof(BossBase), "HP"); }
        static string State(Marisa1st boss) { return Field(boss, typeof(Marisa1st), "CurrentState").ToString(); }

        [Fact]
        public void MarisaIsBeatenWithThrownBlocksThenConversationOneThreeAndWorldSelect()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5);
            Play.Run(Boss, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(1, 6));
        }

        static IEnumerable<int> Boss()
        {
            // Continue, world 1, Up from Stage1 to the BOSS plate, Z: conversation 1-2, then the boss stage.
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            yield return 15;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ChooseStageScene>() == null || !Play.Scene<ChooseStageScene>().IsUpdated) yield return 5;
            Play.Press(KeyCode.KEY_UP);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ConversationScene>() == null) yield return 5;
            yield return 40;
            Assert.Contains("ここから先は通さないぜ", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            while (Stage() == null || !Stage().IsUpdated)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.Equal(Common.WorldList.World1, Manager().ThisWorld);
            Assert.Equal(Common.StageList.StageBoss, Manager().ThisStage);
            EntityStageScene stage = Stage();
            Marisa1st boss = stage.AllActors.OfType<Marisa1st>().Single();
            Player player = stage.player;

            // Three blocks: catch the nearest one behind (X), turn, and when she stands, throw it (X) from the top of a jump (Z).
            for (int hp = 3; hp > 0; hp--)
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
                while (State(boss) != "Stand_Wait") yield return 1;
                Play.Press(KeyCode.KEY_Z);
                yield return 13;
                Play.Press(KeyCode.KEY_X);
                for (int i = 0; i < 100 && HP(boss) == hp; i++) yield return 1;
                Assert.True(HP(boss) < hp);
            }
            Assert.Equal("Dead", State(boss));

            // Her fall clears the stage; conversation 1-3 follows, then the world select.
            while (Play.Scene<ConversationScene>() == null) yield return 10;
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 6));
            yield return 40;
            Assert.Contains("先へ進みな", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            Assert.Null(Manager());
            while (Play.Scene<ChooseWorldScene>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 6));
        }
    }
}
