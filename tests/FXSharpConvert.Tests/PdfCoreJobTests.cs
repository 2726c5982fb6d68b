/*
 * Covers the PDF-level jobs end to end. Load reports state, page count and size for each item.
 * Other tests cover PDF-to-PDF merging and splitting by page ranges, PDF-to-text, text-to-PDF,
 * images-to-PDF, and the refusal of a job whose licence is not valid. Sources are PDFs made
 * through MakePdf, so every test here also relies on the text-to-PDF job. Page text is read back
 * with PdfPig and compared exactly, in the order the job lists its sources and ranges.
 */
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfCoreJobTests : JobRunner
    {
        [Fact]
        public void LoadReportsSizeAndPagesAndAMissingFileAlone()
        {
            string pdf = MakePdf("three", "one", "two", "three");
            string text = PathOf("a.txt");
            File.WriteAllText(text, "plain");

            // A missing file does not stop the job. The first and third items still load, while
            // the second alone gets state 2 and an error message.
            JArray items = (JArray)Run(0, "", 0, new[] { Source(pdf), Source(PathOf("missing.pdf")), Source(text) }).Last()["documentList"];

            Assert.Equal(3, (int)items[0]["documentState"]);
            Assert.Equal(3, (int)items[0]["nPageNum"]);
            // nFileSize is the file's byte length on disk.
            Assert.Equal(new FileInfo(pdf).Length, (long)items[0]["nFileSize"]);
            Assert.Equal(2, (int)items[1]["documentState"]);
            Assert.NotEmpty((string)items[1]["strErrorMsg"]);
            Assert.Equal(3, (int)items[2]["documentState"]);
            // A plain text file loads as a single page.
            Assert.Equal(1, (int)items[2]["nPageNum"]);
        }

        [Fact]
        public void PdfToPdfMergesWholeFilesAndRanges()
        {
            string first = MakePdf("first", "A1", "A2");
            string second = MakePdf("second", "B1", "B2", "B3");
            string output = PathOf("merged.pdf");

            // The ranges (3,1) then (1,1) take page 3 before page 1, so a merge follows range
            // order, not page order.
            Finished(Run(1, output, 1, new[] { Source(first), Source(second, 3, 1, 1, 1) }));

            Assert.Equal(new[] { "A1", "A2", "B3", "B1" }, PdfPages(output));
        }

        [Fact]
        public void PdfToPdfSplitsByRangesIntoNumberedFiles()
        {
            string pdf = MakePdf("source", "P1", "P2", "P3");

            // A file count of 2 with ranges (1,1) and (2,2) gives part_1.pdf with page 1 and
            // part_2.pdf with pages 2 and 3.
            Finished(Run(1, PathOf("part.pdf"), 2, new[] { Source(pdf, 1, 1, 2, 2) }));

            Assert.Equal(new[] { "P1" }, PdfPages(PathOf("part_1.pdf")));
            Assert.Equal(new[] { "P2", "P3" }, PdfPages(PathOf("part_2.pdf")));
        }

        [Fact]
        public void PdfToPdfWithTwoSourcesAndTwoOutputsOrNoOutputIsAnError()
        {
            string pdf = MakePdf("source", "P1");

            // Splitting takes a single source. Two sources with a file count of 2 fail, as does a
            // file count of 0 with one source.
            Assert.Equal("Invalid params!", (string)Finished(Run(1, PathOf("out.pdf"), 2, new[] { Source(pdf), Source(pdf) }), 5)[0]["strErrorMsg"]);
            Assert.Equal("Invalid params!", (string)Finished(Run(1, PathOf("out.pdf"), 0, new[] { Source(pdf) }), 5)[0]["strErrorMsg"]);
        }

        [Fact]
        public void PdfToTextMergesAndSplits()
        {
            string pdf = MakePdf("source", "first page", "second page", "third page");

            // The second source adds only page 2, so all.txt repeats "second page" after the whole
            // file, one page to a line.
            Finished(Run(7, PathOf("all.txt"), 1, new[] { Source(pdf), Source(pdf, 2, 1) }));
            Finished(Run(7, PathOf("part.txt"), 2, new[] { Source(pdf, 1, 1, 3, 1) }));

            Assert.Equal(new[] { "first page", "second page", "third page", "second page" }, File.ReadAllLines(PathOf("all.txt")));
            Assert.Equal("first page", File.ReadAllText(PathOf("part_1.txt")).Trim());
            Assert.Equal("third page", File.ReadAllText(PathOf("part_2.txt")).Trim());
        }

        [Fact]
        public void TextToPdfStartsEachFileOnAPageAndRunsLongTextOn()
        {
            string first = PathOf("first.txt");
            // Mixed scripts check that the output covers CJK, accented Latin and Cyrillic text.
            // Both lines land on the first page with no break in the extracted text.
            File.WriteAllLines(first, new[] { "第一行 中文文本", "Grüße, Привет" });
            string second = PathOf("second.txt");
            // 120 lines run past one page, so the second file spans pages and the third file
            // starts on a page of its own at the end.
            File.WriteAllLines(second, Enumerable.Range(1, 120).Select(i => "line " + i));
            string ansi = PathOf("ansi.txt");
            // Latin-1 bytes with no byte order mark check that a non-UTF-8 file is still read. The
            // regex allows the é to come out as any single character or as none.
            File.WriteAllText(ansi, "Café ok\n", System.Text.Encoding.GetEncoding("ISO-8859-1"));
            string output = PathOf("text.pdf");

            Finished(Run(16, output, 1, new[] { Source(first), Source(second), Source(ansi) }));

            List<string> pages = PdfPages(output);
            Assert.True(pages.Count >= 3, pages.Count.ToString());
            Assert.Equal("第一行 中文文本Grüße, Привет", pages[0]);
            Assert.StartsWith("line 1line 2", pages[1]);
            Assert.EndsWith("line 120", pages[pages.Count - 2]);
            Assert.Matches("^Caf.? ok$", pages.Last());
        }

        [Fact]
        public void ImagesToPdfGiveAPageEachAndFitLargeOnes()
        {
            string[] images =
            {
                MakeImage("a.png", 40, 30, ImageFormat.Png),
                MakeImage("b.jpg", 3000, 1000, ImageFormat.Jpeg),
                MakeImage("c.bmp", 20, 20, ImageFormat.Bmp),
                MakeImage("d.gif", 20, 20, ImageFormat.Gif),
                MakeImage("e.tif", 20, 20, ImageFormat.Tiff),
            };
            string output = PathOf("images.pdf");

            Finished(Run(17, output, 1, images.Select(image => Source(image)).ToArray()));

            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(output))
            {
                Assert.Equal(5, document.NumberOfPages);
                Assert.All(document.GetPages(), page => Assert.Single(page.GetImages()));
                UglyToad.PdfPig.Core.PdfRectangle large = document.GetPage(2).GetImages().Single().BoundingBox;
                // The wide image on page 2 must fit within about 595 points of width while still
                // filling more than 500 of them.
                Assert.True(large.Width <= 595.5 && large.Width > 500, large.ToString());
            }
        }

        [Fact]
        public void ALicenceIsRefusedOnEveryItem()
        {
            string pdf = MakePdf("source", "P1");

            // A licence that decrypts but is not valid refuses every item with state 5, and no
            // output file is written.
            JArray items = Finished(Run(1, PathOf("out.pdf"), 1, new[] { Source(pdf), Source(pdf) }, EncryptLicence("<License/>")), 5);

            Assert.All(items, item => Assert.Equal("The license is not valid.", (string)item["strErrorMsg"]));
            Assert.False(File.Exists(PathOf("out.pdf")));
        }
    }
}
