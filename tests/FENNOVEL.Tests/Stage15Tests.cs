/*
 * Plays stage 1-5 with 1-1 to 1-4 saved as cleared and checks that magic light alone opens the
 * way. The switch flag starts off and the toggle wall starts solid, and no key is pressed before
 * the next checks.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Stage15Tests
    {
        [Fact]
        public void MagicLightThroughFilterAndMirrorLightsTheOrbThatOpensTheWay()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4);
            Play.Run(MagicLight);
        }

        static IEnumerable<int> MagicLight()
        {
            foreach (int w in StageTests.ToStage(4)) yield return w;
            EntityStageScene stage = StageTests.Stage();
            Assert.False(stage.GetStageparams().SwitchFlag[0]);
            TogleBlock wall = stage.AllActors.OfType<TogleBlock>().Single();
            Assert.True(wall.GetBody().GetShape().IsHit);
            yield return 150;
            // After 150 frames a magic stream must lie within 2 px of x 768 and above y 192, with
            // the switch set and the wall passable. The walk to 1144 then gets past 1088 and takes
            // the goal key.
            Assert.Contains(stage.AllActors.OfType<MagicStream>(), m => System.Math.Abs(m.Position.X - 12 * 64) < 2 && m.Position.Y < 3 * 64);
            Assert.True(stage.GetStageparams().SwitchFlag[0]);
            Assert.False(wall.GetBody().GetShape().IsHit);
            foreach (int w in StageTests.WalkTo(18 * 64 - 8)) yield return w;
            Assert.True(stage.player.Position.X > 17 * 64);
            Assert.True(stage.GetStageparams().GetGoalKeyFlag());
        }
    }
}
