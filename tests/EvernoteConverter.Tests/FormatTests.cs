/*
 * Exports the sample inputs through the whole program in each document and image format, then
 * opens every result with a reader of that format. DOCX is read with OpenXml, MHT with MimeKit,
 * XPS, OXPS and EPUB as ZIP entries, RTF, TXT and EMF as raw text or bytes, and pictures with
 * ImageSharp. Each test owns an App, so HOME, the output folder and the logs start empty. The
 * private Export helper runs pages 1 to 4 and returns the paths of the first note and of the saved
 * web page. The format checks look for the same note sentence and the same watermark text, both
 * kept as constants.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Aspose.Words.Loading;
using DocumentFormat.OpenXml.Packaging;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace EvernoteConverter.Tests
{
    /// <summary>The document export types: each output read back by a reader of its format.</summary>
    public class FormatTests : IDisposable
    {
        /// <summary>
        /// A sentence from the first note of Notes.enex that every format must carry through as
        /// readable text.
        /// </summary>
        const string Text = "Pack the red bag and the map.";
        /// <summary>
        /// The watermark text the exported files must carry, found as a header, a first line or a
        /// drawn string depending on the format.
        /// </summary>
        const string Mark = "www.talsatix.example";
        readonly App app = new App();

        /// <summary>
        /// Deleting the App's temporary HOME after each test means the next test's Output holds
        /// only its own dated folder.
        /// </summary>
        public void Dispose() => app.Dispose();

        /// <summary>Exports Notes.enex (its first note has an image) and Saved.mht as this type and
        /// returns the first note's file and the .mht's file.</summary>
        (string Note, string Saved) Export(string type, string extension)
        {
            string shown = app.Run(App.Scan(App.Data("Notes.enex"), App.Data("Saved.mht")).Concat(app.Export(type)).ToArray());
            // Each input's status row must read Complete, or the files read back below could be
            // partial.
            Assert.Contains("0: " + App.Data("Notes.enex") + " | 5 | 2 | Complete", shown);
            Assert.Contains("1: " + App.Data("Saved.mht") + " | 1 | 0 | Complete", shown);
            // Checks that the .mht input was written to its own Data/Saved folder before paths are
            // built from that layout.
            Assert.Contains("Data/Saved/Saved." + extension, app.Written());
            // Each export makes one dated folder under Output, and with a fresh HOME per test the
            // first directory found is this export's.
            string folder = Directory.GetDirectories(app.Output)[0];
            // Note files are named Note-<number>-<title>, so the first note, titled Trip plan,
            // becomes Note-1-Trip plan.
            return (Path.Combine(folder, "Data/Notes/Note-1-Trip plan." + extension), Path.Combine(folder, "Data/Saved/Saved." + extension));
        }

        /// <summary>
        /// Reads one ZIP entry as text, since XPS, OXPS and EPUB are ZIP packages; a missing entry
        /// makes GetEntry return null, and the test then fails with an exception.
        /// </summary>
        static string Zipped(string file, string entry)
        {
            using (ZipArchive zip = ZipFile.OpenRead(file))
            using (var reader = new StreamReader(zip.GetEntry(entry).Open()))
                return reader.ReadToEnd();
        }

        [Theory]
        [InlineData("DOC", "doc")]
        [InlineData("RTF", "rtf")]
        public void RtfHoldsTextImageAndWatermark(string type, string extension)
        {
            (string note, string saved) = Export(type, extension);

            string rtf = File.ReadAllText(note);
            // DOC and RTF exports are both checked as RTF text, which must open with the rtf1
            // group.
            Assert.StartsWith(@"{\rtf1", rtf);
            Assert.Contains(Text, rtf);
            // pngblip marks a PNG picture embedded in the pict group, so the note's image is
            // stored in the file itself.
            Assert.Contains(@"{\pict\pngblip", rtf);
            // The watermark sits in a header group: centred by qc, in colour table entry 2, at
            // size 72 half-points, which is 36 points.
            Assert.Contains(@"{\header\pard\qc\cf2\fs72 " + Mark, rtf);
            Assert.Contains("Blue square below.", File.ReadAllText(saved));
        }

        [Fact]
        public void DocxHoldsTextImageAndWatermark()
        {
            (string note, string saved) = Export("DOCX", "docx");

            using (var doc = WordprocessingDocument.Open(note, false))
            {
                Assert.Contains(Text, doc.MainDocumentPart.Document.Body.InnerText);
                // Exactly one image part and one header part, holding the note's picture and the
                // watermark header.
                Assert.Single(doc.MainDocumentPart.ImageParts);
                Assert.Equal(Mark, doc.MainDocumentPart.HeaderParts.Single().Header.InnerText);
            }
            using (var doc = WordprocessingDocument.Open(saved, false))
                Assert.Contains("Blue square below.", doc.MainDocumentPart.Document.Body.InnerText);
        }

        [Fact]
        public void TxtHoldsTitleTextAndWatermark()
        {
            (string note, string saved) = Export("TXT", "txt");

            string[] lines = File.ReadAllLines(note);
            // The watermark comes first and the note title second, before the body lines.
            Assert.Equal(Mark, lines[0]);
            Assert.Equal("Trip plan", lines[1]);
            Assert.Contains(Text, lines);
            Assert.Contains("Saved note", File.ReadAllLines(saved));
        }

        [Fact]
        public void MhtHoldsTheHtmlAndItsImage()
        {
            (string note, _) = Export("MHT", "mht");

            MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(note);
            Assert.Contains(Text, message.HtmlBody);
            Assert.Contains(Mark, message.HtmlBody);
            MimeKit.MimePart image = message.BodyParts.OfType<MimeKit.MimePart>().Single(p => p.ContentType.MimeType == "image/png");
            // The HTML must reference the PNG part through a cid: URL built from its Content-ID,
            // which ties the image to the page inside the MHT.
            Assert.Contains("cid:" + image.ContentId, message.HtmlBody);
        }

        [Fact]
        public void HtmlFromMhtKeepsItsImage()
        {
            app.Run(App.Scan(App.Data("Saved.mht")).Concat(app.Export("HTML")).ToArray());

            string html = File.ReadAllText(Path.Combine(Directory.GetDirectories(app.Output)[0], "Data/Saved/Saved.html"));
            // Converting from MHT to HTML inlines the picture as a base64 data URI right after its
            // paragraph, with no separate image file.
            Assert.Contains("<p>Blue square below.</p><img src=\"data:image/png;base64,", html);
            Assert.Contains(Mark, html);
        }

        [Theory]
        [InlineData("XPS", "xps", "http://schemas.microsoft.com/xps/2005/06")]
        [InlineData("OXPS", "oxps", "http://schemas.openxps.org/oxps/v1.0")]
        public void XpsHoldsAFixedPageWithTextAndImage(string type, string extension, string ns)
        {
            (string note, string saved) = Export(type, extension);

            // The package relationships name the fixed representation in each format's own
            // namespace, which is what tells XPS from OpenXPS.
            Assert.Contains(ns + "/fixedrepresentation", Zipped(note, "_rels/.rels"));
            string page = Zipped(note, "Documents/1/Pages/1.fpage");
            Assert.Contains("xmlns=\"" + ns + "\"", page);
            Assert.Contains("UnicodeString=\"" + Text + "\"", page);
            Assert.Contains("UnicodeString=\"" + Mark + "\"", page);
            // The image is stored as a package resource and referenced from the page by its
            // absolute part name.
            Assert.Contains("ImageSource=\"/Resources/image1.png\"", page);
            Assert.Contains("UnicodeString=\"Blue square below.\"", Zipped(saved, "Documents/1/Pages/1.fpage"));
        }

        [Fact]
        public void EmfHoldsTextRecords()
        {
            (string note, string saved) = Export("EMF", "emf");

            byte[] emf = File.ReadAllBytes(note);
            // These are EMF header fields: record type 1 at offset 0, the signature at offset 40,
            // and at offset 48 the total size, which must equal the byte count.
            Assert.Equal(1, BitConverter.ToInt32(emf, 0));
            Assert.Equal(" EMF", Encoding.ASCII.GetString(emf, 40, 4));
            Assert.Equal(emf.Length, BitConverter.ToInt32(emf, 48));
            // EMF text records hold UTF-16 strings, so decoding the whole file as Unicode exposes
            // the drawn text.
            Assert.Contains(Text, Encoding.Unicode.GetString(emf));
            Assert.Contains(Mark, Encoding.Unicode.GetString(emf));
            Assert.Contains("Blue square below.", Encoding.Unicode.GetString(File.ReadAllBytes(saved)));
        }

        [Fact]
        public void EpubHoldsXhtmlAndImage()
        {
            (string note, _) = Export("EPUB", "epub");

            // The EPUB container rules require the mimetype entry to come first in the archive.
            using (ZipArchive zip = ZipFile.OpenRead(note))
                Assert.Equal("mimetype", zip.Entries[0].FullName);
            Assert.Equal("application/epub+zip", Zipped(note, "mimetype"));
            Assert.Contains("OEBPS/content.opf", Zipped(note, "META-INF/container.xml"));
            string chapter = Zipped(note, "OEBPS/note.xhtml");
            Assert.Contains("<p>" + Text + "</p>", chapter);
            Assert.Contains("<img src=\"image1.png\"", chapter);
            Assert.Contains(Mark, chapter);
            // The package manifest must list the image so that readers load it with the chapter.
            Assert.Contains("href=\"image1.png\"", Zipped(note, "OEBPS/content.opf"));
        }

        [Theory]
        [InlineData("JPG", "jpg", "JPEG")]
        [InlineData("GIF", "gif", "GIF")]
        [InlineData("BMP", "bmp", "BMP")]
        [InlineData("PNG", "png", "PNG")]
        [InlineData("TIFF", "tiff", "TIFF")]
        public void ImagesShowTheNoteAndItsPicture(string type, string extension, string format)
        {
            (string note, string saved) = Export(type, extension);

            // The detected format name matches the export type except for JPG, whose format is
            // named JPEG.
            Assert.Equal(format, Image.DetectFormat(File.ReadAllBytes(note)).Name);
            Assert.Equal(format, Image.DetectFormat(File.ReadAllBytes(saved)).Name);
            using (Image<Rgb24> image = Image.Load<Rgb24>(note))
            {
                int red = 0;
                // Counts clearly red pixels, those with red above 150 and green and blue both
                // under 80.
                image.ProcessPixelRows(rows =>
                {
                    for (int y = 0; y < rows.Height; y++)
                        foreach (Rgb24 pixel in rows.GetRowSpan(y))
                            if (pixel.R > 150 && pixel.G < 80 && pixel.B < 80)
                                red++;
                });
                // The picture is 40 by 30, or 1200 pixels; more than 600 clearly red ones proves
                // it was drawn while leaving room for scaling and lossy formats such as JPG.
                Assert.True(red > 600, "the note's 40x30 red picture is drawn");
            }
        }

        [Fact]
        public void HtmlCallBackSkipsWebResourcesAndLoadsLocalOnes()
        {
            var callback = new HTMLCallBack();
            // Remote URLs are skipped, while local file references keep the default loading.
            Assert.Equal(ResourceLoadingAction.Skip, callback.ResourceLoading(new ResourceLoadingArgs("https://example.com/a.png", "https://example.com/a.png")));
            Assert.Equal(ResourceLoadingAction.Default, callback.ResourceLoading(new ResourceLoadingArgs("img/a.png", "file:///out/img/a.png")));

            string page = Path.Combine(app.Home, "Web.html");
            // The page has one remote and one local image, and only the local one may reach the
            // MHT.
            File.WriteAllText(page, "<html><head><title>Web</title></head><body><p>Clipped.</p><img src=\"https://example.com/x.png\"><img src=\"" + app.Home + "/red.png\"></body></html>");
            using (var red = new Image<Rgb24>(8, 8, new Rgb24(200, 30, 30)))
                red.SaveAsPng(Path.Combine(app.Home, "red.png"));
            app.Run(App.Scan(page).Concat(app.Export("MHT")).ToArray());

            string saved = Directory.GetFiles(app.Output, "Web.mht", SearchOption.AllDirectories).Single();
            MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(saved);
            Assert.DoesNotContain("example.com", message.HtmlBody);
            // There must be exactly one PNG part, the local red square; the remote image is
            // neither fetched nor referenced.
            Assert.Single(message.BodyParts.OfType<MimeKit.MimePart>(), p => p.ContentType.MimeType == "image/png");
        }
    }
}
