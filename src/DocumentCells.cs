/*
 * Converts spreadsheets to PDF with Aspose.Cells, treating each worksheet as one page. Process
 * applies the license and sends the excel-to-PDF command either to a merge of several workbooks
 * into one PDF or to a split of one workbook into several PDFs. It then calls ReplaceDesFile and
 * reports the finish state; any exception instead stops the progress timer and reports the error
 * message. Both conversions start the progress timer first and stop it after saving.
 */
using System;



namespace FXSharpConvert
{
    class DocumentCells : DocumentBase
    {
        public DocumentCells(DocumentCommand documentCommand, String strLicense, ResultDelagate resultDelagate)
            : base(documentCommand, strLicense, resultDelagate)
        {
        }

        public override void Process()
        {
            try
            {
                Aspose.Cells.License license = new Aspose.Cells.License();
                // The license is applied before any workbook is opened in this call.
                license.SetLicense(m_streamLicense);

                if (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_EXCEL2PDF)
                {
                    convertExcelToPDF();
                }

                ReplaceDesFile();
                this.UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH, "");
            }
            catch (System.Exception exp)
            {
                StopProgressTimer();
                this.UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_ERROR, exp.Message);
            }
        }

        private void convertExcelToPDF()
        {
            int nSourceFile = m_documentCommand.documentList.Count;
            int nDesFile = m_desFiles.Count;

            // One destination takes the merge path for any number of sources, so one source with
            // one destination also lands here; zero sources or zero destinations fall through to
            // the error branch.
            if (nSourceFile >= 1 && 1 == nDesFile)
            {
                convertMultiExcelToSinglePDF();
            }
            else if (1 == nSourceFile && nDesFile > 1)
            {
                // Each page range must map to its own destination file, for example three ranges
                // for three PDFs.
                if(m_documentCommand.documentList[0].selectPageNums.Count != m_desFiles.Count)
                {
                    // Thrown, so Process reports the error and moves no files.
                    throw new Exception("Invalid params!");
                }

                convertSingleExcelToMultiPDF();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }

        private void convertMultiExcelToSinglePDF()
        {
            StartProgressTimer();

            Aspose.Cells.Workbook resultWorkbook = new Aspose.Cells.Workbook();
            // A new workbook starts with a default sheet; clearing it leaves the output with only
            // the copied sheets.
            resultWorkbook.Worksheets.Clear();

            Aspose.Cells.Workbook tempWorkbook;
            foreach (DocumentListItem item in m_documentCommand.documentList)
            {
                tempWorkbook = new Aspose.Cells.Workbook(item.strSourceFile);

                // With no page ranges the whole workbook is appended; otherwise only the listed
                // worksheets are copied.
                if (null == item.selectPageNums || 0 == item.selectPageNums.Count)
                {
                    resultWorkbook.Combine(tempWorkbook);
                }
                else
                {
                    foreach (SelectPageNumsItem iter in item.selectPageNums)
                    {
                        for (int i = 0; i < iter.totalPageNum; i++)
                        {
                            // startPageNum is 1-based: a range starting at 3 with totalPageNum 2
                            // copies zero-based sheets 2 and 3.
                            Aspose.Cells.Worksheet workSheet = tempWorkbook.Worksheets[i + iter.startPageNum - 1];
                            Aspose.Cells.Worksheet finalWorkSheet = resultWorkbook.Worksheets.Add(workSheet.Name);
                            finalWorkSheet.Copy(workSheet);
                        }
                    }
                }
            }

            Aspose.Cells.PdfSaveOptions options = new Aspose.Cells.PdfSaveOptions();
            // Puts all columns of each sheet on one PDF page.
            options.AllColumnsInOnePagePerSheet = true;
            resultWorkbook.Save(m_desFiles[0], options);

            StopProgressTimer();
        }

        private void convertSingleExcelToMultiPDF()
        {
            StartProgressTimer();

            DocumentListItem item = m_documentCommand.documentList[0];

            Aspose.Cells.Workbook tempWorkbook = new Aspose.Cells.Workbook(item.strSourceFile);
            Aspose.Cells.Workbook resultWorkbook;

            foreach (SelectPageNumsItem iter in item.selectPageNums)
            {
                // A fresh workbook for each range, so each PDF holds only that range's sheets.
                resultWorkbook = new Aspose.Cells.Workbook();
                resultWorkbook.Worksheets.Clear();

                for (int i = 0; i < iter.totalPageNum; i++)
                {
                    Aspose.Cells.Worksheet workSheet = tempWorkbook.Worksheets[i + iter.startPageNum - 1];
                    Aspose.Cells.Worksheet finalWorkSheet = resultWorkbook.Worksheets.Add(workSheet.Name);
                    finalWorkSheet.Copy(workSheet);
                }

                // The range's position in the list picks the destination path with the same index,
                // which the count check in convertExcelToPDF keeps in bounds.
                int nTempIndex = item.selectPageNums.IndexOf(iter);
                Aspose.Cells.PdfSaveOptions options = new Aspose.Cells.PdfSaveOptions();
                options.AllColumnsInOnePagePerSheet = true;
                resultWorkbook.Save(m_desFiles[nTempIndex], options);
            }

            StopProgressTimer();
        }
    }
}
