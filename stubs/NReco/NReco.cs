// Stand-in for NReco.PdfGenerator, which is not served here: only the types and members that the
// program calls. It runs wkhtmltopdf from PdfToolPath, as NReco does with its tool path; an MHTML
// file is first turned into the HTML page it holds (through the Aspose.Words stand-in).
using System;
using System.Collections.Generic;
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
            if (Aspose.Words.Document.IsMime(File.ReadAllText(htmlFilePath).TrimStart()))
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
            var arguments = new List<string> { "-q" };
            arguments.AddRange((CustomWkHtmlPageArgs ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries));
            arguments.Add(htmlFilePath);
            Aspose.Words.Writers.RunTool(Path.Combine(PdfToolPath ?? "", WkHtmlToPdfExeName), arguments, outputPdfFilePath);
        }
    }
}
