/*
 * Tests the PDF-to-Office commands 2 to 6 by reading each written file back as a list of texts and
 * comparing it with the source pages. Read picks a reader by extension. It uses Open XML for .pptx
 * and for Word outputs, and NPOI for .xlsx. For .xls it uses XML parsing, so these tests expect an
 * XML spreadsheet there rather than a binary workbook.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfToOfficeJobTests : JobRunner
    {
        /// <summary>The text of the file, a string a page, slide or sheet; a Word file is one string.</summary>
        private static List<string> Read(string path)
        {
            switch (Path.GetExtension(path))
            {
                case ".pptx":
                    using (PresentationDocument presentation = PresentationDocument.Open(path, false))
                    {
                        PresentationPart part = presentation.PresentationPart;
                        // Slides are read in slide id list order, which is the presentation's
                        // slide order, not the order of its parts.
                        return part.Presentation.SlideIdList.Elements<DocumentFormat.OpenXml.Presentation.SlideId>()
                            .Select(id => ((SlidePart)part.GetPartById(id.RelationshipId)).Slide.InnerText).ToList();
                    }
                case ".xlsx":
                    using (FileStream stream = File.OpenRead(path))
                    {
                        IWorkbook workbook = new XSSFWorkbook(stream);
                        return Enumerable.Range(0, workbook.NumberOfSheets)
                            .Select(i => string.Concat(workbook.GetSheetAt(i).Cast<IRow>().Select(row => row.GetCell(0).StringCellValue))).ToList();
                    }
                case ".xls":
                    XNamespace spreadsheet = "urn:schemas-microsoft-com:office:spreadsheet";
                    // Each Worksheet's Data elements are joined in document order into one string
                    // a sheet.
                    return XDocument.Load(path).Root.Elements(spreadsheet + "Worksheet").Select(sheet => string.Concat(sheet.Descendants(spreadsheet + "Data").Select(data => data.Value))).ToList();
                default:
                    using (WordprocessingDocument word = WordprocessingDocument.Open(path, false))
                    {
                        // This default branch also opens the .doc output, reading it as a Word
                        // package.
                        return new List<string> { word.MainDocumentPart.Document.Body.InnerText };
                    }
            }
        }

        [Theory]
        [InlineData(2, "doc")]
        [InlineData(3, "docx")]
        [InlineData(4, "pptx")]
        [InlineData(5, "xls")]
        [InlineData(6, "xlsx")]
        public void TwoPdfsMergeIntoOneFileWithTheirPagesText(int command, string extension)
        {
            string first = MakePdf("first", "alpha page");
            string second = MakePdf("second", "beta page", "gamma page");
            string output = PathOf("out." + extension);

            List<Newtonsoft.Json.Linq.JObject> results = Run(command, output, 1, new[] { Source(first), Source(second) });

            Finished(results);
            string[] pages = { "alpha page", "beta page", "gamma page" };
            // Commands 2 and 3 give one string of all pages joined. The others give one string for
            // each page, slide or sheet.
            Assert.Equal(command <= 3 ? new List<string> { string.Concat(pages) } : pages.ToList(), Read(output));
            if (command <= 4)
            {
                // For commands up to 4, at least one interim report must show progress strictly
                // between 0 and 100.
                Assert.Contains(results, result => (int)result["documentList"][0]["nConvertProgress"] is int progress && progress > 0 && progress < 100);
            }
        }

        [Fact]
        public void OnePdfSplitsByRangesIntoTwoFiles()
        {
            string pdf = MakePdf("source", "one", "two", "three");

            // Ranges (3,1) and (1,2) put page 3 into part_1.xlsx and pages 1 and 2, one sheet
            // each, into part_2.xlsx.
            Finished(Run(6, PathOf("part.xlsx"), 2, new[] { Source(pdf, 3, 1, 1, 2) }));

            Assert.Equal(new[] { "three" }, Read(PathOf("part_1.xlsx")));
            Assert.Equal(new[] { "one", "two" }, Read(PathOf("part_2.xlsx")));
        }
    }
}
