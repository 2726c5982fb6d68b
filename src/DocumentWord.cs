/*
 * Converts Word documents to PDF with Aspose.Words. It either merges one or more sources, whole or
 * by page range, into one PDF, or splits one source into several PDFs by page range. Process sets
 * the license, converts into temp paths, moves them to their destinations and marks every item
 * finished; any exception stops the timer and marks every item with its message. Progress reaches
 * the caller only through the base class timer.
 */
using System;
using Aspose.Words;
using Aspose.Words.Saving;

/*
    * Word 转换实现
    * */

namespace FXSharpConvert
{
    // 实现 Aspose.Words.Saving.IPageSavingCallback 接口可实现转 jpg/png 分页进度回调
    class DocumentWord : DocumentBase, IPageSavingCallback
    {
        public DocumentWord(DocumentCommand documentCommand, string strLicense, ResultDelagate resultDelagate)
            : base(documentCommand, strLicense, resultDelagate)
        {

        }

        /// <summary>
        /// 设置 Aspose license 文件, 执行转换 
        /// </summary>
        public override void Process()
        {
            try
            {
                //设置 License: 
                Aspose.Words.License license = new Aspose.Words.License();
                license.SetLicense(m_streamLicense);

                // Other commands convert nothing, yet ReplaceDesFile still runs and the Move
                // throws because no temporary file exists.
                if (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_WORD2PDF)//word转PDF
                {
                    convertWordToPDF();
                }

                //替换目标文件
                ReplaceDesFile();

                //文件转换完成
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH, "");

            }
            catch (Exception ex)
            {
                // The helpers stop the timer only when they succeed, so after a throw it keeps
                // ticking until this call.
                StopProgressTimer();
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_ERROR, ex.Message);
            }
        }

        #region 私有方法

        private void convertWordToPDF()
        {
            int srcFileCount = m_documentCommand.documentList.Count;  //源文档总的个数
            // N sources into one output merge; one source into several outputs splits; anything
            // else, including an empty list, throws. A null selectPageNums in the split case
            // throws a NullReferenceException, which Process also records.
            int desFileCount = m_desFiles.Count;  //目标文档总的个数

            //splice 或 group2file, 即多个源文档合并成一个目标文档时
            if (srcFileCount >= 1 && desFileCount == 1)
            {
                convertMultiWordToSinglePDF();
            }
            else if (srcFileCount == 1 && desFileCount > 1)
            {
                //分页数与目标文档个数不一致时参数错误
                if (m_documentCommand.documentList[0].selectPageNums.Count != m_desFiles.Count)
                {
                    // Thrown, so Process reports the error and moves no files.
                    throw new Exception("Invalid params!");
                }

                convertSingleWordToMultiPDF();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }


        /// <summary>
        /// 多个 Word 合并成一个 PDF 
        /// </summary>
        private void convertMultiWordToSinglePDF()
        {
            StartProgressTimer();

            // The first item always sets this, either to the whole document or to its first range,
            // and the branch rules guarantee at least one item, so the Save below always has a
            // document.
            Aspose.Words.Document desDoc = null;
            foreach (DocumentListItem item in m_documentCommand.documentList)  //多个源文件
            {
                Aspose.Words.Document srcDoc = new Aspose.Words.Document(item.strSourceFile);
                if (item.selectPageNums == null || item.selectPageNums.Count == 0) //不设置 selectPageNums, 全部导出
                {
                    // The first whole source becomes the result itself; later whole sources are
                    // appended keeping their own formatting.
                    if (desDoc == null)
                        desDoc = srcDoc;
                    else
                        desDoc.AppendDocument(srcDoc, ImportFormatMode.KeepSourceFormatting);
                }
                else
                {
                    foreach (SelectPageNumsItem subItem in item.selectPageNums) //设置了 selectPageNums, 导出指定页码 ( splice 或 file2file )
                    {
                        // ExtractPages takes a 0-based start and a count: start 5 with total 3
                        // gives pages 5 to 7. Appended ranges use KeepDifferentStyles, unlike
                        // whole sources.
                        if (desDoc == null)
                            desDoc = srcDoc.ExtractPages(subItem.startPageNum - 1, subItem.totalPageNum);
                        else
                            desDoc.AppendDocument(srcDoc.ExtractPages(subItem.startPageNum - 1, subItem.totalPageNum), ImportFormatMode.KeepDifferentStyles);
                    }
                }
            }

            PdfSaveOptions saveOption = new PdfSaveOptions();

            saveOption.SaveFormat = SaveFormat.Pdf;
            saveOption.OptimizeOutput = true;

            // Written to the temporary path; ReplaceDesFile moves it to the destination.
            desDoc.Save(m_desFiles[0], saveOption);

            StopProgressTimer();
        }

        /// <summary>
        /// 分页导出
        /// </summary>
        private void convertSingleWordToMultiPDF()
        {
            StartProgressTimer();

            DocumentListItem item = m_documentCommand.documentList[0];  //只有一个元素

            Aspose.Words.Document srcDoc = new Aspose.Words.Document(item.strSourceFile);
            foreach (SelectPageNumsItem subItem in item.selectPageNums)  //源文件 split
            {
                // Each range becomes its own document, saved to the temp path at the range's
                // position in the list.
                Aspose.Words.Document desDoc = srcDoc.ExtractPages(subItem.startPageNum - 1, subItem.totalPageNum);

                PdfSaveOptions saveOption = new PdfSaveOptions();
                saveOption.SaveFormat = SaveFormat.Pdf;
                saveOption.OptimizeOutput = true;

                int nIndex = item.selectPageNums.IndexOf(subItem);
                desDoc.Save(m_desFiles[nIndex], saveOption);
            }

            StopProgressTimer();
        }
        #endregion


        #region 实现 Aspose.Words.Saving.IPageSavingCallback 接口
        public void PageSaving(PageSavingArgs args)
        {
        }
        #endregion

    }
}
