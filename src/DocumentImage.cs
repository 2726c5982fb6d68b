/*
 * Builds one PDF from a list of images with Aspose.Pdf, one page per image in list order, saved to
 * the first destination path. Each image is read with System.Drawing for its size, scaled down to
 * fit the page when it is larger, and placed at the top-left by setting page margins. Process
 * applies the license and runs the conversion for the image-to-PDF command. It then calls
 * ReplaceDesFile and reports success, or stops the timer and reports the exception message.
 */
using System;

using System.IO;
using System.Drawing;


namespace FXSharpConvert
{
    class DocumentImage : DocumentBase
    {
        public DocumentImage(DocumentCommand documentCommand, String strLicense, ResultDelagate resultDelagate)
            : base(documentCommand, strLicense, resultDelagate)
        {
        }

        public override void Process()
        {
            try
            {
                Aspose.Pdf.License license = new Aspose.Pdf.License();
                license.SetLicense(m_streamLicense);

                if (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_IMAGE2PDF)
                {
                    convertImageToPDF();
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

        private void convertImageToPDF()
        {
            StartProgressTimer();
            Aspose.Pdf.Document document = new Aspose.Pdf.Document();

            foreach (DocumentListItem item in m_documentCommand.documentList)
            {
                insertImage(document, item.strSourceFile);
            }

            document.Save(m_desFiles[0]);

            StopProgressTimer();
        }

        private void insertImage(Aspose.Pdf.Document document, string strImagePath)
        {
            Aspose.Pdf.Page page = document.Pages.Add();
            Aspose.Pdf.Image img = new Aspose.Pdf.Image();
            img.File = strImagePath;

            string strImageExt = Path.GetExtension(strImagePath);
            if ((0 != string.Compare(strImageExt, ".gif", false)) || (0 != string.Compare(strImageExt, ".tif", false)))
            {
                // 获取图片长宽
                Image image = Image.FromFile(strImagePath);
                int nImageHeight = image.Height;
                int nImageWidth = image.Width;
                // Disposed right after the size is read, so the file is not held open while Aspose
                // loads it.
                image.Dispose();

                // 比较长宽，超出页面部分等比压缩
                Aspose.Pdf.PageInfo pageinfo = page.PageInfo;
                if (nImageHeight > pageinfo.Height || nImageWidth > pageinfo.Width)
                {
                    // Scaling by the larger overshoot makes both sides fit: a 1200×600 image on a
                    // 600×800 page gives ratios 2.0 and 0.75, so it becomes 600×300.
                    double horizontalRatio = nImageWidth / pageinfo.Width;
                    double verticalRatio = nImageHeight / pageinfo.Height;
                    double ratio = (horizontalRatio > verticalRatio) ? horizontalRatio : verticalRatio;

                    nImageHeight = (int)(nImageHeight / ratio);
                    nImageWidth = (int)(nImageWidth / ratio);
                }

                // 设置边距
                page.PageInfo.Margin.Top = 0;
                page.PageInfo.Margin.Left = 0;
                // The bottom and right margins take up the space the image does not, so in that
                // example the bottom margin is 500 and the right margin is 0.
                page.PageInfo.Margin.Bottom = pageinfo.Height - nImageHeight;
                page.PageInfo.Margin.Right = pageinfo.Width - nImageWidth;
            }
            page.Paragraphs.Add(img);
        }
    }
}
