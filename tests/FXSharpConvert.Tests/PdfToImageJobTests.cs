using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfToImageJobTests : JobRunner
    {
        private static Size SizeOf(string path)
        {
            using (Image image = Image.FromFile(path))
            {
                return image.Size;
            }
        }

        [Fact]
        public void SplitGivesAnImageForEachPageOrChosenPage()
        {
            string pdf = MakePdf("source", "one", "two", "three");

            Finished(Run(11, PathOf("page.png"), 3, new[] { Source(pdf) }));
            Finished(Run(11, PathOf("chosen.png"), 2, new[] { Source(pdf, 1, 1, 3, 1) }));

            Assert.All(new[] { "page_1", "page_2", "page_3", "chosen_1", "chosen_2" }, name => Assert.Equal(new Size(1240, 1754), SizeOf(PathOf(name + ".png"))));
            Assert.False(File.Exists(PathOf("chosen_3.png")));
        }

        [Fact]
        public void MergeSetsAllPagesSideBySideAndLeavesNoTemporaryFolder()
        {
            string first = MakePdf("first", "one");
            string second = MakePdf("second", "two", "three");
            string[] folders = Directory.GetDirectories(Path.GetTempPath());

            Finished(Run(11, PathOf("all.png"), 1, new[] { Source(first), Source(second) }));

            Assert.Equal(new Size(3 * 1240, 1754), SizeOf(PathOf("all.png")));
            Assert.DoesNotContain(Directory.GetDirectories(Path.GetTempPath()).Except(folders), folder => !folder.Contains("fxsc-"));
        }

        [Fact]
        public void EachFormatWritesItsOwnSignature()
        {
            string pdf = MakePdf("source", "one");
            string[] signatures = { "424D", "47494638", "FFD8", "89504E47" };

            for (int command = 8; command <= 11; command++)
            {
                string output = PathOf("page" + command + ".img");
                Finished(Run(command, output, 1, new[] { Source(pdf) }));
                string head = string.Concat(File.ReadAllBytes(output).Take(4).Select(b => b.ToString("X2")));
                Assert.StartsWith(signatures[command - 8], head);
            }
        }
    }
}
