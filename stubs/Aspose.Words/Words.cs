// Stand-in for Aspose.Words, which is not served here: only the types and members that the
// program calls. Their work is the issue "Aspose.Words replacement: the document export types";
// until then they throw NotSupportedException naming it.
using System;
using System.Collections.Generic;
using System.IO;
using Aspose.Words.Loading;

namespace Aspose.Words
{
    internal static class Pending
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("Not written yet: the issue \"Aspose.Words replacement: the document export types\"");
    }

    public enum SaveFormat { Html, Mhtml, Text, Rtf, Doc, Docx, Pdf, Xps, OpenXps, Emf, Epub, Jpeg, Gif, Bmp, Png, Tiff }

    public enum HeaderFooterType { HeaderEven, HeaderPrimary, FooterEven, FooterPrimary, HeaderFirst, FooterFirst }

    public class Node
    {
        public Document Document { get; protected set; }
        public virtual Node Clone(bool isCloneChildren) => throw Pending.Error();
    }

    public class CompositeNode : Node
    {
        public Node AppendChild(Node newChild) => throw Pending.Error();
    }

    public class Document : CompositeNode
    {
        public Document() => throw Pending.Error();
        public Document(string fileName) => throw Pending.Error();
        public Document(Stream stream, LoadOptions loadOptions) => throw Pending.Error();

        public IEnumerable<Section> Sections => throw Pending.Error();

        public void Save(string fileName, SaveFormat saveFormat) => throw Pending.Error();
    }

    public class DocumentBuilder
    {
        public DocumentBuilder(Document doc) => throw Pending.Error();
        public Drawing.Shape InsertImage(string fileName) => throw Pending.Error();
    }

    public class Section : CompositeNode
    {
        public HeaderFooterCollection HeadersFooters => throw Pending.Error();
    }

    public class HeaderFooterCollection
    {
        public HeaderFooter this[HeaderFooterType headerFooterType] => throw Pending.Error();
        public void Add(HeaderFooter node) => throw Pending.Error();
    }

    public class HeaderFooter : CompositeNode
    {
        public HeaderFooter(Document doc, HeaderFooterType headerFooterType) => throw Pending.Error();
    }

    public class Paragraph : CompositeNode
    {
        public Paragraph(Document doc) => throw Pending.Error();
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
        public string BaseUri { get; set; }
        public IResourceLoadingCallback ResourceLoadingCallback { get; set; }
    }

    public enum ResourceLoadingAction { Default, Skip, UserProvided }

    public class ResourceLoadingArgs
    {
        public ResourceLoadingArgs(string originalUri) { OriginalUri = originalUri; }
        public string OriginalUri { get; }
    }

    public interface IResourceLoadingCallback
    {
        ResourceLoadingAction ResourceLoading(ResourceLoadingArgs args);
    }
}

namespace Aspose.Words.Drawing
{
    using System.Drawing;

    public enum ShapeType { TextPlainText }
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
        public Shape(Document doc, ShapeType shapeType) => throw Pending.Error();

        public string Name { get; set; }
        public TextPath TextPath { get; } = new TextPath();
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public Fill Fill { get; } = new Fill();
        public Color StrokeColor { get; set; }
        public RelativeHorizontalPosition RelativeHorizontalPosition { get; set; }
        public RelativeVerticalPosition RelativeVerticalPosition { get; set; }
        public WrapType WrapType { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
    }
}

namespace Aspose.Words.Saving { }
namespace Aspose.Words.Replacing { }
