/*
 * Runs one PDF job described by a DocumentCommand. Process applies the Aspose license, picks a
 * handler by nCommand, then calls ReplaceDesFile and reports finish; any exception stops the
 * progress timer and reports the exception message as the error. Every handler reads its sources
 * through GetDocument, which opens plain files directly and opens encrypted ones through a
 * decrypted copy kept under the local path by document id. Page ranges in selectPageNums are a
 * 1-based start page plus a count. Outputs go to m_desFiles by index, as one combined file or as
 * one file per range, page or input. Progress comes either from the timer started and stopped
 * around each job or from Aspose save callbacks routed through OnShowProgress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace FXSharpConvert
{
    /// <summary>
    /// Shares m_documentCommand, m_desFiles, the license stream and the progress timer with
    /// DocumentBase; every handler reads the job from the command and writes to the destination
    /// list by index.
    /// </summary>
    class DocumentPDF : DocumentBase
    {
        public DocumentPDF(DocumentCommand documentCommand, string strLicense, ResultDelagate resultDelagate) : base(documentCommand, strLicense, resultDelagate)
        {
        }
        public override void Process()
        {
            try {
                // The license is applied on every call, before any Aspose object is created, from
                // the stream the base class holds.
                Aspose.Pdf.License license = new Aspose.Pdf.License();
                license.SetLicense(m_streamLicense);

                // Each group of cases shares one handler; a command not listed here runs no
                // handler and goes straight on to the finishing steps.
                switch (m_documentCommand.nCommand)
                {
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2PDF:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2DOC:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2DOCX:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2PPTX:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2XLS:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2XLSX:
                        convertPDFToOther();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2TXT:
                        convertPDFToTxt();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2BMP:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2GIF:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2JPEG:
                    case CONVERT_COMMAND.CONVERTTYPE_PDF2PNG:
                        convertPDFToImage();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_TXT2PDF:
                        ConvertTxtToPDF();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDFCOMPRESS:
                        CompressPDF();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDFWATERMARK:
                        SetWaterMark();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDFDECRYPT:
                        DecryptPDF();
                        break;
                    case CONVERT_COMMAND.CONVERTTYPE_PDFENCRYPT:
                        EncryptPDF();
                        break;
                }

                // Runs only after the handler returned without throwing.
                ReplaceDesFile();
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH, "");
            }
            catch(Exception e)
            {
                // The timer is stopped first so it does not keep reporting progress for a failed
                // job; e.Message becomes the error text, for example "Invalid password!" from
                // DecryptPDF.
                StopProgressTimer();
                UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_ERROR, e.Message);
            }
        }

        /// <summary>
        /// Picks the shape of the job from the counts. Any number of inputs with one output merges
        /// them. One input with several outputs splits it by range and needs exactly one range per
        /// output: one PDF with ranges (start 1, total 2) and (start 5, total 3) needs two output
        /// paths. Any other mix, such as two inputs and two outputs, is reported as invalid params.
        /// </summary>
        private void convertPDFToOther()
        {
            int nSrcFileCount = m_documentCommand.documentList.Count;
            int nDesFileCount = m_desFiles.Count;
            if (nSrcFileCount >= 1 && nDesFileCount == 1)
            {
                convertMultiPDFToSingleOther();
            }
            else if(nSrcFileCount == 1 && nDesFileCount > 1)
            {
                if (m_documentCommand.documentList[0].selectPageNums.Count != m_desFiles.Count)
                {
                    throw new Exception("Invalid params!");
                }
                else
                {
                    convertSinglePDFToMultiOther();
                }
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }
        private void convertMultiPDFToSingleOther()
        {
            // Starts empty and takes pages from every input in list order, so output page order
            // follows documentList and then selectPageNums.
            Aspose.Pdf.Document document = new Aspose.Pdf.Document();
            foreach (DocumentListItem documentListItem in m_documentCommand.documentList)
            {
                Aspose.Pdf.Document tempDoc = GetDocument(documentListItem);
                // An empty range list takes every page of that input.
                if (documentListItem.selectPageNums.Count == 0)
                {
                    document.Pages.Add(tempDoc.Pages);
                }
                else
                {
                    foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
                    {
                        // startPageNum is a 1-based page number and totalPageNum a count: start 3
                        // with total 2 copies pages 3 and 4.
                        for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                        {
                            document.Pages.Add(tempDoc.Pages[nPageNum + pageNumsItem.startPageNum]);
                        }
                    }
                }
            }
            // With needProgress true, getSaveOptions starts the timer for PDF and Excel output and
            // hooks the save callback for Word and PowerPoint, so the timer stopped below was
            // started only for the first two.
            document.Save(m_desFiles[0], getSaveOptions(true));
            StopProgressTimer();
        }
        private void convertSinglePDFToMultiOther()
        {
            // The timer is started here because getSaveOptions(false) below neither starts it nor
            // attaches a callback.
            StartProgressTimer();

            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            Aspose.Pdf.Document document = GetDocument(documentListItem);
            foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
            {
                // A fresh document for each range, so each output holds only its own pages.
                Aspose.Pdf.Document tempDoc = new Aspose.Pdf.Document();
                for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                {
                    tempDoc.Pages.Add(document.Pages[nPageNum + pageNumsItem.startPageNum]);
                }
                // IndexOf compares references, because SelectPageNumsItem does not override
                // Equals. Two ranges with equal values still map to different outputs, and the nth
                // range always goes to m_desFiles[n].
                int nFileIndex = documentListItem.selectPageNums.IndexOf(pageNumsItem);
                tempDoc.Save(m_desFiles[nFileIndex], getSaveOptions(false));
            }

            StopProgressTimer();
        }
        /// <summary>
        /// Builds the Aspose save options that match nCommand. When needProgress is true it also
        /// sets up progress: PDF and Excel saves get the timer started here, and Word and
        /// PowerPoint saves report through OnShowProgress. A command outside these cases yields
        /// null.
        /// </summary>
        private Aspose.Pdf.SaveOptions getSaveOptions(bool needProgress)
        {
            Aspose.Pdf.SaveOptions saveOptions = null;
            switch(m_documentCommand.nCommand)
            {
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PDF:
                    saveOptions = new Aspose.Pdf.PdfSaveOptions();
                    if (needProgress)
                    {
                        StartProgressTimer();
                    }
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2DOC:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2DOCX:
                    Aspose.Pdf.DocSaveOptions docSaveOptions = new Aspose.Pdf.DocSaveOptions();
                    // PDF2DOC selects the legacy Doc format; PDF2DOCX selects DocX.
                    docSaveOptions.Format = (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_PDF2DOC) ? Aspose.Pdf.DocSaveOptions.DocFormat.Doc : Aspose.Pdf.DocSaveOptions.DocFormat.DocX;
                    if (needProgress)
                    {
                        docSaveOptions.CustomProgressHandler = OnShowProgress;
                    }
                    saveOptions = docSaveOptions;
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PPTX:
                    Aspose.Pdf.PptxSaveOptions pptxSaveOptions = new Aspose.Pdf.PptxSaveOptions();
                    if (needProgress)
                    {
                        pptxSaveOptions.CustomProgressHandler = OnShowProgress;
                    }
                    saveOptions = pptxSaveOptions;
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2XLS:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2XLSX:
                    if (needProgress)
                    {
                        StartProgressTimer();
                    }
                    
                    Aspose.Pdf.ExcelSaveOptions excelSaveOptions = new Aspose.Pdf.ExcelSaveOptions();
                    // PDF2XLS writes the XML Spreadsheet 2003 format; PDF2XLSX writes XLSX.
                    excelSaveOptions.Format = (m_documentCommand.nCommand == CONVERT_COMMAND.CONVERTTYPE_PDF2XLS) ? Aspose.Pdf.ExcelSaveOptions.ExcelFormat.XMLSpreadSheet2003 : Aspose.Pdf.ExcelSaveOptions.ExcelFormat.XLSX;
                    saveOptions = excelSaveOptions;
                    break;
            }
            return saveOptions;

        }
        /// <summary>
        /// Uses the same count rules as convertPDFToOther. When splitting, it does not compare the
        /// range count to the output count, because each page, not each range, gets its own image
        /// file.
        /// </summary>
        private void convertPDFToImage()
        {
            int nSrcFileCount = m_documentCommand.documentList.Count;
            int nDesFileCount = m_desFiles.Count;
            if (nSrcFileCount >= 1 && nDesFileCount == 1)
            {
                convertMultiPDFToSingleImage();
            }
            else if (nSrcFileCount == 1 && nDesFileCount > 1)
            {
                convertSinglePDFToMultiImage();
            }
            else
            {
                throw new Exception("Invalid params!");
            }

        }
        /// <summary>
        /// Writes one image per page. With no ranges, page n goes to m_desFiles[n - 1]. With
        /// ranges, outputs are numbered on across all ranges: ranges (1, 2) and (7, 1) write pages
        /// 1, 2 and 7 to outputs 0, 1 and 2. m_desFiles therefore needs an entry for every page
        /// written.
        /// </summary>
        private void convertSinglePDFToMultiImage()
        {
            StartProgressTimer();

            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            Aspose.Pdf.Document document = GetDocument(documentListItem);
            if(documentListItem.selectPageNums.Count == 0)
            {
                for(int nPageNum=1; nPageNum<=document.Pages.Count; nPageNum++)
                {
                    savePageToImage(document.Pages[nPageNum], m_desFiles[nPageNum - 1]);
                }
            }
            else
            {
                int nIndex = 0;
                foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
                {
                    for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                    {
                        savePageToImage(document.Pages[nPageNum + pageNumsItem.startPageNum], m_desFiles[nIndex]);
                        nIndex++;
                    }
                }
            }

            StopProgressTimer();
        }
        /// <summary>
        /// Renders every selected page of every input into a new temporary folder; mergeImages then
        /// joins them into m_desFiles[0] and deletes the folder.
        /// </summary>
        private void convertMultiPDFToSingleImage()
        {
            StartProgressTimer();

            int nFileIndex = 0;
            // A GUID-named folder keeps concurrent jobs from sharing temporary files.
            string strTempPath = Path.GetTempPath() + Guid.NewGuid().ToString() + "\\";
            Directory.CreateDirectory(strTempPath);
            foreach (DocumentListItem documentListItem in m_documentCommand.documentList)
            {
                Aspose.Pdf.Document document = GetDocument(documentListItem);
                if (documentListItem.selectPageNums.Count == 0)
                {
                    for (int nPageNum = 1; nPageNum <= document.Pages.Count; nPageNum++)
                    {
                        // Files are named by a running counter with no extension (0, 1, 2, ...).
                        // The counter carries on across inputs, so no page overwrites another.
                        savePageToImage(document.Pages[nPageNum], strTempPath + nFileIndex) ;
                        nFileIndex++;
                    }
                }
                else
                {
                    foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
                    {
                        for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                        {
                            savePageToImage(document.Pages[nPageNum + pageNumsItem.startPageNum], strTempPath + nFileIndex);
                            nFileIndex++;
                        }
                    }
                }
            }
            mergeImages(strTempPath);

            StopProgressTimer();
            UpdateDocumentState(DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH, "");
        }
        /// <summary>
        /// Renders one page at 150 DPI with the device that matches nCommand. It is reached only
        /// from the image commands, and each of them has a case below.
        /// </summary>
        private void savePageToImage(Aspose.Pdf.Page page, string strDesFile)
        {
            Aspose.Pdf.Devices.Resolution resolution = new Aspose.Pdf.Devices.Resolution(150);
            Aspose.Pdf.Devices.ImageDevice imageDevice = null;
            switch (m_documentCommand.nCommand)
            {
                case CONVERT_COMMAND.CONVERTTYPE_PDF2BMP:
                    imageDevice = new Aspose.Pdf.Devices.BmpDevice(resolution);
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2GIF:
                    imageDevice = new Aspose.Pdf.Devices.GifDevice(resolution);
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2JPEG:
                    imageDevice = new Aspose.Pdf.Devices.JpegDevice(resolution);
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PNG:
                    imageDevice = new Aspose.Pdf.Devices.PngDevice(resolution);
                    break;
            }
            // FileMode.Create truncates any file already at the path.
            using (System.IO.FileStream stream = new System.IO.FileStream(strDesFile, FileMode.Create))
            {
                imageDevice.Process(page, stream);
                stream.Close();
            }
        }
        /// <summary>
        /// Joins every file in strPath side by side into one image of the command's format and
        /// copies it to m_desFiles[0]. It then closes the inputs and removes the folder.
        /// </summary>
        private void mergeImages(string strPath)
        {
            // Jpeg stays in effect when nCommand matches none of the cases.
            Aspose.Pdf.Drawing.ImageFormat imageFormat = Aspose.Pdf.Drawing.ImageFormat.Jpeg;
            switch (m_documentCommand.nCommand)
            {
                case CONVERT_COMMAND.CONVERTTYPE_PDF2BMP:
                    imageFormat = Aspose.Pdf.Drawing.ImageFormat.Bmp;
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2GIF:
                    imageFormat = Aspose.Pdf.Drawing.ImageFormat.Gif;
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2JPEG:
                    imageFormat = Aspose.Pdf.Drawing.ImageFormat.Jpeg;
                    break;
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PNG:
                    imageFormat = Aspose.Pdf.Drawing.ImageFormat.Png;
                    break;
            }
            // The pattern takes every file, so the folder must hold only the rendered pages; they are
            // merged in the order of the counter that names them.
            string[] strFiles = System.IO.Directory.GetFiles(strPath, "*").OrderBy(strFile => int.Parse(Path.GetFileName(strFile))).ToArray();
            List<Stream> streamList = new List<Stream>();
            foreach (string strFile in strFiles)
            {
                // These streams stay open until the merged result has been written, since
                // MergeImages reads from them.
                streamList.Add(new System.IO.FileStream(strFile, FileMode.Open));
            }
            using (Stream resultStream = Aspose.Pdf.Facades.PdfConverter.MergeImages(streamList, imageFormat, Aspose.Pdf.Facades.ImageMergeMode.Horizontal, 1, 1))
            {
                FileStream fileStream = new System.IO.FileStream(m_desFiles[0], FileMode.Create);
                byte[] buffer = new byte[1000];
                int length;
                // Copies the merged stream in 1000-byte chunks until Read returns 0 at its end.
                while((length = resultStream.Read(buffer, 0 ,buffer.Length)) != 0)
                {
                    fileStream.Write(buffer, 0, length);
                }
                fileStream.Close();
            }
            // Closing the page streams before the recursive delete releases their file handles; on
            // Windows an open file cannot be deleted.
            foreach (Stream stream in streamList)
            {
                stream.Close();
            }
            System.IO.DirectoryInfo temp = new System.IO.DirectoryInfo(strPath);
            temp.Delete(true);
        }
        /// <summary>
        /// Same shape check as convertPDFToOther: many inputs into one text file, or one input
        /// split into one text file per range.
        /// </summary>
        private void convertPDFToTxt()
        {
            int nSrcFileCount = m_documentCommand.documentList.Count;
            int nDesFileCount = m_desFiles.Count;
            if (nSrcFileCount >= 1 && nDesFileCount == 1)
            {
                convertMultiPDFToSingleTxt();
            }
            else if (nSrcFileCount == 1 && nDesFileCount > 1)
            {
                if (m_documentCommand.documentList[0].selectPageNums.Count != m_desFiles.Count)
                {
                    throw new Exception("Invalid params!");
                }
                else
                {
                    convertSinglePDFToMultiTxt();
                }
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }
        private void convertMultiPDFToSingleTxt()
        {
            StartProgressTimer();

            // One absorber is visited for every input and page, and its Text is written once,
            // giving a single combined text file.
            Aspose.Pdf.Text.TextAbsorber textAbsorber = new Aspose.Pdf.Text.TextAbsorber();
            foreach (DocumentListItem documentListItem in m_documentCommand.documentList)
            {
                Aspose.Pdf.Document document = GetDocument(documentListItem);
                if (documentListItem.selectPageNums.Count == 0)
                {
                    // With no ranges, the whole document is visited.
                    textAbsorber.Visit(document);

                }
                else
                {
                    foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
                    {
                        for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                        {
                            textAbsorber.Visit(document.Pages[nPageNum + pageNumsItem.startPageNum]);
                        }
                    }
                }
            }
            System.IO.File.WriteAllText(m_desFiles[0], textAbsorber.Text);

            StopProgressTimer();
        }
        private void convertSinglePDFToMultiTxt()
        {
            StartProgressTimer();

            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            Aspose.Pdf.Document document = GetDocument(documentListItem);
            foreach (SelectPageNumsItem pageNumsItem in documentListItem.selectPageNums)
            {
                // A new absorber for each range keeps one range's text out of the next range's
                // file.
                Aspose.Pdf.Text.TextAbsorber textAbsorber = new Aspose.Pdf.Text.TextAbsorber();
                for (int nPageNum = 0; nPageNum < pageNumsItem.totalPageNum; nPageNum++)
                {
                    textAbsorber.Visit(document.Pages[nPageNum + pageNumsItem.startPageNum]);
                }
                // Range n writes to m_desFiles[n]; convertPDFToTxt has already checked that the
                // counts match.
                int nFileIndex = documentListItem.selectPageNums.IndexOf(pageNumsItem);
                System.IO.File.WriteAllText(m_desFiles[nFileIndex], textAbsorber.Text);
            }

            StopProgressTimer();
        }
        /// <summary>
        /// Builds one PDF from all source text files, written to m_desFiles[0]. Each file starts on
        /// a new page, and each line becomes its own 8-point text paragraph in the Microsoft YaHei
        /// font.
        /// </summary>
        private void ConvertTxtToPDF()
        {
            StartProgressTimer();

            Aspose.Pdf.Document document = new Aspose.Pdf.Document();
            foreach (DocumentListItem documentListItem in m_documentCommand.documentList)
            {
                // The second StreamReader argument comes from Common.GetType for that file.
                TextReader textReader = new StreamReader(documentListItem.strSourceFile, FXSharpConvert.Common.GetType(documentListItem.strSourceFile));
                Aspose.Pdf.Page page = document.Pages.Add();
                string strTextRow;
                // ReadLine drops line endings and returns null at the end, so an empty source file
                // still adds a blank page.
                while ((strTextRow = textReader.ReadLine()) != null)
                {
                    Aspose.Pdf.Text.TextFragment textFragment = new Aspose.Pdf.Text.TextFragment(strTextRow);
                    textFragment.TextState.Font = Aspose.Pdf.Text.FontRepository.FindFont("Microsoft YaHei");
                    textFragment.TextState.FormattingOptions = new Aspose.Pdf.Text.TextFormattingOptions();
                    textFragment.TextState.FormattingOptions.WrapMode = Aspose.Pdf.Text.TextFormattingOptions.WordWrapMode.DiscretionaryHyphenation;
                    textFragment.TextState.FormattingOptions.LineSpacing = Aspose.Pdf.Text.TextFormattingOptions.LineSpacingMode.FullSize;
                    textFragment.TextState.FontSize = 8;
                    page.Paragraphs.Add(textFragment);
                }
                textReader.Close();
            }

            document.Save(m_desFiles[0]);

            StopProgressTimer();
        }
        /// <summary>
        /// Optimizes each input on its own and saves it to the output at the same index, so
        /// m_desFiles needs at least as many entries as documentList.
        /// </summary>
        private void CompressPDF()
        {
            StartProgressTimer();

            for (int nIndex = 0; nIndex < m_documentCommand.documentList.Count; nIndex++)
            {
                DocumentListItem documentListItem = m_documentCommand.documentList[nIndex];
                Aspose.Pdf.Document document = GetDocument(documentListItem);
                Aspose.Pdf.Optimization.OptimizationOptions options = new Aspose.Pdf.Optimization.OptimizationOptions();
                // Images are recompressed at quality 10 and capped at 150 DPI, and fonts are
                // unembedded, trading fidelity for a smaller file.
                options.ImageCompressionOptions.CompressImages = true;
                options.ImageCompressionOptions.ImageQuality = 10;
                options.ImageCompressionOptions.MaxResolution = 150;
                options.RemoveUnusedObjects = true;
                options.RemoveUnusedStreams = true;
                options.LinkDuplcateStreams = false;
                options.UnembedFonts = true;

                document.OptimizeResources(options);
                document.Save(m_desFiles[nIndex]);
            }

            StopProgressTimer();
        }
        /// <summary>
        /// Only the first document is watermarked. Text takes precedence when both strWaterMark and
        /// strImageWaterMark are set, and when both are empty the job is reported as invalid
        /// params.
        /// </summary>
        private void SetWaterMark()
        {
            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            if(documentListItem.strWaterMark.Length > 0)
            {
                SetStrWaterMark();
            }
            else if(documentListItem.strImageWaterMark.Length >0)
            {
                SetImageWaterMark();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }
        /// <summary>
        /// Places a gray 10-point text watermark, rotated 45 degrees, on every page: once at the
        /// centre, or in a 4 by 4 grid when bIsSinlgeWaterMark is false.
        /// </summary>
        private void SetStrWaterMark()
        {
            StartProgressTimer();

            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            Aspose.Pdf.Document document = GetDocument(documentListItem);
            int nRotateAngle = 45;
            int nFontSize = 10;
            string strWaterMark = documentListItem.strWaterMark;
            int nWaterMarkHLineCount = 4;
            int nWaterMarkVLineCount = 4;
            if (documentListItem.bIsSinlgeWaterMark)
            {
                nWaterMarkHLineCount = 1;
                nWaterMarkVLineCount = 1;
            }

            int nAngle = Math.Abs(nRotateAngle);
            // The text width is estimated as one font size per character: "DRAFT" gives 5 * 10 =
            // 50.
            int nWidth = strWaterMark.Length * nFontSize;
            // Converts degrees to radians (pi / 180 per degree).
            double radian = Math.PI / 180 * nAngle;
            // The vertical rise of the tilted text: sin 45° * 50 ≈ 35.36. Every row's top margin
            // is pushed down by this amount.
            double textOffset = Math.Sin(radian) * nWidth;

             for (int nPageNum = 1; nPageNum <= document.Pages.Count; nPageNum++)
             {
                 // GetPageRect(false) ignores page rotation, so these are the unrotated page
                 // dimensions.
                 double nPageWidth = document.Pages[nPageNum].GetPageRect(false).Width;
                 double nPageHeight = document.Pages[nPageNum].GetPageRect(false).Height;

                 Aspose.Pdf.WatermarkArtifact watermarkArtifact = new Aspose.Pdf.WatermarkArtifact();
                 watermarkArtifact.SetTextAndState(strWaterMark, new Aspose.Pdf.Text.TextState{ FontSize = nFontSize, 
                                                   ForegroundColor = Aspose.Pdf.Color.Gray,
                                                   Font = Aspose.Pdf.Text.FontRepository.FindFont("Microsoft YaHei")});
                 watermarkArtifact.Rotation = nRotateAngle;
                 // dWaterMarkAlpha acts as transparency: 0.3 gives opacity 0.7, and the default 0
                 // gives a fully opaque mark.
                 watermarkArtifact.Opacity = 1 - documentListItem.dWaterMarkAlpha;
                 // IsBackground false draws the mark over the page content.
                 watermarkArtifact.IsBackground = false;

                if(nWaterMarkHLineCount == 1 && nWaterMarkVLineCount == 1)
                {
                    watermarkArtifact.ArtifactHorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                    watermarkArtifact.ArtifactVerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                    document.Pages[nPageNum].Artifacts.Add(watermarkArtifact);
                }
                else
                {
                    watermarkArtifact.ArtifactHorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
                    watermarkArtifact.ArtifactVerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;
                    // Grid example on a 595 x 842 page. Columns start at 10, 158.75, 307.5 and
                    // 456.25: a quarter of the width per column plus the font size. Rows start at
                    // 35.36, 245.86, 456.36 and 666.86: a quarter of the height per row plus
                    // textOffset.
                    for (int nVIndex = 1; nVIndex <= nWaterMarkVLineCount; nVIndex++)
                    {
                        watermarkArtifact.LeftMargin = (nVIndex - 1) * (nPageWidth / nWaterMarkVLineCount) + nFontSize;
                        for (int nHIndex = 1; nHIndex <= nWaterMarkHLineCount; nHIndex++)
                        {
                            watermarkArtifact.TopMargin = (nHIndex - 1) * (nPageHeight / nWaterMarkHLineCount) + textOffset;
                            document.Pages[nPageNum].Artifacts.Add(watermarkArtifact);
                        }
                    }
                }
            }

            System.IO.Stream stream = new System.IO.MemoryStream();
            document.Save(stream, Aspose.Pdf.SaveFormat.Pdf);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            // Only the first output path is written.
            document.Save(m_desFiles[0]);

            StopProgressTimer();
        }
        /// <summary>
        /// Works like SetStrWaterMark but stamps an image shrunk to fit 50 units on each side, on a
        /// 3 by 3 grid unless a single mark is requested.
        /// </summary>
        private void SetImageWaterMark()
        {
            StartProgressTimer();

            DocumentListItem documentListItem = m_documentCommand.documentList[0];
            Aspose.Pdf.Document document = GetDocument(documentListItem);
            int nRotateAngle = 45;
            int nWaterMarkHLineCount = 3;
            int nWaterMarkVLineCount = 3;
            int nWaterMarkMaxSize = 50;

            if (documentListItem.bIsSinlgeWaterMark)
            {
                nWaterMarkHLineCount = 1;
                nWaterMarkVLineCount = 1;
            }
            int nAngle = Math.Abs(nRotateAngle);

            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(documentListItem.strImageWaterMark);
            int nWidth = bitmap.Width;
            int nHeight = bitmap.Height;
            System.Drawing.Bitmap tempBitmap = bitmap;
            // Divides by the larger ratio so both sides fit within 50 and the aspect ratio is
            // kept: 200 x 100 gives ratios 4 and 2, so zoom is 4 and the result is 50 x 25.
            if (nWidth > nWaterMarkMaxSize || nHeight > nWaterMarkMaxSize)
            {
                double nZoomH = (double)nWidth / nWaterMarkMaxSize;
                double nZoomV = (double)nHeight / nWaterMarkMaxSize;
                double nZoom = (nZoomH > nZoomV) ? nZoomH : nZoomV;
                tempBitmap = new System.Drawing.Bitmap(bitmap, (int)(nWidth / nZoom), (int)(nHeight / nZoom));
            }
            System.IO.MemoryStream imageStream = new System.IO.MemoryStream();
            // The image is re-encoded as JPEG, which has no alpha channel, so any transparency in
            // the source is lost.
            tempBitmap.Save(imageStream, System.Drawing.Imaging.ImageFormat.Jpeg);
            // Rewound, so SetImage reads the image from its start.
            imageStream.Seek(0, System.IO.SeekOrigin.Begin);
            // The positions below use the scaled size, not the original.
            nWidth = tempBitmap.Width;
            nHeight = tempBitmap.Height;
            bitmap.Dispose();
            tempBitmap.Dispose();

            double radian = Math.PI / 180 * nAngle;
            // For a 50 x 25 image the rise is sin 45° * 50 ≈ 35.36.
            double textOffset = Math.Sin(radian) * nWidth;

            for (int nPageNum = 1; nPageNum <= document.Pages.Count; nPageNum++)
            {
                double nPageWidth = document.Pages[nPageNum].GetPageRect(false).Width;
                double nPageHeight = document.Pages[nPageNum].GetPageRect(false).Height;

                Aspose.Pdf.WatermarkArtifact watermarkArtifact = new Aspose.Pdf.WatermarkArtifact();
                watermarkArtifact.SetImage(imageStream);
                watermarkArtifact.Rotation = nRotateAngle;
                watermarkArtifact.Opacity = 1 - documentListItem.dWaterMarkAlpha;
                watermarkArtifact.IsBackground = false;

                if (nWaterMarkHLineCount == 1 && nWaterMarkVLineCount == 1)
                {
                    watermarkArtifact.ArtifactHorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Center;
                    watermarkArtifact.ArtifactVerticalAlignment = Aspose.Pdf.VerticalAlignment.Center;
                    document.Pages[nPageNum].Artifacts.Add(watermarkArtifact);
                }
                else
                {
                    watermarkArtifact.ArtifactHorizontalAlignment = Aspose.Pdf.HorizontalAlignment.Left;
                    watermarkArtifact.ArtifactVerticalAlignment = Aspose.Pdf.VerticalAlignment.Top;
                    for (int nVIndex = 1; nVIndex <= nWaterMarkVLineCount; nVIndex++)
                    {
                        // Columns are offset by the image height instead of a font size: a 25-high
                        // image on a 595-wide page gives columns at 25, 223.33 and 421.67.
                        watermarkArtifact.LeftMargin = (nVIndex - 1) * (nPageWidth / nWaterMarkVLineCount) + nHeight;
                        for (int nHIndex = 1; nHIndex <= nWaterMarkHLineCount; nHIndex++)
                        {
                            watermarkArtifact.TopMargin = (nHIndex - 1) * (nPageHeight / nWaterMarkHLineCount) + textOffset;
                            document.Pages[nPageNum].Artifacts.Add(watermarkArtifact);
                        }
                    }
                }
            }

            document.Save(m_desFiles[0]);

            StopProgressTimer();
        }

        /// <summary>
        /// Needs exactly one document. A wrong password throws, and Process reports it as the
        /// error. On success the plain copy is saved and reopened to count its pages, and the
        /// command item is marked decrypted, which GetDocument requires before reading an encrypted
        /// source.
        /// </summary>
        private void DecryptPDF()
        {
            if(m_documentCommand.documentList.Count == 1)
            {
                StartProgressTimer();

                DocumentListItem documentListItem = m_documentCommand.documentList[0];
                Aspose.Pdf.Facades.PdfFileSecurity pdfFileSecurity = new Aspose.Pdf.Facades.PdfFileSecurity();
                pdfFileSecurity.BindPdf(documentListItem.strSourceFile);
                if(pdfFileSecurity.DecryptFile(documentListItem.strPwd))
                {
                    // Without an explicit output, the copy goes to the local path under the
                    // document id. GetDocument checks that same path, so later jobs reuse the copy
                    // instead of decrypting again.
                    string strFile = (m_desFiles.Count>0)? m_desFiles[0]:Path.Combine(GetLocalPath(), documentListItem.strDocumentId);
                    pdfFileSecurity.Save(strFile);
                    pdfFileSecurity.Close();

                    Aspose.Pdf.Document document = new Aspose.Pdf.Document(strFile);
                    // The page count and the decrypted flag are written back onto the command's
                    // item.
                    documentListItem.nPageNum = document.Pages.Count;
                    documentListItem.bIsDecrypted = true;
                }
                else
                {
                    pdfFileSecurity.Close();
                    throw new Exception("Invalid password!");
                }

                StopProgressTimer();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }
        /// <summary>
        /// Needs exactly one document. The same password is set as both user and owner password,
        /// with all privileges allowed and 256-bit AES.
        /// </summary>
        private void EncryptPDF()
        {
            if (m_documentCommand.documentList.Count == 1)
            {
                StartProgressTimer();

                DocumentListItem documentListItem = m_documentCommand.documentList[0];
                Aspose.Pdf.Facades.PdfFileSecurity pdfFileSecurity = new Aspose.Pdf.Facades.PdfFileSecurity();
                pdfFileSecurity.BindPdf(documentListItem.strSourceFile);
                pdfFileSecurity.EncryptFile(documentListItem.strPwd, documentListItem.strPwd, 
                                            Aspose.Pdf.Facades.DocumentPrivilege.AllowAll, Aspose.Pdf.Facades.KeySize.x256, Aspose.Pdf.Facades.Algorithm.AES);
                pdfFileSecurity.Save(m_desFiles[0]);
                pdfFileSecurity.Close();

                StopProgressTimer();
            }
            else
            {
                throw new Exception("Invalid params!");
            }
        }

        /// <summary>
        /// Opens a source for reading. An encrypted source must already be marked decrypted,
        /// otherwise this throws. Its decrypted copy at the local path plus document id is created
        /// from strPwd on first use and reused after that. Plain sources open directly from
        /// strSourceFile.
        /// </summary>
        private Aspose.Pdf.Document GetDocument(DocumentListItem documentListItem)
        {
            Aspose.Pdf.Document document = null;
            if (documentListItem.bIsEncrypted)
            {
                if (!documentListItem.bIsDecrypted)
                {
                    throw new Exception("File not decrypted!");
                }
                string strFile = Path.Combine(GetLocalPath(), documentListItem.strDocumentId);
                if (!File.Exists(strFile))
                {
                    Aspose.Pdf.Facades.PdfFileSecurity pdfFileSecurity = new Aspose.Pdf.Facades.PdfFileSecurity();
                    pdfFileSecurity.BindPdf(documentListItem.strSourceFile);
                    pdfFileSecurity.DecryptFile(documentListItem.strPwd);
                    pdfFileSecurity.Save(strFile);
                    pdfFileSecurity.Close();
                }
                document = new Aspose.Pdf.Document(strFile);
            }
            else
            {
                document = new Aspose.Pdf.Document(documentListItem.strSourceFile);
            }
            return document;
        }

        /// <summary>
        /// Save callback for Word and PowerPoint output. Only total-progress events are passed on,
        /// and other event types are ignored.
        /// </summary>
        private void OnShowProgress(Aspose.Pdf.UnifiedSaveOptions.ProgressEventHandlerInfo eventInfo)
        {
            if (eventInfo.EventType == Aspose.Pdf.ProgressEventType.TotalProgress)
            {
                UpdateProgress(eventInfo.Value);
            }
        }
    }
}
