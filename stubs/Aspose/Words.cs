// Stand-in for Aspose.Words, written from the calls in src/: a .docx read with DocumentFormat.OpenXml
// and laid out as text on PDF pages through the Aspose.Pdf stand-in. Binary .doc files are refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public class License
    {
        public void SetLicense(Stream stream) => Licensing.Apply(stream);
    }

    public enum SaveFormat
    {
        Pdf,
    }

    public enum ImportFormatMode
    {
        KeepSourceFormatting,
        KeepDifferentStyles,
    }

    /// <summary>
    /// A .docx read with DocumentFormat.OpenXml into pages of paragraphs. An explicit page break
    /// starts a new page, and a page holds at most LinesPerPage lines, a paragraph taking a line
    /// for each CharactersPerLine characters, so that each page fits on one PDF page.
    /// </summary>
    public class Document
    {
        private const int LinesPerPage = 40;
        private const int CharactersPerLine = 80;
        private readonly List<List<string>> m_pages;

        public Document(string path)
        {
            byte[] bytes = Ooxml.Read(path, "Unsupported file format: only OOXML Word documents (.docx) are read.");
            m_pages = new List<List<string>> { new List<string>() };
            using (WordprocessingDocument word = WordprocessingDocument.Open(new MemoryStream(bytes), false))
            {
                foreach (W.Paragraph paragraph in word.MainDocumentPart.Document.Body.Descendants<W.Paragraph>())
                {
                    if (paragraph.ParagraphProperties?.PageBreakBefore != null)
                    {
                        m_pages.Add(new List<string>());
                    }
                    StringBuilder text = new StringBuilder();
                    bool broken = false;
                    foreach (OpenXmlElement element in paragraph.Descendants())
                    {
                        if (element is W.Text run)
                        {
                            text.Append(run.Text);
                        }
                        else if (element is W.TabChar)
                        {
                            text.Append(' ');
                        }
                        else if (element is W.Break pageBreak && pageBreak.Type?.Value == W.BreakValues.Page)
                        {
                            AddLine(text.ToString());
                            text.Clear();
                            m_pages.Add(new List<string>());
                            broken = true;
                        }
                    }
                    if (text.Length > 0 || !broken)
                    {
                        AddLine(text.ToString());
                    }
                }
            }
            m_pages.RemoveAll(page => page.Count == 0);
            if (m_pages.Count == 0)
            {
                m_pages.Add(new List<string>());
            }
        }

        private Document(IEnumerable<List<string>> pages)
        {
            m_pages = pages.Select(page => page.ToList()).ToList();
        }

        public int PageCount => m_pages.Count;

        public void AppendDocument(Document source, ImportFormatMode mode)
        {
            m_pages.AddRange(new Document(source.m_pages).m_pages);
        }

        /// <summary>count pages from the 0-based index.</summary>
        public Document ExtractPages(int index, int count) => new Document(m_pages.GetRange(index, count));

        /// <summary>Each page's paragraphs as lines of text on a PDF page of its own.</summary>
        public void Save(string path, Saving.PdfSaveOptions options)
        {
            Pdf.Document pdf = new Pdf.Document();
            foreach (List<string> page in m_pages)
            {
                pdf.Pages.AddText(page, 10);
            }
            pdf.Save(path);
        }

        private void AddLine(string line)
        {
            List<string> page = m_pages[m_pages.Count - 1];
            int lines = page.Sum(Lines);
            if (lines > 0 && lines + Lines(line) > LinesPerPage)
            {
                m_pages.Add(page = new List<string>());
            }
            page.Add(line);
        }

        private static int Lines(string paragraph) => Math.Max(1, (paragraph.Length + CharactersPerLine - 1) / CharactersPerLine);
    }
}

namespace Aspose.Words.Saving
{
    public class PageSavingArgs
    {
    }

    public interface IPageSavingCallback
    {
        void PageSaving(PageSavingArgs args);
    }

    public class PdfSaveOptions
    {
        public SaveFormat SaveFormat { get; set; }
        public bool OptimizeOutput { get; set; }
    }
}
