/*
 * Defines the JSON shape of a job: a command with its destination base path and a list of
 * documents. Each document carries its source path, password and encryption flags, page ranges,
 * watermark settings and progress state. ToJson and ParseJson convert with the Newtonsoft.Json
 * defaults.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace FXSharpConvert
{
    /// <summary>
    /// A page range: startPageNum is the 1-based first page, as DocumentPDF indexes pages, and
    /// totalPageNum is the count; the 0/0 default selects no pages.
    /// </summary>
    public class SelectPageNumsItem
    {
        public SelectPageNumsItem()
        {
            startPageNum = 0;
            totalPageNum = 0;
        }

        public int startPageNum { get; set; }
        public int totalPageNum { get; set; }
    }

    public class DocumentListItem
    {
        public DocumentListItem()
        {
            documentState = DOCUMENTSTATE.DOCUMENTSTATE_NONE;
            nConvertProgress = 0;
            bIsEncrypted = false;
            bIsDecrypted = false;
            strPwd = "";
            nFileSize = 0;
            nPageNum = 0;
            selectPageNums = new List<SelectPageNumsItem>();
            strDocumentId = "";
            strErrorMsg = "";
            strSourceFile = "";
            // A single watermark is the default unless the JSON sets this to false.
            bIsSinlgeWaterMark = true;
            strWaterMark = "";
            strImageWaterMark = "";
            dWaterMarkAlpha = 0d;
        }

        public DOCUMENTSTATE documentState { get; set; }
        public int nConvertProgress { get; set; }
        public bool bIsEncrypted { get; set; }
        public bool bIsDecrypted { get; set; }
        public string strPwd { get; set; }
        public long nFileSize { get; set; }
        public int nPageNum { get; set; }
        public List<SelectPageNumsItem> selectPageNums { get; set; }
        public string strDocumentId { get; set; }
        public string strErrorMsg { get; set; }
        public string strSourceFile { get; set; }
        public bool bIsSinlgeWaterMark { get; set; }
        public string strWaterMark { get; set; }
        /// <summary>
        /// A public field rather than a property; Newtonsoft.Json still reads and writes it.
        /// </summary>
        public double dWaterMarkAlpha;
        public string strImageWaterMark { get; set; }
    }
    public class DocumentCommand
    {
        public DocumentCommand()
        {
            nFileCount = 0;
            documentList = new List<DocumentListItem>();
            // A command that arrives without nCommand keeps CONVERTTYPE_LOAD.
            nCommand = CONVERT_COMMAND.CONVERTTYPE_LOAD;
        }

        /// <summary>
        /// Has no default, so it stays null unless the JSON supplies it.
        /// </summary>
        public string strBaseDesFile { get; set; }
        public int nFileCount {get;set;}
        public List<DocumentListItem> documentList { get; set; }
        public CONVERT_COMMAND nCommand { get; set; }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static DocumentCommand ParseJson(string strJson)
        {
            // The object is constructed first, so any member missing from the JSON keeps its
            // constructor default.
            return JsonConvert.DeserializeObject<DocumentCommand>(strJson);
        }
    }
}
