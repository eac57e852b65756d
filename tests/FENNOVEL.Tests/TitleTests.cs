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
            yield return 250;
            Title title = Play.Scene<Title>();
            Assert.NotNull(title);
            Assert.False(logo.IsAlive);
            yield return 15;
            Assert.Equal(1, Selected(title));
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
    }
}
