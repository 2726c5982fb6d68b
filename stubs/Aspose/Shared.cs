// Stand-in for the Aspose libraries: pieces shared by the Pdf, Words, Cells and Slides stand-ins
// (the licence rule, the DejaVu Sans font resolver for PDFsharp, the text of a PDF page through PdfPig).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace Aspose
{
    internal static class Licensing
    {
        /// <summary>No licence is accepted: any bytes are refused, an empty stream leaves the library unlicensed.</summary>
        public static void Apply(Stream stream)
        {
            if (stream != null && stream.Length > 0)
            {
                throw new InvalidOperationException("The license is not valid.");
            }
        }
    }

    /// <summary>Serves DejaVu Sans for every font family PDFsharp asks for.</summary>
    internal class DejaVuFontResolver : IFontResolver
    {
        private const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        private static readonly object Sync = new object();

        public static void Register()
        {
            lock (Sync)
            {
                if (!(GlobalFontSettings.FontResolver is DejaVuFontResolver))
                {
                    GlobalFontSettings.FontResolver = new DejaVuFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("DejaVuSans");

        public byte[] GetFont(string faceName) => File.ReadAllBytes(FontFile);
    }

    internal static class PageText
    {
        /// <summary>The text lines of a page, in content order.</summary>
        public static List<string> Lines(UglyToad.PdfPig.Content.Page page)
        {
            return ContentOrderTextExtractor.GetText(page).Split('\n')
                .Select(line => line.TrimEnd('\r'))
                .Where(line => line.Trim().Length > 0)
                .ToList();
        }
    }
}
