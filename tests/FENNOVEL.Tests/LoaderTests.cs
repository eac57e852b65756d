/*
 * Checks three loaders: a conversation CSV split into pages of lines, a Setting.xml whose volumes
 * are out of range, and the map and object files of each stage the menus open. The first test runs
 * inside the game loop through Play.Run; the other two call the loaders directly.
 */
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
            // The body runs inside Core.AfterFrame, so the scene is built one frame into the
            // running game; once the assertions pass, the script ends and Run exits the game.
            yield return 1;
            ConversationScene conv = new ConversationScene("conv/test.csv");
            Core.AddScene(conv);
            Assert.Equal(3, conv.ConvStringList.Length);
            // Page 0 keeps the comma inside its quoted second field instead of splitting there.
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
            // There is no Run here, so Folder is cleared by hand: a later Run without NewUser then
            // makes a fresh folder instead of reusing this one.
            Play.Folder = null;
            // MaxBGM 150 and MaxSE 2 become 40 and 0.4, while the window size and the ask flag in
            // the same file are still read.
            Assert.Equal(40, Option.MaxBGMVolume);
            Assert.Equal(0.4f, Option.MaxSEVolume);
            Assert.Equal(960, ReadWriteSettingFile.WindowSize.X);
            Assert.True(ReadWriteSettingFile.AskWindowSize);
        }
    
        [Fact]
        public void EveryStageTheMenusAskForLoadsWithAStartAndAWayToClearIt()
        {
            FileManager.SetRootDirectories("Data.pack");
            var stages = Enumerable.Range(1, 5).SelectMany(w => Enumerable.Range(1, 6).Select(s => new[] { w, s }))
                .Concat(new[] { new[] { 6, 1 }, new[] { 6, 2 } });
            foreach (int[] ws in stages)
            {
                StageManagerScene sms = CreateStageManagerFromMapData.CreateStageManagerScene(ws[0], ws[1], Common.WorldList.World1, Common.StageList.Stage1);
                Assert.Equal(Enumerable.Range(0, sms.mapData.Length), sms.mapData.Select(m => m.ID));
                foreach (MapData area in sms.mapData)
                {
                    // TrimEnd drops the final newline so no empty last row is counted; each row
                    // must have Width space-separated cells.
                    string[] rows = new StreamReader(FileManager.OpenRead(area.MapDataFilePath)).ReadToEnd().TrimEnd().Split('\n');
                    Assert.Equal(area.Height, rows.Length);
                    Assert.All(rows, r => Assert.Equal(area.Width, r.Split(' ').Length));
                }
                // Object lines skip blanks and lines starting with #; the third field is the kind,
                // and a line with fewer than three fields or a non-number there fails the test.
                int[] kinds = new StreamReader(FileManager.OpenRead(sms.mapData[0].ObjectDataFilePath)).ReadToEnd().Split('\n')
                    .Where(l => l.Length > 0 && l[0] != '#').Select(l => int.Parse(l.Split(' ')[2])).ToArray();
                Assert.Contains(100, kinds);
                Assert.Contains(kinds, k => k == 204 || k == 801 || (k >= 90 && k <= 94));
            }
        }
    }
}
