/*
 * Entry point for one conversion request: it parses the JSON command, picks a converter for its
 * nCommand, runs it and sends the final JSON result to the caller's delegate. The license string
 * is passed on still encrypted; DocumentBase decrypts it.
 */
using System;

/*
    * 文档转换总类
    * Load File, create Document Obj  and Convert
    * */

namespace FXSharpConvert
{
    public class DocumentConvert
    {
        private DocumentCommand m_documentCommand;
        protected ResultDelagate m_resultDelagate;
        protected string m_strLicense;

        /// <summary>
        /// Only parses and stores; no files are touched until Convert builds a converter.
        /// </summary>
        public DocumentConvert(string strCommandData, string strLicense, ResultDelagate resultDelagate)
        {
            m_documentCommand = DocumentCommand.ParseJson(strCommandData);
            m_strLicense = strLicense;
            m_resultDelagate = resultDelagate;
        }

        /// <summary>
        /// 本地或 file 转换
        /// </summary>
        public void Convert()
        {
            // Stays null for any command not listed below, in which case Convert returns without
            // ever calling the delegate.
            DocumentBase doc = null;
            switch (m_documentCommand.nCommand)
            {
                case CONVERT_COMMAND.CONVERTTYPE_LOAD:
                    doc = new DocumentLoad(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;

                // These sixteen commands all share DocumentPDF. Constructing any converter already
                // creates the temp folder and picks the temporary output paths.
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PDF:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2DOC:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2DOCX:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PPTX:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2XLS:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2XLSX:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2TXT:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2BMP:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2GIF:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2JPEG:
                case CONVERT_COMMAND.CONVERTTYPE_PDF2PNG:
                case CONVERT_COMMAND.CONVERTTYPE_TXT2PDF:
                case CONVERT_COMMAND.CONVERTTYPE_PDFCOMPRESS:
                case CONVERT_COMMAND.CONVERTTYPE_PDFWATERMARK:
                case CONVERT_COMMAND.CONVERTTYPE_PDFDECRYPT:
                case CONVERT_COMMAND.CONVERTTYPE_PDFENCRYPT:
                    doc = new DocumentPDF(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;

                case CONVERT_COMMAND.CONVERTTYPE_WORD2PDF:
                    doc = new DocumentWord(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;

                case CONVERT_COMMAND.CONVERTTYPE_EXCEL2PDF:
                    doc = new DocumentCells(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;

                case CONVERT_COMMAND.CONVERTTYPE_PPT2PDF:
                    doc = new DocumentPpt(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;

                case CONVERT_COMMAND.CONVERTTYPE_IMAGE2PDF:
                    doc = new DocumentImage(m_documentCommand, m_strLicense, m_resultDelagate);
                    break;
            }

            if (doc != null)
            {
                // DocumentPpt and DocumentWord catch their own exceptions in Process and record
                // success or failure on each item, so UpdateResult then reports that final state
                // once.
                doc.Process();
                doc.UpdateResult();
            }
        }
    }
}
