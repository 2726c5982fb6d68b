// Stand-in for Aspose.Pdf.Facades, written from the calls in src/: encryption facts, decryption and
// AES encryption with PDFsharp, and merging images side by side with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf.Facades
{
    public enum KeySize
    {
        x40,
        x128,
        x256,
    }

    public enum Algorithm
    {
        RC4,
        AES,
    }

    /// <summary>
    /// Horizontal is the only mode here. Aspose also merges images vertically and centred.
    /// </summary>
    public enum ImageMergeMode
    {
        Horizontal,
    }

    public class DocumentPrivilege
    {
        private DocumentPrivilege()
        {
        }

        public static DocumentPrivilege AllowAll => new DocumentPrivilege();
    }

    public class PdfFileInfo
    {
        /// <summary>A PDF is encrypted when PDFsharp must ask for a password to open it.</summary>
        public PdfFileInfo(string path)
        {
            bool asked = false;
            try
            {
                PdfReader.Open(path, PdfDocumentOpenMode.InformationOnly, args => { asked = true; args.Abort = true; })?.Close();
            }
            catch (PdfReaderException) when (asked)
            {
            }
            IsEncrypted = asked;
        }

        public bool IsEncrypted { get; }
    }

    public class PdfFileSecurity
    {
        private string m_path;
        private PdfDocument m_document;

        public void BindPdf(string path)
        {
            m_path = path;
        }

        /// <summary>False when the password does not open the file.</summary>
        public bool DecryptFile(string password)
        {
            try
            {
                m_document = PdfReader.Open(m_path, password, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException)
            {
                return false;
            }
            m_document.SecurityHandler.SetEncryptionToNoneAndResetPasswords();
            return true;
        }

        /// <summary>DocumentPrivilege.AllowAll is the only privilege, so every permission stays allowed.</summary>
        public bool EncryptFile(string userPassword, string ownerPassword, DocumentPrivilege privilege, KeySize keySize, Algorithm algorithm)
        {
            m_document = PdfReader.Open(m_path, PdfDocumentOpenMode.Modify);
            m_document.SecuritySettings.UserPassword = userPassword;
            m_document.SecuritySettings.OwnerPassword = ownerPassword;
            if (algorithm == Algorithm.AES && keySize == KeySize.x256)
            {
                m_document.SecurityHandler.SetEncryptionToV5();
            }
            else if (algorithm == Algorithm.AES)
            {
                m_document.SecurityHandler.SetEncryptionToV4UsingAES();
            }
            else
            {
                m_document.SecurityHandler.SetEncryptionToV2(keySize == KeySize.x40 ? 40 : 128);
            }
            return true;
        }

        public void Save(string path)
        {
            m_document.Save(path);
        }

        public void Close()
        {
            m_document?.Close();
        }
    }

    public class PdfConverter
    {
        /// <summary>
        /// The images side by side, left to right, in one image of the given format. The last two
        /// numbers are not used by the stand-in.
        /// </summary>
        public static Stream MergeImages(List<Stream> inputStreams, Drawing.ImageFormat outputFormat, ImageMergeMode mergeMode, int? horizontalNumber, int? verticalNumber)
        {
            List<System.Drawing.Image> images = new List<System.Drawing.Image>();
            foreach (Stream stream in inputStreams)
            {
                images.Add(System.Drawing.Image.FromStream(stream));
            }
            int width = 0;
            int height = 0;
            foreach (System.Drawing.Image image in images)
            {
                width += image.Width;
                height = Math.Max(height, image.Height);
            }

            MemoryStream result = new MemoryStream();
            using (Bitmap merged = new Bitmap(width, height))
            {
                using (Graphics graphics = Graphics.FromImage(merged))
                {
                    graphics.Clear(System.Drawing.Color.White);
                    int x = 0;
                    foreach (System.Drawing.Image image in images)
                    {
                        graphics.DrawImage(image, x, 0, image.Width, image.Height);
                        x += image.Width;
                        image.Dispose();
                    }
                }
                merged.Save(result, outputFormat.Value);
            }
            result.Position = 0;
            return result;
        }
    }
}
