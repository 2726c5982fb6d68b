using System;
using System.Text;

using System.IO;

namespace FXSharpConvert
{
    class Common
    {
        public static Encoding GetType(string fileName)
        {
            // UTF-8 is tried first; a file that decodes both ways is treated as UTF-8.
            if (isUtf8(fileName) == true)
            {
                return Encoding.UTF8;
            }

            if (isUnicode(fileName) == true)
            {
                return Encoding.Unicode;
            }

            return Encoding.Default;
        }

        private static bool isUtf8(string fileName)
        {//UTF-8编码 
            // The encoding is built to throw on invalid bytes, so a failed first line means not
            // UTF-8.
            StreamReader sr = new StreamReader(fileName, new UTF8Encoding(false, true));
            try
            {
                // Only the first line is checked, so invalid bytes later in the file go unnoticed.
                sr.ReadLine();
                sr.Close();
            }
            catch (System.Exception)
            {
                sr.Close();
                return false;
            }
            return true;
        }

        private static bool isUnicode(string fileName)
        {
            // Little-endian UTF-16 that throws on invalid data, so failure rules it out.
            StreamReader sr = new StreamReader(fileName, new UnicodeEncoding(false, false, true));
            try
            {
                sr.ReadLine();
                sr.Close();
            }
            catch (System.Exception)
            {
                sr.Close();
                return false;
            }
            // Almost any even run of bytes decodes as UTF-16, ANSI and GBK text included; only
            // UTF-16 text holds zero bytes, as in its line break "\n\0" or any Latin letter.
            return Array.IndexOf(File.ReadAllBytes(fileName), (byte)0) >= 0;
        }
    }
}
