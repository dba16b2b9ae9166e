// Stand-in for Aspose.Pdf, which is not served here: only the types and members that the program
// calls. A PDF is opened and saved with PdfSharpCore; embedded files go into the catalog's
// /EmbeddedFiles name tree as /Filespec dictionaries with /EmbeddedFile streams (Attachments, which
// the Syncfusion stand-in uses to keep them through a merge).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;

namespace Aspose.Pdf
{
    public class Document : IDisposable
    {
        readonly PdfSharpCore.Pdf.PdfDocument document;

        public Document(string fileName)
        {
            document = PdfReader.Open(new MemoryStream(File.ReadAllBytes(fileName)), PdfDocumentOpenMode.Modify);
        }

        /// <summary>
        /// Starts empty even for a PDF that already has attachments, whereas Aspose.Pdf lists the
        /// files already embedded. Save rewrites the /EmbeddedFiles tree from this list alone, so
        /// only files added here are written.
        /// </summary>
        public EmbeddedFileCollection EmbeddedFiles { get; } = new EmbeddedFileCollection();

        public void Save(string fileName)
        {
            Attachments.Write(document, EmbeddedFiles.Select(f => (f.Name, f.Description, f.Data, f.Params != null)));
            document.Save(fileName);
        }

        public void Dispose() => document.Dispose();
    }

    /// <summary>The files embedded in a PDF's /EmbeddedFiles name tree.</summary>
    internal static class Attachments
    {
        public static List<(string Name, string Description, byte[] Data, bool Params)> Read(PdfSharpCore.Pdf.PdfDocument document)
        {
            var files = new List<(string, string, byte[], bool)>();
            PdfArray names = document.Internals.Catalog.Elements.GetDictionary("/Names")?.Elements.GetDictionary("/EmbeddedFiles")?.Elements.GetArray("/Names");
            for (int i = 0; names != null && i + 1 < names.Elements.Count; i += 2)
            {
                PdfDictionary spec = names.Elements.GetDictionary(i + 1);
                PdfDictionary stream = spec?.Elements.GetDictionary("/EF")?.Elements.GetDictionary("/F");
                if (stream?.Stream != null)
                    files.Add((spec.Elements.GetString("/F"), spec.Elements.GetString("/Desc"), stream.Stream.UnfilteredValue, stream.Elements.ContainsKey("/Params")));
            }
            return files;
        }

        public static void Write(PdfSharpCore.Pdf.PdfDocument document, IEnumerable<(string Name, string Description, byte[] Data, bool Params)> files)
        {
            PdfDictionary catalog = document.Internals.Catalog;
            PdfDictionary names = catalog.Elements.GetDictionary("/Names");
            if (names == null)
            {
                names = new PdfDictionary(document);
                catalog.Elements["/Names"] = names;
            }
            var tree = new PdfDictionary(document);
            var array = new PdfArray(document);
            foreach ((string name, string description, byte[] data, bool withParams) in files.OrderBy(f => f.Name, StringComparer.Ordinal))
            {
                var stream = new PdfDictionary(document);
                stream.Elements.SetName("/Type", "/EmbeddedFile");
                if (withParams)
                {
                    var parameters = new PdfDictionary(document);
                    parameters.Elements.SetInteger("/Size", data.Length);
                    stream.Elements["/Params"] = parameters;
                }
                stream.CreateStream(data);
                document.Internals.AddObject(stream);
                var embedded = new PdfDictionary(document);
                embedded.Elements.SetReference("/F", stream);
                var spec = new PdfDictionary(document);
                spec.Elements.SetName("/Type", "/Filespec");
                spec.Elements.SetString("/F", name);
                spec.Elements.SetString("/UF", name);
                spec.Elements.SetString("/Desc", description ?? "");
                spec.Elements["/EF"] = embedded;
                document.Internals.AddObject(spec);
                array.Elements.Add(new PdfString(name));
                array.Elements.Add(spec.Reference);
            }
            tree.Elements["/Names"] = array;
            names.Elements["/EmbeddedFiles"] = tree;
        }
    }

    public class EmbeddedFileCollection : List<FileSpecification> { }

    public class FileSpecification
    {
        public FileSpecification(Stream stream, string name, string description)
        {
            var data = new MemoryStream();
            stream.CopyTo(data);
            Data = data.ToArray();
            Name = name;
            Description = description;
        }

        internal byte[] Data { get; }
        internal string Name { get; }
        internal string Description { get; }

        /// <summary>The file's parameters (its size) written with it.</summary>
        public FileParams Params { get; set; }
    }

    /// <summary>
    /// Keeps nothing from its argument and has no Size or date properties, unlike Aspose.Pdf's
    /// FileParams. Save only checks whether a file's Params is set, and in that case writes the
    /// data's length as /Size.
    /// </summary>
    public class FileParams
    {
        public FileParams(FileSpecification spec) { }
    }
}
