// Stand-in for Aspose.Words' savers, which are not served here. Each format is written as a real
// file of its kind from the document's title, text blocks, images and watermark:
// HTML (images as data URIs) and MHTML (MimeKit); DOCX (DocumentFormat.OpenXml); PDF through
// wkhtmltopdf and JPEG, GIF, BMP, PNG, TIFF through wkhtmltoimage and SixLabors.ImageSharp;
// written plainly here: text, RTF, EPUB (a zip of XHTML), XPS and OpenXPS (a zip with one fixed
// page), EMF (text records). DOC is saved as RTF, which Word opens under the .doc name.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using HtmlAgilityPack;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;

namespace Aspose.Words
{
    /// <summary>A paragraph of text, or an image.</summary>
    internal sealed class Block
    {
        public string Text;
        public ImageData Image;
    }

    internal static class ImageTools
    {
        /// <summary>The file extension of the image's format, or null when it is no image.</summary>
        public static string Extension(byte[] bytes)
        {
            IImageFormat format = Image.DetectFormat(bytes);
            return format?.FileExtensions.First();
        }

        /// <summary>The image as PNG or JPEG, the two formats every writer here can hold.</summary>
        public static ImageData PngOrJpeg(ImageData image)
        {
            if (image.Extension == "png" || image.Extension == "jpg" || image.Extension == "jpeg")
                return image;
            using (Image loaded = Image.Load(image.Bytes))
            {
                var png = new MemoryStream();
                loaded.SaveAsPng(png);
                return new ImageData { Bytes = png.ToArray(), Extension = "png" };
            }
        }

        public static (int Width, int Height) Size(byte[] bytes)
        {
            IImageInfo info = Image.Identify(bytes);
            return (info.Width, info.Height);
        }
    }

    internal static class Writers
    {
        static readonly HashSet<string> BlockTags = new HashSet<string>
        {
            "p", "div", "br", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "table", "ul", "ol", "pre",
            "blockquote", "section", "article", "header", "footer", "hr", "dl", "dt", "dd", "form", "body", "en-note"
        };

        /// <summary>
        /// Every format is built from the HTML body, title, images and watermark texts alone, so
        /// fonts, layout, tables and page setup are not carried over as in Aspose.Words. Formats
        /// other than HTML, MHTML, PDF and the image formats keep only the text blocks and
        /// pictures.
        /// </summary>
        public static void Save(Document doc, string fileName, SaveFormat format)
        {
            switch (format)
            {
                case SaveFormat.Html:
                    // Images are written inside the page as data URIs, whereas Aspose.Words by
                    // default saves them as files beside the HTML. The watermark becomes a fixed,
                    // rotated div rather than a shape.
                    File.WriteAllText(fileName, RenderHtml(doc));
                    break;
                case SaveFormat.Mhtml:
                    SaveMhtml(doc, fileName);
                    break;
                case SaveFormat.Text:
                    File.WriteAllText(fileName, string.Join(Environment.NewLine, doc.Watermarks.Concat(Blocks(doc).Where(b => b.Text != null).Select(b => b.Text))) + Environment.NewLine);
                    break;
                case SaveFormat.Rtf:
                case SaveFormat.Doc:
                    File.WriteAllText(fileName, Rtf(doc), Encoding.ASCII);
                    break;
                case SaveFormat.Docx:
                    SaveDocx(doc, fileName);
                    break;
                case SaveFormat.Pdf:
                    // Needs the wkhtmltopdf program on the PATH, and that program's browser engine
                    // lays out the PDF from the HTML. Aspose.Words lays out and writes PDF itself,
                    // with no outside program.
                    Render(doc, fileName, "wkhtmltopdf");
                    break;
                case SaveFormat.Xps:
                    SaveXps(doc, fileName, "http://schemas.microsoft.com/xps/2005/06", "http://schemas.microsoft.com/xps/2005/06/fixedrepresentation");
                    break;
                case SaveFormat.OpenXps:
                    SaveXps(doc, fileName, "http://schemas.openxps.org/oxps/v1.0", "http://schemas.openxps.org/oxps/v1.0/fixedrepresentation");
                    break;
                case SaveFormat.Emf:
                    SaveEmf(doc, fileName);
                    break;
                case SaveFormat.Epub:
                    SaveEpub(doc, fileName);
                    break;
                default:
                    SaveImage(doc, fileName, format);
                    break;
            }
        }

        /// <summary>The document's paragraphs and images in order, the title first when the text
        /// does not hold it.</summary>
        internal static List<Block> Blocks(Document doc)
        {
            var blocks = new List<Block>();
            var text = new StringBuilder();
            Walk(doc, doc.Body, blocks, text);
            Flush(blocks, text);
            string title = doc.Title;
            if (title.Length > 0 && !blocks.Any(b => b.Text != null && b.Text.Contains(title)))
                blocks.Insert(0, new Block { Text = title });
            return blocks;
        }

        static void Walk(Document doc, HtmlNode node, List<Block> blocks, StringBuilder text)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                text.Append(WebUtility.HtmlDecode(node.InnerText));
                return;
            }
            if (node.NodeType != HtmlNodeType.Element && node.NodeType != HtmlNodeType.Document)
                return;
            string name = node.Name.ToLowerInvariant();
            if (name == "script" || name == "style" || name == "head" || name == "title")
                return;
            if (name == "img")
            {
                Flush(blocks, text);
                if (doc.Images.TryGetValue(node.GetAttributeValue("src", ""), out ImageData image))
                    blocks.Add(new Block { Image = image });
                return;
            }
            bool block = BlockTags.Contains(name);
            if (block)
                Flush(blocks, text);
            foreach (HtmlNode child in node.ChildNodes)
                Walk(doc, child, blocks, text);
            if (block)
                Flush(blocks, text);
            else if (name == "td" || name == "th")
                text.Append(' ');
        }

        static void Flush(List<Block> blocks, StringBuilder text)
        {
            string line = Regex.Replace(text.ToString(), @"\s+", " ").Trim();
            if (line.Length > 0)
                blocks.Add(new Block { Text = line });
            text.Clear();
        }

        /// <summary>The document as one HTML page: images as data URIs, the watermark as grey
        /// rotated text across the page.</summary>
        internal static string RenderHtml(Document doc)
        {
            string body = doc.Body.InnerHtml;
            foreach (KeyValuePair<string, ImageData> image in doc.Images)
                body = body.Replace("\"" + image.Key + "\"", "\"data:" + MimeType(image.Value.Extension) + ";base64," + Convert.ToBase64String(image.Value.Bytes) + "\"");
            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>")
                .Append(WebUtility.HtmlEncode(doc.Title)).Append("</title></head><body>\n");
            foreach (string mark in doc.Watermarks)
                html.Append("<div style=\"position:fixed;top:45%;left:0;width:100%;text-align:center;font:48px Arial;color:#999;opacity:0.5;-webkit-transform:rotate(-40deg);transform:rotate(-40deg)\">")
                    .Append(WebUtility.HtmlEncode(mark)).Append("</div>\n");
            return html.Append(body).Append("\n</body></html>\n").ToString();
        }

        static string MimeType(string extension) => extension == "jpg" ? "image/jpeg" : extension == "tif" ? "image/tiff" : "image/" + extension;

        static void SaveMhtml(Document doc, string fileName)
        {
            string body = doc.Body.InnerHtml;
            var related = new MimeKit.Multipart("related");
            var html = new MimeKit.TextPart("html");
            related.Add(html);
            int n = 0;
            foreach (KeyValuePair<string, ImageData> image in doc.Images)
            {
                string id = "image" + (++n) + "@note";
                body = body.Replace("\"" + image.Key + "\"", "\"cid:" + id + "\"");
                related.Add(new MimeKit.MimePart(MimeType(image.Value.Extension))
                {
                    Content = new MimeKit.MimeContent(new MemoryStream(image.Value.Bytes)),
                    ContentId = id,
                    ContentTransferEncoding = MimeKit.ContentEncoding.Base64,
                    FileName = "image" + n + "." + image.Value.Extension
                });
            }
            // The watermark is a plain grey div above the body text, not a shape.
            string marks = string.Concat(doc.Watermarks.Select(m => "<div style=\"color:#999\">" + WebUtility.HtmlEncode(m) + "</div>\n"));
            html.Text = "<html><head><meta charset=\"utf-8\"><title>" + WebUtility.HtmlEncode(doc.Title) + "</title></head><body>\n" + marks + body + "\n</body></html>";
            var message = new MimeKit.MimeMessage { Subject = doc.Title, Body = related };
            message.WriteTo(fileName);
        }

        static string Rtf(Document doc)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}{\colortbl;\red0\green0\blue0;\red153\green153\blue153;}");
            // RTF holds the watermark as grey, centred header text, not the WordArt shape that
            // Aspose.Words writes. Each image is turned into PNG or JPEG first.
            foreach (string mark in doc.Watermarks)
                rtf.Append(@"{\header\pard\qc\cf2\fs72 ").Append(RtfText(mark)).Append(@"\par}");
            rtf.Append("\n");
            foreach (Block block in Blocks(doc))
            {
                if (block.Text != null)
                {
                    rtf.Append(@"\pard\f0\fs22 ").Append(RtfText(block.Text)).Append("\\par\n");
                    continue;
                }
                ImageData image = ImageTools.PngOrJpeg(block.Image);
                (int width, int height) = ImageTools.Size(image.Bytes);
                rtf.Append(@"\pard{\pict").Append(image.Extension == "png" ? @"\pngblip" : @"\jpegblip")
                    .Append(@"\picw").Append(width).Append(@"\pich").Append(height)
                    .Append(@"\picwgoal").Append(width * 15).Append(@"\pichgoal").Append(height * 15).Append('\n')
                    .Append(Convert.ToHexString(image.Bytes)).Append("}\\par\n");
            }
            return rtf.Append('}').ToString();
        }

        static string RtfText(string text)
        {
            var rtf = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c > 127)
                    rtf.Append(@"\u").Append((short)c).Append('?');
                else
                    rtf.Append(c);
            }
            return rtf.ToString();
        }

        static void SaveDocx(Document doc, string fileName)
        {
            using (var package = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Create(fileName, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var main = package.AddMainDocumentPart();
                var body = new DocumentFormat.OpenXml.Wordprocessing.Body();
                uint id = 0;
                foreach (Block block in Blocks(doc))
                {
                    if (block.Text != null)
                    {
                        body.Append(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(new DocumentFormat.OpenXml.Wordprocessing.Run(
                            new DocumentFormat.OpenXml.Wordprocessing.Text(block.Text) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })));
                        continue;
                    }
                    ImageData image = ImageTools.PngOrJpeg(block.Image);
                    var part = main.AddImagePart(image.Extension == "png" ? DocumentFormat.OpenXml.Packaging.ImagePartType.Png : DocumentFormat.OpenXml.Packaging.ImagePartType.Jpeg);
                    part.FeedData(new MemoryStream(image.Bytes));
                    (int width, int height) = ImageTools.Size(image.Bytes);
                    body.Append(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(new DocumentFormat.OpenXml.Wordprocessing.Run(
                        DocxPicture(main.GetIdOfPart(part), ++id, width * 9525L, height * 9525L))));
                }
                var section = new DocumentFormat.OpenXml.Wordprocessing.SectionProperties();
                // Each watermark becomes a plain grey paragraph in its own default header, not a
                // rotated shape. The header type set on the watermark's HeaderFooter is not kept.
                foreach (string mark in doc.Watermarks)
                {
                    var header = main.AddNewPart<DocumentFormat.OpenXml.Packaging.HeaderPart>();
                    header.Header = new DocumentFormat.OpenXml.Wordprocessing.Header(new DocumentFormat.OpenXml.Wordprocessing.Paragraph(
                        new DocumentFormat.OpenXml.Wordprocessing.Run(
                            new DocumentFormat.OpenXml.Wordprocessing.RunProperties(new DocumentFormat.OpenXml.Wordprocessing.Color { Val = "999999" }),
                            new DocumentFormat.OpenXml.Wordprocessing.Text(mark))));
                    section.Append(new DocumentFormat.OpenXml.Wordprocessing.HeaderReference
                    {
                        Type = DocumentFormat.OpenXml.Wordprocessing.HeaderFooterValues.Default,
                        Id = main.GetIdOfPart(header)
                    });
                }
                body.Append(section);
                main.Document = new DocumentFormat.OpenXml.Wordprocessing.Document(body);
                main.Document.Save();
            }
        }

        static DocumentFormat.OpenXml.Wordprocessing.Drawing DocxPicture(string relationshipId, uint id, long cx, long cy)
        {
            const string a = "http://schemas.openxmlformats.org/drawingml/2006/main";
            const string pic = "http://schemas.openxmlformats.org/drawingml/2006/picture";
            string xml =
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" xmlns:a=\"" + a + "\" xmlns:pic=\"" + pic + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">" +
                "<wp:inline distT=\"0\" distB=\"0\" distL=\"0\" distR=\"0\"><wp:extent cx=\"" + cx + "\" cy=\"" + cy + "\"/><wp:docPr id=\"" + id + "\" name=\"Picture " + id + "\"/>" +
                "<a:graphic><a:graphicData uri=\"" + pic + "\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"" + id + "\" name=\"Picture " + id + "\"/><pic:cNvPicPr/></pic:nvPicPr>" +
                "<pic:blipFill><a:blip r:embed=\"" + relationshipId + "\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>" +
                "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"" + cx + "\" cy=\"" + cy + "\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>" +
                "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>";
            return new DocumentFormat.OpenXml.Wordprocessing.Drawing(xml);
        }

        /// <summary>The paragraphs of a DOCX file as HTML, for loading one.</summary>
        internal static string DocxToHtml(byte[] bytes)
        {
            using (var package = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(new MemoryStream(bytes), false))
            {
                var html = new StringBuilder("<html><head><title></title></head><body>");
                foreach (var paragraph in package.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>())
                    html.Append("<p>").Append(WebUtility.HtmlEncode(paragraph.InnerText)).Append("</p>");
                return html.Append("</body></html>").ToString();
            }
        }

        /// <summary>Runs wkhtmltopdf or wkhtmltoimage on the document's HTML.</summary>
        static void Render(Document doc, string fileName, string tool, params string[] options)
        {
            string folder = Path.Combine(Path.GetTempPath(), "words-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string page = Path.Combine(folder, "page.html");
                File.WriteAllText(page, RenderHtml(doc), Encoding.UTF8);
                RunTool(tool, new[] { "-q", "--enable-local-file-access" }.Concat(options).Concat(new[] { page }), fileName);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Runs wkhtmltopdf or wkhtmltoimage with these arguments and the output file;
        /// throws when it writes no output.</summary>
        internal static void RunTool(string tool, IEnumerable<string> arguments, string output)
        {
            var start = new ProcessStartInfo(tool) { RedirectStandardError = true, RedirectStandardOutput = true };
            foreach (string argument in arguments.Concat(new[] { output }))
                start.ArgumentList.Add(argument);
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                if (!process.WaitForExit(120000))
                    process.Kill();
                if (!File.Exists(output) || new FileInfo(output).Length == 0)
                    throw new IOException(tool + " wrote no " + output + ": " + errors);
            }
        }

        static void SaveImage(Document doc, string fileName, SaveFormat format)
        {
            string png = fileName + ".render.png";
            // The whole document is rendered as one image 800 pixels wide, however long it is,
            // whereas Aspose.Words renders a laid-out page. TIFF therefore gets a single frame.
            // This step needs wkhtmltoimage on the PATH.
            Render(doc, png, "wkhtmltoimage", "--format", "png", "--width", "800");
            try
            {
                if (format == SaveFormat.Png)
                {
                    File.Copy(png, fileName, true);
                    return;
                }
                using (Image image = Image.Load(png))
                {
                    switch (format)
                    {
                        case SaveFormat.Jpeg:
                            image.SaveAsJpeg(fileName);
                            break;
                        case SaveFormat.Gif:
                            image.SaveAsGif(fileName);
                            break;
                        case SaveFormat.Bmp:
                            image.SaveAsBmp(fileName);
                            break;
                        default:
                            image.SaveAsTiff(fileName);
                            break;
                    }
                }
            }
            finally
            {
                File.Delete(png);
            }
        }

        static void SaveEpub(Document doc, string fileName)
        {
            XNamespace x = "http://www.w3.org/1999/xhtml";
            var body = new XElement(x + "body");
            var manifest = new StringBuilder();
            foreach (string mark in doc.Watermarks)
                body.Add(new XElement(x + "p", new XAttribute("class", "watermark"), mark));
            int n = 0;
            File.Delete(fileName);
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                ZipArchiveEntry mimetype = zip.CreateEntry("mimetype", CompressionLevel.NoCompression);
                using (var writer = new StreamWriter(mimetype.Open(), new UTF8Encoding(false)))
                    writer.Write("application/epub+zip");
                foreach (Block block in Blocks(doc))
                {
                    if (block.Text != null)
                    {
                        body.Add(new XElement(x + "p", block.Text));
                        continue;
                    }
                    ImageData image = ImageTools.PngOrJpeg(block.Image);
                    string name = "image" + (++n) + "." + image.Extension;
                    using (Stream entry = zip.CreateEntry("OEBPS/" + name).Open())
                        entry.Write(image.Bytes, 0, image.Bytes.Length);
                    manifest.Append("<item id=\"img" + n + "\" href=\"" + name + "\" media-type=\"" + MimeType(image.Extension) + "\"/>");
                    body.Add(new XElement(x + "p", new XElement(x + "img", new XAttribute("src", name), new XAttribute("alt", name))));
                }
                string title = WebUtility.HtmlEncode(doc.Title.Length > 0 ? doc.Title : Path.GetFileNameWithoutExtension(fileName));
                var chapter = new XDocument(new XElement(x + "html", new XElement(x + "head", new XElement(x + "title", WebUtility.HtmlDecode(title))), body));
                Write(zip, "META-INF/container.xml", "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>");
                Write(zip, "OEBPS/content.opf", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\"><metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:identifier id=\"id\">urn:uuid:" + Guid.NewGuid() + "</dc:identifier><dc:title>" + title + "</dc:title><dc:language>en</dc:language><meta property=\"dcterms:modified\">" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") + "</meta></metadata><manifest><item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"nav\"/><item id=\"note\" href=\"note.xhtml\" media-type=\"application/xhtml+xml\"/>" + manifest + "</manifest><spine><itemref idref=\"note\"/></spine></package>");
                Write(zip, "OEBPS/nav.xhtml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><head><title>" + title + "</title></head><body><nav epub:type=\"toc\"><ol><li><a href=\"note.xhtml\">" + title + "</a></li></ol></nav></body></html>");
                Write(zip, "OEBPS/note.xhtml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" + chapter.ToString());
            }
        }

        static void Write(ZipArchive zip, string name, string text)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write(text);
        }

        /// <summary>XPS or OpenXPS: one fixed page, its text as Glyphs in an embedded font, its
        /// images as image brushes. The page grows to hold everything.</summary>
        static void SaveXps(Document doc, string fileName, XNamespace ns, string fixedRepresentation)
        {
            // Needs DejaVu Sans at one of these two paths and throws FileNotFoundException
            // otherwise, whereas Aspose.Words embeds the fonts the document uses.
            string font = new[] { "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", "/usr/share/fonts/TTF/DejaVuSans.ttf" }.FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("No TrueType font for the XPS glyphs (fonts-dejavu-core)");
            var page = new XElement(ns + "FixedPage", new XAttribute("Width", 816), new XAttribute(XNamespace.Xml + "lang", "en-US"));
            var types = new Dictionary<string, string> { ["rels"] = "application/vnd.openxmlformats-package.relationships+xml", ["ttf"] = "application/vnd.ms-opentype" };
            var parts = new List<(string Name, byte[] Data)>();
            double y = 60;
            foreach (Block block in doc.Watermarks.Select(m => new Block { Text = m }).Concat(Blocks(doc)))
            {
                if (block.Text != null)
                {
                    // Lines break at 90 characters rather than by measured text width, and every
                    // line uses the one font at size 12.
                    foreach (string line in Wrap(block.Text, 90))
                    {
                        page.Add(new XElement(ns + "Glyphs", new XAttribute("FontUri", "/Resources/Font.ttf"), new XAttribute("FontRenderingEmSize", 12),
                            new XAttribute("OriginX", 48), new XAttribute("OriginY", y), new XAttribute("Fill", "#FF000000"),
                            new XAttribute("UnicodeString", line.StartsWith("{", StringComparison.Ordinal) ? "{}" + line : line)));
                        y += 18;
                    }
                    y += 6;
                    continue;
                }
                ImageData image = ImageTools.PngOrJpeg(block.Image);
                string name = "/Resources/image" + (parts.Count + 1) + "." + image.Extension;
                parts.Add((name, image.Bytes));
                types[image.Extension] = MimeType(image.Extension);
                (int width, int height) = ImageTools.Size(image.Bytes);
                string box = "0,0," + width + "," + height;
                string port = "48," + y + "," + width + "," + height;
                page.Add(new XElement(ns + "Path", new XAttribute("Data", "M 48," + y + " L " + (48 + width) + "," + y + " " + (48 + width) + "," + (y + height) + " 48," + (y + height) + " Z"),
                    new XElement(ns + "Path.Fill", new XElement(ns + "ImageBrush", new XAttribute("ImageSource", name),
                        new XAttribute("Viewbox", box), new XAttribute("ViewboxUnits", "Absolute"), new XAttribute("Viewport", port), new XAttribute("ViewportUnits", "Absolute")))));
                y += height + 12;
            }
            page.Add(new XAttribute("Height", Math.Max(1056, (int)y + 60)));
            string fdseq = "application/vnd.ms-package.xps-fixeddocumentsequence+xml";
            string fdoc = "application/vnd.ms-package.xps-fixeddocument+xml";
            string fpage = "application/vnd.ms-package.xps-fixedpage+xml";
            File.Delete(fileName);
            using (ZipArchive zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
            {
                Write(zip, "[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">"
                    + string.Concat(types.Select(t => "<Default Extension=\"" + t.Key + "\" ContentType=\"" + t.Value + "\"/>"))
                    + "<Override PartName=\"/FixedDocumentSequence.fdseq\" ContentType=\"" + fdseq + "\"/><Override PartName=\"/Documents/1/FixedDocument.fdoc\" ContentType=\"" + fdoc + "\"/><Override PartName=\"/Documents/1/Pages/1.fpage\" ContentType=\"" + fpage + "\"/></Types>");
                Write(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Type=\"" + fixedRepresentation + "\" Target=\"/FixedDocumentSequence.fdseq\" Id=\"R0\"/></Relationships>");
                Write(zip, "FixedDocumentSequence.fdseq", "<FixedDocumentSequence xmlns=\"" + ns + "\"><DocumentReference Source=\"/Documents/1/FixedDocument.fdoc\"/></FixedDocumentSequence>");
                Write(zip, "Documents/1/FixedDocument.fdoc", "<FixedDocument xmlns=\"" + ns + "\"><PageContent Source=\"/Documents/1/Pages/1.fpage\"/></FixedDocument>");
                Write(zip, "Documents/1/Pages/1.fpage", page.ToString());
                Write(zip, "Documents/1/Pages/_rels/1.fpage.rels", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + string.Concat(new[] { "/Resources/Font.ttf" }.Concat(parts.Select(p => p.Name)).Select((p, i) => "<Relationship Type=\"http://schemas.microsoft.com/xps/2005/06/required-resource\" Target=\"" + p + "\" Id=\"R" + i + "\"/>"))
                    + "</Relationships>");
                zip.CreateEntryFromFile(font, "Resources/Font.ttf");
                foreach ((string name, byte[] data) in parts)
                    using (Stream entry = zip.CreateEntry(name.TrimStart('/')).Open())
                        entry.Write(data, 0, data.Length);
            }
        }

        static IEnumerable<string> Wrap(string text, int width)
        {
            var line = new StringBuilder();
            foreach (string word in text.Split(' '))
            {
                if (line.Length > 0 && line.Length + word.Length >= width)
                {
                    yield return line.ToString();
                    line.Clear();
                }
                line.Append(line.Length > 0 ? " " : "").Append(word);
            }
            if (line.Length > 0)
                yield return line.ToString();
        }

        /// <summary>EMF: a header, one EMR_EXTTEXTOUTW record a line of text, and the end record.</summary>
        static void SaveEmf(Document doc, string fileName)
        {
            // Only text is drawn, one record per line, with no images or formatting, whereas
            // Aspose.Words renders the page with its pictures into the metafile.
            var lines = doc.Watermarks.Concat(Blocks(doc).Where(b => b.Text != null).SelectMany(b => Wrap(b.Text, 90))).ToList();
            int height = 40 + lines.Count * 20;
            var records = new MemoryStream();
            var writer = new BinaryWriter(records);
            for (int i = 0; i < lines.Count; i++)
            {
                byte[] text = Encoding.Unicode.GetBytes(lines[i]);
                int padded = (text.Length + 3) / 4 * 4;
                int size = 76 + padded + lines[i].Length * 4;
                int top = 20 + i * 20;
                writer.Write(84);
                writer.Write(size);
                WriteRect(writer, 20, top, 800, top + 20);
                writer.Write(1);
                writer.Write(0f);
                writer.Write(0f);
                writer.Write(20);
                writer.Write(top);
                writer.Write(lines[i].Length);
                writer.Write(76);
                writer.Write(0);
                WriteRect(writer, 0, 0, -1, -1);
                writer.Write(76 + padded);
                writer.Write(text);
                writer.Write(new byte[padded - text.Length]);
                for (int c = 0; c < lines[i].Length; c++)
                    writer.Write(8);
            }
            writer.Write(14);
            writer.Write(20);
            writer.Write(0);
            writer.Write(16);
            writer.Write(20);
            writer.Flush();
            using (var file = new BinaryWriter(File.Create(fileName)))
            {
                file.Write(1);
                file.Write(88);
                WriteRect(file, 0, 0, 820, height);
                WriteRect(file, 0, 0, 820 * 26, height * 26);
                file.Write(0x464D4520);
                file.Write(0x10000);
                file.Write((int)(88 + records.Length));
                file.Write(lines.Count + 2);
                file.Write((short)1);
                file.Write((short)0);
                file.Write(0);
                file.Write(0);
                file.Write(0);
                file.Write(1024);
                file.Write(768);
                file.Write(270);
                file.Write(203);
                file.Write(records.ToArray());
            }
        }

        static void WriteRect(BinaryWriter writer, int left, int top, int right, int bottom)
        {
            writer.Write(left);
            writer.Write(top);
            writer.Write(right);
            writer.Write(bottom);
        }
    }
}
