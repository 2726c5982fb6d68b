namespace FXSharpConvert
{
    /// <summary>
    /// Numeric values are fixed since commands are exchanged as numbers; append new ones without
    /// renumbering.
    /// </summary>
    public enum CONVERT_COMMAND
    {
        CONVERTTYPE_LOAD = 0,         // 读取文件属性信息   

        CONVERTTYPE_PDF2PDF = 1,      // PDF格式标准化、减少文件大小
        CONVERTTYPE_PDF2DOC = 2,      // pdf转doc
        CONVERTTYPE_PDF2DOCX = 3,     // pdf转docx
        CONVERTTYPE_PDF2PPTX = 4,     // pdf转pptx
        CONVERTTYPE_PDF2XLS = 5,      // pdf转xls
        CONVERTTYPE_PDF2XLSX = 6,     // pdf转xslx
        CONVERTTYPE_PDF2TXT = 7,      // pdf转txt
        CONVERTTYPE_PDF2BMP = 8,      // pdf转bmp
        CONVERTTYPE_PDF2GIF = 9,      // pdf转gif
        CONVERTTYPE_PDF2JPEG = 10,    // pdf转jpeg
        CONVERTTYPE_PDF2PNG = 11,     // pdf转png
        CONVERTTYPE_PDF2TIF = 12,     // pdf转tif

        CONVERTTYPE_WORD2PDF = 13,    // doc、docx转pdf
        CONVERTTYPE_EXCEL2PDF = 14,   // xls、xlsx转pdf
        CONVERTTYPE_PPT2PDF = 15,     // ppt、pptx转pdf
        CONVERTTYPE_TXT2PDF = 16,     // txt转pdf
        CONVERTTYPE_IMAGE2PDF = 17,    // image转pdf
        CONVERTTYPE_PDFCOMPRESS = 18,    // pdf压缩
        CONVERTTYPE_PDFWATERMARK = 19,   // pdf加水印
        CONVERTTYPE_PDFDECRYPT = 20,     // pdf解密
        CONVERTTYPE_PDFENCRYPT = 21,     // pdf加密
    };

    /// <summary>
    /// Load states and convert states are separate pairs; callers report the error or finish state
    /// matching the operation.
    /// </summary>
    public enum DOCUMENTSTATE
    {
        DOCUMENTSTATE_NONE,               // none
        DOCUMENTSTATE_LOADING,            // 正在加载
        DOCUMENTSTATE_LOAD_ERROR,         // 加载错误
        DOCUMENTSTATE_LOAD_FINISH,        // 加载成功

        DOCUMENTSTATE_CONVERTING,         // 正在转换
        DOCUMENTSTATE_CONVERT_ERROR,      // 转换错误
        DOCUMENTSTATE_CONVERT_FINISH      // 转换成功
    };

    public enum FILETYPE
    {
        FILETYPE_NONE,                // 不支持
        FILETYPE_PDF,                 // pdf
        FILETYPE_WORD,                // word
        FILETYPE_EXCEL,               // excel
        FILETYPE_PPT,                 // ppt
        FILETYPE_IMAGE,               // image
    }

    /// <summary>
    /// Each result is delivered to the caller as a single string.
    /// </summary>
    public delegate void ResultDelagate(string strResult);     // 结果回调

}
