/*
 * Plays world 4's boss stage as a chase, with all of world 3 and stages 4-1 to 4-5 saved as
 * cleared. The script reaches the boss stage and holds Right from Flan's wake-up until the stage
 * is cleared. It then checks that the player ended at the goal and that Flan moved over 300 px.
 * Last, it checks that the conversation leads to the world select and that world 4 counts as
 * cleared.
 */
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
            foreach (int w in Bosses.ToBossStage("あそぼ", KeyCode.KEY_DOWN)) yield return w;
            StageManagerScene stage = Play.Scene<StageManagerScene>();
            Assert.Equal(Common.WorldList.World4, stage.ThisWorld);
            yield return 40;
            EntityStageScene area = stage.GetCurrentStageScene();
            Flan flan = area.AllActors.OfType<Flan>().Single();
            Flan_Goal goal = area.AllActors.OfType<Flan_Goal>().Single();
            // Flan starts neither updated nor shown; she comes alive only after the player starts
            // running right.
            Assert.False(flan.IsUpdated || flan.IsShown);

            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (!flan.IsUpdated) yield return 1;
            Assert.True(flan.IsShown);
            float flanStartX = flan.Position.X;
            while (!Common.CurrentSaveData.IsStageCleared(4, 6)) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            // Right stays held until the clear, so the player's x at that moment must lie within
            // 10 px of the goal's.
            Assert.True(System.Math.Abs(area.player.Position.X - goal.Position.X) < 10);
            Assert.True(flan.Position.X > flanStartX + 300, "Flan chased the player");

            foreach (int w in Bosses.ThroughConversationTo<ChooseWorldScene>("逃げきれた")) yield return w;
            Assert.True(Common.CurrentSaveData.IsStageCleared(4, 6));
            Assert.True(SaveDataManager.IsWorldCleared(Common.CurrentSaveData, Common.WorldList.World4));
        }
    }
}
