/*
 * Builds .docx fixtures by running the PDF-to-Word job on generated PDFs. It then checks that job
 * 13 merges and splits them into PDFs by page ranges, that job 0 reports page counts and a
 * per-file state, and that a range count not matching the requested output count finishes with 5.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class WordJobTests : JobRunner
    {
        /// <summary>A .docx of one page a text, a page break between them, made by the PDF-to-Word job.</summary>
        private string MakeDocx(string name, params string[] pageTexts)
        {
            string docx = PathOf(name + ".docx");
            Finished(Run(3, docx, 1, new[] { Source(MakePdf(name, pageTexts)) }));
            return docx;
        }

        [Fact]
        public void TwoDocumentsMergeIntoOnePdfWithRanges()
        {
            string first = MakeDocx("first", "A1", "A2");
            string second = MakeDocx("second", "B1", "B2", "B3");
            string output = PathOf("merged.pdf");

            // Each pair of numbers after a source is a start page and a count: starting at page 2
            // and taking two pages yields B2 and B3.
            Finished(Run(13, output, 1, new[] { Source(first), Source(second, 2, 2) }));

            Assert.Equal(new[] { "A1", "A2", "B2", "B3" }, PdfPages(output));
        }

        [Fact]
        public void OneDocumentSplitsByRangesIntoTwoPdfs()
        {
            string docx = MakeDocx("three", "P1", "P2", "P3");

            // The pairs (1,2) and (3,1) each become one output, named part.pdf with a numbered
            // suffix.
            Finished(Run(13, PathOf("part.pdf"), 2, new[] { Source(docx, 1, 2, 3, 1) }));

            Assert.Equal(new[] { "P1", "P2" }, PdfPages(PathOf("part_1.pdf")));
            Assert.Equal(new[] { "P3" }, PdfPages(PathOf("part_2.pdf")));
        }

        [Fact]
        public void LoadCountsPagesAndRefusesABinaryDoc()
        {
            string docx = MakeDocx("three", "P1", "P2", "P3");
            string doc = PathOf("old.doc");
            File.WriteAllBytes(doc, new byte[] { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 });

            // Only the last reported message is read, and its documentList keeps the source order.
            Newtonsoft.Json.Linq.JArray items = (Newtonsoft.Json.Linq.JArray)Run(0, "", 0, new[] { Source(docx), Source(doc) }).Last()["documentList"];

            Assert.Equal(3, (int)items[0]["nPageNum"]);
            Assert.Equal(2, (int)items[1]["documentState"]);
        }

        [Fact]
        public void RangesThatDoNotMatchTheFileCountAreAnError()
        {
            string docx = MakeDocx("three", "P1", "P2", "P3");

            // One range is given for two requested outputs.
            Finished(Run(13, PathOf("part.pdf"), 2, new[] { Source(docx, 1, 2) }), 5);
        }
    }
}
