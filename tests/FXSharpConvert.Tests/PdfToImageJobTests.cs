/*
 * Tests the PDF-to-image commands 8 to 11. When the file count equals the page count, each page
 * becomes its own file, suffixed _1, _2 and so on. With a count of 1, every page is set side by
 * side in one image. SizeOf and Pixels read the results back with System.Drawing. Pixels copies an
 * area row by row, so comparisons ignore stride padding.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfToImageJobTests : JobRunner
    {
        private static Size SizeOf(string path)
        {
            // Disposing the Image releases the file, which Image.FromFile keeps open until then.
            using (Image image = Image.FromFile(path))
            {
                return image.Size;
            }
        }

        [Fact]
        public void SplitGivesAnImageForEachPageOrChosenPage()
        {
            string pdf = MakePdf("source", "one", "two", "three");

            // A count of 3 on a three-page PDF gives one PNG a page. The two ranges with a count
            // of 2 give only chosen_1 and chosen_2.
            Finished(Run(11, PathOf("page.png"), 3, new[] { Source(pdf) }));
            Finished(Run(11, PathOf("chosen.png"), 2, new[] { Source(pdf, 1, 1, 3, 1) }));

            // Every page renders at 1240 by 1754 pixels.
            Assert.All(new[] { "page_1", "page_2", "page_3", "chosen_1", "chosen_2" }, name => Assert.Equal(new Size(1240, 1754), SizeOf(PathOf(name + ".png"))));
            Assert.False(File.Exists(PathOf("chosen_3.png")));
        }

        /// <summary>The pixels of an area of an image, as 32-bit ARGB bytes.</summary>
        private static byte[] Pixels(Bitmap bitmap, Rectangle area)
        {
            BitmapData data = bitmap.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            byte[] pixels = new byte[area.Width * 4 * area.Height];
            for (int y = 0; y < area.Height; y++)
            {
                // Rows are copied one at a time because Stride can differ from the packed width of
                // Width * 4 bytes.
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * area.Width * 4, area.Width * 4);
            }
            bitmap.UnlockBits(data);
            return pixels;
        }

        [Fact]
        public void MergeSetsAllPagesSideBySideInJobOrderAndLeavesNoTemporaryFolder()
        {
            // Twelve pages, so that pages 10 and 11 follow page 9.
            string first = MakePdf("first", Enumerable.Range(1, 9).Select(page => "page " + page).ToArray());
            string second = MakePdf("second", "page 10", "page 11", "page 12");
            // Temp folders that exist before the merge, so the ones it leaves behind can be found
            // afterwards.
            string[] folders = Directory.GetDirectories(Path.GetTempPath());

            Finished(Run(11, PathOf("all.png"), 1, new[] { Source(first), Source(second) }));

            // Any new temp folder not named with fxsc- counts as a leftover of the merge. Folders
            // made by other test classes are allowed.
            Assert.DoesNotContain(Directory.GetDirectories(Path.GetTempPath()).Except(folders), folder => !folder.Contains("fxsc-"));
            Finished(Run(11, PathOf("first.png"), 9, new[] { Source(first) }));
            Finished(Run(11, PathOf("second.png"), 3, new[] { Source(second) }));
            string[] pages = Enumerable.Range(1, 9).Select(page => "first_" + page).Concat(Enumerable.Range(1, 3).Select(page => "second_" + page)).ToArray();
            using (Bitmap all = new Bitmap(PathOf("all.png")))
            {
                // Twelve pages of 1240 pixels give a strip 14880 pixels wide and one page high.
                Assert.Equal(new Size(12 * 1240, 1754), all.Size);
                for (int page = 0; page < 12; page++)
                {
                    using (Bitmap alone = new Bitmap(PathOf(pages[page] + ".png")))
                    {
                        // Page n of the strip starts at x = n * 1240. For example, pages[9], the
                        // second file's first page, sits at 9 * 1240 = 11160, which shows that
                        // sources keep job order.
                        Assert.True(Pixels(alone, new Rectangle(0, 0, 1240, 1754)).SequenceEqual(Pixels(all, new Rectangle(page * 1240, 0, 1240, 1754))), pages[page]);
                    }
                }
            }
        }

        [Fact]
        public void EachFormatWritesItsOwnSignature()
        {
            string pdf = MakePdf("source", "one");
            string[] signatures = { "424D", "47494638", "FFD8", "89504E47" };

            // Commands 8 to 11 pair with signatures by index command - 8, and only the leading
            // bytes are compared, as hex. The shared .img extension shows the format comes from
            // the command, not the file name.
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
