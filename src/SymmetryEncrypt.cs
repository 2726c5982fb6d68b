using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace FXSharpConvert
{
    /// <summary>
    /// Turns the licence text that the host hands in (Base64 of AES-256-CBC with the key and IV
    /// below) back into plain text; an empty licence decrypts to an empty text.
    /// </summary>
    public class SymmetryEncrypt
    {
        private static readonly byte[] m_key = { 34, 61, 146, 10, 152, 86, 20, 49, 90, 148, 46, 221, 204, 145, 185, 7,
                                                 173, 17, 127, 209, 255, 4, 19, 47, 231, 218, 94, 4, 111, 233, 64, 37 };
        private static readonly byte[] m_iv = { 101, 236, 84, 81, 202, 97, 70, 242, 211, 126, 94, 67, 155, 215, 26, 59 };

        public string Decrypto(string strSource)
        {
            if (string.IsNullOrEmpty(strSource))
            {
                return "";
            }

            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(m_key, m_iv))
            using (CryptoStream cryptoStream = new CryptoStream(new MemoryStream(Convert.FromBase64String(strSource)), decryptor, CryptoStreamMode.Read))
            using (StreamReader reader = new StreamReader(cryptoStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
