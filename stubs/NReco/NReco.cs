// Stand-in for NReco.PdfGenerator, which is not served here: only the types and members that the
// program calls. It runs wkhtmltopdf from PdfToolPath, as NReco does with its tool path; an MHTML
// file is first turned into the HTML page it holds (through the Aspose.Words stand-in).
using System;
using System.Diagnostics;
using System.IO;

namespace NReco.PdfGenerator
{
    public class LicenseInfo
    {
        public void SetLicenseKey(string owner, string key) { }
    }

    public class HtmlToPdfConverter
    {
        public LicenseInfo License { get; } = new LicenseInfo();
        public string WkHtmlToPdfExeName { get; set; } = "wkhtmltopdf";
        public string PdfToolPath { get; set; }
        public string CustomWkHtmlPageArgs { get; set; }

        /// <summary>Runs wkhtmltopdf on the HTML file; throws when it cannot run or writes no PDF.</summary>
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            // wkhtmltopdf reads no MHTML: such a file is handed on as the HTML page it holds.
            string page = null;
            if (File.ReadAllText(htmlFilePath).IndexOf("MIME-Version:", StringComparison.OrdinalIgnoreCase) >= 0
                && !File.ReadAllText(htmlFilePath).TrimStart().StartsWith("<", StringComparison.Ordinal))
            {
                page = Path.Combine(Path.GetTempPath(), "nreco-" + Guid.NewGuid().ToString("N") + ".html");
                File.WriteAllText(page, Aspose.Words.Writers.RenderHtml(new Aspose.Words.Document(htmlFilePath)));
                htmlFilePath = page;
            }
            try
            {
                Run(htmlFilePath, outputPdfFilePath);
            }
            finally
            {
                if (page != null)
                    File.Delete(page);
            }
        }

        void Run(string htmlFilePath, string outputPdfFilePath)
        {
            var start = new ProcessStartInfo(Path.Combine(PdfToolPath ?? "", WkHtmlToPdfExeName)) { RedirectStandardError = true, RedirectStandardOutput = true };
            start.ArgumentList.Add("-q");
            foreach (string argument in (CustomWkHtmlPageArgs ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
                start.ArgumentList.Add(argument);
            start.ArgumentList.Add(htmlFilePath);
            start.ArgumentList.Add(outputPdfFilePath);
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                if (!process.WaitForExit(120000))
                    process.Kill();
                if (!File.Exists(outputPdfFilePath) || new FileInfo(outputPdfFilePath).Length == 0)
                    throw new Exception("wkhtmltopdf exited with code " + process.ExitCode + ": " + errors);
            }
        }
    }
}
