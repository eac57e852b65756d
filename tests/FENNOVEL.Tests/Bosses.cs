using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    /// <summary>The way to a boss stage and back, shared by the boss tests.</summary>
    static class Bosses
    {
        internal static StageManagerScene Manager() { return Play.Scene<StageManagerScene>(); }

        internal static T Field<T>(object actor, Type type, string name)
        {
            // type must be the class that declares the field, because GetField with these flags
            // does not return private fields of base classes. A wrong name makes GetField return
            // null, so the call throws.
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(actor);
        }
        internal static int HP(BossBase boss) { return Field<int>(boss, typeof(BossBase), "HP"); }
        /// <summary>
        /// CurrentState is read on the boss's own type, and its ToString is the state name the
        /// tests compare against.
        /// </summary>
        internal static string State(BossBase boss) { return Field<object>(boss, boss.GetType(), "CurrentState").ToString(); }

        /// <summary>Continue, the arrows to the world, Z, Up from Stage1 to the BOSS plate, Z; through the
        /// conversation before the boss (its text checked) until the boss stage runs.</summary>
        internal static IEnumerable<int> ToBossStage(string conversation, params KeyCode[] toWorld)
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            while (Play.Scene<ChooseWorldScene>() == null || !Play.Scene<ChooseWorldScene>().IsUpdated) yield return 5;
            // Waits 15 frames after the world select starts updating, before the first key press.
            yield return 15;
            foreach (KeyCode k in toWorld.Concat(new[] { KeyCode.KEY_Z }))
            {
                Play.Press(k);
                yield return 3;
            }
            while (Play.Scene<ChooseStageScene>() == null || !Play.Scene<ChooseStageScene>().IsUpdated) yield return 5;
            Play.Press(KeyCode.KEY_UP);
            yield return 3;
            Play.Press(KeyCode.KEY_Z);
            while (Play.Scene<ConversationScene>() == null) yield return 5;
            // Gives the first page 40 frames to show its text before it is checked.
            yield return 40;
            Assert.Contains(conversation, string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            // Presses Z every 20 frames until the boss stage runs, which pages through the
            // conversation.
            while (StageTests.Stage() == null || !StageTests.Stage().IsUpdated)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.Equal(Common.StageList.StageBoss, Manager().ThisStage);
        }

        /// <summary>Walks left to the nearest block behind the player, catches it (X) and turns right.</summary>
        internal static IEnumerable<int> CatchBlockBehind()
        {
            EntityStageScene stage = StageTests.Stage();
            // Max throws when no block lies left of the player.
            float x = stage.AllActors.OfType<Block>().Where(b => b.Position.X < stage.player.Position.X).Max(b => b.Position.X);
            Keyborad.SetKey(KeyCode.KEY_LEFT, true);
            while (stage.player.Position.X > x + 62) yield return 1;
            Keyborad.SetKey(KeyCode.KEY_LEFT, false);
            yield return 3;
            Play.Press(KeyCode.KEY_X);
            yield return 15;
            Assert.Contains(stage.AllActors.OfType<Block>(), b => b.IsTaking);
            Keyborad.SetKey(KeyCode.KEY_RIGHT, true);
            // Holding Right for two frames turns the player without walking.
            yield return 2;
            Keyborad.SetKey(KeyCode.KEY_RIGHT, false);
        }

        /// <summary>After the clear: the conversation after the boss (its text checked), Z until the scene T.</summary>
        internal static IEnumerable<int> ThroughConversationTo<T>(string conversation) where T : Scene2D
        {
            while (Play.Scene<ConversationScene>() == null) yield return 10;
            yield return 40;
            Assert.Contains(conversation, string.Join("", Play.Texts(Play.Scene<ConversationScene>())));
            // The stage manager is gone once the conversation after the boss shows.
            Assert.Null(Manager());
            while (Play.Scene<T>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
        }
    }
}
