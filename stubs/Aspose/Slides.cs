// Stand-in for Aspose.Slides, written from the calls in src/: a .pptx read with
// DocumentFormat.OpenXml into slides of text lines, and a plain stand-in for the PDF renderer that
// lays each slide out as text on a landscape PDF page through the Aspose.Pdf stand-in. Binary .ppt
// files are refused.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;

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

    internal class Slide : ISlide
    {
        public List<string> Lines = new List<string>();
        public bool Hidden;
    }

    /// <summary>0-based, as in the library.</summary>
    public class SlideCollection : IEnumerable<ISlide>
    {
        internal readonly List<Slide> List = new List<Slide>();

        public int Count => List.Count;

        public ISlide this[int index] => List[index];

        public void RemoveAt(int index) => List.RemoveAt(index);

        public ISlide AddClone(ISlide source)
        {
            Slide slide = (Slide)source;
            Slide clone = new Slide { Lines = slide.Lines.ToList(), Hidden = slide.Hidden };
            List.Add(clone);
            return clone;
        }

        public IEnumerator<ISlide> GetEnumerator() => List.Cast<ISlide>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Presentation
    {
        /// <summary>A new presentation has one blank slide.</summary>
        public Presentation()
        {
            Slides.List.Add(new Slide());
        }

        public Presentation(string path)
        {
            byte[] bytes = Ooxml.Read(path, "Unsupported file format: only OOXML presentations (.pptx) are read.");
            using (PresentationDocument presentation = PresentationDocument.Open(new MemoryStream(bytes), false))
            {
                PresentationPart part = presentation.PresentationPart;
                foreach (P.SlideId id in part.Presentation.SlideIdList.Elements<P.SlideId>())
                {
                    P.Slide slide = ((SlidePart)part.GetPartById(id.RelationshipId)).Slide;
                    Slides.List.Add(new Slide
                    {
                        Hidden = slide.Show != null && !slide.Show.Value,
                        Lines = slide.Descendants<A.Paragraph>().Select(p => string.Concat(p.Descendants<A.Text>().Select(t => t.Text))).Where(line => line.Length > 0).ToList(),
                    });
                }
            }
        }

        public SlideCollection Slides { get; } = new SlideCollection();

        /// <summary>
        /// A landscape page a slide with its text lines, hidden slides only with ShowHiddenSlides,
        /// reporting progress from 0 to 100 as slides are written.
        /// </summary>
        public void Save(string path, Export.SaveFormat format, Export.PdfOptions options)
        {
            List<Slide> slides = Slides.List.Where(slide => options.ShowHiddenSlides || !slide.Hidden).ToList();
            options.ProgressCallback?.Reporting(0);
            Pdf.Document pdf = new Pdf.Document();
            for (int i = 0; i < slides.Count; i++)
            {
                pdf.Pages.AddText(slides[i].Lines, 14).SetSize(842, 595);
                options.ProgressCallback?.Reporting((i + 1) * 100.0 / slides.Count);
            }
            pdf.Save(path);
        }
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
