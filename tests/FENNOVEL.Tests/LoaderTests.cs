using System.IO;
using System.Linq;
using umw;
using Xunit;

namespace FENNOVEL.Tests
{
    public class LoaderTests
    {
        [Fact]
        public void ConversationPagesEndAtBrWithQuotedFieldsAndCommentsRead()
        {
            Play.Run(Conversation);
        }

        static System.Collections.Generic.IEnumerable<int> Conversation()
        {
            yield return 1;
            ConversationScene conv = new ConversationScene("conv/test.csv");
            Core.AddScene(conv);
            Assert.Equal(3, conv.ConvStringList.Length);
            Assert.Equal(new[] { "一行目", "二行目, 引用の中のカンマ" }, conv.ConvStringList[0]);
            Assert.Equal(new[] { "引用の中の", "改行" }, conv.ConvStringList[1]);
            Assert.Equal(new[] { "三ページ目" }, conv.ConvStringList[2]);
        }

        [Fact]
        public void SettingVolumesOutOfRangeFallBackToTheDefaults()
        {
            Play.NewUser();
            File.WriteAllText(Path.Combine(Play.Folder, "Setting.xml"),
                "<Setting><MaxBGM>150</MaxBGM><MaxSE>2</MaxSE><WindowSize>960 720</WindowSize><AskWindow>1</AskWindow></Setting>");
            ReadWriteSettingFile.ReadSetting();
            Play.Folder = null;
            Assert.Equal(40, Option.MaxBGMVolume);
            Assert.Equal(0.4f, Option.MaxSEVolume);
            Assert.Equal(960, ReadWriteSettingFile.WindowSize.X);
            Assert.True(ReadWriteSettingFile.AskWindowSize);
        }
    }
}
