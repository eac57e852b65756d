using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>World 4's boss stage is an escape: Flan, woken by her sensor, chases the player to the goal.</summary>
    public class Boss4Tests
    {
        [Fact]
        public void EscapeFromFlanToTheGoalThenConversationThenWorldSelect()
        {
            Play.NewUser();
            Play.Save(3, 1, 3, 2, 3, 3, 3, 4, 3, 5, 3, 6, 4, 1, 4, 2, 4, 3, 4, 4, 4, 5);
            Play.Run(Script, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(4, 6));
        }

        static IEnumerable<int> Script()
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null) yield return 5;
            yield return 60;
            Play.Press(KeyCode.KEY_DOWN);   // World 1 -> World 4
            yield return 2;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ChooseStageScene>() == null) yield return 5;
            yield return 60;
            Play.Press(KeyCode.KEY_UP);     // Stage 1 -> BOSS
            yield return 5;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ConversationScene>() == null) yield return 5;
            yield return 40;
            Assert.Contains("あそぼ", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            while (Play.Scene<StageManagerScene>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }

            StageManagerScene stage = Play.Scene<StageManagerScene>();
            Assert.Equal(Common.WorldList.World4, stage.ThisWorld);
            Assert.Equal(Common.StageList.StageBoss, stage.ThisStage);
            yield return 40;
            EntityStageScene area = stage.GetCurrentStageScene();
            Flan flan = area.AllActors.OfType<Flan>().Single();
            Flan_Goal goal = area.AllActors.OfType<Flan_Goal>().Single();
            Assert.False(flan.IsUpdated || flan.IsShown);

            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (!flan.IsUpdated) yield return 1;
            Assert.True(flan.IsShown);
            float flanStartX = flan.Position.X;
            while (!Common.CurrentSaveData.IsStageCleared(4, 6)) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            Assert.True(System.Math.Abs(area.player.Position.X - goal.Position.X) < 10);
            Assert.True(flan.Position.X > flanStartX + 300, "Flan chased the player");

            while (Play.Scene<ConversationScene>() == null) yield return 5;
            yield return 40;
            Assert.Contains("逃げきれた", string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            while (Play.Scene<ChooseWorldScene>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.Null(Play.Scene<StageManagerScene>());
            Assert.True(Common.CurrentSaveData.IsStageCleared(4, 6));
            Assert.True(SaveDataManager.IsWorldCleared(Common.CurrentSaveData, Common.WorldList.World4));
        }
    }
}
