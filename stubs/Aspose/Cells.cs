// Stand-in for Aspose.Cells, written from the calls in src/: .xls and .xlsx read with NPOI into
// sheets of cell text, and a plain stand-in for the PDF renderer that lays each sheet out as lines
// of text on PDF pages through the Aspose.Pdf stand-in.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public class PdfSaveOptions
    {
        /// <summary>A row is always one line of its page, so its columns are never split across pages.</summary>
        public bool AllColumnsInOnePagePerSheet { get; set; }
    }

    public class Worksheet
    {
        internal List<List<string>> Rows = new List<List<string>>();

        public string Name { get; set; }

        /// <summary>Takes the source's cell values; the name stays.</summary>
        public void Copy(Worksheet source)
        {
            Rows = source.Rows.Select(row => row.ToList()).ToList();
        }
    }

    /// <summary>0-based, as in the library.</summary>
    public class WorksheetCollection
    {
        private readonly List<Worksheet> m_sheets = new List<Worksheet>();

        public int Count => m_sheets.Count;

        public Worksheet this[int index] => m_sheets[index];

        public void Clear() => m_sheets.Clear();

        /// <summary>A new empty sheet; a name already taken gets a number after it.</summary>
        public Worksheet Add(string name)
        {
            string unique = name;
            for (int i = 2; m_sheets.Any(sheet => sheet.Name == unique); i++)
            {
                unique = name + " (" + i + ")";
            }
            Worksheet worksheet = new Worksheet { Name = unique };
            m_sheets.Add(worksheet);
            return worksheet;
        }
    }

    public class Workbook
    {
        /// <summary>A new workbook has one empty sheet.</summary>
        public Workbook()
        {
            Worksheets.Add("Sheet1");
        }

        public Workbook(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                IWorkbook workbook = WorkbookFactory.Create(stream);
                DataFormatter formatter = new DataFormatter();
                IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
                for (int i = 0; i < workbook.NumberOfSheets; i++)
                {
                    ISheet sheet = workbook.GetSheetAt(i);
                    Worksheet worksheet = Worksheets.Add(sheet.SheetName);
                    foreach (IRow row in sheet)
                    {
                        worksheet.Rows.Add(Enumerable.Range(0, System.Math.Max(0, (int)row.LastCellNum))
                            .Select(column => formatter.FormatCellValue(row.GetCell(column), evaluator)).ToList());
                    }
                }
            }
        }

        public WorksheetCollection Worksheets { get; } = new WorksheetCollection();

        public void Combine(Workbook source)
        {
            for (int i = 0; i < source.Worksheets.Count; i++)
            {
                Worksheets.Add(source.Worksheets[i].Name).Copy(source.Worksheets[i]);
            }
        }

        /// <summary>Each sheet from a new page, a line a row with its cells' text in order.</summary>
        public void Save(string path, PdfSaveOptions options)
        {
            Pdf.Document pdf = new Pdf.Document();
            for (int i = 0; i < Worksheets.Count; i++)
            {
                pdf.Pages.AddText(Worksheets[i].Rows.Select(row => string.Join(" | ", row)), 10);
            }
            pdf.Save(path);
        }
    }
}
