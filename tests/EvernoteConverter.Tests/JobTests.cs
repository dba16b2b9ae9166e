/*
 * Drives the program through App.Run with one test per user job: first start, adding and removing
 * inputs, scanning, export options, exporting, stopping, going back, activating and the About
 * links. Each test gets a fresh HOME, so the config file, the output and the logs start empty.
 * Every show prints a block beginning with Window:, so splitting the printed text on that word
 * makes blocks[n] the nth show plus any alerts printed before the next one; blocks[0] holds what
 * came before the first show. Results are also checked on the ViewController kept in app.Main.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace EvernoteConverter.Tests
{
    /// <summary>One test a job, run through the program as Main.storyboard joins it.</summary>
    public class JobTests : IDisposable
    {
        readonly App app = new App();

        public void Dispose() => app.Dispose();

        [Fact]
        public void FirstStartWritesTheDemoConfigEncryptedAndTheNextStartReadsItBack()
        {
            // The first start finds no config file, so it runs as the demo edition and offers the
            // activation button.
            string shown = app.Run("show");

            Assert.Contains("Window: " + Constants.PRODUCTNAMEDEMO, shown);
            Assert.Contains("<Activate> (ActLic)", shown);
            string config = File.ReadAllText(Path.Combine(app.Home, "EvernoteConverter", "Config.plist"));
            // The saved config must not hold the PType key as plain text.
            Assert.DoesNotContain("PType", config);
            File.AppendAllText(Path.Combine(app.Home, "EvernoteConverter", "Config.plist"), "");

            // A second start in the same HOME must read the file back as product type 1 and leave
            // its text unchanged.
            app.Run("show");
            Assert.Equal("1", app.Main.strProductType);
            Assert.Equal(config, File.ReadAllText(Path.Combine(app.Home, "EvernoteConverter", "Config.plist")));
        }

        [Fact]
        public void AddFilesAddFolderRemoveAndRemoveAll()
        {
            // Notes.enex is added twice and a folder after it; the second Notes.enex is not added
            // again, so the folder takes row 3 and no row 4 appears.
            string shown = app.Run("click Add Files", App.Data("Notes.enex"), App.Data("Short.enex"), App.Data("Page.html"), "",
                "click Add Files", App.Data("Notes.enex"), "",
                "click Add Folder", app.Output, "",
                "show",
                "click Remove",
                "select Tab1Table 0,2", "click Remove", "show",
                "click Remove All", "show");

            // blocks[1] holds the first show plus the alert from Remove with no row selected,
            // blocks[2] follows the removal of rows 0 and 2, and blocks[3] follows Remove All.
            string[] blocks = shown.Split("Window:");
            Assert.Contains("3: " + app.Output, blocks[1]);
            Assert.DoesNotContain(" 4: ", blocks[1]);
            Assert.Contains("Alert: You have not selected any files or folders.", blocks[1]);
            // Removing rows 0 and 2 leaves Short.enex and the folder, renumbered from 0.
            Assert.Contains("0: " + App.Data("Short.enex"), blocks[2]);
            Assert.Contains("1: " + app.Output, blocks[2]);
            Assert.DoesNotContain(" 2: ", blocks[2]);
            Assert.DoesNotContain(" 0: ", blocks[3]);
            Assert.Empty(app.Main.inputList);
        }

        [Fact]
        public void NextScansIntoATreeAndAnUntickedFileIsLeftOut()
        {
            // The folder holds a note, a subfolder with another note, and a text file that is not
            // a note input.
            string folder = Path.Combine(app.Home, "notes");
            Directory.CreateDirectory(Path.Combine(folder, "Work"));
            File.Copy(App.Data("Notes.enex"), Path.Combine(folder, "Notes.enex"));
            File.Copy(App.Data("Short.enex"), Path.Combine(folder, "Work", "Short.enex"));
            File.WriteAllText(Path.Combine(folder, "readme.txt"), "not a note");

            string shown = app.Run("click Add Folder", folder, "", "click Next", "wait NextButton", "show",
                "toggle Tab2OutlineView 2", "show", "click Next", "show");

            string[] blocks = shown.Split("Window:");
            Assert.Contains("File(s) scanning is complete", blocks[1]);
            // Tree rows are numbered in indented order: Root, the added folder, its note, then
            // Work and its note, so row 2 is Notes.enex, which the toggle unticks.
            Assert.Contains("0: [x] Root", blocks[1]);
            Assert.Contains("1:   [x] " + folder, blocks[1]);
            Assert.Contains("2:     [x] Notes.enex", blocks[1]);
            Assert.Contains("3:     [x] Work", blocks[1]);
            Assert.Contains("4:       [x] Short.enex", blocks[1]);
            // Only note inputs are scanned, so readme.txt is left out of the tree.
            Assert.DoesNotContain("readme", blocks[1]);
            // With one of the two files unticked, Root shows the mixed state.
            Assert.Contains("0: [-] Root", blocks[2]);
            Assert.Contains("2:     [ ] Notes.enex", blocks[2]);
            Assert.Contains("Tabs: Export Options", blocks[3]);
            // Only the ticked file reaches the final input list, and its root entry holds the
            // added folder's name and the subfolder.
            Assert.Equal(new[] { Path.Combine(folder, "Work", "Short.enex") }, app.Main.inputListFin);
            Assert.Equal(new[] { "notes/Work" }, app.Main.inputListFinRoot);
        }

        [Fact]
        public void UntickingEveryFileWarnsThatNoneIsSelected()
        {
            // Row 0 is Root, so toggling it unticks every file, and Next must then stay on Select
            // Files with an alert.
            string shown = app.Run(App.Scan(App.Data("Short.enex")).Concat(new[] { "toggle Tab2OutlineView 0", "click Next", "show" }).ToArray());

            Assert.Contains("Alert: You have not selected any files or folders.", shown);
            Assert.Contains("Tabs: Select Files", shown);
        }

        [Fact]
        public void StopOnPage2EndsTheScan()
        {
            string folder = Path.Combine(app.Home, "many");
            Directory.CreateDirectory(folder);
            string note = File.ReadAllText(App.Data("Short.enex"));
            // 3000 files keep the scan running long enough for the stop click to arrive before it
            // ends.
            for (int i = 0; i < 3000; i++)
                File.WriteAllText(Path.Combine(folder, "n" + i + ".enex"), note);

            // Next stays disabled when the stop comes before the first file, so the wait is short.
            AppKit.NSApplication.WaitTimeout = TimeSpan.FromSeconds(10);
            string shown = app.Run("click Add Folder", folder, "", "click Next", "click Tab2StopButton", "wait NextButton", "show");
            // Restores the five-minute wait limit, which is static and would otherwise carry into
            // later runs in this process.
            AppKit.NSApplication.WaitTimeout = TimeSpan.FromMinutes(5);

            Assert.Contains("Alert: Aborted | Are you sure, you want to stop ?", shown);
            Assert.Contains("File(s) scanning is aborted", shown);
            // Fewer than all 3000 files may be counted once the scan has stopped.
            Assert.InRange(app.Main.iTotFilesSelected, 0, 2999);
        }

        [Fact]
        public void Page3SenderSettingsBrowseAndAdvancedOptions()
        {
            // EML is picked first, then HTML with a destination folder, and the first advanced
            // option is ticked and then unticked, with a show after each step.
            string shown = app.Run(App.Scan(App.Data("Short.enex")).Concat(new[]
            {
                "click Next", "pick PopupExportType EML", "show", "pick PopupExportType HTML",
                "click Browse", app.Output, "", "click AdvSetCheck1", "show", "click AdvSetCheck1", "show"
            }).ToArray());

            string[] blocks = shown.Split("Window:");
            // With EML picked, the sender option and its text are shown disabled and empty.
            Assert.Contains("[ ] Set the sender e-mail (SettingsCheck) (disabled)", blocks[1]);
            Assert.Contains("SettingsText: \"\" (disabled)", blocks[1]);
            Assert.Contains("DestPathField: \"" + app.Output + "\"", blocks[2]);
            Assert.Contains("[x] Use tags (AdvSetCheck1)", blocks[2]);
            // The trailing newline pins that no disabled marker follows, so ticking Use tags has
            // enabled the tag prefix option.
            Assert.Contains("[ ] Only tags that start with (AdvSetCheck3)\n", blocks[2]);
            Assert.Contains("AdvSetCheck3Text: \"\"\n", blocks[2]);
            // Unticking Use tags disables the prefix option again.
            Assert.Contains("[ ] Only tags that start with (AdvSetCheck3) (disabled)", blocks[3]);
        }

        [Fact]
        public void ExportToHtmlSplitsTheNotesKeepsTheDemoLimitAndLogsTheRun()
        {
            // Show Report after the export opens the saving log, and the start of that process is
            // checked at the end of this test.
            string shown = app.Run(App.Scan(App.Data("Notes.enex"), App.Data("Page.html"))
                .Concat(app.Export("HTML")).Concat(new[] { "click Show Report" }).ToArray());

            Assert.Contains("Alert: Conversion Complete", shown);
            // The demo edition raises a trial alert during the export.
            Assert.Contains("Alert: Trial version", shown);
            Assert.Contains("0: " + App.Data("Notes.enex") + " | 5 | 2 | Complete", shown);
            Assert.Contains("1: " + App.Data("Page.html") + " | 1 | 0 | Complete", shown);
            // Ordinal order puts the five notes first, then the two resources of Notes.enex, then
            // the page; each input gets its own folder under Data.
            Assert.Equal(new[]
            {
                "Data/Notes/Note-1-Trip plan.html", "Data/Notes/Note-2-Chores.html", "Data/Notes/Note-3-Idea 3.html",
                "Data/Notes/Note-4-Idea 4.html", "Data/Notes/Note-5-Idea 5.html",
                "Data/Notes/img/photo.png", "Data/Notes/img/receipt.txt", "Data/Page/Page.html"
            }, app.Written());
            string page = File.ReadAllText(Directory.GetFiles(app.Output, "Note-1-Trip plan.html", SearchOption.AllDirectories)[0]);
            // Images link into the img folder next to the note, and other resources get both a
            // link and an embed.
            Assert.Contains("<div>Pack the red bag and the map.</div><img src=\"img/photo.png\"", page);
            Assert.Contains("travel", page);
            Assert.Contains("<a href=\"img/receipt.txt\">receipt.txt</a><embed src=\"img/receipt.txt\"", page);
            Assert.Contains("Task:1", File.ReadAllText(Directory.GetFiles(app.Output, "Note-2-Chores.html", SearchOption.AllDirectories)[0]));
            string taskPage = File.ReadAllText(Directory.GetFiles(app.Output, "Note-4-Idea 4.html", SearchOption.AllDirectories)[0]);
            // In note 4, Call Bob is written in italics, and neither Buy milk nor Task:2 appears.
            Assert.Contains("<i>Call Bob</i>", taskPage);
            Assert.DoesNotContain("Buy milk", taskPage);
            Assert.DoesNotContain("Task:2", taskPage);
            // The error log must not carry this code after the run.
            Assert.DoesNotContain("VC.PEF.099", app.ErrorLog);
            Assert.Contains("Saving Type : HTML", app.SavingLog);
            Assert.Contains("No of Notes Saved: 5", app.SavingLog);
            Assert.Contains("Conversion completed successfully", app.SavingLog);
            // The report is opened by starting a process on the saving log, and the error log
            // records that start.
            Assert.Contains("start process '" + Path.Combine(app.LogFolder, "SavingLog.txt") + "'", app.ErrorLog);
        }

        [Fact]
        public void ExtractAttachmentsWritesTheNotesResources()
        {
            string shown = app.Run(App.Scan(App.Data("Notes.enex")).Concat(app.Export("Extract Attachments")).ToArray());

            Assert.Contains("0: " + App.Data("Notes.enex") + " | 5 | 2 | Complete", shown);
            // Each resource is written twice: once in a folder named after the note's HTML file
            // and once directly in img.
            Assert.Equal(new[]
            {
                "Data/Notes/img/Note-1-Trip plan.html/photo.png", "Data/Notes/img/Note-1-Trip plan.html/receipt.txt",
                "Data/Notes/img/photo.png", "Data/Notes/img/receipt.txt"
            }, app.Written());
            // The first receipt found must hold the attachment text exactly, including its final
            // newline.
            Assert.Equal("Receipt number 4711\n", File.ReadAllText(Directory.GetFiles(app.Output, "receipt.txt", SearchOption.AllDirectories)[0]));
        }

        [Fact]
        public void StopDuringAnExportAsksAndStopsIt()
        {
            string big = Path.Combine(app.Home, "Big.html");
            // A page of 30 million characters keeps the export busy, so Stop arrives while the
            // export is still running and before Page.html.
            File.WriteAllText(big, "<html><body>" + new string('x', 30_000_000) + "</body></html>");

            string shown = app.Run(App.Scan(big, App.Data("Page.html")).Concat(new[]
            {
                "click Next", "pick PopupExportType HTML", "click Browse", app.Output, "", "click Export", "click Stop",
                "wait BackButton", "show"
            }).ToArray());

            // Stop asks for confirmation with Ok and Cancel before the export is aborted.
            Assert.Contains("Alert: Aborted | Are you sure, you want to stop ? [Ok] [Cancel]", shown);
            Assert.Contains("Alert: Conversion Aborted", shown);
            // The second input never reaches Complete.
            Assert.DoesNotContain("Page.html | 1 | 0 | Complete", shown);
            Assert.Contains("Conversion aborted.", app.SavingLog);
        }

        [Fact]
        public void BackStepsOnePageBack()
        {
            // After the export, three Backs step from page 4 to pages 3, 2 and 1, each followed by
            // a show.
            string shown = app.Run(App.Scan(App.Data("Short.enex")).Concat(app.Export("HTML")).Concat(new[]
            {
                "click Back", "show", "click Back", "show", "click Back", "show"
            }).ToArray());

            string[] blocks = shown.Split("Window:");
            Assert.Contains("Tabs: Export Options (3 of 4)", blocks[2]);
            // On page 3 the Next button is labelled Export.
            Assert.Contains("<Export> (NextButton)", blocks[2]);
            Assert.Contains("Tabs: Select Files (2 of 4)", blocks[3]);
            Assert.Contains("Tabs: Add Files (1 of 4)", blocks[4]);
            // Page 1 has no Back button, and going back there clears the scanned tree.
            Assert.DoesNotContain("<Back>", blocks[4]);
            Assert.Empty(app.Main.nodeTree.NodeList);
        }

        [Fact]
        public void ActivateDialogRefusesEmptyAndWrongDetails()
        {
            // Activate is clicked with no details, with the e-mail only, and with both, and then
            // OK closes the dialog.
            string shown = app.Run("click ActLic", "show", "click Activate",
                "type EmailText user@example.com", "click Activate",
                "type LicText 0123456789ABCDEF0123456789ABCDEF", "click Activate", "click OK", "show");

            string[] blocks = shown.Split("Window:");
            Assert.Contains("(ActivateLicDlg)", blocks[1]);
            Assert.Contains("Alert: Details Missing | Email id is missing.", blocks[1]);
            Assert.Contains("Alert: Details Missing | License key is missing.", blocks[1]);
            Assert.Contains("Alert: Wrong Details | Wrong Email id or License key.", blocks[1]);
            // Once the dialog closes, the main window shows again, still as the demo edition with
            // product type 1.
            Assert.Contains(Constants.PRODUCTNAMEDEMO + " (ViewController)", blocks[2]);
            Assert.Equal("1", app.Main.strProductType);
        }

        [Fact]
        public void AboutShowsTheDemoEditionAndTheLinksGoToProcessStart()
        {
            // Website, Support and Buy are clicked in the About dialog, then Help, Buy and Support
            // in the main window.
            string shown = app.Run("click About", "show", "click Website", "click Support", "click Buy", "click OK",
                "click Help", "click Buy", "click Support", "show");

            Assert.Contains("Text1: \"" + Constants.PRODUCTNAMEDEMO + "\"", shown);
            Assert.Contains(Constants.PRODUCTNAMEDEMO + " (ViewController)", shown.Split("Window:")[2]);
            foreach (string url in new[] { Constants.WEBSITE, Constants.SUPPORTURL, Constants.BUYURL, Constants.HELPURL })
                Assert.Contains("start process '" + url + "'", app.ErrorLog);
            // Six link clicks give six failed process starts in the error log, three from About
            // and three from the main window, over four distinct addresses.
            Assert.Equal(6, app.ErrorLog.Split("An error occurred trying to start process").Length - 1);
        }
    }
}
