// Stand-in for Syncfusion's PDF, DocIO and XlsIO libraries, which are not served here: only the
// types and members that the program calls. Their work is the issue "PDF export: NReco, iText,
// Aspose.Pdf and Syncfusion replacements"; until then they throw NotSupportedException naming it.
using System;
using System.IO;

namespace Syncfusion.Pdf
{
    internal static class Pending
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("Not written yet: the issue \"PDF export: NReco, iText, Aspose.Pdf and Syncfusion replacements\"");
    }

    public class PdfDocumentBase
    {
        public static PdfDocumentBase Merge(PdfDocumentBase dest, object source) => throw Pending.Error();
        public void Save(Stream stream) => throw Pending.Error();
        public void Close() => throw Pending.Error();
    }

    public class PdfDocument : PdfDocumentBase
    {
        public PdfDocument() => throw Pending.Error();
    }
}

namespace Syncfusion.DocIO
{
    public enum FormatType { Word2013 }
}

namespace Syncfusion.DocIO.DLS
{
    public class WordDocument : IDisposable
    {
        public WordDocument(Stream stream, FormatType type) => throw Pdf.Pending.Error();
        public void Dispose() { }
    }
}

namespace Syncfusion.DocIORenderer
{
    using Syncfusion.DocIO.DLS;
    using Syncfusion.Pdf;

    public class DocIORenderer : IDisposable
    {
        public PdfDocument ConvertToPDF(WordDocument document) => throw Pending.Error();
        public void Dispose() { }
    }
}

namespace Syncfusion.XlsIORenderer
{
    using Syncfusion.Pdf;

    public class XlsIORenderer
    {
        public PdfDocument ConvertToPDF(Stream stream) => throw Pending.Error();
    }
}

namespace Syncfusion.Pdf.Parsing { }
namespace Syncfusion.Pdf.Graphics { }
namespace Syncfusion.Pdf.Grid { }
namespace Syncfusion.Pdf.Tables { }
namespace Syncfusion.XlsIO { }
namespace Syncfusion.OfficeChartToImageConverter { }
