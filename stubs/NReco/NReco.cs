// Stand-in for NReco.PdfGenerator, which is not served here: only the types and members that the
// program calls. Their work is the issue "PDF export: NReco, iText, Aspose.Pdf and Syncfusion
// replacements"; until then they throw NotSupportedException naming it.
using System;

namespace NReco.PdfGenerator
{
    public class LicenseInfo
    {
        public void SetLicenseKey(string owner, string key) { }
    }

    public class HtmlToPdfConverter
    {
        public LicenseInfo License { get; } = new LicenseInfo();
        public string WkHtmlToPdfExeName { get; set; }
        public string PdfToolPath { get; set; }
        public string CustomWkHtmlPageArgs { get; set; }

        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath) =>
            throw new NotSupportedException("Not written yet: the issue \"PDF export: NReco, iText, Aspose.Pdf and Syncfusion replacements\"");
    }
}
