using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>
    /// Stage 1-2 (Data.pack/stage/1/2), played from its start at x 704 (chip 11): to the left the ladder (chip 10) up to
    /// a shelf with a goal key, then the Block (chip 8) in front of the enemies' room: a KedamaGenerator (chip 4) and an
    /// InabaGenerator (chip 1); to the right an ArrowBlock (chip 14), the ledge (chips 17-19, one chip high), the pit
    /// (chips 20-22) that only a glide crosses, and the goal side.
    /// </summary>
    public class Stage12Tests
    {
        static EntityStageScene Stage()
        {
            return StageTests.Stage();
        }

        static Player P()
        {
            return Stage().player;
        }

        /// <summary>
        /// First living actor of the type, or null when none is alive.
        /// </summary>
        static T Live<T>() where T : Actor2D
        {
            return Stage().AllActors.OfType<T>().FirstOrDefault(a => a.IsAlive);
        }

        /// <summary>
        /// Stage 1-1 is cleared so stage 1-2 is open.
        /// </summary>
        static void Run(Func<IEnumerable<int>> script)
        {
            Play.NewUser();
            Play.Save(1, 1);
            Play.Run(script, 4000);
        }

        /// <summary>Holds Right; at x jumps (Z held for 12 frames, or to the end with glide) and lets go once the player stands again.</summary>
        static IEnumerable<int> RunAndJumpAt(float x, bool glide = false)
        {
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Capped at 300 frames so a blocked player cannot hang the test.
            for (int i = 0; i < 300 && P().Position.X < x; i++) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            for (int i = 0; i < 200; i++)
            {
                yield return 1;
                // Releasing Z after 12 frames keeps the jump short; landing is only checked after
                // frame 5, while the player may still be on the floor at take-off.
                if (i == 12 && !glide) Keyborad.SetKey(KeyCode.KEY_Z, false);
                if (i > 5 && P().GetOnFloor()) break;
            }
            // Both keys are released here even when the loop ran out without landing.
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 5;
        }

        [Fact]
        public void JumpOntoTheLedgeAndGlideOverThePit()
        {
            Run(JumpAndGlide);
        }

        static IEnumerable<int> JumpAndGlide()
        {
            foreach (int w in StageTests.ToStage(1)) yield return w;
            foreach (int w in RunAndJumpAt(800)) yield return w;   // over the ArrowBlock
            foreach (int w in RunAndJumpAt(1000)) yield return w;  // onto the ledge
            Assert.InRange(P().Position.X, 1056, 1248);
            Assert.Equal(449, P().Position.Y);                    // standing one chip above the floor (513)

            // 1240 is just short of the ledge's right end at 1248.
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (P().Position.X < 1240) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_Z, true);
            // A Y velocity below 0 is rising; the glide is measured from the top of the jump.
            yield return 5;
            while (P().GetBody().GetVelocity().Y < 0) yield return 1;
            float top = P().Position.Y;
            yield return 50;
            Assert.InRange(P().Position.Y, top - 4, top + 8);     // Z held: hovering, not falling
            Assert.False(P().GetOnFloor());
            while (!P().GetOnFloor()) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_Z, false);
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 5;
            // Positions are chip centres: the pit's chips 20-22 end at 22 * 64 + 32 = 1440.
            Assert.True(P().Position.X > 1440);                    // beyond the pit, on the goal side
            Assert.Equal(449, P().Position.Y);
        }

        [Fact]
        public void CatchCarryAndThrowTheArrowBlock()
        {
            Run(CatchCarryThrow);
        }

        static IEnumerable<int> CatchCarryThrow()
        {
            foreach (int w in StageTests.ToStage(1)) yield return w;
            ArrowBlock box = Live<ArrowBlock>();
            // 896 = 14 * 64, the centre of chip 14.
            Assert.Equal(896, box.Position.X);
            foreach (int w in StageTests.WalkTo(850)) yield return w;
            Play.Press(KeyCode.KEY_X);
            // 14 frames let the pick-up finish before it is checked.
            yield return 14;
            Assert.True(P().PlayerIsTakingAnyone());
            Assert.True(box.IsTaking);

            foreach (int w in StageTests.WalkTo(760)) yield return w;
            Assert.True(P().Position.X <= 760);
            Assert.InRange(box.Position.X, P().Position.X - 2, P().Position.X + 2); // carried over the head
            // 62 to 66 above the player, about one chip.
            Assert.InRange(box.Position.Y, P().Position.Y - 66, P().Position.Y - 62);

            foreach (int w in StageTests.WalkTo(780)) yield return w; // face right
            // The box leaves to the right of the player, the way the player faces.
            Play.Press(KeyCode.KEY_X);
            yield return 10;
            Assert.False(P().PlayerIsTakingAnyone());
            Assert.True(box.GetIsFlying());
            Assert.True(box.Position.X > P().Position.X + 40);
            yield return 60;
            Assert.False(box.GetIsFlying());
            Assert.InRange(box.Position.X, 1030, 1040);             // stopped by the ledge (left side 1056)
            Assert.Equal(524, box.Position.Y);                      // and lying on the floor
        }

        [Fact]
        public void ClimbTheLadderUpToTheShelfAndDownAgain()
        {
            Run(Ladder);
        }

        static IEnumerable<int> Ladder()
        {
            foreach (int w in StageTests.ToStage(1)) yield return w;
            foreach (int w in StageTests.WalkTo(645)) yield return w;
            // Holding Up at the ladder (chip 10, x 640) climbs; 31 frames at 2 a frame lift the
            // player 54 to 62.
            Keyborad.SetKey(KeyCode.KEY_UP, true);
            yield return 31;
            Assert.Equal(-2, P().GetBody().GetVelocity().Y);        // climbing, two a frame
            Assert.InRange(P().Position.Y, 513 - 62, 513 - 54);
            while (P().Position.Y > 200) yield return 1;
            // Left while Up is still held steps off the ladder onto the shelf.
            Keyborad.SetKey(KeyCode.KEY_LEFT, true);
            yield return 15;
            Keyborad.SetKey(KeyCode.KEY_UP, false);
            foreach (int w in StageTests.WalkTo(380)) yield return w;
            Assert.Equal(193, P().Position.Y);                      // on the shelf, four chips up
            Assert.True(Stage().GetStageparams().KeyItems[0]);      // its goal key taken

            // Down held with Right: once over the ladder at 640 the player climbs down instead of
            // falling.
            Keyborad.SetKey(KeyCode.KEY_DOWN, true);
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            while (P().Position.X < 640) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
            yield return 40;
            Assert.Equal(2, P().GetBody().GetVelocity().Y);         // climbing down, not falling
            while (!P().GetOnFloor()) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_DOWN, false);
            Assert.Equal(513, P().Position.Y);
        }

        [Fact]
        public void AThrownBlockDefeatsTheGeneratorsEnemiesAndStopsTheGeneratorItLandsOn()
        {
            Run(Enemies);
        }

        static IEnumerable<int> Enemies()
        {
            foreach (int w in StageTests.ToStage(1)) yield return w;
            foreach (int w in StageTests.WalkTo(560)) yield return w;
            // The KedamaGenerator has made no enemy yet when the player arrives.
            Assert.Null(Live<EnemyKedama>());
            while (Live<EnemyKedama>() == null) yield return 1;
            EnemyKedama kedama = Live<EnemyKedama>();
            EnemyInaba inaba = Live<EnemyInaba>();
            Assert.InRange(kedama.Position.X, 250, 256);            // out of the KedamaGenerator (256)
            Assert.Equal(64, inaba.Position.X);                     // out of the InabaGenerator (64)
            yield return 30;
            Assert.True(kedama.Position.X < 230);                   // walking towards the player

            // The Block is chip 8 (x 512); the first X picks it up, the second throws it left into
            // the room.
            Block block = Live<Block>();
            Play.Press(KeyCode.KEY_X);
            yield return 14;
            Assert.True(block.IsTaking);
            Play.Press(KeyCode.KEY_X);
            yield return 150;
            Assert.False(kedama.IsAlive);
            Assert.False(inaba.IsAlive);                            // knocked off, out of the map
            Assert.Equal(3, Stage().GetPlayerdata().GetHP());
            Assert.InRange(block.Position.X, 50, 56);                // against the left wall, on the InabaGenerator
            Assert.Equal(524, block.Position.Y);

            // 200 more frames give both generators time to make another enemy.
            yield return 200;
            Assert.NotNull(Live<EnemyKedama>());                     // the KedamaGenerator makes the next one
            Assert.Null(Live<EnemyInaba>());                         // the covered InabaGenerator makes none
        }
    }
}
