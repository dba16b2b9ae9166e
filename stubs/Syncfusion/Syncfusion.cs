// Stand-in for Syncfusion's PDF, DocIO and XlsIO libraries, which are not served here: only the
// types and members that the program calls. PDF pages are merged with PdfSharpCore, keeping their
// embedded files; Word and Excel
// files are read with DocumentFormat.OpenXml and their text laid out on pages as the iText
// stand-in does (PdfLayout.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Pdf.IO;

namespace Syncfusion.Pdf
{
    public class PdfDocumentBase
    {
        internal PdfSharpCore.Pdf.PdfDocument Inner = new PdfSharpCore.Pdf.PdfDocument();
        readonly List<(string, string, byte[], bool)> embeddedFiles = new List<(string, string, byte[], bool)>();

        /// <summary>Appends every page of the PDF in the source stream to dest, and keeps the files
        /// embedded in it.</summary>
        public static PdfDocumentBase Merge(PdfDocumentBase dest, object source)
        {
            var data = new MemoryStream();
            ((Stream)source).CopyTo(data);
            data.Position = 0;
            using (PdfSharpCore.Pdf.PdfDocument pdf = PdfReader.Open(data, PdfDocumentOpenMode.Import))
            {
                foreach (PdfSharpCore.Pdf.PdfPage page in pdf.Pages)
                    dest.Inner.AddPage(page);
                dest.embeddedFiles.AddRange(Aspose.Pdf.Attachments.Read(pdf));
            }
            return dest;
        }

        public void Save(Stream stream)
        {
            if (embeddedFiles.Count > 0)
                Aspose.Pdf.Attachments.Write(Inner, embeddedFiles);
            Inner.Save(stream, false);
        }

        readonly List<IDisposable> disposeOnClose = new List<IDisposable>();

        public void DisposeOnClose(IDisposable obj) => disposeOnClose.Add(obj);

        public void Close()
        {
            Inner.Dispose();
            disposeOnClose.ForEach(obj => obj.Dispose());
        }
    }

    public class PdfDocument : PdfDocumentBase
    {
        /// <summary>The text blocks laid out on A4 pages.</summary>
        internal static PdfDocument FromBlocks(List<Aspose.Words.Block> blocks)
        {
            var document = new PdfDocument();
            iText.Html2pdf.PdfLayout.Draw(document.Inner, blocks, 595, 842);
            return document;
        }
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
        public WordDocument(Stream stream, FormatType type)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            Text = new Aspose.Words.Document(new MemoryStream(data.ToArray()), new Aspose.Words.Loading.LoadOptions());
        }

        internal Aspose.Words.Document Text { get; }

        public void Dispose() { }
    }
}

namespace Syncfusion.DocIORenderer
{
    using Syncfusion.DocIO.DLS;
    using Syncfusion.Pdf;

    public class DocIORenderer : IDisposable
    {
        public PdfDocument ConvertToPDF(WordDocument document) => PdfDocument.FromBlocks(Aspose.Words.Writers.Blocks(document.Text));

        public void Dispose() { }
    }
}

namespace Syncfusion.XlsIORenderer
{
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Syncfusion.Pdf;

    public class XlsIORenderer
    {
        /// <summary>Each sheet's name, then a line a row with its cells' values.</summary>
        public PdfDocument ConvertToPDF(Stream stream)
        {
            var blocks = new List<Aspose.Words.Block>();
            using (SpreadsheetDocument book = SpreadsheetDocument.Open(stream, false))
            {
                SharedStringTable strings = book.WorkbookPart.SharedStringTablePart?.SharedStringTable;
                foreach (Sheet sheet in book.WorkbookPart.Workbook.Sheets.OfType<Sheet>())
                {
                    blocks.Add(new Aspose.Words.Block { Text = sheet.Name });
                    var part = (WorksheetPart)book.WorkbookPart.GetPartById(sheet.Id);
                    foreach (Row row in part.Worksheet.Descendants<Row>())
                    {
                        IEnumerable<string> values = row.Elements<Cell>().Select(cell =>
                            cell.DataType?.Value == CellValues.SharedString ? strings.ElementAt(int.Parse(cell.CellValue.Text)).InnerText
                            : cell.DataType?.Value == CellValues.InlineString ? cell.InnerText
                            : cell.CellValue?.Text ?? "");
                        blocks.Add(new Aspose.Words.Block { Text = string.Join(" | ", values) });
                    }
                }
            }
            return PdfDocument.FromBlocks(blocks);
        }
    }
}

namespace Syncfusion.Pdf.Parsing { }
namespace Syncfusion.Pdf.Graphics { }
namespace Syncfusion.Pdf.Grid { }
namespace Syncfusion.Pdf.Tables { }
namespace Syncfusion.XlsIO { }
namespace Syncfusion.OfficeChartToImageConverter { }
