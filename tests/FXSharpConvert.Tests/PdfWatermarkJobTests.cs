/*
 * Tests the watermark job (command 19), which stamps text or an image onto every page of a
 * two-page PDF, either once or in a grid. Watermark builds the source PDF and runs the job. It
 * passes bIsSinlgeWaterMark to choose one mark or a grid, and dWaterMarkAlpha as the mark's
 * transparency.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfWatermarkJobTests : JobRunner
    {
        private string Watermark(string output, string text, string image, bool single, double alpha = 0)
        {
            string pdf = MakePdf(output + "-source", "first", "second");
            Finished(Run(19, PathOf(output), 1, new[] { new { strSourceFile = pdf, strWaterMark = text, strImageWaterMark = image, bIsSinlgeWaterMark = single, dWaterMarkAlpha = alpha } }));
            return PathOf(output);
        }

        [Fact]
        public void TextMarksStandOnceOrInAGridOnEveryPage()
        {
            string single = Watermark("single.pdf", "机密文件", "", true, 0.3);
            string grid = Watermark("grid.pdf", "MARK", "", false);

            Assert.All(PdfPages(single), page => Assert.Single(Regex.Matches(page, "机密文件")));
            // A text grid repeats the mark 16 times on each page.
            Assert.All(PdfPages(grid), page => Assert.Equal(16, Regex.Matches(page, "MARK").Count));
            // An alpha of 0.3 must appear in the raw file as a fill opacity (/ca) of 0.7, which is
            // 1 - 0.3.
            Assert.Contains("/ca 0.7", Encoding.ASCII.GetString(File.ReadAllBytes(single)));
        }

        [Fact]
        public void ImageMarksStandOnceOrInAGridOnEveryPage()
        {
            string image = MakeImage("logo.png", 200, 100, ImageFormat.Png);
            string single = Watermark("single.pdf", "", image, true);
            string grid = Watermark("grid.pdf", "", image, false);

            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(single))
            {
                Assert.All(document.GetPages(), page => Assert.Single(page.GetImages()));
            }
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(grid))
            {
                // An image grid places 9 copies on each page, fewer than a text grid's 16.
                Assert.All(document.GetPages(), page => Assert.Equal(9, page.GetImages().Count()));
            }
        }

        [Fact]
        public void NoTextAndNoImageIsAnError()
        {
            string pdf = MakePdf("source", "first");

            // An item with neither a text nor an image mark fails with state 5.
            Finished(Run(19, PathOf("out.pdf"), 1, new[] { Source(pdf) }), 5);
        }
    }
}
