// Part of the iText stand-in (also used by the Syncfusion one): lays text paragraphs and images out
// on PDF pages with PdfSharpCore, top to bottom, a new page when one is full.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;

namespace iText.Html2pdf
{
    internal static class PdfLayout
    {
        const double Margin = 50;

        static PdfLayout()
        {
            if (MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl == null)
                MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
        }

        /// <summary>The named font, else DejaVu Sans where the machine lacks it.</summary>
        public static XFont Font(string name, double size)
        {
            try
            {
                return new XFont(name ?? "DejaVu Sans", size);
            }
            catch (Exception)
            {
                return new XFont("DejaVu Sans", size);
            }
        }

        public static void Draw(PdfDocument document, List<Aspose.Words.Block> blocks, double width, double height)
        {
            XFont font = Font("DejaVu Sans", 11);
            XGraphics graphics = null;
            double y = 0;
            void NewPage()
            {
                graphics?.Dispose();
                PdfPage page = document.AddPage();
                page.Width = XUnit.FromPoint(width);
                page.Height = XUnit.FromPoint(height);
                graphics = XGraphics.FromPdfPage(page);
                y = Margin;
            }
            NewPage();
            foreach (Aspose.Words.Block block in blocks)
            {
                if (block.Text != null)
                {
                    foreach (string line in Lines(graphics, block.Text, font, width - 2 * Margin))
                    {
                        if (y + 14 > height - Margin)
                            NewPage();
                        graphics.DrawString(line, font, XBrushes.Black, new XPoint(Margin, y), XStringFormats.TopLeft);
                        y += 14;
                    }
                    y += 6;
                    continue;
                }
                byte[] bytes = block.Image.Bytes;
                using (XImage image = XImage.FromStream(() => new MemoryStream(bytes)))
                {
                    double scale = Math.Min(1, Math.Min((width - 2 * Margin) / image.PointWidth, (height - 2 * Margin) / image.PointHeight));
                    if (y + image.PointHeight * scale > height - Margin)
                        NewPage();
                    graphics.DrawImage(image, Margin, y, image.PointWidth * scale, image.PointHeight * scale);
                    y += image.PointHeight * scale + 6;
                }
            }
            graphics.Dispose();
        }

        static IEnumerable<string> Lines(XGraphics graphics, string text, XFont font, double width)
        {
            string line = "";
            foreach (string word in text.Split(' '))
            {
                string longer = line.Length == 0 ? word : line + " " + word;
                if (line.Length > 0 && graphics.MeasureString(longer, font).Width > width)
                {
                    yield return line;
                    line = word;
                }
                else
                    line = longer;
            }
            if (line.Length > 0)
                yield return line;
        }
    }
}
