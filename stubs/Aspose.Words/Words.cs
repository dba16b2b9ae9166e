// Stand-in for Aspose.Words, which is not served here: only the types and members that the
// program calls. A document is kept as HTML (HtmlAgilityPack) with its images loaded, plus the
// node tree that the watermark is built in; Writers.cs saves it in each format.
// Loads: HTML (stream or path, images through BaseUri and the resource callback), MHT/MHTML
// (MimeKit), DOCX (DocumentFormat.OpenXml) and plain text, told apart by their content.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Aspose.Words.Drawing;
using Aspose.Words.Loading;
using HtmlAgilityPack;

namespace Aspose.Words
{
    public enum SaveFormat { Html, Mhtml, Text, Rtf, Doc, Docx, Pdf, Xps, OpenXps, Emf, Epub, Jpeg, Gif, Bmp, Png, Tiff }

    public enum HeaderFooterType { HeaderEven, HeaderPrimary, FooterEven, FooterPrimary, HeaderFirst, FooterFirst }

    public abstract class Node
    {
        public Document Document { get; internal set; }
        public CompositeNode ParentNode { get; internal set; }

        public virtual Node Clone(bool isCloneChildren) => (Node)MemberwiseClone();
    }

    public abstract class CompositeNode : Node
    {
        internal List<Node> Children = new List<Node>();

        public Node AppendChild(Node newChild)
        {
            newChild.ParentNode = this;
            Children.Add(newChild);
            return newChild;
        }

        public override Node Clone(bool isCloneChildren)
        {
            var copy = (CompositeNode)base.Clone(isCloneChildren);
            copy.ParentNode = null;
            copy.Children = new List<Node>();
            if (isCloneChildren)
                foreach (Node child in Children)
                    copy.AppendChild(child.Clone(true));
            return copy;
        }

        internal IEnumerable<Node> Descendants() =>
            Children.SelectMany(c => new[] { c }.Concat(c is CompositeNode n ? n.Descendants() : Enumerable.Empty<Node>()));
    }

    public class Paragraph : CompositeNode
    {
        public Paragraph(Document doc) { Document = doc; }
    }

    public class HeaderFooter : CompositeNode
    {
        public HeaderFooter(Document doc, HeaderFooterType headerFooterType)
        {
            Document = doc;
            HeaderFooterType = headerFooterType;
        }

        public HeaderFooterType HeaderFooterType { get; }
    }

    public class HeaderFooterCollection : IEnumerable<HeaderFooter>
    {
        readonly Section section;

        internal HeaderFooterCollection(Section section) { this.section = section; }

        public HeaderFooter this[HeaderFooterType headerFooterType] =>
            this.FirstOrDefault(h => h.HeaderFooterType == headerFooterType);

        public void Add(HeaderFooter node) => section.AppendChild(node);

        public IEnumerator<HeaderFooter> GetEnumerator() => section.Children.OfType<HeaderFooter>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Section : CompositeNode
    {
        public Section(Document doc)
        {
            Document = doc;
            HeadersFooters = new HeaderFooterCollection(this);
        }

        public HeaderFooterCollection HeadersFooters { get; }
    }

    /// <summary>An image of the document: its bytes and the file extension of its format.</summary>
    internal sealed class ImageData
    {
        public byte[] Bytes;
        public string Extension;
    }

    public class Document : CompositeNode
    {
        internal HtmlDocument Html = new HtmlDocument();
        internal readonly Dictionary<string, ImageData> Images = new Dictionary<string, ImageData>();

        public Document()
        {
            Document = this;
            AppendChild(new Section(this));
            Html.LoadHtml("<html><head><title></title></head><body></body></html>");
        }

        public Document(string fileName) : this()
        {
            Load(File.ReadAllBytes(fileName), new LoadOptions(), Path.GetDirectoryName(Path.GetFullPath(fileName)) + "/");
        }

        /// <summary>Reads the whole stream from its start, as the document must be stored there.</summary>
        public Document(Stream stream, LoadOptions loadOptions) : this()
        {
            if (stream.CanSeek)
                stream.Position = 0;
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            string baseUri = (loadOptions as HtmlLoadOptions)?.BaseUri;
            Load(buffer.ToArray(), loadOptions ?? new LoadOptions(), string.IsNullOrEmpty(baseUri) ? Directory.GetCurrentDirectory() + "/" : baseUri);
        }

        public IEnumerable<Section> Sections => Children.OfType<Section>().ToList();

        public void Save(string fileName, SaveFormat saveFormat) => Writers.Save(this, fileName, saveFormat);

        /// <summary>The title of the document: its HTML title, else empty.</summary>
        internal string Title => WebUtility.HtmlDecode(Html.DocumentNode.SelectSingleNode("//title")?.InnerText ?? "").Trim();

        /// <summary>The texts of the watermark shapes in the headers.</summary>
        internal List<string> Watermarks => Descendants().OfType<Shape>()
            .Where(s => s.TextPath.Text != null && s.ParentNode?.ParentNode is HeaderFooter)
            .Select(s => s.TextPath.Text).Distinct().ToList();

        internal HtmlNode Body => Html.DocumentNode.SelectSingleNode("//body") ?? Html.DocumentNode;

        /// <summary>Adds an image at the end of the body and returns the key it is kept under.</summary>
        internal string AddImage(byte[] bytes, string extension)
        {
            string key = "res:" + (Images.Count + 1);
            Images[key] = new ImageData { Bytes = bytes, Extension = extension };
            return key;
        }

        void Load(byte[] bytes, LoadOptions options, string baseUri)
        {
            // With no encoding given, the bytes are read as UTF-8, whereas Aspose.Words detects
            // the encoding of what it loads.
            Encoding encoding = options.Encoding ?? Encoding.UTF8;
            // Only DOCX (any data starting with PK), MIME, HTML and plain text are told apart
            // here. An RTF or DOC file, which Aspose.Words would load in its own format, is read
            // as plain text.
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                // Keeps only each paragraph's text, so the images, tables and formatting that
                // Aspose.Words loads from a DOCX are lost.
                LoadHtml(Writers.DocxToHtml(bytes), options, baseUri, null);
                return;
            }
            string text = encoding.GetString(bytes);
            string start = text.TrimStart();
            if (IsMime(start))
            {
                MimeKit.MimeMessage message = MimeKit.MimeMessage.Load(new MemoryStream(bytes));
                var parts = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
                foreach (MimeKit.MimePart part in message.BodyParts.OfType<MimeKit.MimePart>())
                {
                    var data = new MemoryStream();
                    part.Content?.DecodeTo(data);
                    if (part.ContentId != null)
                        parts["cid:" + part.ContentId] = data.ToArray();
                    if (part.ContentLocation != null)
                        parts[part.ContentLocation.ToString()] = data.ToArray();
                }
                string html = message.HtmlBody ?? "<html><body><pre>" + WebUtility.HtmlEncode(message.TextBody ?? "") + "</pre></body></html>";
                Uri location = message.BodyParts.OfType<MimeKit.TextPart>().FirstOrDefault(p => p.IsHtml)?.ContentLocation;
                LoadHtml(html, options, location != null && location.IsAbsoluteUri ? location.ToString() : baseUri, parts);
            }
            else if (options is HtmlLoadOptions || start.StartsWith("<", StringComparison.Ordinal))
            {
                LoadHtml(text, options, baseUri, null);
            }
            else
            {
                var html = new StringBuilder("<html><head><title></title></head><body>");
                foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
                    html.Append("<p>").Append(WebUtility.HtmlEncode(line)).Append("</p>");
                LoadHtml(html.Append("</body></html>").ToString(), options, baseUri, null);
            }
        }

        /// <summary>Whether the text is a MIME message (MHT, EML): headers naming its MIME version
        /// and content type, then a blank line.</summary>
        internal static bool IsMime(string text)
        {
            int end = text.IndexOf("\n\n", StringComparison.Ordinal);
            int crlf = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            string headers = text.Substring(0, Math.Max(0, crlf >= 0 && (end < 0 || crlf < end) ? crlf : end));
            return headers.IndexOf("Content-Type:", StringComparison.OrdinalIgnoreCase) >= 0
                && headers.IndexOf("MIME-Version:", StringComparison.OrdinalIgnoreCase) >= 0
                && !text.StartsWith("<", StringComparison.Ordinal);
        }

        /// <summary>Parses the HTML and loads each image: the resource callback is asked first (an
        /// image it skips is left out), then the image comes from the MIME parts, a data URI, or the
        /// file its address names, resolved against baseUri. Nothing is fetched from the web.</summary>
        void LoadHtml(string html, LoadOptions options, string baseUri, Dictionary<string, byte[]> parts)
        {
            Html = new HtmlDocument();
            Html.LoadHtml(html);
            IResourceLoadingCallback callback = (options as HtmlLoadOptions)?.ResourceLoadingCallback;
            foreach (HtmlNode img in Html.DocumentNode.SelectNodes("//img") ?? Enumerable.Empty<HtmlNode>())
            {
                string src = WebUtility.HtmlDecode(img.GetAttributeValue("src", "")).Trim();
                byte[] bytes = null;
                string resolved = src;
                if (src.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
                {
                    int comma = src.IndexOf(',');
                    if (comma > 0 && src.Substring(0, comma).EndsWith(";base64", StringComparison.OrdinalIgnoreCase))
                        bytes = Convert.FromBase64String(src.Substring(comma + 1));
                }
                else if (src.Length > 0)
                {
                    resolved = Resolve(baseUri, src);
                    // The callback is asked only about images with an address, not about data
                    // URIs, style sheets or other resources as in Aspose.Words. UserProvided
                    // counts as Default, since these arguments offer no way to hand over data.
                    if (callback != null && callback.ResourceLoading(new ResourceLoadingArgs(src, resolved)) == ResourceLoadingAction.Skip)
                    {
                        img.Remove();
                        continue;
                    }
                    bool inParts = parts != null && (parts.TryGetValue(src, out bytes) || parts.TryGetValue(resolved, out bytes));
                    if (!inParts && Uri.TryCreate(resolved, UriKind.Absolute, out Uri uri) && uri.IsFile && File.Exists(uri.LocalPath))
                        bytes = File.ReadAllBytes(uri.LocalPath);
                }
                // An image that cannot be had stays a link to its address.
                string extension = bytes == null ? null : ImageTools.Extension(bytes);
                if (extension == null)
                    continue;
                img.SetAttributeValue("src", AddImage(bytes, extension));
            }
        }

        static string Resolve(string baseUri, string src)
        {
            if (Uri.TryCreate(src, UriKind.Absolute, out Uri absolute) && !src.StartsWith("/", StringComparison.Ordinal))
                return absolute.ToString();
            string basePath = baseUri;
            if (baseUri.StartsWith("/", StringComparison.Ordinal))
                basePath = "file://" + baseUri + (baseUri.EndsWith("/", StringComparison.Ordinal) ? "" : "/");
            return Uri.TryCreate(new Uri(basePath), Uri.UnescapeDataString(src), out Uri uri) ? uri.ToString() : src;
        }
    }

    public class DocumentBuilder
    {
        readonly Document document;

        public DocumentBuilder(Document doc) { document = doc; }

        /// <summary>
        /// Appends the image at the end of the body rather than at the builder's cursor, which
        /// Aspose.Words places at the start of the document. The returned Shape belongs to no node
        /// tree, so setting its size or position changes nothing that is saved.
        /// </summary>
        public Shape InsertImage(string fileName)
        {
            byte[] bytes = File.ReadAllBytes(fileName);
            string key = document.AddImage(bytes, ImageTools.Extension(bytes));
            document.Body.AppendChild(HtmlNode.CreateNode("<p><img src=\"" + key + "\"/></p>"));
            return new Shape(document, ShapeType.Image);
        }
    }
}

namespace Aspose.Words.Loading
{
    public class LoadOptions
    {
        public System.Text.Encoding Encoding { get; set; }
    }

    public class HtmlLoadOptions : LoadOptions
    {
        /// <summary>The folder (or URI) that relative addresses in the HTML are resolved against.</summary>
        public string BaseUri { get; set; }
        public IResourceLoadingCallback ResourceLoadingCallback { get; set; }
    }

    public enum ResourceLoadingAction { Default, Skip, UserProvided }

    public class ResourceLoadingArgs
    {
        public ResourceLoadingArgs(string originalUri, string uri)
        {
            OriginalUri = originalUri;
            Uri = uri;
        }

        /// <summary>The address as the document writes it.</summary>
        public string OriginalUri { get; }
        /// <summary>The address resolved against the base URI.</summary>
        public string Uri { get; }
    }

    public interface IResourceLoadingCallback
    {
        ResourceLoadingAction ResourceLoading(ResourceLoadingArgs args);
    }
}

namespace Aspose.Words.Drawing
{
    using System.Drawing;

    public enum ShapeType { Image, TextPlainText }
    public enum RelativeHorizontalPosition { Page }
    public enum RelativeVerticalPosition { Page }
    public enum WrapType { None }
    public enum VerticalAlignment { Center }
    public enum HorizontalAlignment { Center }

    public class TextPath
    {
        public string Text { get; set; }
        public string FontFamily { get; set; }
    }

    public class Fill
    {
        public Color Color { get; set; }
    }

    public class Shape : CompositeNode
    {
        public Shape(Document doc, ShapeType shapeType)
        {
            Document = doc;
            ShapeType = shapeType;
        }

        public ShapeType ShapeType { get; }
        public string Name { get; set; }
        public TextPath TextPath { get; private set; } = new TextPath();
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public Fill Fill { get; private set; } = new Fill();
        public Color StrokeColor { get; set; }
        public RelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public RelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public WrapType WrapType { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }

        public override Node Clone(bool isCloneChildren)
        {
            var copy = (Shape)base.Clone(isCloneChildren);
            copy.TextPath = new TextPath { Text = TextPath.Text, FontFamily = TextPath.FontFamily };
            copy.Fill = new Fill { Color = Fill.Color };
            return copy;
        }
    }
}

namespace Aspose.Words.Saving { }
namespace Aspose.Words.Replacing { }
