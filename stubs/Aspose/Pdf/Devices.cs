// Stand-in for Aspose.Pdf.Devices and Aspose.Pdf.Drawing.ImageFormat, written from the calls in
// src/. A device is a plain stand-in for a renderer: a white bitmap of the page's size at the
// resolution, with the page's words (read by PdfPig) drawn at their positions by System.Drawing.
using System;
using System.Drawing;
using System.IO;

namespace Aspose.Pdf.Drawing
{
    public sealed class ImageFormat
    {
        private ImageFormat(System.Drawing.Imaging.ImageFormat value)
        {
            Value = value;
        }

        public static ImageFormat Bmp => new ImageFormat(System.Drawing.Imaging.ImageFormat.Bmp);
        public static ImageFormat Gif => new ImageFormat(System.Drawing.Imaging.ImageFormat.Gif);
        public static ImageFormat Jpeg => new ImageFormat(System.Drawing.Imaging.ImageFormat.Jpeg);
        public static ImageFormat Png => new ImageFormat(System.Drawing.Imaging.ImageFormat.Png);

        internal System.Drawing.Imaging.ImageFormat Value { get; }
    }
}

namespace Aspose.Pdf.Devices
{
    public class Resolution
    {
        public Resolution(int value)
        {
            X = value;
            Y = value;
        }

        public int X { get; }
        public int Y { get; }
    }

    public abstract class ImageDevice
    {
        private readonly Drawing.ImageFormat m_format;

        protected ImageDevice(Resolution resolution, Drawing.ImageFormat format)
        {
            Resolution = resolution;
            m_format = format;
        }

        public Resolution Resolution { get; }

        public void Process(Page page, Stream output)
        {
            UglyToad.PdfPig.Content.Page pigPage = page.PigPage;
            double scaleX = Resolution.X / 72.0;
            double scaleY = Resolution.Y / 72.0;
            using (Bitmap bitmap = new Bitmap((int)Math.Round(pigPage.Width * scaleX), (int)Math.Round(pigPage.Height * scaleY)))
            {
                bitmap.SetResolution(Resolution.X, Resolution.Y);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    // Only the words are drawn, each in one fixed font at its first letter's size
                    // on a white page. Aspose renders the whole page, including images, vector
                    // graphics and the PDF's own fonts.
                    foreach (UglyToad.PdfPig.Content.Word word in pigPage.GetWords())
                    {
                        UglyToad.PdfPig.Content.Letter first = word.Letters[0];
                        float size = (float)Math.Max(1, first.PointSize * scaleY);
                        using (System.Drawing.Font font = new System.Drawing.Font("WenQuanYi Micro Hei", size, GraphicsUnit.Pixel))
                        {
                            // WenQuanYi Micro Hei rises about 0.94 of its size above the baseline.
                            float top = (float)((pigPage.Height - first.StartBaseLine.Y) * scaleY - size * 0.94);
                            graphics.DrawString(word.Text, font, Brushes.Black, (float)(word.BoundingBox.Left * scaleX), top);
                        }
                    }
                }
                bitmap.Save(output, m_format.Value);
            }
        }
    }

    public class BmpDevice : ImageDevice
    {
        public BmpDevice(Resolution resolution) : base(resolution, Drawing.ImageFormat.Bmp)
        {
        }
    }

    public class GifDevice : ImageDevice
    {
        public GifDevice(Resolution resolution) : base(resolution, Drawing.ImageFormat.Gif)
        {
        }
    }

    public class JpegDevice : ImageDevice
    {
        public JpegDevice(Resolution resolution) : base(resolution, Drawing.ImageFormat.Jpeg)
        {
        }
    }

    public class PngDevice : ImageDevice
    {
        public PngDevice(Resolution resolution) : base(resolution, Drawing.ImageFormat.Png)
        {
        }
    }
}
