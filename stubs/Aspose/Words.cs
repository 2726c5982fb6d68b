// Stand-in for Aspose.Words, written from the calls in src/.
using System;
using System.IO;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public enum SaveFormat
    {
        Pdf,
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting,
        KeepDifferentStyles,
    }

    public class Document
    {
        public Document(string path) => throw new NotImplementedException();

        public int PageCount => throw new NotImplementedException();

        public void AppendDocument(Document source, ImportFormatMode mode) => throw new NotImplementedException();

        public Document ExtractPages(int index, int count) => throw new NotImplementedException();

        public void Save(string path, Saving.PdfSaveOptions options) => throw new NotImplementedException();
    }
}

namespace Aspose.Words.Saving
{
    public class PageSavingArgs
    {
    }

    public interface IPageSavingCallback
    {
        void PageSaving(PageSavingArgs args);
    }

    public class PdfSaveOptions
    {
        public SaveFormat SaveFormat { get; set; }
        public bool OptimizeOutput { get; set; }
    }
}
