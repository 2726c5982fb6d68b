/*
 * Checks jobs that turn spreadsheets into PDFs and that load spreadsheets, using workbooks built
 * on the fly. An .xlsx and an .xls merge into one PDF whose pages carry each sheet's A1 and B1
 * text, in job order. One workbook splits by sheet ranges into numbered files. Load counts sheets,
 * and ranges that disagree with the file count end in state 5.
 */
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class CellsJobTests : JobRunner
    {
        /// <summary>A workbook of one sheet a text, named Sheet1, Sheet2, ..., the text in cells A1 and B1.</summary>
        private string MakeWorkbook(string name, params string[] sheetTexts)
        {
            // The extension picks the format: only a name ending in .xls gets NPOI's binary HSSF
            // workbook, and any other name gets an XSSF one.
            IWorkbook workbook = name.EndsWith(".xls") ? (IWorkbook)new HSSFWorkbook() : new XSSFWorkbook();
            for (int i = 0; i < sheetTexts.Length; i++)
            {
                IRow row = workbook.CreateSheet("Sheet" + (i + 1)).CreateRow(0);
                row.CreateCell(0).SetCellValue(sheetTexts[i]);
                // B1 holds the sheet's 1-based number as a number, so the second sheet's page
                // reads "pear | 2" in the PDF tests below.
                row.CreateCell(1).SetCellValue(i + 1);
            }
            using (FileStream stream = File.Create(PathOf(name)))
            {
                workbook.Write(stream);
            }
            return PathOf(name);
        }

        [Fact]
        public void AnXlsxAndAnXlsMergeIntoOnePdfWithAllTheirSheets()
        {
            string xlsx = MakeWorkbook("first.xlsx", "apple", "pear");
            string xls = MakeWorkbook("second.xls", "plum");
            string output = PathOf("merged.pdf");

            Finished(Run(14, output, 1, new[] { Source(xlsx), Source(xls) }));

            Assert.Equal(new[] { "apple | 1", "pear | 2", "plum | 1" }, PdfPages(output));
        }

        [Fact]
        public void OneWorkbookSplitsBySheetRangesIntoTwoPdfs()
        {
            string xlsx = MakeWorkbook("three.xlsx", "one", "two", "three");

            // Ranges are start, count pairs, and the _n suffix follows the range order: (2,2) puts
            // sheets 2 and 3 into part_1.pdf, and (1,1) puts sheet 1 into part_2.pdf.
            Finished(Run(14, PathOf("part.pdf"), 2, new[] { Source(xlsx, 2, 2, 1, 1) }));

            Assert.Equal(new[] { "two | 2", "three | 3" }, PdfPages(PathOf("part_1.pdf")));
            Assert.Equal(new[] { "one | 1" }, PdfPages(PathOf("part_2.pdf")));
        }

        [Fact]
        public void LoadCountsSheets()
        {
            string xls = MakeWorkbook("three.xls", "one", "two", "three");

            // Load ends each item in state 3 instead of the default 6 and reports the sheet count
            // in nPageNum, here 3.
            Assert.Equal(3, (int)Finished(Run(0, "", 0, new[] { Source(xls) }), 3)[0]["nPageNum"]);
        }

        [Fact]
        public void RangesThatDoNotMatchTheFileCountAreAnError()
        {
            string xlsx = MakeWorkbook("three.xlsx", "one", "two", "three");

            // Two ranges against a file count of 3 must fail every item with state 5.
            Finished(Run(14, PathOf("part.pdf"), 3, new[] { Source(xlsx, 1, 1, 2, 1) }), 5);
        }
    }
}
