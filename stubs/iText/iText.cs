// Stand-in for iText 7 and pdfHTML, which are not served here: only the types and members that the
// program calls. Their work is the issue "PDF export: NReco, iText, Aspose.Pdf and Syncfusion
// replacements"; until then they throw NotSupportedException naming it.
using System;
using System.IO;

namespace iText.Kernel.Pdf
{
    internal static class Pending
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("Not written yet: the issue \"PDF export: NReco, iText, Aspose.Pdf and Syncfusion replacements\"");
    }

    public class PdfVersion
    {
        public static readonly PdfVersion PDF_2_0 = new PdfVersion();
    }

    public class WriterProperties
    {
        public WriterProperties SetPdfVersion(PdfVersion version) => throw Pending.Error();
    }

    public class PdfWriter
    {
        public PdfWriter(Stream stream, WriterProperties properties) => throw Pending.Error();
        public PdfWriter(string fileName) => throw Pending.Error();
        public PdfWriter SetSmartMode(bool smartMode) => throw Pending.Error();
    }

    public class PdfReader
    {
        public PdfReader(string fileName) => throw Pending.Error();
    }

    public class PdfPage
    {
        public PdfStream NewContentStreamBefore() => throw Pending.Error();
    }

    public class PdfStream { }

    public class PdfResources { }

    public class PdfDocument
    {
        public PdfDocument(PdfWriter writer) => throw Pending.Error();
        public PdfDocument(PdfReader reader, PdfWriter writer) => throw Pending.Error();

        public void SetDefaultPageSize(Geom.PageSize pageSize) => throw Pending.Error();
        public Geom.PageSize GetDefaultPageSize() => throw Pending.Error();
        public PdfPage GetFirstPage() => throw Pending.Error();
        public PdfPage GetPage(int pageNumber) => throw Pending.Error();
        public int GetNumberOfPages() => throw Pending.Error();
        public void Close() => throw Pending.Error();
    }
}

namespace iText.Kernel.Geom
{
    public class PageSize
    {
        public static readonly PageSize A4 = new PageSize(595, 842);
        public PageSize(float width, float height) { Width = width; Height = height; }
        public PageSize(PageSize size) : this(size.Width, size.Height) { }
        public float Width { get; }
        public float Height { get; }
    }
}

namespace iText.Kernel.Pdf.Canvas
{
    using iText.Kernel.Colors;
    using iText.Kernel.Pdf.Extgstate;

    public class PdfCanvas
    {
        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document) => throw Pending.Error();
        public PdfCanvas(PdfPage page) => throw Pending.Error();
        public PdfCanvas SetFillColor(Color color) => throw Pending.Error();
        public PdfCanvas SaveState() => throw Pending.Error();
        public PdfCanvas RestoreState() => throw Pending.Error();
        public PdfCanvas SetExtGState(PdfExtGState state) => throw Pending.Error();
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState
    {
        public PdfExtGState SetFillOpacity(float opacity) => throw Pending.Error();
    }
}

namespace iText.Kernel.Colors
{
    public class Color { }

    public class ColorConstants
    {
        public static readonly Color RED = new Color();
    }
}

namespace iText.IO.Font
{
    public class FontProgram { }

    public class FontProgramFactory
    {
        public static FontProgram CreateFont(string fontName) => throw Kernel.Pdf.Pending.Error();
    }
}

namespace iText.Kernel.Font
{
    using iText.IO.Font;

    public class PdfFont { }

    public class PdfFontFactory
    {
        public static PdfFont CreateFont(FontProgram fontProgram) => throw Pdf.Pending.Error();
    }
}

namespace iText.Layout.Properties
{
    public enum TextAlignment { LEFT, CENTER, RIGHT }
    public enum VerticalAlignment { TOP, MIDDLE, BOTTOM }
}

namespace iText.Layout.Element
{
    using iText.Kernel.Font;

    public class Paragraph
    {
        public Paragraph(string text) => throw Kernel.Pdf.Pending.Error();
        public Paragraph SetFont(PdfFont font) => throw Kernel.Pdf.Pending.Error();
        public Paragraph SetFontSize(float fontSize) => throw Kernel.Pdf.Pending.Error();
    }
}

namespace iText.Layout
{
    using iText.Kernel.Pdf.Canvas;
    using iText.Layout.Element;
    using iText.Layout.Properties;

    public class Canvas
    {
        public Canvas(PdfCanvas canvas, Kernel.Geom.PageSize rootArea) => throw Kernel.Pdf.Pending.Error();
        public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle) => throw Kernel.Pdf.Pending.Error();
    }
}

namespace iText.Html2pdf
{
    using iText.Kernel.Pdf;

    public class ConverterProperties
    {
        public ConverterProperties SetBaseUri(string baseUri) => throw Pending.Error();
        public ConverterProperties SetContinuousContainerEnabled(bool enabled) => throw Pending.Error();
        public ConverterProperties SetCreateAcroForm(bool create) => throw Pending.Error();
    }

    public class HtmlConverter
    {
        public static void ConvertToPdf(Stream htmlStream, PdfDocument pdfDocument, ConverterProperties properties) => throw Pending.Error();
    }
}
