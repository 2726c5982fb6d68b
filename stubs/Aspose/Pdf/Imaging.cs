// Stand-in helper for Aspose.Pdf: any image that System.Drawing decodes, handed to PDFsharp as PNG.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using PdfSharp.Drawing;

namespace Aspose.Pdf
{
    /// <summary>
    /// Converts images to PDFsharp XImages by re-encoding them as PNG through System.Drawing. The
    /// stream overload first redraws the image into a 32-bit ARGB bitmap, then multiplies every
    /// fourth byte (the alpha) by opacity.
    /// </summary>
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
                {
                    graphics.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                byte[] pixels = new byte[data.Stride * bitmap.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                for (int alpha = 3; alpha < pixels.Length; alpha += 4)
                {
                    pixels[alpha] = (byte)(pixels[alpha] * opacity);
                }
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
                bitmap.UnlockBits(data);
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
