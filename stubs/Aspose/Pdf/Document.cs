// Stand-in for Aspose.Pdf: the document model, written from the calls in src/. It hands the work on
// to PDFsharp (pages, copying, drawing text and images) and PdfPig (reading a page's text).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public enum SaveFormat
    {
        /// <summary>
        /// Pdf is the only member here. Aspose's SaveFormat also names other output formats, such
        /// as Doc, Html and Xml.
        /// </summary>
        Pdf,
    }

    public enum HorizontalAlignment
    {
        /// <summary>
        /// Only Left and Center exist here. Aspose also has Right and the justified alignments.
        /// </summary>
        Left,
        Center,
    }

    public enum VerticalAlignment
    {
        /// <summary>
        /// Only Top and Center exist here. Aspose also has Bottom.
        /// </summary>
        Top,
        Center,
    }

    /// <summary>
    /// A PDF held by PDFsharp in Modify mode. Its saved form is kept until it changes; pages are
    /// copied out of an Import-mode reading of that saved form, as PDFsharp asks.
    /// </summary>
    public class Document
    {
        private byte[] m_bytes;
        private PdfDocument m_import;
        private UglyToad.PdfPig.PdfDocument m_pig;

        public Document()
        {
            WenQuanYiFontResolver.Register();
            PdfDoc = new PdfDocument();
            Pages = new PageCollection(this);
        }

        public Document(string path) : this(File.ReadAllBytes(path))
        {
        }

        internal Document(byte[] bytes) : this()
        {
            m_bytes = bytes;
            Open();
        }

        public PageCollection Pages { get; }

        internal PdfDocument PdfDoc { get; private set; }

        internal PdfDocument ImportDoc => m_import ?? (m_import = PdfReader.Open(new MemoryStream(Bytes()), PdfDocumentOpenMode.Import));

        internal UglyToad.PdfPig.PdfDocument PigDoc => m_pig ?? (m_pig = UglyToad.PdfPig.PdfDocument.Open(Bytes()));

        public void Save(string path) => File.WriteAllBytes(path, Bytes());

        public void Save(string path, SaveOptions options) => options.Write(this, path);

        /// <summary>
        /// The format argument is ignored and the PDF bytes are always written. Aspose converts the
        /// document to the requested format.
        /// </summary>
        public void Save(Stream stream, SaveFormat format)
        {
            byte[] bytes = Bytes();
            stream.Write(bytes, 0, bytes.Length);
        }

        public void OptimizeResources(Optimization.OptimizationOptions options)
        {
            options.Apply(this);
            Changed();
        }

        internal void Changed()
        {
            m_bytes = null;
            m_import = null;
            m_pig?.Dispose();
            m_pig = null;
        }

        /// <summary>
        /// The document as a PDF file. PDFsharp saves a document only once, so the saved form is
        /// read back in Modify mode and the pages are bound to it for later changes and saves.
        /// </summary>
        internal byte[] Bytes()
        {
            if (m_bytes == null)
            {
                foreach (Page page in Pages.List.ToList())
                {
                    page.Render();
                }
                MemoryStream stream = new MemoryStream();
                PdfDoc.Save(stream, false);
                m_bytes = stream.ToArray();
                Open();
            }
            return m_bytes;
        }

        private void Open()
        {
            PdfDoc = PdfReader.Open(new MemoryStream(m_bytes), PdfDocumentOpenMode.Modify);
            Pages.Bind(PdfDoc);
        }
    }

    /// <summary>1-based, as in the library.</summary>
    public class PageCollection
    {
        private readonly Document m_owner;
        internal readonly List<Page> List = new List<Page>();

        internal PageCollection(Document owner)
        {
            m_owner = owner;
        }

        public int Count => List.Count;

        public Page this[int index] => List[index - 1];

        /// <summary>Appends a new A4 page.</summary>
        public Page Add()
        {
            Page page = Append(List.Count, m_owner.PdfDoc.AddPage());
            page.SetSize(595, 842);
            return page;
        }

        public void Add(Page page)
        {
            PdfPage source = page.Owner.ImportDoc.Pages[page.Owner.Pages.List.IndexOf(page)];
            Append(List.Count, m_owner.PdfDoc.AddPage(source));
        }

        public void Add(PageCollection pages)
        {
            foreach (Page page in pages.List.ToList())
            {
                Add(page);
            }
        }

        /// <summary>A new A4 page holding the lines as text fragments of the given size.</summary>
        internal Page AddText(IEnumerable<string> lines, float fontSize)
        {
            Page page = Add();
            foreach (string line in lines)
            {
                Text.TextFragment fragment = new Text.TextFragment(line);
                fragment.TextState.FontSize = fontSize;
                page.Paragraphs.Add(fragment);
            }
            return page;
        }

        /// <summary>A new page after the given one, for text that runs past its bottom.</summary>
        internal Page InsertAfter(Page page)
        {
            int index = List.IndexOf(page) + 1;
            Page next = Append(index, m_owner.PdfDoc.InsertPage(index));
            next.SetSize(page.PageInfo.Width, page.PageInfo.Height);
            next.PageInfo.Margin = page.PageInfo.Margin;
            return next;
        }

        internal void Bind(PdfDocument pdfDoc)
        {
            for (int i = 0; i < pdfDoc.PageCount; i++)
            {
                if (i < List.Count)
                {
                    List[i].PdfPage = pdfDoc.Pages[i];
                }
                else
                {
                    List.Add(new Page(m_owner, pdfDoc.Pages[i]));
                }
            }
        }

        private Page Append(int index, PdfPage pdfPage)
        {
            m_owner.Changed();
            Page page = new Page(m_owner, pdfPage);
            List.Insert(index, page);
            return page;
        }
    }

    public class Rectangle
    {
        internal Rectangle(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }
        public double Height { get; }
    }

    public class MarginInfo
    {
        public double Top { get; set; } = 36;
        public double Left { get; set; } = 36;
        public double Bottom { get; set; } = 36;
        public double Right { get; set; } = 36;
    }

    public class PageInfo
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public MarginInfo Margin { get; set; } = new MarginInfo();
    }

    public abstract class BaseParagraph
    {
    }

    public class Image : BaseParagraph
    {
        public string File { get; set; }
    }

    public class Paragraphs
    {
        private readonly Page m_page;
        internal readonly List<BaseParagraph> List = new List<BaseParagraph>();

        internal Paragraphs(Page page)
        {
            m_page = page;
        }

        public void Add(BaseParagraph paragraph)
        {
            List.Add(paragraph);
            m_page.Owner.Changed();
        }
    }

    public class ArtifactCollection
    {
        private readonly Page m_page;
        internal readonly List<WatermarkArtifact> List = new List<WatermarkArtifact>();

        internal ArtifactCollection(Page page)
        {
            m_page = page;
        }

        /// <summary>Keeps a copy: the caller may move the same artifact and add it again.</summary>
        public void Add(WatermarkArtifact artifact)
        {
            List.Add(artifact.Copy());
            m_page.Owner.Changed();
        }
    }

    public class Page
    {
        private bool m_rendered;

        internal Page(Document owner, PdfPage pdfPage)
        {
            Owner = owner;
            PdfPage = pdfPage;
            PageInfo = new PageInfo { Width = pdfPage.Width.Point, Height = pdfPage.Height.Point };
            Paragraphs = new Paragraphs(this);
            Artifacts = new ArtifactCollection(this);
        }

        public PageInfo PageInfo { get; }
        public Paragraphs Paragraphs { get; }
        public ArtifactCollection Artifacts { get; }

        internal Document Owner { get; }
        internal PdfPage PdfPage { get; set; }

        /// <summary>This page as PdfPig reads it from the document's saved form.</summary>
        internal UglyToad.PdfPig.Content.Page PigPage => Owner.PigDoc.GetPage(Owner.Pages.List.IndexOf(this) + 1);

        internal void SetSize(double width, double height)
        {
            PdfPage.Width = XUnit.FromPoint(width);
            PdfPage.Height = XUnit.FromPoint(height);
            PageInfo.Width = width;
            PageInfo.Height = height;
        }

        /// <summary>
        /// The argument is ignored, so a rotated page still gives its unrotated width and height.
        /// In Aspose, passing true swaps them for a page turned by 90 or 270 degrees.
        /// </summary>
        public Rectangle GetPageRect(bool considerRotation) => new Rectangle(PdfPage.Width.Point, PdfPage.Height.Point);

        /// <summary>
        /// Draws the paragraphs and artifacts added since the page was made, once: text lines flow
        /// down from the top margin, wrap at the right margin and go on to new pages past the
        /// bottom; an image fills the area inside the margins, keeping its proportions.
        /// </summary>
        internal void Render()
        {
            if (m_rendered)
            {
                return;
            }
            m_rendered = true;

            MarginInfo margin = PageInfo.Margin;
            double width = PageInfo.Width - margin.Left - margin.Right;
            double bottom = PageInfo.Height - margin.Bottom;
            double y = margin.Top;
            Page target = this;
            XGraphics graphics = Paragraphs.List.Count > 0 ? XGraphics.FromPdfPage(PdfPage) : null;
            foreach (BaseParagraph paragraph in Paragraphs.List)
            {
                if (paragraph is Image image)
                {
                    XImage xImage = Imaging.ToXImage(image.File);
                    double scale = Math.Min(width / xImage.PixelWidth, (bottom - margin.Top) / xImage.PixelHeight);
                    graphics.DrawImage(xImage, margin.Left, margin.Top, xImage.PixelWidth * scale, xImage.PixelHeight * scale);
                    y = bottom;
                    continue;
                }

                Text.TextFragment fragment = (Text.TextFragment)paragraph;
                XFont font = fragment.TextState.ToXFont();
                double lineHeight = font.GetHeight();
                foreach (string line in Wrap(graphics, fragment.Text, font, width))
                {
                    if (y + lineHeight > bottom && y > margin.Top)
                    {
                        graphics.Dispose();
                        target = Owner.Pages.InsertAfter(target);
                        target.m_rendered = true;
                        graphics = XGraphics.FromPdfPage(target.PdfPage);
                        y = margin.Top;
                    }
                    if (line.Length > 0)
                    {
                        graphics.DrawString(line, font, fragment.TextState.ToBrush(1), margin.Left, y, XStringFormats.TopLeft);
                    }
                    y += lineHeight;
                }
            }
            graphics?.Dispose();

            foreach (WatermarkArtifact artifact in Artifacts.List)
            {
                using (XGraphics artifactGraphics = XGraphics.FromPdfPage(PdfPage, artifact.IsBackground ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append))
                {
                    artifact.Draw(artifactGraphics, PdfPage.Width.Point, PdfPage.Height.Point);
                }
            }
        }

        /// <summary>Breaks text into lines no wider than width, a word wider than a line by its characters.</summary>
        private static IEnumerable<string> Wrap(XGraphics graphics, string text, XFont font, double width)
        {
            string line = "";
            foreach (string word in text.Split(' '))
            {
                string candidate = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && graphics.MeasureString(candidate, font).Width > width)
                {
                    yield return line;
                    candidate = word;
                }
                while (candidate.Length > 1 && graphics.MeasureString(candidate, font).Width > width)
                {
                    int length = candidate.Length - 1;
                    while (length > 1 && graphics.MeasureString(candidate.Substring(0, length), font).Width > width)
                    {
                        length--;
                    }
                    yield return candidate.Substring(0, length);
                    candidate = candidate.Substring(length);
                }
                line = candidate;
            }
            yield return line;
        }
    }
}
