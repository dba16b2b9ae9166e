/*
 * Exports to PDF through scripted steps and checks the results with the poppler tools pdfinfo,
 * pdftotext and pdfdetach, reading their standard output as text. One test checks the page count,
 * a stamp on every page, the pages merged in from attachments and the embedded files. The other
 * hides the wkhtmltopdf binary by renaming it, then checks that the PdfSharpCore path still writes
 * the PDF and logs an error. Each test owns a fresh App that is disposed after it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace EvernoteConverter.Tests
{
    /// <summary>PDF export, read back with poppler's pdfinfo, pdftotext and pdfdetach.</summary>
    public class PdfTests : IDisposable
    {
        /// <summary>
        /// Path of the wkhtmltopdf binary that the fallback test renames away and then restores.
        /// </summary>
        const string Link = "/usr/local/bin/wkhtmltopdf";
        readonly App app = new App();

        public void Dispose() => app.Dispose();

        /// <summary>
        /// Passes each argument separately, so paths with spaces need no quoting, and returns the
        /// tool's whole standard output.
        /// </summary>
        static string Tool(string name, params string[] arguments)
        {
            var start = new ProcessStartInfo(name) { RedirectStandardOutput = true };
            foreach (string argument in arguments)
                start.ArgumentList.Add(argument);
            using (Process process = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full pipe buffer cannot stall
                // the child process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>
        /// Resolves a relative path inside the first run folder under the output path.
        /// </summary>
        string Pdf(string relative) => Path.Combine(Directory.GetDirectories(app.Output)[0], relative);

        [Fact]
        public void PdfExportMergesAttachmentsEmbedsThemAndStampsEveryPage()
        {
            string shown = app.Run(App.Scan(App.Data("Papers.enex"), App.Data("Saved.mht"), App.Data("Page.html")).Concat(app.Export("PDF")).ToArray());

            Assert.Contains("0: " + App.Data("Papers.enex") + " | 1 | 4 | Complete", shown);
            Assert.Contains("1: " + App.Data("Saved.mht") + " | 1 | 0 | Complete", shown);
            string note = Pdf("Data/Papers/Note-1-Papers.pdf");
            // 5 pages = the note's own page plus one page for each of its four attachments (PDF,
            // Word, sheet, text).
            Assert.Contains("Pages:           5", Tool("pdfinfo", note));
            string text = Tool("pdftotext", "-layout", note, "-");
            // pdftotext ends each page with a form feed; blank pieces, such as the one after the
            // last feed, are dropped before counting.
            string[] pages = text.Split('\f', StringSplitOptions.RemoveEmptyEntries).Where(p => p.Trim().Length > 0).ToArray();
            Assert.Equal(5, pages.Length);
            // The stamp text must appear on every page, attachment pages included.
            Assert.All(pages, page => Assert.Contains("www.talsatix.com", page));
            Assert.Contains("The papers for the trip.", pages[0]);
            foreach (string attached in new[] { "Attached PDF page", "Attached Word text", "Attached sheet row | 42", "Attached plain text" })
                Assert.Single(pages.Skip(1), page => page.Contains(attached));
            string embedded = Tool("pdfdetach", "-list", note);
            Assert.Contains("4 embedded files", embedded);
            foreach (string name in new[] { "budget.xlsx", "letter.docx", "notes.txt", "plan.pdf" })
                Assert.Contains("img/Note-1-Papers.html/" + name, embedded);
            Assert.Contains("Blue square below.", Tool("pdftotext", Pdf("Data/Saved/Saved.pdf"), "-"));
            Assert.Contains("A saved web page.", Tool("pdftotext", Pdf("Data/Page/Page.pdf"), "-"));
        }

        [Fact]
        public void WithoutWkhtmltopdfTheFallbackStillWritesThePdf()
        {
            // The binary is renamed only if it exists, and the finally block moves it back even
            // when the run or an assert throws, so later tests still find it.
            bool linked = File.Exists(Link);
            if (linked)
                File.Move(Link, Link + ".off");
            try
            {
                string shown = app.Run(App.Scan(App.Data("Notes.enex")).Concat(app.Export("PDF")).ToArray());

                Assert.Contains("0: " + App.Data("Notes.enex") + " | 5 | 2 | Complete", shown);
            }
            finally
            {
                if (linked)
                    File.Move(Link + ".off", Link);
            }
            // These checks run after the binary is restored; they only read the written file.
            string note = Pdf("Data/Notes/Note-1-Trip plan.pdf");
            // pdfinfo's output names PdfSharpCore, showing that the fallback wrote the file.
            Assert.Contains("PdfSharpCore", Tool("pdfinfo", note));
            string text = Tool("pdftotext", note, "-");
            Assert.Contains("Pack the red bag and the map.", text);
            Assert.Contains("www.talsatix.com", text);
            // The fallback still embeds both attachments of Trip plan.
            Assert.Contains("2 embedded files", Tool("pdfdetach", "-list", note));
            // The missing binary is logged under this thread tag.
            Assert.Contains("in VC.Thread104001", app.ErrorLog);
        }
    }
}
