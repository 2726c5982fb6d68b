// Stand-in for the save options of Aspose.Pdf, written from the calls in src/. PDF is written by
// PDFsharp; the Word, PowerPoint and Excel outputs are plain stand-ins for the real converters:
// each page's text lines (read by PdfPig) written with DocumentFormat.OpenXml or NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Pdf
{
    public enum ProgressEventType
    {
        TotalProgress,
    }

    public abstract class SaveOptions
    {
        internal abstract void Write(Document document, string path);
    }

    public class PdfSaveOptions : SaveOptions
    {
        internal override void Write(Document document, string path) => document.Save(path);
    }

    public abstract class UnifiedSaveOptions : SaveOptions
    {
        public delegate void ConversionProgressEventHandler(ProgressEventHandlerInfo eventInfo);

        public class ProgressEventHandlerInfo
        {
            public ProgressEventType EventType { get; internal set; }
            public int Value { get; internal set; }
        }

        public ConversionProgressEventHandler CustomProgressHandler { get; set; }

        /// <summary>Writes the text lines of every page, reporting progress from 0 to 100 as pages are written.</summary>
        internal override void Write(Document document, string path)
        {
            List<List<string>> pages = document.PigDoc.GetPages().Select(PageText.Lines).ToList();
            Report(0);
            WritePages(pages, path, written => Report(written * 100 / pages.Count));
        }

        internal abstract void WritePages(List<List<string>> pages, string path, Action<int> pageWritten);

        private void Report(int value)
        {
            CustomProgressHandler?.Invoke(new ProgressEventHandlerInfo { EventType = ProgressEventType.TotalProgress, Value = value });
        }
    }

    /// <summary>Each page's lines as paragraphs, a page break between pages; Doc writes the same OOXML document as DocX.</summary>
    public class DocSaveOptions : UnifiedSaveOptions
    {
        public enum DocFormat
        {
            Doc,
            DocX,
        }

        public DocFormat Format { get; set; }

        internal override void WritePages(List<List<string>> pages, string path, Action<int> pageWritten)
        {
            using (WordprocessingDocument word = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                W.Body body = new W.Body();
                for (int i = 0; i < pages.Count; i++)
                {
                    if (i > 0)
                    {
                        body.Append(new W.Paragraph(new W.Run(new W.Break { Type = W.BreakValues.Page })));
                    }
                    foreach (string line in pages[i])
                    {
                        body.Append(new W.Paragraph(new W.Run(new W.Text(line) { Space = SpaceProcessingModeValues.Preserve })));
                    }
                    pageWritten(i + 1);
                }
                word.AddMainDocumentPart().Document = new W.Document(body);
            }
        }
    }

    /// <summary>One slide a page holding its lines, on the plainest master, layout and theme.</summary>
    public class PptxSaveOptions : UnifiedSaveOptions
    {
        private const string Namespaces = "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:p=\"http://schemas.openxmlformats.org/presentationml/2006/main\"";
        private const string EmptyTree = "<p:nvGrpSpPr><p:cNvPr id=\"1\" name=\"\"/><p:cNvGrpSpPr/><p:nvPr/></p:nvGrpSpPr><p:grpSpPr/>";

        internal override void WritePages(List<List<string>> pages, string path, Action<int> pageWritten)
        {
            using (PresentationDocument presentation = PresentationDocument.Create(path, PresentationDocumentType.Presentation))
            {
                PresentationPart presentationPart = presentation.AddPresentationPart();
                SlideMasterPart masterPart = presentationPart.AddNewPart<SlideMasterPart>("rIdMaster");
                ThemePart themePart = masterPart.AddNewPart<ThemePart>("rIdTheme");
                presentationPart.AddPart(themePart, "rIdTheme");
                SlideLayoutPart layoutPart = masterPart.AddNewPart<SlideLayoutPart>("rIdLayout");
                layoutPart.AddPart(masterPart);
                Feed(themePart, Theme());
                Feed(masterPart, "<p:sldMaster " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + "</p:spTree></p:cSld>"
                    + "<p:clrMap bg1=\"lt1\" tx1=\"dk1\" bg2=\"lt2\" tx2=\"dk2\" accent1=\"accent1\" accent2=\"accent2\" accent3=\"accent3\" accent4=\"accent4\" accent5=\"accent5\" accent6=\"accent6\" hlink=\"hlink\" folHlink=\"folHlink\"/>"
                    + "<p:sldLayoutIdLst><p:sldLayoutId id=\"2147483649\" r:id=\"rIdLayout\"/></p:sldLayoutIdLst></p:sldMaster>");
                Feed(layoutPart, "<p:sldLayout " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree + "</p:spTree></p:cSld></p:sldLayout>");

                StringBuilder slideIds = new StringBuilder();
                for (int i = 0; i < pages.Count; i++)
                {
                    SlidePart slidePart = presentationPart.AddNewPart<SlidePart>("rIdSlide" + (i + 1));
                    slidePart.AddPart(layoutPart);
                    StringBuilder paragraphs = new StringBuilder();
                    foreach (string line in pages[i])
                    {
                        paragraphs.Append("<a:p><a:r><a:rPr lang=\"en-US\" sz=\"1200\"/><a:t>" + SecurityElement.Escape(line) + "</a:t></a:r></a:p>");
                    }
                    Feed(slidePart, "<p:sld " + Namespaces + "><p:cSld><p:spTree>" + EmptyTree
                        + "<p:sp><p:nvSpPr><p:cNvPr id=\"2\" name=\"Text\"/><p:cNvSpPr txBox=\"1\"/><p:nvPr/></p:nvSpPr>"
                        + "<p:spPr><a:xfrm><a:off x=\"457200\" y=\"457200\"/><a:ext cx=\"8229600\" cy=\"5943600\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></p:spPr>"
                        + "<p:txBody><a:bodyPr wrap=\"square\"/><a:lstStyle/>" + (paragraphs.Length > 0 ? paragraphs.ToString() : "<a:p/>") + "</p:txBody></p:sp>"
                        + "</p:spTree></p:cSld><p:clrMapOvr><a:masterClrMapping/></p:clrMapOvr></p:sld>");
                    slideIds.Append("<p:sldId id=\"" + (256 + i) + "\" r:id=\"rIdSlide" + (i + 1) + "\"/>");
                    pageWritten(i + 1);
                }
                Feed(presentationPart, "<p:presentation " + Namespaces + "><p:sldMasterIdLst><p:sldMasterId id=\"2147483648\" r:id=\"rIdMaster\"/></p:sldMasterIdLst>"
                    + "<p:sldIdLst>" + slideIds + "</p:sldIdLst><p:sldSz cx=\"9144000\" cy=\"6858000\"/><p:notesSz cx=\"6858000\" cy=\"9144000\"/></p:presentation>");
            }
        }

        private static void Feed(OpenXmlPart part, string xml)
        {
            part.FeedData(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        private static string Theme()
        {
            string Repeat(string xml) => xml + xml + xml;
            string fill = "<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>";
            string font = "<a:latin typeface=\"WenQuanYi Micro Hei\"/><a:ea typeface=\"WenQuanYi Micro Hei\"/><a:cs typeface=\"\"/>";
            StringBuilder colors = new StringBuilder();
            string[] names = { "dk1", "lt1", "dk2", "lt2", "accent1", "accent2", "accent3", "accent4", "accent5", "accent6", "hlink", "folHlink" };
            string[] values = { "000000", "FFFFFF", "1F497D", "EEECE1", "4F81BD", "C0504D", "9BBB59", "8064A2", "4BACC6", "F79646", "0000FF", "800080" };
            for (int i = 0; i < names.Length; i++)
            {
                colors.Append("<a:" + names[i] + "><a:srgbClr val=\"" + values[i] + "\"/></a:" + names[i] + ">");
            }
            return "<a:theme xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" name=\"Plain\"><a:themeElements>"
                + "<a:clrScheme name=\"Plain\">" + colors + "</a:clrScheme>"
                + "<a:fontScheme name=\"Plain\"><a:majorFont>" + font + "</a:majorFont><a:minorFont>" + font + "</a:minorFont></a:fontScheme>"
                + "<a:fmtScheme name=\"Plain\"><a:fillStyleLst>" + Repeat(fill) + "</a:fillStyleLst>"
                + "<a:lnStyleLst>" + Repeat("<a:ln w=\"9525\">" + fill + "</a:ln>") + "</a:lnStyleLst>"
                + "<a:effectStyleLst>" + Repeat("<a:effectStyle><a:effectLst/></a:effectStyle>") + "</a:effectStyleLst>"
                + "<a:bgFillStyleLst>" + Repeat(fill) + "</a:bgFillStyleLst></a:fmtScheme></a:themeElements></a:theme>";
        }
    }

    /// <summary>One worksheet a page, one row a line: XLSX through NPOI, or the XML Spreadsheet 2003 text format.</summary>
    public class ExcelSaveOptions : UnifiedSaveOptions
    {
        public enum ExcelFormat
        {
            XMLSpreadSheet2003,
            XLSX,
        }

        public ExcelFormat Format { get; set; }

        internal override void WritePages(List<List<string>> pages, string path, Action<int> pageWritten)
        {
            if (Format == ExcelFormat.XLSX)
            {
                XSSFWorkbook workbook = new XSSFWorkbook();
                for (int i = 0; i < pages.Count; i++)
                {
                    ISheet sheet = workbook.CreateSheet("Page " + (i + 1));
                    for (int row = 0; row < pages[i].Count; row++)
                    {
                        sheet.CreateRow(row).CreateCell(0).SetCellValue(pages[i][row]);
                    }
                    pageWritten(i + 1);
                }
                using (FileStream stream = File.Create(path))
                {
                    workbook.Write(stream);
                }
                return;
            }

            const string Spreadsheet = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                writer.WriteStartElement("Workbook", Spreadsheet);
                writer.WriteAttributeString("xmlns", "ss", null, Spreadsheet);
                for (int i = 0; i < pages.Count; i++)
                {
                    writer.WriteStartElement("Worksheet", Spreadsheet);
                    writer.WriteAttributeString("Name", Spreadsheet, "Page " + (i + 1));
                    writer.WriteStartElement("Table", Spreadsheet);
                    foreach (string line in pages[i])
                    {
                        writer.WriteStartElement("Row", Spreadsheet);
                        writer.WriteStartElement("Cell", Spreadsheet);
                        writer.WriteStartElement("Data", Spreadsheet);
                        writer.WriteAttributeString("Type", Spreadsheet, "String");
                        writer.WriteString(line);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    pageWritten(i + 1);
                }
                writer.WriteEndElement();
            }
        }
    }
}
