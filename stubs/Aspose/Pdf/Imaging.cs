// Stand-in helper for Aspose.Pdf: any image that System.Drawing decodes, handed to PDFsharp as PNG.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;

namespace Aspose.Pdf
{
    internal static class Imaging
    {
        public static XImage ToXImage(string path)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
            {
                return ToPng(image);
            }
        }

        /// <summary>The image with its alpha multiplied by opacity.</summary>
        public static XImage ToXImage(Stream stream, double opacity)
        {
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream))
            using (Bitmap bitmap = new Bitmap(image.Width, image.Height, PixelFormat.Format32bppArgb))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                using (ImageAttributes attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(new ColorMatrix { Matrix33 = (float)opacity });
                    graphics.DrawImage(image, new System.Drawing.Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
                }
                return ToPng(bitmap);
            }
        }

        private static XImage ToPng(System.Drawing.Image image)
        {
            MemoryStream png = new MemoryStream();
            image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            png.Position = 0;
            return XImage.FromStream(png);
        }
    }
}
