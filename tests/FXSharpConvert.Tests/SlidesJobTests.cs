/*
 * Tests the presentation-to-PDF job (command 15) and loading .pptx files. MakePptx builds each
 * deck by converting a text PDF with the PDF-to-PowerPoint job, then hides one slide by matching
 * its text. The tests expect hidden slides still to appear in the PDF and in the load count.
 */
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class SlidesJobTests : JobRunner
    {
        /// <summary>A .pptx of one slide a text, made by the PDF-to-PowerPoint job; the slide hidden is numbered from 1.</summary>
        private string MakePptx(string name, int hidden, params string[] slideTexts)
        {
            string pptx = PathOf(name + ".pptx");
            Finished(Run(4, pptx, 1, new[] { Source(MakePdf(name, slideTexts)) }));
            using (PresentationDocument presentation = PresentationDocument.Open(pptx, true))
            {
                // A hidden value of 0 compares each slide's text with null, so no slide is hidden.
                // Otherwise, every slide whose text equals the chosen slide's text is hidden.
                foreach (SlidePart slide in presentation.PresentationPart.SlideParts.Where(part => part.Slide.InnerText == (hidden > 0 ? slideTexts[hidden - 1] : null)))
                {
                    // Opened for editing, the package saves this change when it is disposed.
                    slide.Slide.Show = false;
                }
            }
            return pptx;
        }

        [Fact]
        public void TwoPresentationsMergeIntoOnePdfWithTheHiddenSlideAndProgress()
        {
            string first = MakePptx("first", 2, "A1", "A2");
            string second = MakePptx("second", 0, "B1", "B2", "B3");
            string output = PathOf("merged.pdf");

            // The second deck contributes only slide 3, after both slides of the first, including
            // its hidden slide.
            var results = Run(15, output, 1, new[] { Source(first), Source(second, 3, 1) });

            Finished(results);
            Assert.Equal(new[] { "A1", "A2", "B3" }, PdfPages(output));
            Assert.Contains(results, result => (int)result["documentList"][0]["nConvertProgress"] == 33);
        }

        [Fact]
        public void OnePresentationSplitsByRangesIntoTwoPdfs()
        {
            string pptx = MakePptx("three", 0, "P1", "P2", "P3");

            // (2,2) then (1,1) send slides 2 and 3 to part_1.pdf and slide 1 to part_2.pdf.
            Finished(Run(15, PathOf("part.pdf"), 2, new[] { Source(pptx, 2, 2, 1, 1) }));

            Assert.Equal(new[] { "P2", "P3" }, PdfPages(PathOf("part_1.pdf")));
            Assert.Equal(new[] { "P1" }, PdfPages(PathOf("part_2.pdf")));
        }

        [Fact]
        public void LoadCountsSlides()
        {
            string pptx = MakePptx("three", 1, "P1", "P2", "P3");

            // The deck has slide 1 hidden, yet load still counts all 3 slides.
            Assert.Equal(3, (int)Finished(Run(0, "", 0, new[] { Source(pptx) }), 3)[0]["nPageNum"]);
        }

        [Fact]
        public void RangesThatDoNotMatchTheFileCountAreAnError()
        {
            string pptx = MakePptx("three", 0, "P1", "P2", "P3");

            // One range against a file count of 2 fails with state 5.
            Finished(Run(15, PathOf("part.pdf"), 2, new[] { Source(pptx, 1, 3) }), 5);
        }
    }
}
