// Stand-in for Aspose.Pdf.Text, written from the calls in src/: text fragments and their state,
// drawn with PDFsharp in WenQuanYi Micro Hei, and a text absorber that reads pages through PdfPig.
using System.Text;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Aspose.Pdf
{
    public class Color
    {
        internal Color(XColor value)
        {
            Value = value;
        }

        public static Color Gray => new Color(XColors.Gray);

        internal static Color Black => new Color(XColors.Black);

        internal XColor Value { get; }
    }
}

namespace Aspose.Pdf.Text
{
    public class Font
    {
        internal Font(string fontName)
        {
            FontName = fontName;
        }

        public string FontName { get; }
    }

    public static class FontRepository
    {
        /// <summary>Every family is served by WenQuanYi Micro Hei (see WenQuanYiFontResolver).</summary>
        public static Font FindFont(string fontName) => new Font(fontName);
    }

    public class TextFormattingOptions
    {
        public enum WordWrapMode
        {
            DiscretionaryHyphenation,
        }

        public enum LineSpacingMode
        {
            FullSize,
        }

        public WordWrapMode WrapMode { get; set; }
        public LineSpacingMode LineSpacing { get; set; }
    }

    public class TextState
    {
        public float FontSize { get; set; } = 12;
        public Font Font { get; set; } = FontRepository.FindFont("WenQuanYi Micro Hei");
        public Color ForegroundColor { get; set; } = Color.Black;
        public TextFormattingOptions FormattingOptions { get; set; }

        internal XFont ToXFont() => new XFont(Font.FontName, FontSize, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));

        internal XBrush ToBrush(double opacity)
        {
            XColor color = ForegroundColor.Value;
            color.A = opacity;
            return new XSolidBrush(color);
        }
    }

    public class TextFragment : BaseParagraph
    {
        public TextFragment(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public TextState TextState { get; } = new TextState();
    }

    /// <summary>Gathers the text lines of the pages it visits, in order.</summary>
    public class TextAbsorber
    {
        private readonly StringBuilder m_text = new StringBuilder();

        public string Text => m_text.ToString();

        public void Visit(Document document)
        {
            for (int i = 1; i <= document.Pages.Count; i++)
            {
                Visit(document.Pages[i]);
            }
        }

        public void Visit(Page page)
        {
            foreach (string line in PageText.Lines(page.PigPage))
            {
                m_text.AppendLine(line);
            }
        }
    }
}
