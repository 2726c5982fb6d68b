/*
 * Fills in the file size, page count and encryption flag for each listed file, without converting
 * anything. Process goes through the items one by one, detects each type with GetFileType, and
 * asks the matching Aspose library for the count. Each item gets its own finish or error state, so
 * one bad file does not stop the rest. Each library's license is created and applied at most once
 * per instance, on first use.
 */
using System;
using System.IO;

namespace FXSharpConvert
{
    class DocumentLoad : DocumentBase
    {
        /// <summary>
        /// Null until the first file of that type is loaded; the set*License methods treat null as
        /// not yet applied.
        /// </summary>
        private Aspose.Pdf.License m_pdfLicese = null;
        private Aspose.Words.License m_wordLicense = null;
        private Aspose.Cells.License m_cellsLicense = null;
        private Aspose.Slides.License m_slidersLicense = null;

        public DocumentLoad(DocumentCommand documentCommand, String strLicense, ResultDelagate resultDelagate)
            : base(documentCommand, strLicense, resultDelagate)
        {
           
        }

        public override void Process()
        {

            FileInfo fileInfo;
            FILETYPE fileType;

            foreach (DocumentListItem item in m_documentCommand.documentList)
            {

                try
                {

                    fileInfo = new FileInfo(item.strSourceFile);
                    // Read before the type check, so a missing or unreadable file fails here and
                    // is reported as a load error.
                    item.nFileSize = fileInfo.Length;

                    fileType = GetFileType(item.strSourceFile);

                    if (fileType == FILETYPE.FILETYPE_PDF)
                    {
                        loadPdf(item);
                    }
                    else if (fileType == FILETYPE.FILETYPE_WORD)
                    {
                        loadWord(item);
                    }
                    else if (fileType == FILETYPE.FILETYPE_EXCEL)
                    {
                        loadExcel(item);
                    }
                    else if (fileType == FILETYPE.FILETYPE_PPT)
                    {
                        loadPpt(item);
                    }
                    else
                    {
                        // Types without a page-counting loader, such as images, count as one page.
                        item.nPageNum = 1;
                    }

                    this.UpdateDocumentState(item, DOCUMENTSTATE.DOCUMENTSTATE_LOAD_FINISH, "");
                }
                catch (System.Exception exp)
                {
                    // Reported for this item alone with the exception message, and the loop moves
                    // on to the next file.
                    this.UpdateDocumentState(item, DOCUMENTSTATE.DOCUMENTSTATE_LOAD_ERROR, exp.Message);
                    continue;
                }
            }

            return;
        }

        private void loadPdf(DocumentListItem documentListItem)
        {
            setPdfLicense();

            Aspose.Pdf.Facades.PdfFileInfo PDFFileInfo = new Aspose.Pdf.Facades.PdfFileInfo(documentListItem.strSourceFile);
            // Encrypted files are only flagged; the document is not opened, so nPageNum keeps
            // whatever value it had.
            if (PDFFileInfo.IsEncrypted == true)
            {
                documentListItem.bIsEncrypted = true;
                return;
            }

            Aspose.Pdf.Document pdfFile = new Aspose.Pdf.Document(documentListItem.strSourceFile);
            documentListItem.nPageNum = pdfFile.Pages.Count;
        }

        private void loadWord(DocumentListItem documentListItem)
        {
            setWordLicense();

            Aspose.Words.Document wordFile = new Aspose.Words.Document(documentListItem.strSourceFile);
            // The page count comes from Aspose.Words laying out the document.
            documentListItem.nPageNum = wordFile.PageCount;
        }

        private void loadExcel(DocumentListItem documentListItem)
        {
            setCellsLicense();

            Aspose.Cells.Workbook workbook = new Aspose.Cells.Workbook(documentListItem.strSourceFile);
            // A workbook's page count is its number of worksheets, matching how DocumentCells
            // selects worksheets by page number.
            documentListItem.nPageNum = workbook.Worksheets.Count;
        }

        private void loadPpt(DocumentListItem documentListItem)
        {
            setSlidersLicense();

            Aspose.Slides.Presentation presentation = new Aspose.Slides.Presentation(documentListItem.strSourceFile);
            // Each slide counts as one page.
            documentListItem.nPageNum = presentation.Slides.Count;
        }

        private void setPdfLicense()
        {
            // Later PDF files reuse the license this instance has already applied.
            if (null != m_pdfLicese)
            {
                return;
            }

            m_pdfLicese = new Aspose.Pdf.License();
            m_pdfLicese.SetLicense(m_streamLicense);
        }

        private void setWordLicense()
        {
            if (null != m_wordLicense)
            {
                return;
            }

            m_wordLicense = new Aspose.Words.License();
            m_wordLicense.SetLicense(m_streamLicense);
        }

        private void setCellsLicense()
        {
            if (null != m_cellsLicense)
            {
                return;
            }

            m_cellsLicense = new Aspose.Cells.License();
            m_cellsLicense.SetLicense(m_streamLicense);
        }

        private void setSlidersLicense()
        {
            if (null != m_slidersLicense)
            {
                return;
            }

            m_slidersLicense = new Aspose.Slides.License();
            m_slidersLicense.SetLicense(m_streamLicense);
        }
    }
}
