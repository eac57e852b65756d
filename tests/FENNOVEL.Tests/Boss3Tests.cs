using System;
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>World 3's boss, Tenko (stage 3/7): a block, thrown at her three times, takes her down to her last HP,
    /// which only an explosion takes: a bomb from the Shanghai doll on the pedestal at the right wall.</summary>
    public class Boss3Tests
    {
        /// <summary>
        /// These are static so the helpers below can reach them. Boss() sets both before any helper
        /// runs.
        /// </summary>
        static Tenko boss;
        static Player player;

        static EntityStageScene Stage() { return StageTests.Stage(); }
        static string State() { return Bosses.State(boss); }
        /// <summary>
        /// Returns the body the player holds, or null when nothing is held.
        /// </summary>
        static BodyActor2D Held() { return Stage().AllActors.OfType<BodyActor2D>().FirstOrDefault(a => a.IsTaking); }

        [Fact]
        public void TenkoIsBeatenWithABlockAndABombThenConversationsThreeTwoAndThreeThree()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2, 1, 3, 1, 4, 1, 5, 1, 6, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5, 2, 6, 3, 1, 3, 2, 3, 3, 3, 4, 3, 5);
            Play.Run(Boss, 6000);
            Assert.True(SaveDataManager.LoadSaveData("save1.nbs").IsStageCleared(3, 6));
        }

        static IEnumerable<int> Boss()
        {
            // Program.TheMain seeds Common.random from the clock; her hops draw from it.
            while (Play.Scene<Title>() == null) yield return 10;
            // A fixed seed makes her hops, and so the places the script walks to, the same on
            // every run. It is set only once the title shows, after TheMain has done its own
            // seeding, which would otherwise overwrite it.
            Common.random = new Random(1);
            foreach (int w in Bosses.ToBossStage("天界へようこそ", KeyCode.KEY_LEFT)) yield return w;
            Assert.Equal(Common.WorldList.World3, Bosses.Manager().ThisWorld);
            boss = Stage().AllActors.OfType<Tenko>().Single();
            player = Stage().player;
            Assert.Equal(4, Bosses.HP(boss));

            // The block left of the player, caught from its right and thrown left at her once she has landed from her fall
            // attack: it pushes her along the floor, but takes one HP only, as she cannot be hurt again while she blinks.
            // Caught again from where it stops, carried to the middle of the room and thrown at her after her next fall,
            // twice more: then she has 1 HP.
            Block block = Stage().AllActors.OfType<Block>().Single(b => b.Position.X == 11 * 64);
            for (int hp = 4; hp > 1; hp--)
            {
                // Standing 56 px right of the block and then turning left puts the block within
                // reach of the catch.
                foreach (int w in WalkTo(block.Position.X + 56)) yield return w;
                foreach (int w in Turn(KeyCode.KEY_LEFT)) yield return w;
                Play.Press(KeyCode.KEY_X);
                yield return 15;
                Assert.Same(block, Held());
                // The first throw is made where the block lies. Later throws are made from x 750.
                if (hp < 4)
                {
                    foreach (int w in WalkTo(750)) yield return w;
                }
                // She lands 90 px away on the first fall and 190 px away on later ones. Standing
                // left of her aim only matters for the throws.
                foreach (int w in DodgeHerFall(hp == 4 ? 90 : 190, true)) yield return w;
                foreach (int w in ThrowAtHer()) yield return w;
                // Gives the block 60 frames to hit before her HP is checked.
                yield return 60;
                Assert.Equal(hp - 1, Bosses.HP(boss));
            }

            // Three fall attacks (with stars where she lands), then she stands still to summon keystones.
            for (int i = 0; i < 3; i++)
            {
                foreach (int w in DodgeHerFall(190)) yield return w;
            }
            yield return 60;
            Assert.Equal("SummonKaname", State());
            // This is checked only once. If the player is already right of her, nothing stands
            // between the player and the pedestal.
            if (player.Position.X < boss.Position.X)
            {
                // She stands between the player and the pedestal: over her with a jump.
                foreach (int w in WalkTo(boss.Position.X - 60)) yield return w;
                // Z stays held for the whole walk, so the jump carries the player from 60 px left
                // of her to 60 px right of her.
                Keyborad.SetKey(KeyCode.KEY_Z, true);
                foreach (int w in WalkTo(boss.Position.X + 60)) yield return w;
                Keyborad.SetKey(KeyCode.KEY_Z, false);
            }

            // The doll on the pedestal, caught from a jump, is a bomb; thrown at her, its explosion is her last hit.
            foreach (int w in WalkTo(18 * 64 - 32 - 21)) yield return w;  // against the pedestal (chip 18)
            foreach (int w in Turn(KeyCode.KEY_RIGHT)) yield return w;
            Play.Press(KeyCode.KEY_Z);
            // Waits 3 frames into the jump before the catch.
            yield return 3;
            Play.Press(KeyCode.KEY_X);
            yield return 20;
            Assert.IsType<Bomb>(Held());
            while (!player.GetOnFloor()) yield return 1;
            foreach (int w in ThrowAtHer()) yield return w;
            // Waits up to 120 frames for the explosion.
            for (int i = 0; i < 120 && State() != "Dead"; i++) yield return 1;
            Assert.Equal("Dead", State());

            // Her death clears the stage; conversations 3-2 and 3-3, then the world select.
            while (Play.Scene<ConversationScene>() == null) yield return 10;
            Assert.True(Common.CurrentSaveData.IsStageCleared(3, 6));
            List<string> seen = new List<string>();
            // Every 20 frames the shown text is recorded and then Z is pressed. Recording comes
            // before the press, so each page is seen before it is advanced. Both conversations end
            // up in seen, in any order.
            while (Play.Scene<ChooseWorldScene>() == null)
            {
                yield return 20;
                if (Play.Scene<ConversationScene>() != null) seen.Add(string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
                Play.Press(KeyCode.KEY_Z);
            }
            Assert.Contains(seen, t => t.Contains("やるじゃない"));
            Assert.Contains(seen, t => t.Contains("空の次は"));
            // The stage manager is gone by the time the world select is reached.
            Assert.Null(Bosses.Manager());
        }

        /// <summary>Her fall attack: she flies above where the player stands, hovers, falls, her scales flying the way she
        /// faces, and (under 4 HP) stars on both sides where she lands, up to 170 px. She faces the player while she flies to her
        /// aim: standing left of it turns her left.
        /// While she hovers: under her to the side she does not face, to the distance; until she has landed and the ground is still.</summary>
        static IEnumerable<int> DodgeHerFall(float distance, bool standLeftOfHerAim = false)
        {
            while (State() != "FallAttack_Ready") yield return 1;
            // Waits two frames after Ready before FallTarget is read.
            yield return 2;
            if (standLeftOfHerAim)
            {
                foreach (int w in WalkTo(Bosses.Field<Vector2D>(boss, typeof(Tenko), "FallTarget").X - 60)) yield return w;
            }
            while (State() == "FallAttack_Ready") yield return 1;
            // away is the sign of the side opposite EnemyDirection: Right gives -1, anything else
            // gives +1.
            int away = Bosses.Field<object>(boss, typeof(BossBase), "EnemyDirection").ToString() == "Right" ? -1 : 1;
            foreach (int w in WalkTo(boss.Position.X + away * distance)) yield return w;
            while (boss.Position.Y < 490) yield return 1;
            yield return 3;
            while (Stage().IsShake || Bosses.Field<int>(player, typeof(Player), "ShakePlayerStopTimer") > 0) yield return 1;
        }

        static IEnumerable<int> ThrowAtHer()
        {
            foreach (int w in Turn(boss.Position.X < player.Position.X ? KeyCode.KEY_LEFT : KeyCode.KEY_RIGHT)) yield return w;
            Play.Press(KeyCode.KEY_X);
            yield return 2;
        }

        /// <summary>An arrow held for two frames turns the player (the first frame down does not).</summary>
        static IEnumerable<int> Turn(KeyCode key)
        {
            Keyborad.SetKey(key, true);
            yield return 2;
            Keyborad.SetKey(key, false);
            // The key is released for one frame, so the next Turn or Press starts from up.
            yield return 1;
        }

        static IEnumerable<int> WalkTo(float x)
        {
            KeyCode key = player.Position.X < x ? KeyCode.KEY_RIGHT : KeyCode.KEY_LEFT;
            Keyborad.SetKey(key, true);
            // A blocked walk gives up after 600 frames rather than using up the test's frame
            // budget.
            for (int i = 0; i < 600 && (key == KeyCode.KEY_RIGHT ? player.Position.X < x : player.Position.X > x); i++) yield return 1;
            Keyborad.SetKey(key, false);
            yield return 3;
        }
    }
}
