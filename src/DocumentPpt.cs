/*
 * Converts PowerPoint files to PDF with Aspose.Slides. It either merges slides from one or more
 * sources into a single PDF or splits one source into several PDFs by page range. Process sets the
 * license, dispatches by source and output counts, moves the temp outputs to their destinations
 * and marks every item finished. On any exception it stops the timer and marks every item with the
 * error. Progress comes from the base timer and, when merging, also from Aspose's Reporting
 * callback.
 */
using System;
using Aspose.Slides;
using Aspose.Slides.Export;

/*
    * Slide 转换实现
    * */
namespace FXSharpConvert
{
    // 实现 Aspose.Slides.IProgressCallback 接口可实现转 jpg/png 分页进度回调
    class DocumentPpt : DocumentBase, IProgressCallback
    {
        public DocumentPpt(DocumentCommand documentCommand, string strLicense, ResultDelagate resultDelagate)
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
                Aspose.Slides.License license = new Aspose.Slides.License();
                license.SetLicense(m_streamLicense);

                if (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_PPT2PDF)
                {
                    convertPptToPDF();
                }

                //替换目标文件
                ReplaceDesFile();

                //文件转换完成
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH, "");
   
            }
            catch (Exception ex)
            {
                // A failed conversion never reaches the Stop call in the helpers, so the timer is
                // stopped here; an exception thrown during conversion also skips ReplaceDesFile.
                StopProgressTimer();
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_ERROR, ex.Message);
            }
        }

        /// <summary>
        /// Aspose.Slides calls this with a percentage while saving. Convert.ToInt32 rounds half to
        /// even, so 12.5 reports 12. Only the merge path registers this callback, and its calls can
        /// interleave with timer ticks.
        /// </summary>
        public void Reporting(double progressValue)
        {
            UpdateProgress(System.Convert.ToInt32(progressValue));
        }

        #region 私有方法

        private void convertPptToPDF()
        {
            int srcFileCount = m_documentCommand.documentList.Count;  //源文档总的个数
            // Two sources with nFileCount 1 merge; one source with nFileCount 3 and three ranges
            // splits; two sources with three outputs throw, as do an empty document list or output
            // list. A null selectPageNums in the split case throws too, and Process records it.
            int desFileCount = m_desFiles.Count;  //目标文档总的个数

            //splice 或 group2file, 即多个源文档合并成一个目标文档时
            if (srcFileCount >= 1 && desFileCount == 1)
            {
                convertMultiPptToSinglePDF();
            }
            else if (srcFileCount == 1 && desFileCount > 1)
            {
                //分页数与目标文档个数不一致时参数错误
                if (m_documentCommand.documentList[0].selectPageNums.Count != m_desFiles.Count)
                {
                    throw new Exception("Invalid params!");
                }

                convertSinglePptToMultiPDF();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }


        /// <summary>
        /// 多个 Slide 合并成一个 PDF 
        /// </summary>
        private void convertMultiPptToSinglePDF()
        {
            StartProgressTimer();

            // Instantiate  a Presentation  object  that represents a Destination PowerPoint file
            Presentation desPresentation = new Presentation();
            // A new Presentation starts with one slide; removing it leaves only the cloned slides.
            desPresentation.Slides.RemoveAt(0);

            foreach (DocumentListItem item in m_documentCommand.documentList)  //多个源文件
            {
                // Instantiate a Presentation object that represents a Source PowerPoint file
                Presentation srcPresentation = new Presentation(item.strSourceFile);

                if (item.selectPageNums == null || item.selectPageNums.Count == 0)  //不设置 selectPageNums, 全部导出
                {
                    foreach (ISlide slide in srcPresentation.Slides)
                    {
                        desPresentation.Slides.AddClone(slide);
                    }
                    continue;
                }

                foreach(SelectPageNumsItem subItem in item.selectPageNums)  //设置了 selectPageNums, 导出指定页码 ( splice 或 file2file )
                {
                    for (int i = 0; i < subItem.totalPageNum; i++)
                    {
                        // startPageNum is 1-based: start 3 with total 2 clones Slides[2] and
                        // Slides[3], i.e. slides 3 and 4.
                        desPresentation.Slides.AddClone(srcPresentation.Slides[i + subItem.startPageNum - 1]);
                    }
                }
            }

            PdfOptions pdfOption = new PdfOptions();
            // Hidden source slides are still rendered into the PDF.
            pdfOption.ShowHiddenSlides = true;
            pdfOption.ProgressCallback = this;

            // Saves to the temporary path; ReplaceDesFile later moves it to the destination.
            desPresentation.Save(m_desFiles[0], SaveFormat.Pdf, pdfOption);

            StopProgressTimer();
        }

        /// <summary>
        /// 分页导出
        /// </summary>
        private void convertSinglePptToMultiPDF()
        {
            StartProgressTimer();

            DocumentListItem item = m_documentCommand.documentList[0];  //只有一个元素
            Presentation srcPresentation = new Presentation(item.strSourceFile);
            foreach (SelectPageNumsItem subItem in item.selectPageNums)  //源文件 split
            {
                // Instantiate  a Presentation  object  that represents a Destination PowerPoint file
                Presentation desPresentation = new Presentation();
                desPresentation.Slides.RemoveAt(0);

                for (int i = 0; i < subItem.totalPageNum; i++)
                {
                    desPresentation.Slides.AddClone(srcPresentation.Slides[i + subItem.startPageNum - 1]);
                }

                // Range k goes to temp path k; the count check in convertPptToPDF keeps this index
                // in bounds.
                int nIndex = item.selectPageNums.IndexOf(subItem);

                PdfOptions pdfOption = new PdfOptions();
                pdfOption.ShowHiddenSlides = true;

                desPresentation.Save(m_desFiles[nIndex], SaveFormat.Pdf, pdfOption);
            }

            StopProgressTimer();
        }
        #endregion
    }
}
