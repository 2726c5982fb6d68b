// Stand-in for the Aspose libraries: pieces shared by the Pdf, Words, Cells and Slides stand-ins
// (the licence rule, the WenQuanYi Micro Hei font resolver for PDFsharp, the text of a PDF page through PdfPig).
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

    /// <summary>
    /// Serves WenQuanYi Micro Hei, which holds Latin, Greek, Cyrillic and CJK, for every font family
    /// PDFsharp asks for.
    /// </summary>
    internal class WenQuanYiFontResolver : IFontResolver
    {
        private const string FontFile = "/usr/share/fonts/truetype/wqy/wqy-microhei.ttc";
        private static readonly object Sync = new object();

        public static void Register()
        {
            lock (Sync)
            {
                if (!(GlobalFontSettings.FontResolver is WenQuanYiFontResolver))
                {
                    GlobalFontSettings.FontResolver = new WenQuanYiFontResolver();
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo("WenQuanYiMicroHei");

        /// <summary>
        /// The collection's first face as a TrueType font, which PDFsharp reads where it reads no
        /// collection: that face's table directory is copied over the collection's header; its table
        /// offsets already count from the start of the file.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            byte[] font = File.ReadAllBytes(FontFile);
            int offset = (font[12] << 24) | (font[13] << 16) | (font[14] << 8) | font[15];
            int tableCount = (font[offset + 4] << 8) | font[offset + 5];
            Array.Copy(font, offset, font, 0, 12 + 16 * tableCount);
            return font;
        }
    }

    internal static class Ooxml
    {
        /// <summary>The file's bytes, refused with the message unless it is a zip package (not a binary .doc or .ppt).</summary>
        public static byte[] Read(string path, string refusal)
        {
            byte[] bytes = File.ReadAllBytes(path);
            if (bytes.Length < 4 || bytes[0] != 'P' || bytes[1] != 'K')
            {
                throw new InvalidDataException(refusal);
            }
            return bytes;
        }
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
