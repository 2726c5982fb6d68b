// Stand-in for Aspose.Pdf.WatermarkArtifact, written from the calls in src/: a text or an image
// drawn with PDFsharp when the document is saved, rotated and with its opacity.
using System.IO;
using PdfSharp.Drawing;

namespace Aspose.Pdf
{
    public class WatermarkArtifact
    {
        private string m_text;
        private Text.TextState m_textState;
        private byte[] m_image;

        public double Rotation { get; set; }
        public double Opacity { get; set; } = 1;
        public bool IsBackground { get; set; }
        public HorizontalAlignment ArtifactHorizontalAlignment { get; set; }
        public VerticalAlignment ArtifactVerticalAlignment { get; set; }
        public double LeftMargin { get; set; }
        public double TopMargin { get; set; }

        public void SetTextAndState(string text, Text.TextState textState)
        {
            m_text = text;
            m_textState = textState;
            m_image = null;
        }

        /// <summary>Reads the image from the stream's position to its end, and leaves the position where it was.</summary>
        public void SetImage(Stream stream)
        {
            long start = stream.Position;
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            stream.Position = start;
            m_image = copy.ToArray();
            m_text = null;
        }

        internal WatermarkArtifact Copy() => (WatermarkArtifact)MemberwiseClone();

        /// <summary>
        /// Centred on the page when both alignments are Center, else placed from the page's
        /// top-left by LeftMargin and TopMargin; turned by Rotation degrees about its centre.
        /// </summary>
        internal void Draw(XGraphics graphics, double pageWidth, double pageHeight)
        {
            XFont font = m_text != null ? m_textState.ToXFont() : null;
            XImage image = m_image != null ? Imaging.ToXImage(new MemoryStream(m_image), Opacity) : null;
            XSize size = font != null ? graphics.MeasureString(m_text, font) : new XSize(image.PixelWidth, image.PixelHeight);
            bool centred = ArtifactHorizontalAlignment == HorizontalAlignment.Center && ArtifactVerticalAlignment == VerticalAlignment.Center;
            double x = centred ? (pageWidth - size.Width) / 2 : LeftMargin;
            double y = centred ? (pageHeight - size.Height) / 2 : TopMargin;

            XGraphicsState state = graphics.Save();
            graphics.RotateAtTransform(-Rotation, new XPoint(x + size.Width / 2, y + size.Height / 2));
            if (font != null)
            {
                graphics.DrawString(m_text, font, m_textState.ToBrush(Opacity), x, y, XStringFormats.TopLeft);
            }
            else
            {
                graphics.DrawImage(image, x, y, size.Width, size.Height);
            }
            graphics.Restore(state);
        }
    }
}
