// Stand-in for Aspose.Email's PST store: no served package writes Outlook's PST format, so this is
// NOT Outlook's format. The store is one file at the .pst path: a zip archive in which each folder
// is a directory entry ("Inbox/Sub/") and each message an MSG file in it ("Inbox/Sub/1.msg",
// written by MsgKit); "store.txt" holds the display name. The archive stays open while the store
// is, and is written out when the store is disposed.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion { Unicode }

    public class PersonalStorage : IDisposable
    {
        readonly ZipArchive zip;

        PersonalStorage(string path)
        {
            zip = new ZipArchive(new FileStream(path, FileMode.CreateNew), ZipArchiveMode.Update);
            RootFolder = new FolderInfo(this, "");
            Store = new MessageStore(this);
        }

        public FolderInfo RootFolder { get; }
        public MessageStore Store { get; }

        public static PersonalStorage Create(string path, FileFormatVersion version) => new PersonalStorage(path);

        internal void Update(Action<ZipArchive> change) => change(zip);

        public void Dispose() => zip.Dispose();
    }

    public class MessageStore
    {
        readonly PersonalStorage storage;

        internal MessageStore(PersonalStorage storage) { this.storage = storage; }

        public void ChangeDisplayName(string displayName) => storage.Update(zip =>
        {
            zip.GetEntry("store.txt")?.Delete();
            using (var writer = new StreamWriter(zip.CreateEntry("store.txt").Open()))
                writer.Write(displayName);
        });
    }

    public class FolderInfo
    {
        readonly PersonalStorage storage;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        int messages;

        internal FolderInfo(PersonalStorage storage, string path)
        {
            this.storage = storage;
            Path = path;
        }

        /// <summary>The folder's path in the store, "" for the root, else ending in "/".</summary>
        internal string Path { get; }

        internal string DisplayName => Path.TrimEnd('/').Split('/').Last();

        public FolderInfo GetSubFolder(string name, bool ignoreCase) =>
            subFolders.FirstOrDefault(f => string.Equals(f.DisplayName, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));

        public FolderInfo AddSubFolder(string name)
        {
            var folder = new FolderInfo(storage, Path + name + "/");
            storage.Update(zip => zip.CreateEntry(folder.Path));
            subFolders.Add(folder);
            return folder;
        }

        public void AddMessage(MapiMessage message) => storage.Update(zip =>
        {
            using (Stream entry = zip.CreateEntry(Path + (++messages) + ".msg").Open())
                message.Save(entry);
        });
    }
}
