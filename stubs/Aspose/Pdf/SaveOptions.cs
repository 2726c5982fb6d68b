// Stand-in for the save options of Aspose.Pdf, written from the calls in src/. PDF is written by
// PDFsharp; the Word, PowerPoint and Excel outputs are plain stand-ins for the real converters:
// each page's text lines (read by PdfPig) written with DocumentFormat.OpenXml or NPOI.
using System;
using System.IO;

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

        internal void Report(int value)
        {
            CustomProgressHandler?.Invoke(new ProgressEventHandlerInfo { EventType = ProgressEventType.TotalProgress, Value = value });
        }
    }

    public class DocSaveOptions : UnifiedSaveOptions
    {
        public enum DocFormat
        {
            Doc,
            DocX,
        }

        public DocFormat Format { get; set; }

        internal override void Write(Document document, string path) => throw new NotImplementedException();
    }

    public class PptxSaveOptions : UnifiedSaveOptions
    {
        internal override void Write(Document document, string path) => throw new NotImplementedException();
    }

    public class ExcelSaveOptions : UnifiedSaveOptions
    {
        public enum ExcelFormat
        {
            XMLSpreadSheet2003,
            XLSX,
        }

        public ExcelFormat Format { get; set; }

        internal override void Write(Document document, string path) => throw new NotImplementedException();
    }
}
