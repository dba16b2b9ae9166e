/*
 * Exports the same three inputs to MSG, EML and PST through scripted steps, then reads the written
 * files back with MsgReader, MimeKit and ZipArchive to check subject, body, sender and
 * attachments. Each test owns a fresh App that is disposed after it. ExportAll runs the shared
 * scan-and-export script and asserts the per-input status rows before a test looks at the output
 * folder. The last test stops the script after the scan, sets export fields on the main
 * ViewController by hand and calls its private worker by reflection to check the sender fallback.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Xunit;

namespace EvernoteConverter.Tests
{
    /// <summary>PST, MSG and EML export: the written messages read back by MsgReader, MimeKit and
    /// the PST stand-in's own file.</summary>
    public class MailTests : IDisposable
    {
        /// <summary>
        /// Sender address that the exported MSG, EML and PST messages are checked against.
        /// </summary>
        const string Sender = "noreply@mailsender.example";
        readonly App app = new App();

        public void Dispose() => app.Dispose();

        /// <summary>
        /// First subdirectory of the output path; the tests expect the export to create one run
        /// folder there, so index 0 is the one inspected.
        /// </summary>
        string Folder => Directory.GetDirectories(app.Output)[0];

        string ExportAll(string type, params string[] options)
        {
            // Scans three inputs and moves to the export tab. It picks the type and answers the
            // folder dialog with the output path and an empty entry. It then applies any extra
            // option clicks, exports, waits for the back button and shows the status rows.
            string shown = app.Run(App.Scan(App.Data("Notes.enex"), App.Data("Saved.mht"), App.Data("Page.html"))
                .Concat(new[] { "click Next", "pick PopupExportType " + type, "click Browse", app.Output, "" })
                .Concat(options).Concat(new[] { "click Export", "wait BackButton", "show" }).ToArray());
            // Each row reads index: path | notes | attachments | state; Notes.enex gives 5 notes
            // (Note-1 to Note-5) and 2 attachments (photo.png, receipt.txt).
            Assert.Contains("0: " + App.Data("Notes.enex") + " | 5 | 2 | Complete", shown);
            Assert.Contains("1: " + App.Data("Saved.mht") + " | 1 | 0 | Complete", shown);
            Assert.Contains("2: " + App.Data("Page.html") + " | 1 | 0 | Complete", shown);
            return shown;
        }

        /// <summary>
        /// Opens an MSG from a stream; the PST test uses it for entries read out of the archive.
        /// </summary>
        static MsgReader.Outlook.Storage.Message Msg(Stream stream) => new MsgReader.Outlook.Storage.Message(stream);

        [Fact]
        public void MsgExportWritesOneMessagePerNote()
        {
            ExportAll("MSG");

            // Notes are written under Data/<input name>/ as Note-<n>-<title>, and the subject
            // carries the .html name rather than the .msg one.
            using (var note = new MsgReader.Outlook.Storage.Message(Path.Combine(Folder, "Data/Notes/Note-1-Trip plan.msg")))
            {
                Assert.Equal("Note-1-Trip plan.html", note.Subject);
                Assert.Contains("Pack the red bag and the map.", note.BodyText);
                Assert.Equal(Sender, note.Sender.Email);
                // The message does not fix attachment order, so names are sorted before comparing.
                Assert.Equal(new[] { "photo.png", "receipt.txt" }, note.Attachments.OfType<MsgReader.Outlook.Storage.Attachment>().Select(a => a.FileName).OrderBy(n => n));
            }
            using (var saved = new MsgReader.Outlook.Storage.Message(Path.Combine(Folder, "Data/Saved/Saved.msg")))
            {
                Assert.Equal("Saved.mht", saved.Subject);
                Assert.Contains("Blue square below.", saved.BodyText);
            }
            // 7 = 5 notes from Notes.enex plus one message each for Saved.mht and Page.html.
            Assert.Equal(7, Directory.GetFiles(Folder, "*.msg", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void EmlExportWritesOneMessagePerNote()
        {
            ExportAll("EML");

            MimeKit.MimeMessage note = MimeKit.MimeMessage.Load(Path.Combine(Folder, "Data/Notes/Note-1-Trip plan.eml"));
            Assert.Equal("Note-1-Trip plan.html", note.Subject);
            Assert.Contains("Pack the red bag and the map.", note.TextBody);
            Assert.Equal(Sender, note.From.Mailboxes.Single().Address);
            Assert.Equal(new[] { "photo.png", "receipt.txt" }, note.Attachments.Select(a => a.ContentDisposition.FileName).OrderBy(n => n));
            // receipt.txt is the only text attachment; its decoded text, trailing newline
            // included, is compared exactly.
            Assert.Equal("Receipt number 4711\n", note.Attachments.OfType<MimeKit.TextPart>().Single().Text);
            MimeKit.MimeMessage page = MimeKit.MimeMessage.Load(Path.Combine(Folder, "Data/Page/Page.eml"));
            Assert.Equal("Page.html", page.Subject);
            // The HTML page's plain-text body is compared exactly, newlines included.
            Assert.Equal("Page\nA saved web page.\n", page.TextBody);
            // The MHT's content is checked in the HTML body, not the text body.
            Assert.Contains("Blue square below.", MimeKit.MimeMessage.Load(Path.Combine(Folder, "Data/Saved/Saved.eml")).HtmlBody);
        }

        [Fact]
        public void PstExportKeepsAFolderPerPathAndTagFolders()
        {
            // Both advanced options are switched on; the per-path folders and the Tag entries
            // asserted below depend on them.
            ExportAll("PST", "click AdvSetCheck1", "click AdvSetCheck2");

            // The PST name has a fixed prefix and a varying suffix, so it is found by pattern and
            // must be the only match.
            string pst = Directory.GetFiles(Folder, "TalsaTix_*.pst").Single();
            // The PST file is opened as a zip archive, so its folders and messages show up as
            // entry names.
            using (ZipArchive zip = ZipFile.OpenRead(pst))
            {
                string[] names = zip.Entries.Select(e => e.FullName).ToArray();
                Assert.Contains("Data/", names);
                Assert.Contains("Data/travel/1.msg", names);
                Assert.Contains("Data/home/1.msg", names);
                Assert.Equal(3, names.Count(n => n.StartsWith("Data/Tag/") && n.EndsWith(".msg")));
                // Names with exactly one slash sit directly under Data/ with no subfolder; two
                // such messages are expected.
                Assert.Equal(2, names.Count(n => n.StartsWith("Data/") && n.Count(c => c == '/') == 1 && n.EndsWith(".msg")));
                // store.txt holds the store name, which must equal the PST file name without its
                // extension.
                using (var reader = new StreamReader(zip.GetEntry("store.txt").Open()))
                    Assert.Equal(Path.GetFileNameWithoutExtension(pst), reader.ReadToEnd());
                // Zip entry streams cannot seek, so the entry is copied into a MemoryStream before
                // MsgReader reads it.
                var stream = new MemoryStream();
                zip.GetEntry("Data/travel/1.msg").Open().CopyTo(stream);
                using (var message = Msg(stream))
                {
                    Assert.Equal("Note-1-Trip plan.html", message.Subject);
                    Assert.Contains("Pack the red bag and the map.", message.BodyText);
                    Assert.Equal(Sender, message.Sender.Email);
                    // 2 = photo.png and receipt.txt of the Trip plan note.
                    Assert.Equal(2, message.Attachments.Count);
                }
            }
        }

        [Fact]
        public void ARefusedSenderAddressFallsBackToTheFixedOne()
        {
            // Only the scan and the Next step run here; the export fields are set by hand below.
            app.Run(App.Scan(App.Data("Saved.mht")).Concat(new[] { "click Next" }).ToArray());
            ViewController vc = app.Main;
            // Type 2 gives EML output, as the .eml file read below shows.
            vc.iExportType = 2;
            vc.strEmail = "not an address";
            vc.strDestFilePath = app.Output;
            // Reflection calls the private worker directly with null arguments, so it runs on the
            // test thread and finishes before the file is read.
            typeof(ViewController).GetMethod("bkThreadTab4Next_DoWork", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(vc, new object[] { null, null });

            // In this run the message sits in Data/ directly under the output path.
            MimeKit.MimeMessage saved = MimeKit.MimeMessage.Load(Path.Combine(app.Output, "Data/Saved/Saved.eml"));
            // The refused address is replaced by a fixed sender that differs from the Sender
            // constant, and the failure is logged with its thread tag.
            Assert.Equal("noreply@talsatix.example", saved.From.Mailboxes.Single().Address);
            Assert.Contains("in VC.Thread1701", app.ErrorLog);
        }
    }
}
