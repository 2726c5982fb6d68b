/*
 * Tests the encrypt, decrypt, load and compress jobs on PDFs. MakeEncrypted runs a two-page text
 * PDF through the encrypt job with the password "pw", and most tests start from that file.
 * EncryptedSource builds an item that is flagged as encrypted, with its password, a fresh document
 * id and a flag saying whether it was already decrypted. Another job reads such an item only when
 * that flag is true.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FXSharpConvert.Tests
{
    public class PdfSecurityJobTests : JobRunner
    {
        private string MakeEncrypted()
        {
            string pdf = MakePdf("plain", "secret one", "secret two");
            string encrypted = PathOf("encrypted.pdf");
            // The encrypt job takes the password from the item's strPwd.
            Finished(Run(21, encrypted, 1, new[] { new { strSourceFile = pdf, strPwd = "pw" } }));
            return encrypted;
        }

        private static object EncryptedSource(string path, string password, bool decrypted) =>
            new { strSourceFile = path, strPwd = password, bIsEncrypted = true, bIsDecrypted = decrypted, strDocumentId = Guid.NewGuid().ToString() };

        [Fact]
        public void EncryptGivesAPdfThatOpensOnlyWithThePassword()
        {
            string encrypted = MakeEncrypted();

            // Opening without the password must fail, with any exception type.
            Assert.ThrowsAny<Exception>(() => PdfPages(encrypted));
            Assert.Equal(new[] { "secret one", "secret two" }, PdfPages(encrypted, "pw"));
        }

        [Fact]
        public void DecryptGivesAPlainPdfAndMarksTheItem()
        {
            string encrypted = MakeEncrypted();
            string output = PathOf("decrypted.pdf");

            // The decrypt job writes a plain copy and reports bIsDecrypted and the page count on
            // the item.
            JToken item = Finished(Run(20, output, 1, new[] { new { strSourceFile = encrypted, strPwd = "pw" } }))[0];

            Assert.True((bool)item["bIsDecrypted"]);
            Assert.Equal(2, (int)item["nPageNum"]);
            Assert.Equal(new[] { "secret one", "secret two" }, PdfPages(output));
        }

        [Fact]
        public void LoadReportsAnEncryptedPdf()
        {
            string encrypted = MakeEncrypted();

            // Load ends in state 3 and flags the file as encrypted, even though no password is
            // given.
            JToken item = Finished(Run(0, "", 0, new[] { Source(encrypted) }), 3)[0];

            Assert.True((bool)item["bIsEncrypted"]);
        }

        [Fact]
        public void AnEncryptedSourceIsReadThroughItsDecryptedCopy()
        {
            string encrypted = MakeEncrypted();

            // Flagged as already decrypted, the encrypted source is read and its pages are written
            // out as text lines.
            Finished(Run(7, PathOf("out.txt"), 1, new[] { EncryptedSource(encrypted, "pw", true) }));

            Assert.Equal(new[] { "secret one", "secret two" }, File.ReadAllLines(PathOf("out.txt")));
        }

        [Fact]
        public void AWrongPasswordOrAnUndecryptedSourceIsAnError()
        {
            string encrypted = MakeEncrypted();

            JToken wrong = Finished(Run(20, PathOf("out.pdf"), 1, new[] { new { strSourceFile = encrypted, strPwd = "nope" } }), 5)[0];
            JToken undecrypted = Finished(Run(7, PathOf("out.txt"), 1, new[] { EncryptedSource(encrypted, "pw", false) }), 5)[0];
            // Two sources for one decrypt output fail with the general parameter error rather than
            // a password error.
            JToken twoSources = Finished(Run(20, PathOf("out.pdf"), 1, new[] { Source(encrypted), Source(encrypted) }), 5)[0];

            Assert.Equal("Invalid password!", (string)wrong["strErrorMsg"]);
            Assert.Equal("File not decrypted!", (string)undecrypted["strErrorMsg"]);
            Assert.Equal("Invalid params!", (string)twoSources["strErrorMsg"]);
        }

        [Fact]
        public void CompressMakesAPhotoPdfClearlySmaller()
        {
            string photo = PathOf("photo.pdf");
            // A large noisy PNG and a small GIF give a two-page PDF with one image on each page.
            Finished(Run(17, photo, 1, new[] { Source(MakeImage("photo.png", 1500, 1100, ImageFormat.Png)), Source(MakeImage("drawing.gif", 300, 200, ImageFormat.Gif)) }));
            string text = MakePdf("text", "words");

            Finished(Run(18, PathOf("small.pdf"), 2, new[] { Source(photo), Source(text) }));

            // Compress with a file count of 2 writes small_1.pdf for the photo PDF and small_2.pdf
            // for the text PDF. The first must end up under a quarter of its source, so a 4 MB
            // source must give less than 1 MB.
            Assert.True(new FileInfo(PathOf("small_1.pdf")).Length * 4 < new FileInfo(photo).Length);
            // The indexed-colour GIF image is left as it was.
            byte[][] before = PdfImages(photo), after = PdfImages(PathOf("small_1.pdf"));
            Assert.True(after[0].Length * 4 < before[0].Length);
            Assert.Equal(2, after.Length);
            // Identical raw bytes show the second image was carried over without re-encoding.
            Assert.Equal(before[1], after[1]);
            Assert.Equal(new[] { "words" }, PdfPages(PathOf("small_2.pdf")));
        }
    }
}
