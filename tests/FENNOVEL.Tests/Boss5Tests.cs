using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class Boss5Tests
    {
        [Fact]
        public void MarisaIsBeatenWithThrownBlocksThenConversationFiveTwoTheEndingAndTheLogo()
        {
            Play.NewUser();
            // Every stage of worlds 1-4 and stages 1-5 of world 5 cleared: world 5's BOSS plate is open.
            Play.Save(Enumerable.Range(0, 29).SelectMany(i => new[] { i / 6 + 1, i % 6 + 1 }).ToArray());
            // This uses 8000 frames rather than 6000 because the Ending plays as well.
            Play.Run(Boss, 8000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(5, 6));
        }

        static IEnumerable<int> Boss()
        {
            foreach (int w in Bosses.ToBossStage("最後の勝負だ", KeyCode.KEY_RIGHT, KeyCode.KEY_DOWN)) yield return w;
            Assert.Equal(Common.WorldList.World5, Bosses.Manager().ThisWorld);
            Stage5_Marisa boss = StageTests.Stage().AllActors.OfType<Stage5_Marisa>().Single();
            Player player = StageTests.Stage().player;
            Assert.False(Common.CurrentSaveData.IsStageCleared(5, 6));
            yield return 30; // the pile settles

            // Five blocks from the pile beside the start: face it (Left), catch the lowest (X), face her (Right)
            // and throw it once the block before has landed, as soon as it would reach her after she stops
            // blinking. Each hit knocks her to the right wall, onto the blocks already there.
            for (int hp = 5; hp > 0; hp--)
            {
                foreach (int w in Face(player, Common.Direction.Left)) yield return w;
                Play.Press(KeyCode.KEY_X);
                yield return 15;
                // Reads the player's own flag, since any block of the pile may be the one caught.
                Assert.True(Bosses.Field<bool>(player, typeof(Player), "haveSomeone"), "no block caught at " + hp);
                foreach (int w in Face(player, Common.Direction.Right)) yield return w;
                foreach (int w in ThrowWhenItCanHit(boss)) yield return w;
                // This checks hp, not hp - 1, because the block just thrown has not landed yet.
                Assert.Equal(hp, Bosses.HP(boss)); // each block before has hit her once
            }
            // Waits up to 300 frames for the last block to land.
            for (int i = 0; i < 300 && Bosses.HP(boss) > 0; i++) yield return 1;
            Assert.Equal("Dead", Bosses.State(boss));

            // Her death clears the stage; conversation 5-2, the save, the Ending, then the Logo again.
            while (!Common.CurrentSaveData.IsStageCleared(5, 6)) yield return 10;
            foreach (int w in Bosses.ThroughConversationTo<Ending>("完敗だぜ")) yield return w;
            Ending ending = Play.Scene<Ending>();
            while (Play.Scene<Logo>() == null) yield return 10;
            // Waits 200 frames after the Logo appears before checking that the Ending has died.
            yield return 200;
            Assert.False(ending.IsAlive);
        }

        static IEnumerable<int> Face(Player player, Common.Direction direction)
        {
            // Presses once per frame and repeats until the direction in playerData changes, since
            // a press may not turn the player.
            while (Bosses.Field<Common.PlayerData>(player, typeof(Player), "playerData").playerDirection != direction)
            {
                Play.Press(direction == Common.Direction.Left ? KeyCode.KEY_LEFT : KeyCode.KEY_RIGHT);
                yield return 1;
            }
        }

        /// <summary>Once no block flies, throws the block held (X) when its flight outlasts her blinking and nothing
        /// lies in its way at that height; else jumps (Z) to throw it over the blocks at her feet.</summary>
        static IEnumerable<int> ThrowWhenItCanHit(Stage5_Marisa boss)
        {
            EntityStageScene stage = StageTests.Stage();
            Player player = stage.player;
            // held counts down the frames Z stays down after a jump starts. It is at or below zero
            // while no jump is pending, and a new jump sets it to 8.
            for (int held = 0; ; held--)
            {
                if (held == 0) Keyborad.SetKey(KeyCode.KEY_Z, false);
                object timer = Bosses.Field<object>(boss, typeof(BossBase), "cTimer");
                // This is the number of frames of blinking left: her timer's MAX minus Now while
                // she is Damaged, otherwise 0.
                int blinking = Bosses.State(boss) != "Damaged" ? 0
                    : Bosses.Field<int>(timer, typeof(TimeCounter), "MAX") - Bosses.Field<int>(timer, typeof(TimeCounter), "Now");
                // flight is measured in frames. For example, with her 392 px ahead of the player,
                // (392 - 42) / 7 = 50.
                float lineY = player.Position.Y - 10, flight = (boss.Position.X - player.Position.X - 42) / 7;
                // Only one block flies at a time, so a throw never lands while the previous hit
                // still has her blinking.
                bool inTheAir = stage.AllActors.OfType<Block>().Any(b => Bosses.Field<bool>(b, typeof(BodyActor2D), "IsFlying"));
                bool inTheWay = stage.AllActors.OfType<Block>().Any(b => !b.IsTaking && b.Position.X > player.Position.X
                    && b.Position.X < boss.Position.X - 30 && Math.Abs(b.Position.Y - lineY) < 41);
                // Adds 3 frames of margin over her blinking. No throw is made while she is in a
                // Flying state.
                if (!inTheAir && flight > blinking + 3 && !Bosses.State(boss).StartsWith("Flying"))
                {
                    // Any block within 41 px of the line between the player and her blocks the
                    // throw. She herself must be within 50 px of that line.
                    if (!inTheWay && Math.Abs(boss.Position.Y - lineY) < 50)
                    {
                        Play.Press(KeyCode.KEY_X);
                        Keyborad.SetKey(KeyCode.KEY_Z, false);
                        yield return 20;
                        yield break;
                    }
                    // Jumps only from the floor, and only when no jump is pending.
                    if (held <= 0 && player.GetOnFloor())
                    {
                        Keyborad.SetKey(KeyCode.KEY_Z, true);
                        held = 8;
                    }
                }
                yield return 1;
            }
        }
    }
}
