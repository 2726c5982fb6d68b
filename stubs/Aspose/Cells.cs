// Stand-in for Aspose.Cells, written from the calls in src/.
using System;
using System.IO;

namespace Aspose.Cells
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public class PdfSaveOptions
    {
        public bool AllColumnsInOnePagePerSheet { get; set; }
    }

    public class Worksheet
    {
        public string Name { get; set; }

        public void Copy(Worksheet source) => throw new NotImplementedException();
    }

    public class WorksheetCollection
    {
        public int Count => throw new NotImplementedException();

        public Worksheet this[int index] => throw new NotImplementedException();

        public void Clear() => throw new NotImplementedException();

        public Worksheet Add(string name) => throw new NotImplementedException();
    }

    public class Workbook
    {
        public Workbook() => throw new NotImplementedException();

        public Workbook(string path) => throw new NotImplementedException();

        public WorksheetCollection Worksheets { get; }

        public void Combine(Workbook source) => throw new NotImplementedException();

        public void Save(string path, PdfSaveOptions options) => throw new NotImplementedException();
    }
}
