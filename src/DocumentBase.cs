/*
 * Shared base for the document converters. The constructor decrypts the license into a stream for
 * the Aspose license setters. It also builds two index-aligned path lists: temporary GUID-named
 * outputs under a local app-data folder, and the final destinations. A subclass's Process converts
 * into the temporary paths, calls ReplaceDesFile to move them into place and sets per-item state;
 * UpdateResult then sends the command's JSON to the caller's delegate. When a converter reports no
 * progress itself, a threading timer simulates it, slowing as it climbs and stopping at 70, so the
 * delegate can be called on timer threads as well as the caller's.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

/*
    * 文档转换- 基类
    * */

namespace FXSharpConvert
{
    public class DocumentBase
    {
        /// <summary>
        /// The parsed command; UpdateDocumentState and UpdateProgress overwrite the state, error
        /// text and progress of its documentList items before it is serialized.
        /// </summary>
        protected DocumentCommand m_documentCommand;
        /// <summary>
        /// Holds temporary output paths, each a new GUID plus the destination's extension in the
        /// GetLocalPath folder; converters save here and ReplaceDesFile moves them out.
        /// </summary>
        protected List<string> m_desFiles;     //目标文件路径列表
        /// <summary>
        /// Parallel to m_desFiles by index; ReplaceDesFile moves m_desFiles[i] to
        /// m_realDesFiles[i], so both lists must always grow together.
        /// </summary>
        protected List<string> m_realDesFiles; //实际输出文件名
        /// <summary>
        /// Receives the command JSON from UpdateResult; when null, nothing is reported.
        /// </summary>
        protected ResultDelagate m_resultDelagate;
        /// <summary>
        /// License text after decryption; callers pass it in encrypted.
        /// </summary>
        protected string m_strLicense;
        /// <summary>
        /// ASCII bytes of the decrypted license, handed to the Aspose SetLicense call in each
        /// subclass.
        /// </summary>
        protected MemoryStream m_streamLicense;

        private Timer m_progressTimer;  //用于底层没有进度回调时，通过 timer 来回调进度
        /// <summary>
        /// Simulated percentage, reset to 0 on each start and raised by one per tick up to 70.
        /// </summary>
        private int m_nProgress;
        // Held by a tick and by StopProgressTimer, so no tick runs on once the timer is stopped.
        private readonly object m_progressLock = new object();

        #region 构造函数

        public DocumentBase(DocumentCommand documentCommand, string strLicense, ResultDelagate resultDelagate)
        {
            m_documentCommand = documentCommand;
            m_desFiles = new List<string>();
            m_realDesFiles = new List<string>();

            // The license arrives encrypted and is decrypted once here; the stream below is built
            // from the plain text.
            SymmetryEncrypt symEncipher = new SymmetryEncrypt();
            m_strLicense = symEncipher.Decrypto(strLicense);
            m_resultDelagate = resultDelagate;

            //将  License  转为  Stream  参数
            byte[] fileDate = System.Text.Encoding.ASCII.GetBytes(m_strLicense);
            m_streamLicense = new MemoryStream(fileDate);
            
            m_nProgress = 0;

            // Runs last because it reads the command and fills both lists; it also creates the
            // temp folder through GetLocalPath.
            getDesFiles();
        }

        #endregion

        #region 公共方法
        /// <summary>
        /// 转换处理
        /// </summary>
        public virtual void Process()
        {

        }

        /// <summary>
        /// 将Json格式结果回调
        /// </summary>
        public void UpdateResult()
        {
            // UpdateResult runs after Process and on every progress tick, so a null delegate turns
            // all of these into no-ops.
            if (m_resultDelagate == null)
                return;

            // 调用回调传递Json格式结果信息
            m_resultDelagate(m_documentCommand.ToJson());
        }
        #endregion

        #region 保护方法

        /// <summary>
        /// 设置所有源文档的状态为指定状态
        /// </summary>
        /// <param name="documentState"></param>
        /// <param name="strErr"></param>
        protected void UpdateDocumentState(DOCUMENTSTATE documentState, string strErr)
        {
            // Only sets fields; nothing is reported until UpdateResult runs, which DocumentConvert
            // does after Process.
            foreach (DocumentListItem documentListItem in m_documentCommand.documentList)
            {
                documentListItem.documentState = documentState;
                documentListItem.strErrorMsg = strErr;

                // Finishing forces 100 because the timer never reports past 70.
                if (documentState == DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH)
                {
                    documentListItem.nConvertProgress = 100;
                }
            }
        }

        protected void UpdateDocumentState(DocumentListItem documentListItem, DOCUMENTSTATE documentState, string strErr)
          {
            documentListItem.documentState = documentState;
            documentListItem.strErrorMsg = strErr;

            if (documentState == DOCUMENTSTATE.DOCUMENTSTATE_CONVERT_FINISH)
            {
                documentListItem.nConvertProgress = 100;
            }
         }
        /// <summary>
        /// 更新所有源文档的转换进度
        /// </summary>
        /// <param name="progress"></param>
        protected void UpdateProgress(int progress)
        {
            // Every item gets the same value, so separate sources have no separate progress; the
            // delegate then receives the full JSON.
            foreach(DocumentListItem item in m_documentCommand.documentList)
            {
                item.nConvertProgress = progress;
            }

            UpdateResult();
        }

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <param name="strFilePath"></param>
        /// <returns></returns>
        protected FILETYPE GetFileType(string strFilePath)
        {
            // Matching is case-sensitive because ignoreCase is false, so "report.PDF", or a path
            // with no extension, yields FILETYPE_NONE.
            FILETYPE fileType = FILETYPE.FILETYPE_NONE;
            String strExtension = Path.GetExtension(strFilePath);
            if (String.Compare(strExtension, ".pdf", false) == 0)    //pdf
            {
                fileType = FILETYPE.FILETYPE_PDF;
            }
            else if (String.Compare(strExtension, ".doc", false) == 0 || String.Compare(strExtension, ".docx", false) == 0)    //word
            {
                fileType = FILETYPE.FILETYPE_WORD;
            }
            else if (String.Compare(strExtension, ".xls", false) == 0 || String.Compare(strExtension, ".xlsx", false) == 0)    //excel
            {
                fileType = FILETYPE.FILETYPE_EXCEL;
            }
            else if (String.Compare(strExtension, ".ppt", false) == 0 || String.Compare(strExtension, ".pptx", false) == 0)    //ppt
            {
                fileType = FILETYPE.FILETYPE_PPT;
            }
            else if (String.Compare(strExtension, ".bmp", false) == 0 || String.Compare(strExtension, ".jpg", false) == 0 ||
               String.Compare(strExtension, ".jpeg", false) == 0 || String.Compare(strExtension, ".png", false) == 0 ||
               String.Compare(strExtension, ".gif", false) == 0 || String.Compare(strExtension, ".tif", false) == 0)    //图片
            {
                fileType = FILETYPE.FILETYPE_IMAGE;
            }
            return fileType;
        }

        /// <summary>
        /// 获取本地临时的目录
        /// </summary>
        /// <returns></returns>
        protected string GetLocalPath()
        {
            // Resolves to FXPDF\TmpFile under the user's local application data and creates it on
            // first use, so callers can write there at once.
            String strLocalPDFPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FXPDF\\TmpFile");
            if (!System.IO.Directory.Exists(strLocalPDFPath))  //如果不存在相应目录就创建目录
            {
                System.IO.Directory.CreateDirectory(strLocalPDFPath);
            }

            return strLocalPDFPath;
        }

        /// <summary>
        /// 开始进度控制 timer
        /// </summary>
        protected void StartProgressTimer()
        {
            // An earlier timer is disposed and the counter starts over at 0.
            if (m_progressTimer != null)
                m_progressTimer.Dispose();

            m_nProgress = 0;

            // First tick after 1 s, then every 1 s until ProgressTimerCallback slows it.
            m_progressTimer = new Timer(ProgressTimerCallback, null, 1000, 1000);
        }

        /// <summary>
        /// 停止进度控制 timer
        /// </summary>
        protected void StopProgressTimer()
        {
            // Taking the lock waits for a tick that is mid-update, and nulling the field makes any
            // tick that runs afterwards return at once.
            lock (m_progressLock)
            {
                if (m_progressTimer != null)
                    m_progressTimer.Dispose();
                m_progressTimer = null;
            }
        }

        /// <summary>
        /// 将转换成功的临时文件移动到目标文件中
        /// </summary>
        protected void ReplaceDesFile()
        {
            // Index i of both lists pairs a temp file with its destination. File.Move throws if
            // the source is missing or the destination exists, and that exception lands in the
            // caller's catch. Moves completed before the throw stay done.
            for (int i = 0; i < m_desFiles.Count; i++)
            {
                File.Move(m_desFiles[i], m_realDesFiles[i]);
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 进度控制 timer 的回调函数
        /// </summary>
        /// <param name="obj"></param>
        private void ProgressTimerCallback(object obj)
        {
            lock (m_progressLock)
            {
                // A tick already queued when the timer was stopped does nothing.
                if (m_progressTimer == null)
                    return;

                m_nProgress++;

                // Tick 71 disposes the timer without reporting, so the simulated value stops at
                // 70; the field stays set, so StopProgressTimer still disposes it later.
                if (m_nProgress > 70)
                {
                    m_progressTimer.Dispose();
                    return;
                }


                // Pace: ticks 1 to 20 come every 1 s (20 at about 20 s), ticks 21 to 50 every 2.2
                // s (50 at about 86 s), and ticks 51 to 70 every 5 s (70 at about 186 s).
                if (m_nProgress >= 50)
                    m_progressTimer.Change(5000, 5000);
                else if (m_nProgress >= 20)
                    m_progressTimer.Change(2200, 2200);

                // Runs inside the lock, so the result delegate is called while the lock is held.
                UpdateProgress(m_nProgress);
            }
        }

        private void getDesFiles()
        {
            // Every output, temporary or final, takes the extension of strBaseDesFile.
            String strExt = Path.GetExtension(m_documentCommand.strBaseDesFile);
            // A single output goes straight to strBaseDesFile with no numbering.
            if (m_documentCommand.nFileCount == 1)
            {
                m_desFiles.Add(Path.Combine(GetLocalPath(), Guid.NewGuid().ToString() + strExt));
                m_realDesFiles.Add(m_documentCommand.strBaseDesFile);
            }
            else
            {
                //获取文件名称
                String strFileName = Path.GetFileNameWithoutExtension(m_documentCommand.strBaseDesFile);

                //以 _1 结尾的特殊字符串要去掉
                int nPos = strFileName.LastIndexOf("_1");
                String strRealFileName = strFileName;
                // Strips only a trailing "_1". For example, "C:\out\report_1.pdf" with nFileCount
                // 3 gives report_1.pdf, report_2.pdf and report_3.pdf in C:\out, the same names
                // "report.pdf" would give.
                if ((nPos >= 0) && (nPos == strFileName.Length - 2))
                {
                    strRealFileName = strFileName.Substring(0, strFileName.Length - 2);
                }

                // With nFileCount 0 or below this loop adds nothing and both lists stay empty; the
                // converters then reject the command as invalid.
                for (int i = 1; i <= m_documentCommand.nFileCount; i++)
                {
                    m_desFiles.Add(Path.Combine(GetLocalPath(), Guid.NewGuid().ToString() + strExt));
                    m_realDesFiles.Add(Path.Combine(Path.GetDirectoryName(m_documentCommand.strBaseDesFile), strRealFileName + "_" + i + strExt));
                }
            }
        }
        #endregion
    }
}
