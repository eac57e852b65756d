using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>
    /// Stage 1-3 (Data.pack/stage/1/3), one area 44x10, the player starts at (20,8).
    /// Left: toggle switch (18,8) for the wall of toggle blocks 351 at (16,7),(16,8) and the bridge of toggle
    /// blocks 350 at (13,9),(14,9); goal key (11,8); weight box (9,8) to push onto the push switch (6,8) that
    /// opens the shutter (3,8); goal key (1,8) behind it.
    /// Right: jump pad (22,8) up to the ledge (24..25,5) with a goal key (25,4); moving floor (28,9)->(31,9)
    /// over a pit; vanishing floors big (34,9), mini (35,9), big (36,9) over a pit; goal door (41,8).
    /// </summary>
    public class Stage13Tests
    {
        static EntityStageScene Stage
        {
            get { return StageTests.Stage(); }
        }

        /// <summary>
        /// Whether the actor's shape collides right now; toggle blocks, the shutter and vanishing
        /// floors change this while staying in the scene.
        /// </summary>
        static bool Solid(BodyActor2D a)
        {
            return a.GetBody().GetShape().IsHit;
        }

        /// <summary>
        /// Number of goal keys taken in this stage.
        /// </summary>
        static int Keys()
        {
            return Stage.GetStageparams().KeyItems.Count(k => k);
        }

        [Fact]
        public void TheSwitchTogglesTheWallAndTheBridgeToTheFirstKey()
        {
            Play.NewUser();
            // Stages 1-1 and 1-2 are cleared so ToStage(2) can open 1-3.
            Play.Save(1, 1, 1, 2);
            Play.Run(Switch);
        }

        static IEnumerable<int> Switch()
        {
            foreach (int w in StageTests.ToStage(2)) yield return w;
            // The wall is column 16 and the bridge row 9; at the start the wall collides and the
            // bridge does not.
            TogleBlock[] wall = Stage.AllActors.OfType<TogleBlock>().Where(b => b.Position.X == 16 * 64).ToArray();
            TogleBlock[] bridge = Stage.AllActors.OfType<TogleBlock>().Where(b => b.Position.Y == 9 * 64).ToArray();
            Assert.Equal(2, wall.Length);
            Assert.Equal(2, bridge.Length);
            Assert.All(wall, b => Assert.True(Solid(b)));
            Assert.All(bridge, b => Assert.False(Solid(b)));

            // facing left, an arm's length from the switch
            foreach (int w in StageTests.WalkTo(19 * 64)) yield return w;
            // Each X flips SwitchFlag[0]: on, off, on; the wall and the bridge always take
            // opposite states.
            bool[] seen = new bool[3];
            for (int i = 0; i < 3; i++)
            {
                Play.Press(KeyCode.KEY_X);
                // 45 frames per press for the switch to act before the next one.
                yield return 45;
                seen[i] = Stage.GetStageparams().SwitchFlag[0];
                Assert.All(wall, b => Assert.Equal(!seen[i], Solid(b)));
                Assert.All(bridge, b => Assert.Equal(seen[i], Solid(b)));
            }
            Assert.Equal(new[] { true, false, true }, seen);

            // through the wall, over the bridge, to the key
            foreach (int w in StageTests.WalkTo(11 * 64)) yield return w;
            Assert.True(Stage.player.Position.X <= 11 * 64);
            // Row 9's floor is at 9 * 64 - 32 = 544, and a standing player's Y is 31 above it:
            // 513.
            Assert.Equal(9 * 64 - 32 - 32 + 1, Stage.player.Position.Y);
            Assert.Equal(1, Keys());
        }

        [Fact]
        public void TheBoxHoldsThePushSwitchDownAndTheShutterOpenUntilItIsPushedOff()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2);
            Play.Run(Box);
        }

        static IEnumerable<int> Box()
        {
            foreach (int w in StageTests.ToStage(2)) yield return w;
            // X here works the toggle switch at (18,8), opening the wall so the box can be
            // reached.
            foreach (int w in StageTests.WalkTo(19 * 64)) yield return w;
            Play.Press(KeyCode.KEY_X);
            yield return 30;
            WeightBOX box = Stage.AllActors.OfType<WeightBOX>().Single();
            Shutter shutter = Stage.AllActors.OfType<Shutter>().Single();
            Assert.True(Solid(shutter));

            // push the box left until it sits on the switch
            Keyborad.SetKey(KeyCode.KEY_LEFT, true);
            // Stops once the box is within 8 of the switch's column 6, capped at 900 frames.
            for (int i = 0; i < 900 && box.Position.X > 6 * 64 + 8; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_LEFT, false);
            yield return 20;
            Assert.InRange(box.Position.X, 6 * 64 - 8, 6 * 64 + 8);
            Assert.True(Stage.GetStageparams().SwitchFlag[1]);
            Assert.False(Solid(shutter));

            // step back, jump over the box, through the shutter to the key
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Back off the box, turn left, and a 20-frame Z jump clears it.
            yield return 20;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            Keyborad.SetKey(KeyCode.KEY_LEFT, true);
            yield return 3;
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            yield return 20;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            // On to x 72 for the key at column 1, capped at 300 frames.
            for (int i = 0; i < 300 && Stage.player.Position.X > 1 * 64 + 8; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_LEFT, false);
            yield return 10;
            // Below 160 is past the shutter's left side at column 3.
            Assert.True(Stage.player.Position.X < 3 * 64 - 32);
            Assert.Equal(2, Keys());
            Assert.InRange(box.Position.X, 6 * 64 - 8, 6 * 64 + 8);
            Assert.True(Stage.GetStageparams().SwitchFlag[1]);

            // walking back right pushes the box off the switch: the shutter shuts behind the player
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Stops the moment the box leaves the switch.
            for (int i = 0; i < 300 && Stage.GetStageparams().SwitchFlag[1]; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 40;
            Assert.False(Stage.GetStageparams().SwitchFlag[1]);
            Assert.True(box.Position.X > 6 * 64 + 40);
            // 3 * 64 + 32 = 224: the player is right of the shutter when it collides again.
            Assert.True(Stage.player.Position.X > 3 * 64 + 32);
            Assert.True(Solid(shutter));
        }

        [Fact]
        public void TheMovingFloorCarriesThePlayerOverThePitAndTheVanishingFloorsGoAndComeBack()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2);
            Play.Run(Floors);
        }

        static IEnumerable<int> Floors()
        {
            foreach (int w in StageTests.ToStage(2)) yield return w;
            MovingFloor floor = Stage.AllActors.OfType<MovingFloor>().Single();
            VanishFloor_Big first = Stage.AllActors.OfType<VanishFloor_Big>().OrderBy(f => f.Position.X).First();
            VanishFloor_mini mini = Stage.AllActors.OfType<VanishFloor_mini>().Single();

            // right, jumping over the pad and under the ledge, to the edge of the pit
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (Stage.player.Position.X < 1330) yield return 1;
            // From x 1330 a 12-frame jump clears the pad at 1408 yet stays under the ledge; no key
            // taken shows the ledge was not reached.
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            yield return 12;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            // 27 * 64 = 1728, the last ground chip before the pit.
            for (int i = 0; i < 300 && Stage.player.Position.X < 27 * 64; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 10;
            Assert.Equal(513, Stage.player.Position.Y);
            Assert.Equal(0, Keys());

            // the floor goes out and comes back to wait at the edge: step on it
            for (int i = 0; i < 400 && floor.Position.X < 30 * 64; i++) yield return 1;
            // The floor first moves out past column 30; this waits for it to be back within 8 of
            // column 28.
            for (int i = 0; i < 400 && floor.Position.X > 28 * 64 + 8; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            yield return 20;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 10;
            // Start positions, so the player's movement can be compared with the floor's.
            float playerStart = Stage.player.Position.X, floorStart = floor.Position.X;
            for (int i = 0; i < 400 && floor.Position.X < 31 * 64; i++) yield return 1;
            Assert.Equal(31 * 64, floor.Position.X);
            // The player moved by the floor's distance within 4: carried, not walking.
            Assert.InRange(Stage.player.Position.X - playerStart, floor.Position.X - floorStart - 4, floor.Position.X - floorStart + 4);
            Assert.True(Stage.player.Position.Y < 9 * 64);

            // jump to the ground, run over the vanishing floors and jump off the last one
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Off the floor onto the ground, run to column 36, the last big vanishing floor, and a
            // 20-frame jump lands on the ground at column 38.
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            yield return 12;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            for (int i = 0; i < 300 && Stage.player.Position.X < 36 * 64; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            yield return 20;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            for (int i = 0; i < 300 && Stage.player.Position.X < 38 * 64; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 10;
            Assert.True(Stage.player.Position.X >= 38 * 64);
            Assert.Equal(513, Stage.player.Position.Y);
            // The first big floor and the mini have vanished after being stepped on; 220 frames
            // later both collide again.
            Assert.False(Solid(first));
            Assert.False(Solid(mini));

            yield return 220;
            Assert.True(Solid(first));
            Assert.True(Solid(mini));
        }

        [Fact]
        public void TheJumpPadThrowsThePlayerUpOntoTheLedgeWithTheKey()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2);
            Play.Run(Pad);
        }

        static IEnumerable<int> Pad()
        {
            foreach (int w in StageTests.ToStage(2)) yield return w;
            // Smaller Y is higher, so the lowest Y seen is the top of the flight.
            float highest = Stage.player.Position.Y;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            for (int i = 0; i < 100; i++)
            {
                yield return 1;
                highest = System.Math.Min(highest, Stage.player.Position.Y);
            }
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 20;
            // a plain jump rises about 100 px; the pad lifts the player's feet over the ledge at 5 * 64 - 32
            Assert.True(highest + 32 < 5 * 64 - 32);
            Assert.InRange(Stage.player.Position.X, 24 * 64 - 32, 25 * 64 + 32);
            // 5 * 64 - 32 - 32 + 1 = 257: standing on row 5, the same offset as 513 on row 9.
            Assert.Equal(5 * 64 - 32 - 32 + 1, Stage.player.Position.Y);
            Assert.Equal(1, Keys());
        }
    }
}
