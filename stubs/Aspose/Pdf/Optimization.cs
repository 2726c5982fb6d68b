// Stand-in for Aspose.Pdf.Optimization, written from the calls in src/: images re-encoded as JPEG
// with System.Drawing and put back into the PDF with PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

namespace Aspose.Pdf.Optimization
{
    public class ImageCompressionOptions
    {
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
        public int MaxResolution { get; set; }
    }

    /// <summary>
    /// PDFsharp writes only the objects a saved file still reaches, so unused objects and streams
    /// go whatever the flags say; fonts stay embedded.
    /// </summary>
    public class OptimizationOptions
    {
        public ImageCompressionOptions ImageCompressionOptions { get; } = new ImageCompressionOptions();
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        /// <summary>
        /// This flag is ignored here. In Aspose it makes identical streams share a single object.
        /// </summary>
        public bool LinkDuplcateStreams { get; set; }
        public bool UnembedFonts { get; set; }

        /// <summary>
        /// Each 8-bit RGB or grey image (JPEG or Flate) is scaled down to MaxResolution over its
        /// page and re-encoded as JPEG at ImageQuality, where that makes it smaller.
        /// </summary>
        internal void Apply(Document document)
        {
            if (!ImageCompressionOptions.CompressImages)
            {
                return;
            }
            HashSet<PdfDictionary> done = new HashSet<PdfDictionary>();
            foreach (PdfPage page in document.PdfDoc.Pages)
            {
                PdfDictionary xObjects = page.Resources.Elements.GetDictionary("/XObject");
                if (xObjects == null)
                {
                    continue;
                }
                double maxWidth = page.Width.Point / 72 * ImageCompressionOptions.MaxResolution;
                double maxHeight = page.Height.Point / 72 * ImageCompressionOptions.MaxResolution;
                foreach (PdfItem item in xObjects.Elements.Values.ToList())
                {
                    PdfDictionary image = (item as PdfReference)?.Value as PdfDictionary;
                    if (image != null && image.Elements.GetName("/Subtype") == "/Image" && done.Add(image))
                    {
                        Compress(image, maxWidth, maxHeight);
                    }
                }
            }
        }

        private void Compress(PdfDictionary image, double maxWidth, double maxHeight)
        {
            using (Bitmap bitmap = Decode(image))
            {
                if (bitmap == null)
                {
                    return;
                }
                double scale = Math.Min(1, Math.Min(maxWidth / bitmap.Width, maxHeight / bitmap.Height));
                int width = Math.Max(1, (int)(bitmap.Width * scale));
                int height = Math.Max(1, (int)(bitmap.Height * scale));
                using (Bitmap scaled = new Bitmap(bitmap, width, height))
                {
                    ImageCodecInfo jpeg = ImageCodecInfo.GetImageEncoders().First(codec => codec.FormatID == System.Drawing.Imaging.ImageFormat.Jpeg.Guid);
                    EncoderParameters parameters = new EncoderParameters(1);
                    parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)ImageCompressionOptions.ImageQuality);
                    MemoryStream stream = new MemoryStream();
                    scaled.Save(stream, jpeg, parameters);
                    if (stream.Length >= image.Stream.Value.Length)
                    {
                        return;
                    }
                    image.Stream.Value = stream.ToArray();
                    image.Elements.SetName("/Filter", "/DCTDecode");
                    image.Elements.Remove("/DecodeParms");
                    image.Elements.SetName("/ColorSpace", "/DeviceRGB");
                    image.Elements.SetInteger("/BitsPerComponent", 8);
                    image.Elements.SetInteger("/Width", width);
                    image.Elements.SetInteger("/Height", height);
                }
            }
        }

        /// <summary>The name under key, "" where there is none, null where it is no name (an array).</summary>
        private static string Name(PdfDictionary dictionary, string key)
        {
            PdfItem item = dictionary.Elements[key];
            item = (item as PdfReference)?.Value ?? item;
            return item == null ? "" : (item as PdfName)?.Value;
        }

        /// <summary>The image as a bitmap, or null for a kind this stand-in leaves alone.</summary>
        private static Bitmap Decode(PdfDictionary image)
        {
            string filter = Name(image, "/Filter");
            if (filter == "/DCTDecode")
            {
                return new Bitmap(new MemoryStream(image.Stream.Value));
            }
            string colorSpace = Name(image, "/ColorSpace");
            int components = colorSpace == "/DeviceRGB" ? 3 : colorSpace == "/DeviceGray" ? 1 : 0;
            if ((filter != "/FlateDecode" && filter != "") || image.Elements.ContainsKey("/DecodeParms")
                || components == 0 || image.Elements.GetInteger("/BitsPerComponent") != 8)
            {
                return null;
            }
            int width = image.Elements.GetInteger("/Width");
            int height = image.Elements.GetInteger("/Height");
            byte[] samples = filter == "" ? image.Stream.Value : image.Stream.UnfilteredValue;
            if (samples.Length < width * height * components)
            {
                return null;
            }
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sample = (y * width + x) * components;
                    row[x * 3 + 2] = samples[sample];
                    row[x * 3 + 1] = samples[sample + components / 2];
                    row[x * 3] = samples[sample + components - 1];
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }
    }
}
