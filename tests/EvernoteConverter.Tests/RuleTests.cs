/*
 * Checks rules of the main ViewController: the input scan into a node tree and its return codes,
 * the encrypted config file and product-type reading, tag folders in HTML export, and the cap of
 * five on exported files and extracted attachments. Some tests call public ViewController members
 * after a "show" run. Others drive scripted export steps and compare the written file list. Each
 * test owns a fresh App that is disposed after it.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EvernoteConverter.Tests
{
    /// <summary>The rules that the jobs rest on: the scan's tree and result codes, the config file,
    /// and the tag folders of the enex split.</summary>
    public class RuleTests : IDisposable
    {
        readonly App app = new App();

        public void Dispose() => app.Dispose();

        [Fact]
        public void ScanBuildsEachFolderOnceAndReturnsItsResultCodes()
        {
            string folder = Path.Combine(app.Home, "notes");
            // Builds notes/Work holding a.enex, b.html and Old/c.enex, plus an empty empty.enex at
            // the top.
            Directory.CreateDirectory(Path.Combine(folder, "Work", "Old"));
            File.Copy(App.Data("Short.enex"), Path.Combine(folder, "Work", "a.enex"));
            File.Copy(App.Data("Page.html"), Path.Combine(folder, "Work", "b.html"));
            File.Copy(App.Data("Short.enex"), Path.Combine(folder, "Work", "Old", "c.enex"));
            File.WriteAllText(Path.Combine(folder, "empty.enex"), "");
            app.Run("show");
            ViewController vc = app.Main;

            // Folder inputs are listed with a trailing _D, file inputs by their plain path.
            vc.inputList.Add(folder + "_D");
            // 0 = the scan succeeded.
            Assert.Equal(0, vc.FillDataforTab2());
            // The top node's only child is Work, so empty.enex does not appear in the tree.
            Node top = Assert.Single(vc.nodeTree.NodeList);
            Node work = Assert.Single(top.NodeList);
            Assert.Equal(new[] { "a.enex", "b.html", "Old" }, work.NodeList.Select(n => n.Name).OrderBy(n => n));
            Node old = work.NodeList.Single(n => n.Name == "Old");
            Assert.Equal("c.enex", Assert.Single(old.NodeList).Name);
            // File nodes (itemFlag 2) under Work carry FileIndex 1 and 2; the folder Old is left
            // out by the flag.
            Assert.Equal(new[] { 1, 2 }, work.NodeList.Where(n => n.itemFlag == 2).Select(n => n.FileIndex).OrderBy(i => i));
            // RootName runs from the scanned folder's name down to the file's folder, joined with
            // forward slashes.
            Assert.Equal("notes/Work/Old", old.NodeList[0].RootName);

            // A second folder with its own Work, and upper-case extensions, in a folder and alone.
            string more = Path.Combine(app.Home, "more");
            Directory.CreateDirectory(Path.Combine(more, "Work"));
            File.Copy(App.Data("Page.html"), Path.Combine(more, "Work", "D.HTML"));
            File.Copy(App.Data("Saved.mht"), Path.Combine(app.Home, "E.MHT"));
            vc.inputList.Add(more + "_D");
            vc.inputList.Add(Path.Combine(app.Home, "E.MHT"));
            // The scan rebuilds the tree from the whole input list; the first Work still has
            // exactly 3 children, so nothing is added twice.
            Assert.Equal(0, vc.FillDataforTab2());
            Assert.Equal(3, vc.nodeTree.NodeList[0].NodeList.Single().NodeList.Count);
            // more/Work/D.HTML is found despite its upper-case extension and gets FileIndex 2.
            Node d = Assert.Single(Assert.Single(vc.nodeTree.NodeList[1].NodeList).NodeList);
            Assert.Equal(2, d.FileIndex);
            // A single file input becomes a top-level node itself, here with FileIndex 3.
            Assert.Equal(3, vc.nodeTree.NodeList[2].FileIndex);

            vc.inputList.Clear();
            vc.inputList.Add(Path.Combine(folder, "empty.enex"));
            // 2 = no usable input: the only file is empty and the tree stays empty.
            Assert.Equal(2, vc.FillDataforTab2());
            Assert.Empty(vc.nodeTree.NodeList);

            vc.inputList.Add(Path.Combine(app.Home, "missing") + "_D");
            // With the empty file and a folder that does not exist both listed, the result is 1.
            Assert.Equal(1, vc.FillDataforTab2());
        }

        [Fact]
        public void ConfigLinesRoundTripThroughSecurityAndCheckProductTypeReadsThem()
        {
            // Encrypt and Decrypt round-trip with the same key, and different keys give different
            // output.
            Assert.Equal("PType:1", Security.Decrypt(Security.Encrypt("PType:1", Constants.ENC_DEC_KEY), Constants.ENC_DEC_KEY));
            Assert.NotEqual(Security.Encrypt("PType:1", "EvernoteConverter"), Security.Encrypt("PType:1", "other key"));
            app.Run("show");
            ViewController vc = app.Main;
            string config = Path.Combine(app.Home, "EvernoteConverter", "Config.plist");
            // The run above leaves Config.plist under the home folder; its first line is the
            // encrypted header and its second the encrypted product-type entry.
            string[] lines = File.ReadAllLines(config);
            Assert.Equal(Constants.PRODUCTNAMEDIR + " config File", Security.Decrypt(lines[0], Constants.ENC_DEC_KEY));
            Assert.Equal("PType:1", Security.Decrypt(lines[1], Constants.ENC_DEC_KEY));
            // CheckProductType returns the 1 held in the PType entry.
            Assert.Equal(1, vc.CheckProductType());

            File.WriteAllLines(config, new[] { lines[0] });
            // Without the entry, CheckProductType returns 0 and the lookup gives an empty string.
            Assert.Equal(0, vc.CheckProductType());
            Assert.Equal("", vc.ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:"));

            File.Delete(config);
            // With the file deleted, CheckProductType returns 3, and afterwards the entry reads 1
            // again.
            Assert.Equal(3, vc.CheckProductType());
            Assert.Equal("1", vc.ReadEntryFromConfigFile(Constants.CONFIGFILE, "PType:"));
        }

        [Fact]
        public void TagOptionsCopyEachNoteIntoItsTagFolders()
        {
            // HTML export with AdvSetCheck1 and AdvSetCheck3 plus the typed tag TRA. As the
            // expected list shows, Trip plan goes to a lower-case tra folder, the other four notes
            // go to Tag, and the attachments go to img.
            app.Run(App.Scan(App.Data("Notes.enex")).Concat(new[]
            {
                "click Next", "pick PopupExportType HTML", "click Browse", app.Output, "",
                "click AdvSetCheck1", "click AdvSetCheck3", "type AdvSetCheck3Text TRA", "click Export", "wait BackButton"
            }).ToArray());

            Assert.Equal(new[]
            {
                "Data/Notes/Tag/Note-2-Chores.html", "Data/Notes/Tag/Note-3-Idea 3.html", "Data/Notes/Tag/Note-4-Idea 4.html",
                "Data/Notes/Tag/Note-5-Idea 5.html", "Data/Notes/img/photo.png", "Data/Notes/img/receipt.txt",
                "Data/Notes/tra/Note-1-Trip plan.html"
            }, app.Written());
        }

        [Fact]
        public void DemoExportsFiveFilesAndExtractsFiveAttachments()
        {
            string folder = Path.Combine(app.Home, "six");
            Directory.CreateDirectory(folder);
            // Six copies of Short.enex, each giving one note and no attachments.
            for (int i = 1; i <= 6; i++)
                File.Copy(App.Data("Short.enex"), Path.Combine(folder, "n" + i + ".enex"));
            // Add Folder is answered with the path and an empty entry, and the run waits for Next
            // after the scan before exporting.
            string shown = app.Run(new[] { "click Add Folder", folder, "", "click Next", "wait NextButton" }.Concat(app.Export("HTML")).ToArray());
            // Splitting on the row ending and subtracting one counts the complete rows: only five
            // of the six inputs export.
            Assert.Equal(5, shown.Split(" | 1 | 0 | Complete").Length - 1);
            Assert.Equal(5, app.Written().Count);

            // Seven text resources f1 to f7, each holding the base64 of "file i", are spliced in
            // right after the note content.
            string resources = string.Concat(Enumerable.Range(1, 7).Select(i =>
                "<resource><data encoding=\"base64\">" + Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("file " + i)) +
                "</data><mime>text/plain</mime><resource-attributes><file-name>f" + i + ".txt</file-name></resource-attributes></resource>"));
            string many = Path.Combine(app.Home, "Many.enex");
            File.WriteAllText(many, File.ReadAllText(App.Data("Short.enex")).Replace("</content>", "</content>" + resources));
            // The output is emptied first, so Written lists only this run's files.
            Directory.Delete(app.Output, true);
            Directory.CreateDirectory(app.Output);
            app.Run(App.Scan(many).Concat(app.Export("Extract Attachments")).ToArray());
            // Files under a .html/ folder are left out; only f1 to f5 of the seven attachments are
            // extracted.
            Assert.Equal(new[] { "f1.txt", "f2.txt", "f3.txt", "f4.txt", "f5.txt" }, app.Written().Where(f => !f.Contains(".html/")).Select(Path.GetFileName));
        }
    }
}
