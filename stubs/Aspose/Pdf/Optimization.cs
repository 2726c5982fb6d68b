// Stand-in for Aspose.Pdf.Optimization, written from the calls in src/.
using System;

namespace Aspose.Pdf.Optimization
{
    public class ImageCompressionOptions
    {
        public bool CompressImages { get; set; }
        public int ImageQuality { get; set; }
        public int MaxResolution { get; set; }
    }

    public class OptimizationOptions
    {
        public ImageCompressionOptions ImageCompressionOptions { get; } = new ImageCompressionOptions();
        public bool RemoveUnusedObjects { get; set; }
        public bool RemoveUnusedStreams { get; set; }
        public bool LinkDuplcateStreams { get; set; }
        public bool UnembedFonts { get; set; }

        internal void Apply(Document document) => throw new NotImplementedException();
    }
}
