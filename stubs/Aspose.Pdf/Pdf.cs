// Stand-in for Aspose.Pdf, which is not served here: only the types and members that the program
// calls. Their work is the issue "PDF export: NReco, iText, Aspose.Pdf and Syncfusion
// replacements"; until then they throw NotSupportedException naming it.
using System;
using System.IO;

namespace Aspose.Pdf
{
    internal static class Pending
    {
        public static NotSupportedException Error() =>
            new NotSupportedException("Not written yet: the issue \"PDF export: NReco, iText, Aspose.Pdf and Syncfusion replacements\"");
    }

    public class Document
    {
        public Document(string fileName) => throw Pending.Error();
        public EmbeddedFileCollection EmbeddedFiles => throw Pending.Error();
        public void Save(string fileName) => throw Pending.Error();
    }

    public class EmbeddedFileCollection
    {
        public void Add(FileSpecification file) => throw Pending.Error();
    }

    public class FileSpecification
    {
        public FileSpecification(Stream stream, string name, string description) => throw Pending.Error();
        public FileParams Params { get; set; }
    }

    public class FileParams
    {
        public FileParams(FileSpecification spec) => throw Pending.Error();
    }
}
