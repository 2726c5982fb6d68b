/*
 * Base class for the job tests. Each test class instance gets a fresh temporary folder, which
 * Dispose deletes with everything in it. Run serializes a job to JSON: a command, an output path,
 * a file count and a document list. It hands the job to DocumentConvert and collects each JSON
 * result its callback reports. Finished checks the items of the last result, and Source builds
 * document entries with page ranges. The Make helpers write input files, MakePdf itself running a
 * job through Run, while PdfPages and PdfImages read PDFs back with PdfPig.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using FXSharpConvert;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FXSharpConvert.Tests
{
    /// <summary>Runs jobs through DocumentConvert as a host does, in a folder of its own.</summary>
    public class JobRunner : IDisposable
    {
        public JobRunner()
        {
            // The fxsc- prefix plus a GUID keeps each instance's folder apart from every other.
            // The merge test in PdfToImageJobTests relies on this prefix to tell these folders
            // from others in the temp path.
            Folder = Path.Combine(Path.GetTempPath(), "fxsc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public string Folder { get; }

        public string PathOf(string name) => Path.Combine(Folder, name);

        /// <summary>Every result JSON the callback received, in order.</summary>
        public List<JObject> Run(int command, string output, int fileCount, object[] documents, string licence = "")
        {
            List<JObject> results = new List<JObject>();
            string job = JsonConvert.SerializeObject(new { nCommand = command, strBaseDesFile = output, nFileCount = fileCount, documentList = documents });
            // The lock around the adds and around the copy keeps the list consistent should the
            // callback run on another thread.
            new DocumentConvert(job, licence, result => { lock (results) { results.Add(JObject.Parse(result)); } }).Convert();
            lock (results)
            {
                // A copy is returned, so later callbacks cannot change the list the caller holds.
                return results.ToList();
            }
        }

        /// <summary>The last result's items; fails unless each ended in the given state.</summary>
        public JArray Finished(List<JObject> results, int state = 6)
        {
            // Only the last result is checked, and Last throws if the callback never reported at
            // all.
            JArray items = (JArray)results.Last()["documentList"];
            foreach (JToken item in items)
            {
                // The item's JSON is the failure message, so a failing test shows that item's
                // state and error text.
                Xunit.Assert.True((int)item["documentState"] == state, item.ToString());
            }
            return items;
        }

        public static object Source(string path, params int[] ranges)
        {
            List<object> pages = new List<object>();
            // Numbers are read as start, count pairs, and an odd trailing number is dropped, so
            // (3,1,1) gives one range of one page from page 3. No numbers give an empty
            // selectPageNums, which the tests use for a whole file.
            for (int i = 0; i + 1 < ranges.Length; i += 2)
            {
                pages.Add(new { startPageNum = ranges[i], totalPageNum = ranges[i + 1] });
            }
            return new { strSourceFile = path, selectPageNums = pages };
        }

        /// <summary>A PDF of one page a text, made by the text-to-PDF job.</summary>
        public string MakePdf(string name, params string[] pageTexts)
        {
            List<object> sources = new List<object>();
            for (int i = 0; i < pageTexts.Length; i++)
            {
                string text = PathOf(name + "." + i + ".txt");
                File.WriteAllText(text, pageTexts[i]);
                sources.Add(Source(text));
            }
            string pdf = PathOf(name + ".pdf");
            // Each text file becomes one page, since the text-to-PDF job starts every source on a
            // new page.
            Finished(Run(16, pdf, 1, sources.ToArray()));
            return pdf;
        }

        public string MakeImage(string name, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            string path = PathOf(name);
            using (Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
            {
                // Noise, like a photo, so that its size stands out in a PDF.
                System.Drawing.Imaging.BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, bitmap.PixelFormat);
                // Stride can pad each row, so the buffer covers stride times height, padding
                // included.
                byte[] pixels = new byte[data.Stride * height];
                // Seeding with the width gives the same pixels for the same width on every run.
                new Random(width).NextBytes(pixels);
                System.Runtime.InteropServices.Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(path, format);
            }
            return path;
        }

        /// <summary>The text of each page of a PDF.</summary>
        public static List<string> PdfPages(string path, string password = "")
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path, new UglyToad.PdfPig.ParsingOptions { Password = password }))
            {
                return document.GetPages().Select(page => page.Text).ToList();
            }
        }

        /// <summary>The raw bytes of each page's image of a PDF.</summary>
        public static byte[][] PdfImages(string path)
        {
            using (UglyToad.PdfPig.PdfDocument document = UglyToad.PdfPig.PdfDocument.Open(path))
            {
                // Single throws unless each page carries exactly one image.
                return document.GetPages().Select(page => page.GetImages().Single().RawBytes.ToArray()).ToArray();
            }
        }

        /// <summary>A licence text encrypted as the host hands it in, with the library's own key.</summary>
        public static string EncryptLicence(string text)
        {
            // The key and IV are read by reflection from SymmetryEncrypt's non-public static
            // fields m_key and m_iv, so the text is encrypted with the values that class holds.
            byte[] Field(string name) => (byte[])typeof(SymmetryEncrypt).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Field("m_key"), Field("m_iv")))
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                // Aes.Create's defaults, CBC with PKCS7 padding, apply, and the cipher text is
                // handed over as Base64.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public void Dispose()
        {
            // Recursive delete removes the folder and every file the tests wrote into it.
            Directory.Delete(Folder, true);
        }
    }
}
