/*
 * Checks the logo, the title menu and each title item: cursor movement, New Game with and without
 * a save, Continue with and without a save, and End. Scripts reach a menu item with
 * Play.ToTitleItem and assert on the scene that follows. Run's result is asserted true only where
 * the game is expected to close.
 */
using System.Collections.Generic;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class TitleTests
    {
        static int Selected(Title t)
        {
            // Index of the first selected menu actor, in actor order, or -1 if none is selected.
            return t.AllActors.OfType<MenuActor>().ToList().FindIndex(m => m.IsSelected);
        }

        [Fact]
        public void LogoThenTitleWhereUpAndDownMoveTheCursor()
        {
            Play.Run(Script);
        }

        static IEnumerable<int> Script()
        {
            yield return 5;
            Logo logo = Play.Scene<Logo>();
            Assert.NotNull(logo);
            Assert.Contains(logo.AllActors.OfType<Actor2DSprite>(), s => s.Texture.FileName == "gfx/FenveVo.dds");
            Assert.Null(Play.Scene<Title>());
            // After 250 frames the title has replaced the logo, and 15 frames later the cursor
            // rests on item 1.
            yield return 250;
            Title title = Play.Scene<Title>();
            Assert.NotNull(title);
            Assert.False(logo.IsAlive);
            yield return 15;
            Assert.Equal(1, Selected(title));
            // The cursor wraps. Down from 1 goes to 2, two more Downs go to 3 and then 0, and Up
            // from 0 goes to 3.
            Play.Press(KeyCode.KEY_DOWN);
            yield return 2;
            Assert.Equal(2, Selected(title));
            Play.Press(KeyCode.KEY_DOWN);
            yield return 2;
            Play.Press(KeyCode.KEY_DOWN);
            yield return 2;
            Assert.Equal(0, Selected(title));
            Play.Press(KeyCode.KEY_UP);
            yield return 2;
            Assert.Equal(3, Selected(title));
        }
    
        [Fact]
        public void NewGameShowsConversationOneOneThenWorldSelect()
        {
            Play.Run(NewGame);
        }

        static IEnumerable<int> NewGame()
        {
            foreach (int w in Play.ToTitleItem(0)) yield return w;
            yield return 60;
            ConversationScene conv = Play.Scene<ConversationScene>();
            Assert.NotNull(conv);
            Assert.Contains("ここは、箱の中", string.Join("", Play.Texts(conv)));
            // Z is pressed every 20 frames to step through the conversation until world select
            // appears. The new save then has 1-1 uncleared.
            while (Play.Scene<ChooseWorldScene>() == null)
            {
                Play.Press(KeyCode.KEY_Z);
                yield return 20;
            }
            Assert.False(Common.CurrentSaveData.IsStageCleared(1, 1));
        }

        [Fact]
        public void NewGameOverASaveAsksBeforeOverwriting()
        {
            Play.NewUser();
            Play.Save(1, 1);
            Play.Run(NewGameOverSave);
        }

        static IEnumerable<int> NewGameOverSave()
        {
            foreach (int w in Play.ToTitleItem(0)) yield return w;
            // With 1-1 saved, New Game first asks a question. Right then Z takes the answer that
            // goes on, and the cleared flag is gone once the conversation starts.
            Assert.NotNull(Play.Scene<QuestionScene>());
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 1));
            Play.Press(KeyCode.KEY_RIGHT);
            yield return 2;
            Play.Press(KeyCode.KEY_Z);
            yield return 100;
            Assert.NotNull(Play.Scene<ConversationScene>());
            Assert.False(Common.CurrentSaveData.IsStageCleared(1, 1));
        }

        [Fact]
        public void ContinueLoadsTheSaveIntoWorldSelect()
        {
            Play.NewUser();
            Play.Save(1, 1, 1, 2);
            Play.Run(Continue);
        }

        static IEnumerable<int> Continue()
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            yield return 60;
            Assert.NotNull(Play.Scene<ChooseWorldScene>());
            Assert.True(Common.CurrentSaveData.IsStageCleared(1, 2));
        }

        [Fact]
        public void ContinueWithoutASaveSaysThereIsNone()
        {
            Play.Run(ContinueNoSave);
        }

        static IEnumerable<int> ContinueNoSave()
        {
            foreach (int w in Play.ToTitleItem(1)) yield return w;
            yield return 30;
            Title title = Play.Scene<Title>();
            // Continue with no save shows a pop-up and stays on the title.
            Assert.Contains(title.AllActors.OfType<PopUpActor>(), p => p.Text == "セーブデータがありません");
            Assert.Null(Play.Scene<ChooseWorldScene>());
        }

        [Fact]
        public void EndClosesTheGame()
        {
            Assert.True(Play.Run(End));
        }

        static IEnumerable<int> End()
        {
            // Item 3 is End. The 600 frames give the game time to close, and the test expects Run
            // to return true.
            foreach (int w in Play.ToTitleItem(3)) yield return w;
            yield return 600;
        }
    }
}
