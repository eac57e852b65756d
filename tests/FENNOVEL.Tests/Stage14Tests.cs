/*
 * Plays stage 1-4 by scripted key presses. Play14 saves 1-1 to 1-3 as cleared so that ToStage(3)
 * can pick the fourth plate, then Play.Run drives an iterator script. Yielded numbers are waits in
 * frames, as StageTests.WalkTo counts them, and between waits the script sets keys and asserts on
 * the live stage. After an area change the script fetches the stage again, since Stage returns
 * whichever scene is current at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>Stage 1-4: the red key and its door, the way to area 1 and the warp door back, camera mode.</summary>
    public class Stage14Tests
    {
        static void Play14(System.Func<IEnumerable<int>> script)
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2, 1, 3);
            Play.Run(script);
        }

        [Fact]
        public void TheRedDoorStopsThePlayerUntilTheRedKeyIsTaken()
        {
            Play14(RedKeyAndDoor);
        }

        static IEnumerable<int> RedKeyAndDoor()
        {
            foreach (int w in StageTests.ToStage(3)) yield return w;
            EntityStageScene stage = StageTests.Stage();
            ColorKeyDoor door = stage.AllActors.OfType<ColorKeyDoor>().Single();

            // Jump over the key (at x 256) and run into the door (x 448).
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (stage.player.Position.X < 166) yield return 1;
            // Right is held until x 166, then Z for 6 frames makes the jump over the key at 256,
            // so the red flag stays off.
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            yield return 6;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            yield return 120;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 10;
            Assert.False(stage.GetStageparams().ColorKey[(int)GimmickParams.KeysColor.R]);
            // Right is still held for 120 frames, yet the player stops between 384 and 400
            // (7*64-64 to 7*64-48), short of the solid door at 448.
            Assert.InRange(stage.player.Position.X, 7 * 64 - 64, 7 * 64 - 48);
            Assert.True(door.GetBody().GetShape().IsHit);

            // Back for the key, then through the door.
            foreach (int w in StageTests.WalkTo(4 * 64 - 16)) yield return w;
            // Walking left to 240 (4*64-16) crosses the key at 256. Walking right to 576 then
            // passes the door, whose shape no longer hits.
            Assert.True(stage.GetStageparams().ColorKey[(int)GimmickParams.KeysColor.R]);
            foreach (int w in StageTests.WalkTo(9 * 64)) yield return w;
            Assert.True(stage.player.Position.X > 9 * 64);
            Assert.False(door.GetBody().GetShape().IsHit);
        }

        [Fact]
        public void TheRightEdgeLeadsToAreaOneAndItsWarpDoorBackToTheGoalDoor()
        {
            Play14(AreaChangeAndWarp);
        }

        static IEnumerable<int> AreaChangeAndWarp()
        {
            foreach (int w in StageTests.ToStage(3)) yield return w;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Right is held for at most 900 frames, ending early once the scene ID leaves 0.
            for (int i = 0; i < 900 && StageTests.Stage().GetSceneID() == 0; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 30;
            EntityStageScene area1 = StageTests.Stage();
            Assert.Equal(1, area1.GetSceneID());
            // Area 1 starts the player at x 128 with one key item counted. The walk to 700, just
            // short of the warp door at 704, takes the second one.
            Assert.Equal(2 * 64, area1.player.Position.X);
            Assert.Equal(1, area1.GetStageparams().KeyItems.Count(k => k));

            // Both goal keys of area 1 on the way to its warp door (x 704), Up: back in area 0 at x 768.
            foreach (int w in StageTests.WalkTo(11 * 64 - 4)) yield return w;
            Assert.True(area1.GetStageparams().GetGoalKeyFlag());
            Play.Press(KeyCode.KEY_UP);
            yield return 40;
            EntityStageScene area0 = StageTests.Stage();
            Assert.Equal(0, area0.GetSceneID());
            // The warp lands at 768 in area 0, and the goal key flag carries over the area change.
            Assert.Equal(12 * 64, area0.player.Position.X);
            Assert.True(area0.GetStageparams().GetGoalKeyFlag());

            // The goal door (x 896) opens and Up clears the stage.
            foreach (int w in StageTests.WalkTo(14 * 64 - 4)) yield return w;
            yield return 20;
            Play.Press(KeyCode.KEY_UP);
            yield return 5;
            // Up at 892, by the goal door at 896, stops area 0 updating. Stage select follows, and
            // 1-4 is then saved as cleared.
            Assert.False(area0.IsUpdated);
            while (Play.Scene<ChooseStageScene>() == null) yield return 10;
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 4));
        }

        [Fact]
        public void HoldingCTheArrowsMoveTheCameraNotThePlayer()
        {
            Play14(CameraMode);
        }

        static IEnumerable<int> CameraMode()
        {
            foreach (int w in StageTests.ToStage(3)) yield return w;
            EntityStageScene stage = StageTests.Stage();
            float playerX = stage.player.Position.X;
            float cameraX = stage.GetCamera().Position.X;

            Keyborad.SetKey(KeyCode.KEY_C, true);
            yield return 5;
            Assert.True(stage.IsCameraMode);
            // held: 5 px a frame after its first
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            yield return 11;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 5;
            // Right is held for 11 frames. Per the note above, the first frame moves nothing and
            // each later one moves 5 px, so the camera ends 50 px right while the player stays
            // put.
            Assert.Equal(cameraX + 10 * 5, stage.GetCamera().Position.X);
            Assert.Equal(playerX, stage.player.Position.X);

            Keyborad.SetKey(KeyCode.KEY_C, false);
            yield return 30;
            Assert.False(stage.IsCameraMode);
            // 30 frames after C is released, camera mode is off and the camera is back at its
            // starting x.
            Assert.Equal(cameraX, stage.GetCamera().Position.X);
        }
    }
}
