// Stand-in for Aspose.Slides, written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Aspose.Slides
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public interface IProgressCallback
    {
        void Reporting(double progressValue);
    }

    public interface ISlide
    {
    }

    public class SlideCollection : IEnumerable<ISlide>
    {
        public int Count => throw new NotImplementedException();

        public ISlide this[int index] => throw new NotImplementedException();

        public void RemoveAt(int index) => throw new NotImplementedException();

        public ISlide AddClone(ISlide source) => throw new NotImplementedException();

        public IEnumerator<ISlide> GetEnumerator() => throw new NotImplementedException();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Presentation
    {
        public Presentation() => throw new NotImplementedException();

        public Presentation(string path) => throw new NotImplementedException();

        public SlideCollection Slides { get; }

        public void Save(string path, Export.SaveFormat format, Export.PdfOptions options) => throw new NotImplementedException();
    }
}

namespace Aspose.Slides.Export
{
    public enum SaveFormat
    {
        Pdf,
    }

    public class PdfOptions
    {
        public bool ShowHiddenSlides { get; set; }
        public IProgressCallback ProgressCallback { get; set; }
    }
}
