// Stand-in for iText 7 and pdfHTML, which are not served here: only the types and members that the
// program calls, doing the work through PdfSharpCore. HtmlConverter lays the HTML's text and images
// out on pages itself (PdfLayout.cs), so it needs no outside tool; PdfCanvas draws with XGraphics.
using System;
using System.Collections.Generic;
using System.IO;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf.IO;

namespace iText.Kernel.Pdf
{
    /// <summary>
    /// Imitates iText 7 writing, canvas text and HTML conversion over PdfSharpCore; a PdfDocument
    /// collects every canvas's XGraphics so Close can dispose them before saving.
    /// </summary>
    public class PdfVersion
    {
        public static readonly PdfVersion PDF_2_0 = new PdfVersion();
    }

    public class WriterProperties
    {
        /// <summary>
        /// The version is ignored here, whereas iText writes the PDF in the version asked for.
        /// </summary>
        public WriterProperties SetPdfVersion(PdfVersion version) => this;
    }

    public class PdfWriter
    {
        public PdfWriter(Stream stream, WriterProperties properties) { Stream = stream; }
        public PdfWriter(string fileName) { FileName = fileName; }

        internal Stream Stream { get; }
        internal string FileName { get; }

        /// <summary>
        /// Ignored here; in iText, smart mode reuses identical resources.
        /// </summary>
        public PdfWriter SetSmartMode(bool smartMode) => this;
    }

    public class PdfReader
    {
        public PdfReader(string fileName) { FileName = fileName; }
        internal string FileName { get; }
    }

    public class PdfStream { }

    public class PdfResources { }

    public class PdfPage
    {
        internal PdfPage(PdfDocument document, PdfSharpCore.Pdf.PdfPage page)
        {
            Document = document;
            Inner = page;
        }

        internal PdfDocument Document { get; }
        internal PdfSharpCore.Pdf.PdfPage Inner { get; }

        /// <summary>
        /// Returns a stream tied to no page, while iText inserts it ahead of the page's existing
        /// content.
        /// </summary>
        public PdfStream NewContentStreamBefore() => new PdfStream();
    }

    public class PdfDocument
    {
        readonly PdfWriter writer;
        Geom.PageSize pageSize = Geom.PageSize.A4;
        internal readonly List<XGraphics> Graphics = new List<XGraphics>();

        public PdfDocument(PdfWriter writer)
        {
            this.writer = writer;
            Inner = new PdfSharpCore.Pdf.PdfDocument();
        }

        /// <summary>Opens the reader's PDF to be changed and written to the writer.</summary>
        public PdfDocument(PdfReader reader, PdfWriter writer)
        {
            this.writer = writer;
            Inner = PdfSharpCore.Pdf.IO.PdfReader.Open(new MemoryStream(File.ReadAllBytes(reader.FileName)), PdfDocumentOpenMode.Modify);
            if (Inner.PageCount > 0)
                pageSize = new Geom.PageSize((float)Inner.Pages[0].Width.Point, (float)Inner.Pages[0].Height.Point);
        }

        internal PdfSharpCore.Pdf.PdfDocument Inner { get; }

        public void SetDefaultPageSize(Geom.PageSize pageSize) { this.pageSize = pageSize; }
        public Geom.PageSize GetDefaultPageSize() => pageSize;
        public PdfPage GetFirstPage() => GetPage(1);
        public PdfPage GetPage(int pageNumber) => new PdfPage(this, Inner.Pages[pageNumber - 1]);
        public int GetNumberOfPages() => Inner.PageCount;

        /// <summary>Finishes the drawing and writes the document to the writer's file or stream.</summary>
        public void Close()
        {
            foreach (XGraphics graphics in Graphics)
                graphics.Dispose();
            Graphics.Clear();
            if (writer.Stream != null)
                Inner.Save(writer.Stream, true);
            else
                Inner.Save(writer.FileName);
            Inner.Dispose();
        }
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
        readonly Stack<XGraphicsState> states = new Stack<XGraphicsState>();

        /// <summary>
        /// Ignores its arguments, leaving Page and Graphics null, whereas iText draws into the
        /// given stream.
        /// </summary>
        public PdfCanvas(PdfStream contentStream, PdfResources resources, PdfDocument document) { }

        public PdfCanvas(PdfPage page)
        {
            Page = page;
            Graphics = XGraphics.FromPdfPage(page.Inner, XGraphicsPdfPageOptions.Append);
            page.Document.Graphics.Add(Graphics);
        }

        internal PdfPage Page { get; }
        internal XGraphics Graphics { get; }
        internal Color FillColor { get; private set; } = ColorConstants.BLACK;
        internal float FillOpacity { get; private set; } = 1;

        public PdfCanvas SetFillColor(Color color)
        {
            FillColor = color;
            return this;
        }

        public PdfCanvas SetExtGState(PdfExtGState state)
        {
            FillOpacity = state.FillOpacity;
            return this;
        }

        public PdfCanvas SaveState()
        {
            states.Push(Graphics?.Save());
            return this;
        }

        /// <summary>
        /// The fill colour stays as set, whereas iText's restore also brings back the saved colour.
        /// </summary>
        public PdfCanvas RestoreState()
        {
            XGraphicsState state = states.Pop();
            if (state != null)
                Graphics.Restore(state);
            FillOpacity = 1;
            return this;
        }
    }
}

namespace iText.Kernel.Pdf.Extgstate
{
    public class PdfExtGState
    {
        internal float FillOpacity { get; private set; } = 1;

        public PdfExtGState SetFillOpacity(float opacity)
        {
            FillOpacity = opacity;
            return this;
        }
    }
}

namespace iText.Kernel.Colors
{
    public class Color
    {
        internal Color(int red, int green, int blue) { Red = red; Green = green; Blue = blue; }
        internal int Red { get; }
        internal int Green { get; }
        internal int Blue { get; }
    }

    public class ColorConstants
    {
        public static readonly Color RED = new Color(255, 0, 0);
        public static readonly Color BLACK = new Color(0, 0, 0);
    }
}

namespace iText.IO.Font
{
    public class FontProgram
    {
        internal FontProgram(string name) { Name = name; }
        internal string Name { get; }
    }

    public class FontProgramFactory
    {
        /// <summary>
        /// Keeps only the name, never loading a font as iText does.
        /// </summary>
        public static FontProgram CreateFont(string fontName) => new FontProgram(fontName);
    }
}

namespace iText.Kernel.Font
{
    using iText.IO.Font;

    public class PdfFont
    {
        internal PdfFont(string name) { Name = name; }
        internal string Name { get; }
    }

    public class PdfFontFactory
    {
        public static PdfFont CreateFont(FontProgram fontProgram) => new PdfFont(fontProgram.Name);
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
        public Paragraph(string text) { Text = text; }

        internal string Text { get; }
        internal PdfFont Font { get; private set; }
        internal float FontSize { get; private set; } = 12;

        public Paragraph SetFont(PdfFont font)
        {
            Font = font;
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }
    }
}

namespace iText.Layout
{
    using iText.Kernel.Pdf.Canvas;
    using iText.Layout.Element;
    using iText.Layout.Properties;

    public class Canvas
    {
        readonly PdfCanvas canvas;
        readonly Kernel.Geom.PageSize area;

        public Canvas(PdfCanvas canvas, Kernel.Geom.PageSize rootArea)
        {
            this.canvas = canvas;
            area = rootArea;
        }

        /// <summary>Draws the paragraph at (x, y), measured from the page's lower left corner as in
        /// iText, aligned on that point, in the canvas' fill colour and opacity.</summary>
        public Canvas ShowTextAligned(Paragraph p, float x, float y, int pageNumber, TextAlignment textAlign, VerticalAlignment vertAlign, float radAngle)
        {
            // pageNumber and radAngle are ignored, so text is never rotated as in iText, and
            // vertical alignment counts only for centred text.
            XFont font = Html2pdf.PdfLayout.Font(p.Font?.Name, p.FontSize);
            var brush = new XSolidBrush(XColor.FromArgb((int)(canvas.FillOpacity * 255), canvas.FillColor.Red, canvas.FillColor.Green, canvas.FillColor.Blue));
            XStringFormat format = textAlign == TextAlignment.CENTER
                ? (vertAlign == VerticalAlignment.TOP ? XStringFormats.TopCenter : vertAlign == VerticalAlignment.BOTTOM ? XStringFormats.BottomCenter : XStringFormats.Center)
                : textAlign == TextAlignment.RIGHT ? XStringFormats.TopRight : XStringFormats.TopLeft;
            double height = canvas.Page?.Inner.Height.Point ?? area.Height;
            canvas.Graphics.DrawString(p.Text, font, brush, new XPoint(x, height - y), format);
            return this;
        }
    }
}

namespace iText.Html2pdf
{
    using iText.Kernel.Pdf;

    public class ConverterProperties
    {
        internal string BaseUri { get; private set; }

        public ConverterProperties SetBaseUri(string baseUri)
        {
            BaseUri = baseUri;
            return this;
        }

        public ConverterProperties SetContinuousContainerEnabled(bool enabled) => this;
        public ConverterProperties SetCreateAcroForm(bool create) => this;
    }

    public class HtmlConverter
    {
        /// <summary>Lays the HTML's text and images out on pages of the document's default size,
        /// then closes the document, which writes it.</summary>
        public static void ConvertToPdf(Stream htmlStream, PdfDocument pdfDocument, ConverterProperties properties)
        {
            var options = new Aspose.Words.Loading.HtmlLoadOptions { BaseUri = properties?.BaseUri };
            var html = new Aspose.Words.Document(htmlStream, options);
            PdfLayout.Draw(pdfDocument.Inner, Aspose.Words.Writers.Blocks(html), pdfDocument.GetDefaultPageSize().Width, pdfDocument.GetDefaultPageSize().Height);
            pdfDocument.Close();
        }
    }
}
